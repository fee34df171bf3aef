// Stand-in for the Unity engine (UnityEngine.Physics, RaycastHit, Collision, ContactPoint): raycasts
// and the fixed-step simulation with trigger/collision messages and a plain push-out contact response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;
        Vector3 m_Point, m_Normal;
        float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Vector3 point
        {
            get { return m_Point; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
        }

        public float distance
        {
            get { return m_Distance; }
        }

        /// <summary>The transform of the Rigidbody the collider belongs to, or of the collider itself.</summary>
        public Transform transform
        {
            get
            {
                if (m_Collider == null) return null;
                var body = m_Collider.attachedBody;
                return body != null ? body.transform : m_Collider.transform;
            }
        }

        /// <summary>Texture coordinate of the hit: there are no meshes here, so always zero.</summary>
        public Vector2 textureCoord
        {
            get { return Vector2.zero; }
        }
    }

    public struct ContactPoint
    {
        Vector3 m_Point, m_Normal;
        Collider m_This, m_Other;

        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            m_Point = point;
            m_Normal = normal;
            m_This = thisCollider;
            m_Other = otherCollider;
        }

        public Vector3 point
        {
            get { return m_Point; }
        }

        /// <summary>Points from the other collider towards this one.</summary>
        public Vector3 normal
        {
            get { return m_Normal; }
        }

        public Collider thisCollider
        {
            get { return m_This; }
        }

        public Collider otherCollider
        {
            get { return m_Other; }
        }
    }

    public class Collision
    {
        readonly Collider other;
        readonly Vector3 relative;
        readonly ContactPoint[] points;

        internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            this.other = other;
            relative = relativeVelocity;
            points = contacts;
        }

        /// <summary>Velocity of the other body relative to this one.</summary>
        public Vector3 relativeVelocity
        {
            get { return relative; }
        }

        public ContactPoint[] contacts
        {
            get { return points; }
        }

        public Collider collider
        {
            get { return other; }
        }

        public GameObject gameObject
        {
            get { return other != null ? other.gameObject : null; }
        }

        public Rigidbody rigidbody
        {
            get { return other != null ? other.attachedBody : null; }
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();

        public static Vector3 gravity { get; set; }
        public static float defaultContactOffset { get; set; }
        public static int defaultSolverIterations { get; set; }

        class Pair
        {
            public Collider a, b;
            public Rigidbody bodyA, bodyB;
            public bool trigger;
            public Vector3 normal, point, velocityA, velocityB;
            public float depth;
        }

        static Physics()
        {
            Defaults();
            Engine.FixedStep += Step;
            Engine.ResetEvent += () =>
            {
                colliders.Clear();
                bodies.Clear();
                pairs.Clear();
                Defaults();
            };
        }

        static void Defaults()
        {
            gravity = new Vector3(0f, -9.81f, 0f);
            defaultContactOffset = 0.01f;
            defaultSolverIterations = 6;
        }

        internal static void Register(Collider c)
        {
            if (!colliders.Contains(c)) colliders.Add(c);
        }

        internal static void Unregister(Collider c)
        {
            colliders.Remove(c);
        }

        internal static void Register(Rigidbody body)
        {
            if (!bodies.Contains(body)) bodies.Add(body);
        }

        internal static void Unregister(Rigidbody body)
        {
            bodies.Remove(body);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(ray, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        /// <summary>Fills results with the hits (nearest first) and returns how many were stored.</summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // Cast sorts the hits nearest first, so this stub hands back an ordered array, whereas
            // Unity's RaycastNonAlloc promises no order for its results.
            var hits = Cast(ray, maxDistance, layerMask);
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return hits;
            foreach (var c in colliders)
            {
                if (!c.live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float distance;
                Vector3 normal;
                if (c.WorldShape().Raycast(ray.origin, ray.direction, out distance, out normal) && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit(c, ray.GetPoint(distance), normal, distance));
                }
            }
            hits.Sort((p, q) => p.distance.CompareTo(q.distance));
            return hits;
        }

        static long Key(Collider a, Collider b)
        {
            return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
        }

        /// <summary>One physics step: move the bodies, find touching pairs, push bodies apart, send the messages.</summary>
        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in bodies.ToArray())
            {
                if (!body.destroyed) body.Integrate(dt);
            }

            var live = colliders.Where(c => c.live).ToList();
            var shapes = live.Select(c => c.WorldShape()).ToList();
            var owners = live.Select(c => c.attachedBody).ToList();
            var found = new Dictionary<long, Pair>();
            float offset = Math.Max(defaultContactOffset, 0f);
            for (int i = 0; i < live.Count; i++)
            {
                if (owners[i] == null) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    // Pairs are filtered only by body, kinematic and trigger flags. Object layers
                    // and Unity's layer collision matrix play no part here, so objects on layers
                    // that Unity keeps apart still touch and get messages.
                    if (j == i || owners[j] == owners[i] || (owners[j] != null && j < i)) continue;
                    bool trigger = live[i].isTrigger || live[j].isTrigger;
                    if (!trigger && !owners[i].dynamic && (owners[j] == null || !owners[j].dynamic)) continue;
                    // Order each pair by instance id so that it keeps its key and orientation from step to step.
                    int ia = i, ib = j;
                    if (live[i].GetInstanceID() > live[j].GetInstanceID())
                    {
                        ia = j;
                        ib = i;
                    }
                    var boundsA = shapes[ia].bounds;
                    boundsA.extents += Vector3.one * offset;
                    if (!boundsA.Intersects(shapes[ib].bounds)) continue;
                    Vector3 normal, point;
                    float depth;
                    Shape.Contact(shapes[ia], shapes[ib], out normal, out depth, out point);
                    if (trigger ? depth <= 0f : depth <= -offset) continue;
                    var pair = new Pair
                    {
                        a = live[ia], b = live[ib], bodyA = owners[ia], bodyB = owners[ib], trigger = trigger,
                        normal = normal, depth = depth, point = point,
                    };
                    pair.velocityA = pair.bodyA != null ? pair.bodyA.solverVelocity : Vector3.zero;
                    pair.velocityB = pair.bodyB != null ? pair.bodyB.solverVelocity : Vector3.zero;
                    found[Key(pair.a, pair.b)] = pair;
                }
            }

            var contacts = found.Values.Where(p => !p.trigger).ToList();
            for (int i = 0; i < Math.Max(defaultSolverIterations, 1); i++)
            {
                foreach (var pair in contacts) SolveVelocity(pair);
            }
            foreach (var pair in contacts) SolvePosition(pair);
            foreach (var body in bodies.ToArray())
            {
                if (!body.destroyed) body.UpdateSleep(dt);
            }

            var messages = new List<Action>();
            foreach (var entry in pairs)
            {
                Pair now;
                if (found.TryGetValue(entry.Key, out now) && now.trigger == entry.Value.trigger) continue;
                var old = entry.Value;
                if (!old.a.live || !old.b.live)
                {
                    // Like Unity: no exit message when a collider is disabled, deactivated or destroyed.
                    WakeBodies(old);
                    continue;
                }
                messages.Add(() => Notify(old, old.trigger ? "OnTriggerExit" : "OnCollisionExit"));
            }
            foreach (var entry in found)
            {
                Pair before;
                var pair = entry.Value;
                bool stays = pairs.TryGetValue(entry.Key, out before) && before.trigger == pair.trigger;
                if (!stays)
                {
                    messages.Add(() => Notify(pair, pair.trigger ? "OnTriggerEnter" : "OnCollisionEnter"));
                }
                else if (pair.trigger || (pair.bodyA != null && pair.bodyA.awake) || (pair.bodyB != null && pair.bodyB.awake))
                {
                    messages.Add(() => Notify(pair, pair.trigger ? "OnTriggerStay" : "OnCollisionStay"));
                }
            }
            pairs.Clear();
            foreach (var entry in found) pairs[entry.Key] = entry.Value;
            foreach (var send in messages) send();
        }

        static void WakeBodies(Pair pair)
        {
            if (pair.bodyA != null && !pair.bodyA.destroyed) pair.bodyA.Wake();
            if (pair.bodyB != null && !pair.bodyB.destroyed) pair.bodyB.Wake();
        }

        static Rigidbody Dynamic(Rigidbody body)
        {
            return body != null && body.dynamic ? body : null;
        }

        /// <summary>Plain contact response without bounce: remove the approaching velocity along the normal.</summary>
        static void SolveVelocity(Pair pair)
        {
            // Only the linear velocity along the contact normal changes. There is no friction, no
            // bounce from the colliders' PhysicMaterial and no spin from off-centre contacts, all
            // of which Unity applies.
            Rigidbody a = Dynamic(pair.bodyA), b = Dynamic(pair.bodyB);
            float invA = a != null ? 1f / a.mass : 0f, invB = b != null ? 1f / b.mass : 0f;
            if (invA + invB <= 0f || pair.depth <= 0f) return;
            if (a != null && b != null && a.awake != b.awake)
            {
                // A moving body that touches a sleeping one wakes it.
                a.Wake();
                b.Wake();
            }
            var n = pair.normal;
            var va = a != null ? a.solverVelocity : Vector3.zero;
            var vb = b != null ? b.solverVelocity : Vector3.zero;
            float approach = Vector3.Dot(va - vb, n);
            if (approach >= 0f) return;
            float j = -approach / (invA + invB);
            if (a != null) a.solverVelocity = va + n * (j * invA);
            if (b != null) b.solverVelocity = vb - n * (j * invB);
        }

        /// <summary>Push the dynamic bodies out of each other along the normal, shared by inverse mass.</summary>
        static void SolvePosition(Pair pair)
        {
            Rigidbody a = Dynamic(pair.bodyA), b = Dynamic(pair.bodyB);
            float invA = a != null ? 1f / a.mass : 0f, invB = b != null ? 1f / b.mass : 0f;
            if (invA + invB <= 0f || pair.depth <= 0f) return;
            float share = pair.depth / (invA + invB);
            if (a != null) a.transform.position += pair.normal * (share * invA);
            if (b != null) b.transform.position -= pair.normal * (share * invB);
        }

        static void Notify(Pair pair, string message)
        {
            if (pair.trigger)
            {
                Send(pair.a, pair.bodyA, message, pair.b);
                Send(pair.b, pair.bodyB, message, pair.a);
                return;
            }
            // Each Collision carries exactly one contact point, where Unity can report several for
            // the same pair of colliders.
            Send(pair.a, pair.bodyA, message, new Collision(pair.b, pair.velocityB - pair.velocityA,
                new[] { new ContactPoint(pair.point, pair.normal, pair.a, pair.b) }));
            Send(pair.b, pair.bodyB, message, new Collision(pair.a, pair.velocityA - pair.velocityB,
                new[] { new ContactPoint(pair.point, -pair.normal, pair.b, pair.a) }));
        }

        /// <summary>Sends to the collider's object and to its Rigidbody's object when that is another one.
        /// Like Unity, disabled scripts receive physics messages too.</summary>
        static void Send(Collider self, Rigidbody body, string message, object argument)
        {
            if (self.destroyed) return;
            SendTo(self.gameObject, message, argument);
            if (body != null && !body.destroyed && body.gameObject != self.gameObject) SendTo(body.gameObject, message, argument);
        }

        static void SendTo(GameObject go, string message, object argument)
        {
            if (go != null && go.activeInHierarchy) go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }
    }
}
