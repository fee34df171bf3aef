/*
 * Holds one hose's inspector-set tuning values and has no behaviour of its own: its item ID, hose
 * object, projectile spawn point, spray and stream particles, aim transform, impact effect prefab
 * and pooled water object, plus launch forces, fire rate, ammo, refill and buffer limits.
 */
using UnityEngine;

public class HoseInformation : MonoBehaviour
{
    public InventoryCatalogue.ItemID itemID;
    public GameObject hose;
    public Transform projectilePosition;

    public ParticleSystem particleSpray;
    public ParticleSystem particleStream;
    public Transform aimTransform;
    public WaterImpactEffect waterImpactEffectPrefab;

    [Header("ObjectPool")]
    public GameObject waterObject;

    public float baseForce = 1000f;
    public float upForce = 300f;

    public float fireRate = 0.5f;
    public float maxAmmo = 10;
    public float ammoDecreaseRate = 2;
    public float ammoIncreaseRate = 1;

    public int criticalAmmoAmount = 2;

    public float replenishDelay = 2;
    public float ammoIncreaseFactorOnForcedReplenish = 8f;
    public float forcedReplenishDuration = 0.66f;

    public int waterBufferLimit = 60;
}
