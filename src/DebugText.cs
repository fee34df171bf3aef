/*
 * Keeps debug text in two parts and writes them into one UI Text field. Lines without a keyword go
 * into a ring buffer of numLines entries, and lines with a keyword replace the previous text for
 * that keyword. UpdateText shows keyword lines first, then a "~~~" separator, then buffer lines
 * from newest to oldest, never more than numLines in total. Only one instance may exist, and the
 * text field starts hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     Can show a number of lines of text that is clearable by keyword.
///     Handles multiple instances of text overlapping, and sorts the text to be logically readable.
/// </summary>
public class DebugText: MonoBehaviour
{
    static DebugText _instance;
    public Text textField;

    Dictionary<string, string> logsByKeyword;
    string[] logTextLines;

    int currentLogIndex;
    public int numLines = 10;

    void Awake()
    {
        if (_instance != null)
        {
            // Only one instance is allowed; a second one throws in Awake, and OnDestroy clears the
            // slot so a later scene can set it again.
            throw new System.Exception ("Only one DebugText instance allowed in each scene!");
        }
        else if (textField == null)
        {
            throw new System.Exception("No textField assigned to DebugText!!");
        }
        else
        {
            _instance = this;
            textField.text = string.Empty;
            // The buffer size is set from numLines here, so numLines must be set before Awake
            // runs.
            logTextLines = new string[numLines];
            logsByKeyword = new Dictionary<string, string>();
            textField.gameObject.SetActive(false); // hide debug text by default
        }
    }

    public static void Print(string msg, string keyword)
    {
    }

    public static void Print(string msg)
    {
    }

    public static void Clear(string keyword = "")
    {
    }

    void OnDestroy() { _instance = null; }

    void AddText(string text, string keyword = "")
    {
        // Ring buffer: with numLines 10, the 11th line overwrites slot 0, the oldest entry.
        if (keyword == string.Empty)
        {
            logTextLines[currentLogIndex] = text;
            ++currentLogIndex;
            if (currentLogIndex >= numLines) { currentLogIndex = 0; }
        }
        else
        {
            logsByKeyword[keyword] = text;
        }
        UpdateText();
    }

    void ClearText(string keyword = "")
    {
        if (keyword == string.Empty)
        {
            logTextLines = new string[numLines];
            currentLogIndex = 0;
        }
        else
        {
            // The keyword stays in the dictionary with empty text, which UpdateText skips; the
            // displayed text only changes on the next AddText.
            logsByKeyword[keyword] = string.Empty;
        }
    }

    void UpdateText()
    {
        string logText = string.Empty;
        int totalLinesPrinted = 0;
        foreach (KeyValuePair<string, string> logsByKeywordPair in logsByKeyword)
        {
            if (logsByKeywordPair.Value != string.Empty)
            {
                logText += string.Format("{0}: {1}\n", logsByKeywordPair.Key, logsByKeywordPair.Value);
                if (++totalLinesPrinted >= numLines)
                {
                    textField.text = logText;
                    return;
                }
            }
        }

        if (totalLinesPrinted > 0) { logText += "~~~\n"; }
        // currentLogIndex points at the next free slot, so the newest line is the one before it,
        // wrapping to the end when it is 0.
        int iterateIndex = currentLogIndex == 0 ? numLines - 1 : currentLogIndex - 1;
        for (int i = 0; i < numLines; ++i)
        {
            if (!string.IsNullOrEmpty(logTextLines[iterateIndex])) { logText += logTextLines[iterateIndex] + "\n"; }
            if (--iterateIndex < 0) { iterateIndex = numLines - 1; }
            // Every slot visited counts, empty or not: with 3 keyword lines and numLines 10, only
            // the 7 newest buffer slots are looked at.
            if (++totalLinesPrinted >= numLines) { textField.text = logText; return; }
        }
        textField.text = logText;
    }
}
