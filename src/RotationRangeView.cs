using UnityEngine;

public class RotationRangeView : MonoBehaviour
{
    [Tooltip("The collider whose bounds are used to calculate the radius of the reachable sphere.")]
    public Collider tip;
    public Color innerSphereColor = new Color(0.5f, 0.5f, 0.5f);
    public Color outerSphereColor = new Color(0.75f, 0.75f, 0.75f);

    private void OnDrawGizmos()
    {
        if (tip == null)
        {
            return;
        }

        // direction from this object towards the center of the tip's bounding box
        var toTip = (tip.bounds.center - transform.position).normalized;

        // calc innerDistance - the distance from this object until the ray leaves the tip's collider
        // raycast from this object's position in the tip direction
        tip.Raycast(new Ray(transform.position, toTip), out var hit, float.PositiveInfinity);
        var innerPos = hit.point;

        // calc outerDistance - the distance from this object until the ray enters the tip's collider
        // raycast from a far away point (along the tip direction, so it's outside the collider's bounds) back towards this object
        tip.Raycast(new Ray(transform.position + toTip * 1000000f, -toTip), out hit, float.PositiveInfinity);
        var outerPos = hit.point;

        // calc distances between this object and inner/outer points
        var innerDistance = Vector3.Distance(transform.position, innerPos);
        var outerDistance = Vector3.Distance(transform.position, outerPos);

        Gizmos.matrix.SetTRS(Vector3.zero, Quaternion.LookRotation(toTip), Vector3.one);

        // draw inner sphere and inner tip
        Gizmos.color = innerSphereColor;
        Gizmos.DrawCube(innerPos, Vector3.one * 0.01f);
        Gizmos.DrawWireSphere(transform.position, innerDistance);

        // draw outer sphere and outer tip
        Gizmos.color = outerSphereColor;
        Gizmos.DrawCube(outerPos, Vector3.one * 0.01f);
        Gizmos.DrawWireSphere(transform.position, outerDistance);
    }
}
