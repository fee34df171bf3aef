/*
 * A target that stays hidden and lying flat until the final-wave signal, then tilts upright and
 * becomes hittable. A water hit tips it back over and awards its score. When the fall finishes, it
 * reports the final wave as completed. isRisen gates both raising and scoring, so each happens
 * once per rise, and the collider stays off until Raise enables it.
 */
using UnityEngine;

public class BasicFinalTarget : MonoBehaviour, IWaterInteractable
{
    public float RaiseTime;
    public float fallTime;
    public LeanTweenType easeType;

    private SoundManager soundManager;

    public float score;
    public GameObject scorePrefab;
    private Vector3 startRot;
    private bool isRisen;
    private bool isFallen;

    void Awake()
    {
        startRot = transform.localEulerAngles;
        soundManager = GameObject.FindGameObjectWithTag("SoundManager").GetComponent<SoundManager>();
        isRisen = false;
        GetComponent<Collider>().enabled = false;
        // The flat pose tilts x by 90 degrees and keeps the start yaw, so Raise can tween up from
        // it to x = 0.
        transform.eulerAngles = new Vector3(90, startRot.y, 0);

        // Subscribed before SetActive(false) so the signal can reactivate this inactive object;
        // OnDestroy removes the handler.
        TinderTownSignals.OnFinalWaveStarted.Dispatched += OnWaveStartSignal;
        gameObject.SetActive(false);
    }

    void OnWaveStartSignal()
    {
        if (!isRisen)
        {
            gameObject.SetActive(true);
            isRisen = true;
            Raise();
        }
    }

    private void Raise()
    {
        GetComponent<Collider>().enabled = true;
        LeanTween.rotateLocal(gameObject, new Vector3(0, transform.localEulerAngles.y, 0), RaiseTime).setEase(easeType);
    }

    public void OnWaterCollision(Collision col, GameObject waterProjectile)
    {
        if (isRisen)
        {
            isRisen = false;
            CancelInvoke();
            FallDown();
            GivePoints();
        }
    }

    private void FallDown()
    {
        // DisableObject runs on completion, so OnFinalWaveCompleted fires only after the fall has
        // finished.
        LeanTween.rotate(gameObject, new Vector3(90, startRot.y, 0), fallTime).setEase(easeType).setOnComplete(DisableObject);
    }

    private void GivePoints()
    {
        soundManager.ScoreSound(transform);
        // Score is rounded with Mathf.RoundToInt, e.g. 12.5 becomes 12 under round-half-to-even,
        // and reported as a Fire-type score.
        TinderTownSignals.OnScoreUpdated.Dispatch(new TinderTownSignals.ScoreUpdatedParams(WaveTarget.Type.Fire, Mathf.RoundToInt(score), "Fire"));

        // scorePrefab only acts as a switch; the pop-up object itself comes from the pool under
        // "ScorePopUp" and is placed 1 unit above and 0.3 toward negative z.
        if (scorePrefab != null)
        {
            var scorePopUp = ObjectPool.instance.GetObjectForType("ScorePopUp", false);
            scorePopUp.transform.position = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z - 0.3f);
            scorePopUp.transform.rotation = transform.rotation;

            var text = scorePopUp.GetComponentInChildren<TextMesh>();
            text.text = Mathf.RoundToInt(score).ToString()  ;
        }
    }

    private void DisableObject()
    {
        gameObject.SetActive(false);
        TinderTownSignals.OnFinalWaveCompleted.Dispatch();
    }

    private void OnDestroy()
    {
        TinderTownSignals.OnFinalWaveStarted.Dispatched -= OnWaveStartSignal;
    }
}
