/*
 * Each enable shows a random sprite, sets a random Z angle and restarts a grow-in from scaleMin,
 * then every frame spins by a random Z step and lerps uniform scale to scaleMax over scaleTime
 * seconds.
 */
using UnityEngine;

public class WaterSprite : MonoBehaviour
{
    public Sprite[]             sprites;
    private SpriteRenderer      spriteRenderer;

    public float                startRotationMin;
    public float                startRotationMax;
    public float                rotationMin;
    public float                rotationMax;

    private float               currentLerpTime;
    public float                scaleMin = 0.9f;
    public float                scaleMax = 1.0f;
    public float                scaleTime = 0.1f;

    /// <summary>
    /// Awake runs before OnEnable, so the cached renderer is ready for ChooseRandomSprite.
    /// </summary>
    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void OnEnable()
    {
        ChooseRandomSprite();
        ChooseRandomRotation();
        ResetScale();
        ResetLerpTime();
    }

    void Update()
    {
        Rotate();
        ScaleIncrease();
    }

    void ChooseRandomSprite()
    {
        // The int overload excludes the maximum, so i is always a valid index.
        int i = UnityEngine.Random.Range(0, sprites.Length);

        spriteRenderer.sprite = sprites[i];
    }

    void ResetScale()
    {
        Vector3 scale = new Vector3(scaleMin, scaleMin, scaleMin);
        transform.localScale = scale;
    }
    void ScaleIncrease() {
        currentLerpTime += Time.deltaTime;
        // Clamping holds t at 1 once the grow ends; with defaults, 0.05 s elapsed gives t = 0.5
        // and scale 0.95.
        if (currentLerpTime > scaleTime) {
            currentLerpTime = scaleTime;                
        }
        float t = currentLerpTime / scaleTime;
        
        Vector3 scaleMinNew = new Vector3(scaleMin, scaleMin, scaleMin);
        Vector3 scaleMaxNew = new Vector3(scaleMax, scaleMax, scaleMax);
        transform.localScale = Vector3.Lerp(scaleMinNew, scaleMaxNew, t);
    }
    void ResetLerpTime() {
        currentLerpTime = 0f;
    }
    void ChooseRandomRotation()
    {
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, UnityEngine.Random.Range(startRotationMin, startRotationMax));
    }

    void Rotate()
    {
        // The random degree step applies per frame, scaled by timeScale, so a timeScale of 0 stops
        // the spin.
        transform.Rotate(0.0f, 0.0f, Random.Range(rotationMin, rotationMax) * Time.timeScale);
    }
}
