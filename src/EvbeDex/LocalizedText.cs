/*
 * Shows a localized string on a UI Text or a TextMesh through the ITextComponent adapter. On Start
 * it finds the component, writes the string for stringID formatted with up to ten template
 * arguments, then applies any per-language font from LocaleFonts. The first override saves the
 * original font and size, and they are restored when no language entry applies. Setters for
 * stringID and template arguments redraw straight away. Font changes happen only when UpdateFont
 * is called.
 */
using System;
using EvbeDex;
using UnityEngine;
using UnityEngine.UI;

namespace EvbeDex
{
    [DisallowMultipleComponent]
    public class LocalizedText : MonoBehaviour
    {
        #region iEditor
        /// <summary>
        /// Null or empty turns off UpdateText, which leaves raw text in place.
        /// </summary>
        [SerializeField] string stringID = null;
        #endregion

        ITextComponent textComponent;
        /// <summary>
        /// While true, originalFont and originalFontSize hold the pre-override values. Scaling
        /// always starts from these, so repeated UpdateFont calls do not compound.
        /// </summary>
        bool fontOverridden;
        FontProxy? originalFont;
        int originalFontSize;
        /// <summary>
        /// Indexes must be 0 to 9. Unset slots are null, which string.Format renders as empty text.
        /// </summary>
        string[] templateArguments = new string[10];
        /// <summary>
        /// Caches integer values so that setting the same number again skips the redraw.
        /// </summary>
        int?[] templateArgumentsInts = new int?[10];

        void Start()
        {
            FindComponents();
            UpdateText();
            UpdateFont();
        }

        /// <summary>
        /// Before Start, textComponent is still null, so the ID is only stored until Start draws
        /// it.
        /// </summary>
        public void ShowString(string stringID)
        {
            this.stringID = stringID;
            UpdateText();
        }

        public void SetTemplateArgument(int index, string value)
        {
            if (templateArguments[index] == null || !templateArguments[index].Equals(value))
            {
                templateArguments[index] = value;
                // Clears the integer cache so that a later integer call with any value redraws.
                templateArgumentsInts[index] = null;
                UpdateText();
            }
        }

        public void SetTemplateArgument(int index, int value)
        {
            if (templateArgumentsInts[index].HasValue && templateArgumentsInts[index].Value == value)
            {
                return;
            }

            templateArgumentsInts[index] = value;
            templateArguments[index] = value.ToString();
            UpdateText();
        }

        /// <summary>
        /// Calls FindComponents itself, so this works even before Start has run.
        /// </summary>
        public void ShowRawText(string text)
        {
            // disable this so that it doesn't over-ride any text that is set after this call
            stringID = null;

            FindComponents();
            if( textComponent != null )
            {
                textComponent.Text = text;
            }
        }

        public void UpdateText()
        {
            if( string.IsNullOrEmpty(stringID) )
                return;

            string text;

            // The field starts as an array, so Format is used. A missing key still shows the key,
            // and a bad template shows unformatted.
            if (templateArguments == null)
            {
                text = Locale.Instance.GetString(stringID);
            }
            else
            {
                text = Locale.Instance.Format(stringID, templateArguments);
            }


            if( textComponent != null )
                textComponent.Text = text;
        }

        public void UpdateFont()
        {
            if( !Application.isPlaying )
                return;

            if( textComponent == null )
                return;

            LocaleFonts localeFonts;
            if( Application.isPlaying )
                localeFonts = LocaleFonts.GetInstance();
            else
                localeFonts = FindObjectOfType<LocaleFonts>();

            LocaleFonts.Settings languageSettings = null;
            if( localeFonts != null )
                languageSettings = localeFonts.GetCurrentLanguageSettings();

            // Restores only if a font was overridden, so a component that never had an override
            // keeps its Inspector settings.
            if( languageSettings == null )
            {
                //restore font to original
                if (fontOverridden)
                {
                    textComponent.Font = originalFont.Value;
                    textComponent.FontSize = originalFontSize;
                    originalFont = null;
                    originalFontSize = 0;
                    fontOverridden = false;
                }
            }
            else
            {
                //override font details
                if( !fontOverridden )
                {
                    // preserve original setting
                    originalFont = textComponent.Font;
                    originalFontSize = textComponent.FontSize;
                    fontOverridden = true;
                }

                // Example: original size 24 with scale 1.25 gives 30.
                int fontSize = Mathf.RoundToInt(languageSettings.scale * originalFontSize);

                textComponent.Font = new FontProxy { font = languageSettings.font };
                textComponent.FontSize = fontSize;
            }
        }

        /// <summary>
        /// Prefers a UI Text over a TextMesh. If neither is present, it logs the full hierarchy
        /// path, such as "Canvas/Panel/Label", and leaves textComponent as it was.
        /// </summary>
        void FindComponents()
        {
            bool found = false;

            if( !found )
            {
                var uiText = GetComponent<Text>();
                if( uiText != null )
                {
                    textComponent = new TextComponent(uiText);
                    found = true;
                }
            }

            if( !found )
            {
                var text3d = GetComponent<TextMesh>();
                if( text3d != null )
                {
                    textComponent = new TextMeshComponent(text3d);
                    found = true;
                }
            }

            if( !found )
            {
                string stringIDStr = string.IsNullOrEmpty(stringID) ? "no string id set" : stringID;
                string fullObjectPath = gameObject.name;
                for( var transform = this.transform.parent; transform != null; transform = transform.parent )
                    fullObjectPath = transform.name + "/" + fullObjectPath;
                Debug.LogErrorFormat("LocalizedText could not find a text or textmesh component on gameObject '{0}' (stringID: '{1}')", 
                    fullObjectPath, stringIDStr);
            }
        }

        /// <summary>
        /// Wrapping the font in a struct lets originalFont use a nullable type to mean "nothing
        /// saved".
        /// </summary>
        struct FontProxy
        {
            public Font font;
        }

        /// <summary>
        /// Lets text, font and size be set the same way on both Text and TextMesh.
        /// </summary>
        interface ITextComponent
        {
            string Text { get; set; }
            FontProxy Font { get; set; }
            int FontSize { get; set; }
        }

        sealed class TextComponent : ITextComponent
        {
            readonly Text textComponent;

            public TextComponent(Text text)
            {
                textComponent = text;
            }

            public string Text
            {
                get { return textComponent.text; }
                set { textComponent.text = value; }
            }

            public FontProxy Font
            {
                get { return new FontProxy { font = textComponent.font }; }
                set { textComponent.font = value.font; }
            }

            public int FontSize
            {
                get { return textComponent.fontSize; }
                set { textComponent.fontSize = value; }
            }
        }

        sealed class TextMeshComponent : ITextComponent
        {
            readonly TextMesh textComponent;

            public TextMeshComponent(TextMesh text)
            {
                textComponent = text;
            }

            public string Text
            {
                get { return textComponent.text; }
                set { textComponent.text = value; }
            }

            public FontProxy Font
            {
                get { return new FontProxy { font = textComponent.font }; }
                set { textComponent.font = value.font; }
            }

            public int FontSize
            {
                get { return textComponent.fontSize; }
                set { textComponent.fontSize = value; }
            }
        }
    }
}
