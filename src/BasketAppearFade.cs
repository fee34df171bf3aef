/*
 * Plays a one-shot flash on this object's material whenever it is enabled. OnEnable restarts a
 * LeanTween value tween that rises from 0 to 1 over fadeOutTime and then falls back to 0, and
 * Update copies the current value into the shader's _Progress every frame.
 */
using UnityEngine;

public class BasketAppearFade : MonoBehaviour {
    #region vars

    private Renderer rend;
    private Material mat;
    private float fadeValue;

    private float fadeOutTime = 0.25f;
    #endregion

    #region Method Defaults

    private void Awake() {
        rend = GetComponent<Renderer>();
        mat = rend.material;
        mat.EnableKeyword("_Progress");
    }

    private void OnEnable() {
        if (LeanTween.isTweening (gameObject)) {
            LeanTween.cancel (gameObject);           
        }
        FadeUp();
    }

    private void FadeUp() {
        LeanTween.value(gameObject, 0.0f, 1.0f, fadeOutTime)
            .setOnUpdate((float val) => {
                fadeValue = val;
            })
            .setOnComplete(FadeDown);
    }

    private void FadeDown() {
        // The fall takes 0.25 / 1.5 ≈ 0.167 s, so it is faster than the rise.
        LeanTween.value(gameObject, 1.0f, 0.0f, fadeOutTime / 1.5f)
            .setOnUpdate((float val) => {
                fadeValue = val;
            });
    }

    private void Update() {
        mat.SetFloat("_Progress", fadeValue);
    }
    #endregion
}
