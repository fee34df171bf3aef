/*
 * Draws a 0.1-unit sphere in the chosen color at the object's position, restoring the previous
 * gizmo color.
 */
using UnityEngine;
public class GizmoSphere : MonoBehaviour
{
    [SerializeField]
    private Color GizmoColor;

    private void OnDrawGizmos()
    {
        Color originalColor = Gizmos.color;
        Gizmos.color = GizmoColor;
        Gizmos.DrawSphere(transform.position, 0.1f);
        Gizmos.color = originalColor;
    }
}
