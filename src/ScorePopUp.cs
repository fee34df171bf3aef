/*
 * Shows a score number that springs up from zero scale toward a random nearby spot, holds for a
 * second, then shrinks and deactivates itself. PopUp can be called again at any time and restarts
 * from the stored start position.
 */
using EvbeDex;
using UnityEngine;
using UnityEngine.UI;

public class ScorePopUp : MonoBehaviour
{
    private Text scoreText;
    private Vector3 startPos;

    private void Awake()
    {
        // The Text is found at the child path Canvas/ScoreText, and the pop-up starts hidden at
        // zero scale.
        scoreText = Find.ComponentOnChild<Text>(this, "Canvas/ScoreText");
        transform.localScale = Vector3.zero;
        startPos = transform.localPosition;

        gameObject.SetActive(false);
    }

    public void PopUp(int score)
    {
        transform.localPosition = startPos;
        gameObject.SetActive(true);

        scoreText.text = score.ToString();

        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, Vector3.one, 0.8f).setEase(LeanTweenType.easeOutElastic).setOnComplete(OnPopUpComplete);
        // The target x lies within 0.7 of the start, y is up to 0.5 above it, and z is 1 toward
        // negative.
        LeanTween.moveLocal(gameObject
            , new Vector3(Random.Range(startPos.x - 0.7f, startPos.x + 0.7f), Random.Range(startPos.y, startPos.y + 0.5f),
                startPos.z - 1), 0.8f)
            .setEase(LeanTweenType.easeOutElastic);
    }

    void OnPopUpComplete()
    {
        // The shrink starts after a 1 second hold.
        LeanTween.scale(gameObject, Vector3.zero, 0.4f).setEase(LeanTweenType.easeOutElastic).setDelay(1.0f).setOnComplete(() =>
        {
            gameObject.SetActive(false);
        });
    }
}
