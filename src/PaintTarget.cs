/*
 * Turns each collision contact into a texture coordinate and places a pooled "Splat" object at the
 * matching spot in front of RenderCameraPosition.
 */
using UnityEngine;

public class PaintTarget : MonoBehaviour
{
    public Vector3 RenderCameraPosition { get; set; }

    private void OnCollisionEnter( Collision collision )
    {
        foreach ( var c in collision.contacts )
        {
            var uv = GetUV( c );
            AddSplash( uv );
        }
    }

    private Vector2 GetUV( ContactPoint p )
    {
        RaycastHit hit;

        float depth = .1f;
        // The ray starts half the depth behind the contact point and points along the normal. It
        // is tested only against this object's own collider.
        var ray = new Ray( p.point - p.normal * depth * .5f, p.normal );
        if ( !p.thisCollider.Raycast( ray, out hit, depth ) )
        {
            // If the raycast misses, hit stays at its defaults and the textureCoord returned is
            // (0,0).
            Debug.LogWarningFormat( "Failed to recreate contact with a raycast on {0}", p );
        }

        var successfulHit = hit.textureCoord != Vector2.zero;
        Debug.DrawLine( ray.origin, ray.origin + ray.direction * depth, successfulHit ? Color.cyan : Color.red, 10f );

        return hit.textureCoord;
    }

    private void AddSplash( Vector2 uv )
    {
        // Maps UV 0..1 to an offset of -0.5..0.5 in front of the camera, one unit away. For
        // example, uv (0.75, 0.25) gives (0.25, -0.25, 1).
        var paintPos = RenderCameraPosition + new Vector3( uv.x - 0.5f, uv.y - 0.5f, 1 );
        var randomness = Random.Range( 0, 360 );
        var randomScale = Random.Range( .1f, 1f );

        var splash = ObjectPool.instance.GetObjectForType( "Splat", false );
        splash.transform.position = paintPos;
        splash.transform.rotation = Quaternion.AngleAxis( randomness, Vector3.forward );
        // The scale is multiplied, not assigned, so the result depends on the pooled object's
        // current scale.
        splash.transform.localScale *= randomScale;
    }
}
