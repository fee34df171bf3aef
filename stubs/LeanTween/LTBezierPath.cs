// Stand-in for the LeanTween plugin (LTBezierPath, LTSpline): paths measured by arc length, so a
// ratio along them moves at even speed.
using System;
using UnityEngine;

/// <summary>Cubic bezier curves, four points each in LeanTween's order: start, end handle, start handle, end.</summary>
public class LTBezierPath
{
    const int Samples = 64;
    readonly Vector3[][] curves;
    readonly float[][] lengths;
    readonly float[] curveLength;

    public float length;

    public LTBezierPath(Vector3[] pts)
    {
        int count = pts.Length / 4;
        curves = new Vector3[count][];
        lengths = new float[count][];
        curveLength = new float[count];
        for (int c = 0; c < count; c++)
        {
            curves[c] = new[] { pts[4 * c], pts[4 * c + 2], pts[4 * c + 1], pts[4 * c + 3] };
            lengths[c] = new float[Samples + 1];
            Vector3 prev = Cubic(curves[c], 0f);
            for (int i = 1; i <= Samples; i++)
            {
                Vector3 p = Cubic(curves[c], (float)i / Samples);
                lengths[c][i] = lengths[c][i - 1] + (p - prev).magnitude;
                prev = p;
            }
            curveLength[c] = lengths[c][Samples];
            length += curveLength[c];
        }
    }

    static Vector3 Cubic(Vector3[] b, float u)
    {
        float v = 1f - u;
        return b[0] * (v * v * v) + b[1] * (3f * v * v * u) + b[2] * (3f * v * u * u) + b[3] * (u * u * u);
    }

    /// <summary>The point at a ratio of the path's length; outside 0..1 the end curves run on.</summary>
    public Vector3 point(float ratio)
    {
        if (curves.Length == 0) return Vector3.zero;
        int last = curves.Length - 1;
        if (ratio < 0f) return Cubic(curves[0], length > 0f && curveLength[0] > 0f ? ratio * length / curveLength[0] : ratio);
        if (ratio > 1f) return Cubic(curves[last], 1f + (length > 0f && curveLength[last] > 0f ? (ratio - 1f) * length / curveLength[last] : ratio - 1f));
        float s = ratio * length;
        int c = 0;
        while (c < last && s > curveLength[c])
        {
            s -= curveLength[c];
            c++;
        }
        return Cubic(curves[c], ArcParameter(lengths[c], s));
    }

    /// <summary>Curve parameter 0..1 at which the measured length reaches s.</summary>
    internal static float ArcParameter(float[] table, float s)
    {
        int n = table.Length - 1;
        if (table[n] <= 0f) return s > 0f ? 1f : 0f;
        int i = Array.BinarySearch(table, s);
        if (i >= 0) return (float)i / n;
        i = ~i;
        if (i <= 0) return 0f;
        if (i > n) return 1f;
        float span = table[i] - table[i - 1];
        float f = span > 0f ? (s - table[i - 1]) / span : 0f;
        return (i - 1 + f) / n;
    }
}

/// <summary>Catmull-Rom spline through pts[1]..pts[n-2]; the first and last points only shape the ends.</summary>
public class LTSpline
{
    /// <summary>Measuring precision: each segment is measured in SUBLINE_COUNT * DISTANCE_COUNT straight steps.</summary>
    public static int DISTANCE_COUNT = 3;
    public static int SUBLINE_COUNT = 20;

    readonly Vector3[] pts;
    readonly float[] table;
    readonly int steps;

    internal LTSpline(Vector3[] path)
    {
        pts = path.Length >= 4 ? path : Pad(path);
        int segments = pts.Length - 3;
        steps = Math.Max(1, SUBLINE_COUNT * DISTANCE_COUNT);
        table = new float[segments * steps + 1];
        Vector3 prev = At(0f);
        for (int i = 1; i < table.Length; i++)
        {
            Vector3 p = At((float)i / steps);
            table[i] = table[i - 1] + (p - prev).magnitude;
            prev = p;
        }
    }

    /// <summary>Short paths get their ends repeated as the steering points.</summary>
    static Vector3[] Pad(Vector3[] path)
    {
        if (path.Length == 0) return new Vector3[4];
        var p = new Vector3[path.Length + 2];
        Array.Copy(path, 0, p, 1, path.Length);
        p[0] = path[0];
        p[p.Length - 1] = path[path.Length - 1];
        return p.Length >= 4 ? p : new[] { p[0], p[1], p[2], p[2] };
    }

    /// <summary>Point at a segment coordinate: the integer part picks the segment.</summary>
    Vector3 At(float x)
    {
        int seg = Mathf.Clamp((int)Math.Floor(x), 0, pts.Length - 4);
        float t = x - seg;
        Vector3 a = pts[seg], b = pts[seg + 1], c = pts[seg + 2], d = pts[seg + 3];
        return 0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * (t * t) + (3f * b - a - 3f * c + d) * (t * t * t));
    }

    internal Vector3 point(float ratio)
    {
        float s = Mathf.Clamp01(ratio) * table[table.Length - 1];
        return At(LTBezierPath.ArcParameter(table, s) * (table.Length - 1) / steps);
    }
}
