// Stand-in for the DebugExtension asset (debug shapes drawn in the scene view): draws nothing.
using UnityEngine;

public static class DebugExtension
{
    public static void DrawLocalCube(Transform transform, Vector3 size, Color color)
    {
    }

    public static void DrawArrow(Vector3 position, Vector3 direction, Color color)
    {
    }

    public static void DrawPoint(Vector3 position, float scale)
    {
    }
}
