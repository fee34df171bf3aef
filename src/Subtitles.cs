/*
 * Shows a localized speech line in a world-space bubble that pops in and keeps a steady apparent
 * size. Subtitles finds its parts on Start and hides the root at zero scale. Show tweens the root
 * in, sets the text, waits one frame, then copies the text's size to the bubble and rescales by
 * camera distance. The three helper components do the copying and scaling.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using EvbeDex;

public class RectTransformMirror : MonoBehaviour
{
    [SerializeField]
    private RectTransform source;
    private RectTransform myTransform;

	void Awake ()
    {
        myTransform = GetComponent<RectTransform>();
    }

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        // Copies only sizeDelta; anchors and position stay as set.
        myTransform.sizeDelta = source.sizeDelta;
    }
}

public class ScaleOnCameraDistance : MonoBehaviour
{
    [SerializeField]
    private float screenSpaceHeight = 4;

    void Start ()
    {
        Refresh();
    }

    public void Refresh()
    {
        Vector3 camPos = Camera.main.transform.position;
        Vector3 pos = transform.position;
        Vector2 horizProj = new Vector2(camPos.x - pos.x, camPos.z - pos.z);
        // Scale grows with horizontal distance only: 2 m away with height 4 gives scale 8, keeping
        // the apparent size about constant.
        float scale = horizProj.magnitude * screenSpaceHeight;
        transform.localScale = new Vector3(scale, scale, scale);
    }
}

public class ScaleOnDistanceChanged : MonoBehaviour
{
    [SerializeField]
    private float screenSpaceHeight = 4;

    [SerializeField]
    private float ScaleOffset = 0.5f;

    void Update()
    {
        Vector3 camPos = Camera.main.transform.position;
        Vector3 pos = transform.position;
        Vector2 horizProj = new Vector2(camPos.x - pos.x, camPos.z - pos.z);
        // Same rule, applied every frame with a fixed offset added: 2 m away gives 0.5 + 8 = 8.5.
        float scale = ScaleOffset + horizProj.magnitude * screenSpaceHeight;
        transform.localScale = new Vector3(scale, scale, scale);
    }
}

public class Subtitles : MonoBehaviour
{
    private GameObject appearAnimationObject;
    private LocalizedText label;
    private RectTransformMirror speechBubbleSizeMirror;
    private ScaleOnCameraDistance scaler;
    private LayoutElement widthLimiter;

    void Start ()
    {
        appearAnimationObject = Find.ChildByName(this, "AppearRoot");

        label = Find.ComponentOnChild<LocalizedText>(this, "AppearRoot/ScaleOnDistance/Canvas/Text");
        speechBubbleSizeMirror = Find.ComponentOnChild<RectTransformMirror>(this, "AppearRoot/ScaleOnDistance/Canvas/SpeechBubbles");
        scaler = Find.ComponentOnChild<ScaleOnCameraDistance>(this, "AppearRoot/ScaleOnDistance");
        widthLimiter = Find.ComponentOnChild<LayoutElement>(this, "AppearRoot/ScaleOnDistance/Canvas/Text");
        appearAnimationObject.transform.localScale = Vector3.zero;
    }

    public void Show(string lineID)
    {
        StartCoroutine(ShowCoroutine(lineID));
    }

    private IEnumerator ShowCoroutine(string lineID)
    {
        string stringID = "Dialog/" + lineID;
        string text = Locale.Instance.GetString(stringID);

        LeanTween.scale(appearAnimationObject, Vector3.one, 0.6f).setEase(LeanTweenType.easeOutElastic);

        // Only lines over 20 characters are width-limited, so short lines stay as narrow as their
        // text.
        widthLimiter.enabled = text.Length > 20;
        label.ShowString(stringID);
        // Waits a frame so the layout has resized the text before its size is mirrored.
        yield return null;
        speechBubbleSizeMirror.Refresh();
        scaler.Refresh();
    }

    public void Hide()
    {
        LeanTween.scale(appearAnimationObject, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutQuart);
    }
}
