/*
 * Spawns a pooled jello pieces effect when the hit signal carries this object's HammerHitObject
 * id. Each new hit uses the next of five child marker points, in turn.
 */
using UnityEngine;

public class ShowJelloSplashEffect : MonoBehaviour {
    
    private HammerHitObject hammerHitObjectJello;
    private int sharedId;
    private int currentPosIndex = 0;
    private Transform jelloTransform;
    private GameObject splashObject;

    private Transform[] piecesTransform = new Transform[5];

    private void Awake()
    {
        // The subscription lasts from Awake until OnDestroy, so even an inactive object still
        // reacts to hits.
        HammerSignals.OnHitObject.Dispatched += this.OnHitObject;

        hammerHitObjectJello = EvbeDex.Find.ComponentOnGameObject<HammerHitObject>(this);
		// The order of this array is the order in which the splash points are used.
		piecesTransform [0] = EvbeDex.Find.ChildTransformByName (this, "Position/PositionX");
		piecesTransform [1] = EvbeDex.Find.ChildTransformByName (this, "Position/Position-X");
		piecesTransform [2] = EvbeDex.Find.ChildTransformByName (this, "Position/PositionC");
		piecesTransform [3] = EvbeDex.Find.ChildTransformByName (this, "Position/PositionZ");
		piecesTransform [4] = EvbeDex.Find.ChildTransformByName (this, "Position/Position-Z");
    }

	private void OnHitObject(int uid)
    {
        if (uid == hammerHitObjectJello.uniqueId)
        {
			ShowSplashEffect();
        }
    }

	private void ShowSplashEffect()
    {
        // The integer overload excludes 2, so the result is 0 or 1, and the two piece prefabs are
        // equally likely.
        switch (Random.Range(0, 2))
        {
            case 0:
                splashObject = ObjectPool.instance.GetObjectForType("JelloPieces1", true);
                break;
            case 1:
                splashObject = ObjectPool.instance.GetObjectForType("JelloPieces2", true);
                break;
            default:
                splashObject = ObjectPool.instance.GetObjectForType("JelloPieces1", true);
                break;
        }
        // If the pool returns nothing, no effect is placed, but the index below still moves on.
        if (splashObject != null)
        {
            splashObject.transform.position = piecesTransform[currentPosIndex].position;
        }
        // Wraps over the five markers: after index 4 it comes back to 0.
        currentPosIndex = (currentPosIndex + 1) % piecesTransform.Length;
    }

    void OnDestroy()
    {
        HammerSignals.OnHitObject.Dispatched -= this.OnHitObject;
    }
}
