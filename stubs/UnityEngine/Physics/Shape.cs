// Stand-in for the Unity engine's physics geometry: world-space spheres, capsules (swept spheres) and
// oriented boxes, with their overlap tests (normal, depth, contact point) and exact ray tests.
using System;

namespace UnityEngine
{
    internal struct Shape
    {
        public bool box;
        public Vector3 a, b;        // segment of a capsule (a == b for a sphere); a is the centre of a box
        public float radius;
        public Vector3 ax, ay, az;  // unit axes of a box
        public Vector3 half;        // half extents of a box
        public Bounds bounds;

        public static Shape Capsule(Vector3 a, Vector3 b, float radius)
        {
            var s = new Shape { a = a, b = b, radius = radius };
            var r = new Vector3(radius, radius, radius);
            s.bounds = new Bounds(a, Vector3.zero);
            s.bounds.SetMinMax(Min(a, b) - r, Max(a, b) + r);
            return s;
        }

        public static Shape Box(Vector3 center, Quaternion rotation, Vector3 half)
        {
            var s = new Shape { box = true, a = center, half = half };
            s.ax = rotation * Vector3.right;
            s.ay = rotation * Vector3.up;
            s.az = rotation * Vector3.forward;
            var e = new Vector3(
                Math.Abs(s.ax.x) * half.x + Math.Abs(s.ay.x) * half.y + Math.Abs(s.az.x) * half.z,
                Math.Abs(s.ax.y) * half.x + Math.Abs(s.ay.y) * half.y + Math.Abs(s.az.y) * half.z,
                Math.Abs(s.ax.z) * half.x + Math.Abs(s.ay.z) * half.y + Math.Abs(s.az.z) * half.z);
            s.bounds = new Bounds(center, e * 2f);
            return s;
        }

        static Vector3 Min(Vector3 p, Vector3 q)
        {
            return new Vector3(Math.Min(p.x, q.x), Math.Min(p.y, q.y), Math.Min(p.z, q.z));
        }

        static Vector3 Max(Vector3 p, Vector3 q)
        {
            return new Vector3(Math.Max(p.x, q.x), Math.Max(p.y, q.y), Math.Max(p.z, q.z));
        }

        Vector3 ToLocal(Vector3 p)
        {
            var d = p - a;
            return new Vector3(Vector3.Dot(d, ax), Vector3.Dot(d, ay), Vector3.Dot(d, az));
        }

        Vector3 ToWorld(Vector3 p)
        {
            return a + ax * p.x + ay * p.y + az * p.z;
        }

        /// <summary>Signed distance from a point to the box (negative inside), the outward normal there and the nearest surface point.</summary>
        float BoxDistance(Vector3 p, out Vector3 normal, out Vector3 surface)
        {
            var l = ToLocal(p);
            var q = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
            var d = l - q;
            float dist = d.magnitude;
            if (dist > 1e-7f)
            {
                normal = (ax * d.x + ay * d.y + az * d.z) / dist;
                surface = ToWorld(q);
                return dist;
            }
            float mx = half.x - Math.Abs(l.x), my = half.y - Math.Abs(l.y), mz = half.z - Math.Abs(l.z);
            float sx = l.x < 0f ? -1f : 1f, sy = l.y < 0f ? -1f : 1f, sz = l.z < 0f ? -1f : 1f;
            if (mx <= my && mx <= mz)
            {
                normal = ax * sx;
                surface = ToWorld(new Vector3(sx * half.x, l.y, l.z));
                return -mx;
            }
            if (my <= mz)
            {
                normal = ay * sy;
                surface = ToWorld(new Vector3(l.x, sy * half.y, l.z));
                return -my;
            }
            normal = az * sz;
            surface = ToWorld(new Vector3(l.x, l.y, sz * half.z));
            return -mz;
        }

        internal Vector3 ClosestPoint(Vector3 p)
        {
            if (!box) return ClosestOnSegment(p, a, b);
            var l = ToLocal(p);
            return ToWorld(new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z)));
        }

        static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            var ab = b - a;
            float len = ab.sqrMagnitude;
            if (len < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        /// <summary>Contact of shape s against shape o: normal points from o towards s, depth is the
        /// penetration (negative when apart), point lies on o's surface.</summary>
        public static void Contact(Shape s, Shape o, out Vector3 normal, out float depth, out Vector3 point)
        {
            if (!s.box && !o.box)
            {
                Vector3 c1, c2;
                ClosestSegments(s.a, s.b, o.a, o.b, out c1, out c2);
                var d = c1 - c2;
                float dist = d.magnitude;
                normal = dist > 1e-6f ? d / dist : Fallback(s.bounds.center - o.bounds.center);
                depth = s.radius + o.radius - dist;
                point = c2 + normal * o.radius;
            }
            else if (!s.box)
            {
                SegmentAgainstBox(s, o, out normal, out depth, out point);
            }
            else if (!o.box)
            {
                SegmentAgainstBox(o, s, out normal, out depth, out point);
                normal = -normal;
                point += normal * depth;
            }
            else
            {
                BoxAgainstBox(s, o, out normal, out depth, out point);
            }
        }

        static Vector3 Fallback(Vector3 d)
        {
            return d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;
        }

        // Deepest point of the capsule's segment against the box: the signed distance is convex along the segment.
        static void SegmentAgainstBox(Shape c, Shape box, out Vector3 normal, out float depth, out Vector3 point)
        {
            float lo = 0f, hi = 1f;
            var seg = c.b - c.a;
            if (seg.sqrMagnitude > 1e-12f)
            {
                Vector3 n, q;
                const float g = 0.618034f;
                for (int i = 0; i < 48; i++)
                {
                    float t1 = hi - (hi - lo) * g, t2 = lo + (hi - lo) * g;
                    if (box.BoxDistance(c.a + seg * t1, out n, out q) <= box.BoxDistance(c.a + seg * t2, out n, out q)) hi = t2;
                    else lo = t1;
                }
            }
            float dist = box.BoxDistance(c.a + seg * ((lo + hi) * 0.5f), out normal, out point);
            depth = c.radius - dist;
        }

        // Separating axis test between two oriented boxes; the axis of least overlap gives the normal.
        static void BoxAgainstBox(Shape s, Shape o, out Vector3 normal, out float depth, out Vector3 point)
        {
            var axesS = new[] { s.ax, s.ay, s.az };
            var axesO = new[] { o.ax, o.ay, o.az };
            var t = o.a - s.a;
            float best = float.MaxValue;
            normal = Vector3.up;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l;
                if (i < 3) l = axesS[i];
                else if (i < 6) l = axesO[i - 3];
                else
                {
                    l = Vector3.Cross(axesS[(i - 6) / 3], axesO[(i - 6) % 3]);
                    if (l.sqrMagnitude < 1e-8f) continue;
                    l = l.normalized;
                }
                float rs = s.half.x * Math.Abs(Vector3.Dot(s.ax, l)) + s.half.y * Math.Abs(Vector3.Dot(s.ay, l)) + s.half.z * Math.Abs(Vector3.Dot(s.az, l));
                float ro = o.half.x * Math.Abs(Vector3.Dot(o.ax, l)) + o.half.y * Math.Abs(Vector3.Dot(o.ay, l)) + o.half.z * Math.Abs(Vector3.Dot(o.az, l));
                float proj = Vector3.Dot(t, l);
                float overlap = rs + ro - Math.Abs(proj);
                // Edge axes must be clearly better than a face axis to be chosen.
                if (overlap < (i < 6 ? best : best - 1e-4f))
                {
                    best = overlap;
                    normal = proj > 0f ? -l : l;
                }
            }
            depth = best;
            var onO = o.ClosestPoint(s.a);
            point = (onO + s.ClosestPoint(onO)) * 0.5f;
        }

        static void ClosestSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            const float eps = 1e-10f;
            if (a <= eps && e <= eps)
            {
                s = t = 0f;
            }
            else if (a <= eps)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denom = a * e - b * b;
                    s = denom > eps ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        /// <summary>Where a ray (unit direction) enters the shape; a ray that starts inside does not hit.</summary>
        public bool Raycast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if (box) return RayBox(origin, dir, ref distance, ref normal);
            if ((ClosestOnSegment(origin, a, b) - origin).sqrMagnitude < radius * radius) return false;
            bool hit = RaySphere(origin, dir, a, ref distance, ref normal);
            if ((b - a).sqrMagnitude < 1e-12f) return hit;
            hit |= RaySphere(origin, dir, b, ref distance, ref normal);
            float len = (b - a).magnitude;
            var u = (b - a) / len;
            var m = origin - a;
            var dd = dir - u * Vector3.Dot(dir, u);
            var mm = m - u * Vector3.Dot(m, u);
            float qa = Vector3.Dot(dd, dd);
            if (qa < 1e-12f) return hit;
            float qb = Vector3.Dot(mm, dd), qc = Vector3.Dot(mm, mm) - radius * radius;
            float disc = qb * qb - qa * qc;
            if (disc < 0f) return hit;
            float t = (-qb - (float)Math.Sqrt(disc)) / qa;
            if (t < 0f || t >= distance) return hit;
            float h = Vector3.Dot(m + dir * t, u);
            if (h < 0f || h > len) return hit;
            distance = t;
            normal = (origin + dir * t - (a + u * h)).normalized;
            return true;
        }

        bool RaySphere(Vector3 origin, Vector3 dir, Vector3 center, ref float distance, ref Vector3 normal)
        {
            var m = origin - center;
            float b = Vector3.Dot(m, dir), c = Vector3.Dot(m, m) - radius * radius;
            if (c < 0f || b > 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t >= distance) return false;
            distance = Math.Max(t, 0f);
            normal = (origin + dir * distance - center).normalized;
            return true;
        }

        bool RayBox(Vector3 origin, Vector3 dir, ref float distance, ref Vector3 normal)
        {
            var o = ToLocal(origin);
            var d = new Vector3(Vector3.Dot(dir, ax), Vector3.Dot(dir, ay), Vector3.Dot(dir, az));
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            var axes = new[] { ax, ay, az };
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float hi = i == 0 ? half.x : i == 1 ? half.y : half.z;
                if (Math.Abs(di) < 1e-9f)
                {
                    if (Math.Abs(oi) > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                var n = -axes[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    n = axes[i];
                }
                if (t1 > tmin)
                {
                    tmin = t1;
                    normal = n;
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            distance = tmin;
            return true;
        }
    }
}
