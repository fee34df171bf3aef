/*
 * Supplies the launch parameters for one wave: item sequence, timing, spawn point, speed and
 * random spread. GetRandomLaunchVelocity picks a random tilt and turns it into a velocity through
 * GetLaunchVelocity. In the editor, the same math draws the four extreme arcs when the object is
 * selected.
 */
using System;
using UnityEngine;

public class LaunchSettings : MonoBehaviour
{
    [Tooltip("Delay before launching the first item")]
    [SerializeField]
    public float preDelay = 0f;

    [Tooltip("Time between items")]
    [SerializeField]
    public float period = 0.5f;

    [SerializeField]
    private Vector3 launchPositionOffset;

    [SerializeField]
    private float launchSpeed = 20f;

    [SerializeField]
    private float maxRandomSpreadAngleAlongX = 10f;

    [SerializeField]
    private float maxRandomSpreadAngleAlongZ = 0f;

    [Tooltip("Items to launch: S=item, C=ticket")]
    [SerializeField]
    private string itemTypes = "SSS";

    public SlowpokeItem.Type[] GetItems()
    {
        return ParseItemTypes(itemTypes);
    }

    void OnDrawGizmosSelected()
    {
        Vector3 launchPosition = GetLaunchPosition();

        Gizmos.color = new Color(1.0f, 0.25f, 0.125f, 1.0f);

        // Each arc holds one angle at its positive or negative limit and the other at zero,
        // outlining the spread.
        DrawTrajectory(launchPosition, GetLaunchVelocity(maxRandomSpreadAngleAlongX, 0f));
        DrawTrajectory(launchPosition, GetLaunchVelocity(-maxRandomSpreadAngleAlongX, 0f));
        DrawTrajectory(launchPosition, GetLaunchVelocity(0f, maxRandomSpreadAngleAlongZ));
        DrawTrajectory(launchPosition, GetLaunchVelocity(0f, -maxRandomSpreadAngleAlongZ));
    }

    public Vector3 GetLaunchPosition()
    {
        return transform.position + transform.TransformDirection(launchPositionOffset);
    }

    public Vector3 GetRandomLaunchVelocity()
    {
        float spreadAngleAlongX = UnityEngine.Random.Range(-maxRandomSpreadAngleAlongX, maxRandomSpreadAngleAlongX);
        float spreadAngleAlongZ = UnityEngine.Random.Range(-maxRandomSpreadAngleAlongZ, maxRandomSpreadAngleAlongZ);

        Vector2 randomSpread = new Vector2(spreadAngleAlongX, spreadAngleAlongZ);

        // Each angle is multiplied by its own fraction of the limit, with the two fractions
        // clamped to length 1, which pulls picks toward the centre. With limits 10 and 0, a pick
        // of 5 becomes 5 × 0.5 = 2.5. With limits 10 and 10, picks of 10 and 10 give fractions
        // clamped to about 0.707, so about 7.07 each.
        Vector2 filter = Vector2.zero;
        if (maxRandomSpreadAngleAlongX != 0)
            filter.x = Mathf.Abs(randomSpread.x) / maxRandomSpreadAngleAlongX;
        if (maxRandomSpreadAngleAlongZ != 0)
            filter.y = Mathf.Abs(randomSpread.y) / maxRandomSpreadAngleAlongZ;

        Vector2 clampedFilter = Vector2.ClampMagnitude(filter, 1f);

        randomSpread.x = randomSpread.x * clampedFilter.x;
        randomSpread.y = randomSpread.y * clampedFilter.y;

        return GetLaunchVelocity(randomSpread.x, randomSpread.y);
    }

    public Vector3 GetLaunchVelocity(float spreadAngleAlongX, float spreadAngleAlongZ)
    {
        // The X angle tilts transform.up about the forward axis, then the Z angle tilts the result
        // about the right axis. Zero for both launches straight along up at launchSpeed.
        Vector3 direction = Quaternion.AngleAxis(spreadAngleAlongX, transform.forward) * transform.up;
        direction = Quaternion.AngleAxis(spreadAngleAlongZ, transform.right) * direction;

        return direction.normalized * launchSpeed;
    }

    /// <summary>
    /// Steps the arc with Euler integration at 0.01 s for at most 500 steps (5 s), drawing every
    /// other segment so the arc looks dashed, until it drops below world height 0. With drag 0 the
    /// damping factor is 1.
    /// </summary>
    private void DrawTrajectory(Vector3 launchPosition, Vector3 launchVelocity)
    {
        Vector3 position = launchPosition;
        Vector3 velocity = launchVelocity;

        Vector3 gravity = Physics.gravity;
        float drag = 0f;
        float dt = 0.01f;

        int frames = 500;

        for (int i = 0; i < frames; ++i)
        {
            velocity += gravity * dt;
            velocity *= 1f - dt * drag;

            var newPosition = position + velocity * dt;

            if (i % 2 == 0)
            {
                Gizmos.DrawLine(position, newPosition);
            }

            position = newPosition;

            if (position.y < 0f)
            {
                break;
            }
        }
    }

    private static SlowpokeItem.Type[] ParseItemTypes(string items)
    {
        SlowpokeItem.Type[] types = new SlowpokeItem.Type[items.Length];

        for (int i = 0; i < items.Length; i++)
        {
            types[i] = ParseItemType(items[i]);
        }

        return types;
    }

    private static SlowpokeItem.Type ParseItemType(char c)
    {
        // Matching is case-sensitive; any other character logs a warning and launches as Standard.
        switch (c)
        {
            case 'S': return SlowpokeItem.Type.Standard;
            case 'C': return SlowpokeItem.Type.Currency;
            case 'T': return SlowpokeItem.Type.AddTime;
            case 'F': return SlowpokeItem.Type.Fragment1;
            default:
                Debug.LogWarning("Unknown item type: " + c);
                return SlowpokeItem.Type.Standard;
        }
    }
}
