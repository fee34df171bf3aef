/*
 * Modes for bezier control points and splines, each numbered from zero.
 */
namespace PlaygroundSplines {
    public enum BezierControlPointMode { Aligned, Mirrored, Free }
    public enum SplineMode { Vector3, Transform }
}
