/*
 * A singleton token that starts hidden and is shown at a given pose by SpawnAt, which
 * WaveTargetHolder calls for the wave-completed sign. When spawned it fires an audio event, tweens
 * to goalPosition and hides itself one second after arriving, and it turns to face the main camera
 * every frame.
 */
using EvbeDex;
using UnityEngine;

public class BonusTimeToken : SingletonBehavior<BonusTimeToken>
{
    public Vector3 goalPosition;
    public float duration;
    public float delayBeforeMoving;

    Transform mainCamera;

    void Start()
    {
        // The token stays hidden until SpawnAt reactivates it; the main camera transform is cached
        // here for the per-frame LookAt.
        gameObject.SetActive(false);
        mainCamera = Camera.main.transform;
    }

    public void SpawnAt(Vector3 spawnPos, Quaternion spawnRot)
    {
        gameObject.SetActive(true);
        transform.position = spawnPos;
        transform.rotation = spawnRot;
        
        DarkTonic.MasterAudio.MasterAudio.FireCustomEvent("addtime", this.transform.position, true);
        
        // With ease-in-expo the token lingers near the spawn point and then speeds up toward
        // goalPosition. The nested delayed call keeps it visible for one second at the goal.
        LeanTween.move(gameObject, goalPosition, duration).setDelay(delayBeforeMoving).setEase(LeanTweenType.easeInExpo).setOnComplete(() =>
        {
            LeanTween.delayedCall(gameObject, 1f, () =>
            {
                gameObject.SetActive(false);
            });
        });
    }

    void Update()
    {
        transform.LookAt(mainCamera);
    }
    
    public override void OnDestroy()
    {
        // Cancels the tweens and delayed calls tied to this object, so none of their callbacks
        // touches it after destruction.
        LeanTween.cancel(gameObject);
        base.OnDestroy();
    }
}
