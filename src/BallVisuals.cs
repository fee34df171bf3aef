/*
 * Applies the equipped ball's mesh and material to this object once at start, keeping the current
 * look when no specification is found. It then sets the shadow projector's resolution and removes
 * itself.
 */
using UnityEngine;

public class BallVisuals : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        InventoryCatalogue.ItemID ballItemID = Inventory.Instance.GetEquippedItem(ItemCategory.GolfatchuClub);

        GolfatchuEquipmentRegistry.BallSpecification ballSpec = EvbeDex.SingletonBehavior<GolfatchuEquipmentRegistry>.Instance.GetBall(ballItemID);

        if (ballSpec != null)
        {
            MeshFilter meshFilter = GetComponent<MeshFilter>();
            meshFilter.sharedMesh = ballSpec.mesh;

            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            meshRenderer.sharedMaterial = ballSpec.material;
        }

        ShadowProjector projector = EvbeDex.Find.ComponentOnGameObject<ShadowProjector>(this);

        projector.GlobalShadowResolution = 4;
        // Removing the component right away means this setup runs only once per object.
        Destroy(this);
    }
}
