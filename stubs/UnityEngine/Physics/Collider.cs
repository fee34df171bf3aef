// Stand-in for the Unity engine (UnityEngine colliders and PhysicMaterial): box, sphere and capsule
// shapes in world space (transform rotation and lossyScale), registered with Physics while active.
using System;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial()
        {
        }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }

    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        [SerializeField] PhysicMaterial m_Material;
        bool materialInstanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        /// <summary>The collider's own copy of its material, made on first use (Unity's instancing).</summary>
        public PhysicMaterial material
        {
            get
            {
                if (!materialInstanced)
                {
                    m_Material = new PhysicMaterial((m_Material != null ? m_Material.name : "Default") + " (Instance)");
                    materialInstanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                materialInstanced = false;
            }
        }

        public Bounds bounds
        {
            // The bounds are computed from the shape even while the collider is disabled or its
            // object is inactive, whereas Unity returns an empty bounding box in those cases.
            get { return WorldShape().bounds; }
        }

        internal abstract Shape WorldShape();

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        internal Rigidbody attachedBody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal bool live
        {
            get { return m_Enabled && !destroyed && gameObject.activeInHierarchy; }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float distance;
            Vector3 normal;
            if (!live || !WorldShape().Raycast(ray.origin, ray.direction, out distance, out normal) || distance > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
            return true;
        }

        internal override void Activated()
        {
            Physics.Register(this);
        }

        internal override void Deactivated()
        {
            Physics.Unregister(this);
        }

        internal override void Destroyed()
        {
            Physics.Unregister(this);
        }

        internal static float MaxAbs(float a, float b)
        {
            return Math.Max(Math.Abs(a), Math.Abs(b));
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Shape WorldShape()
        {
            var s = transform.lossyScale;
            var half = new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), Math.Abs(m_Size.z * s.z)) * 0.5f;
            return Shape.Box(transform.TransformPoint(m_Center), transform.rotation, half);
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Shape WorldShape()
        {
            var s = transform.lossyScale;
            var c = transform.TransformPoint(m_Center);
            return Shape.Capsule(c, c, Math.Abs(m_Radius) * MaxAbs(s.x, MaxAbs(s.y, s.z)));
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        /// <summary>Axis of the capsule in local space: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }

        internal override Shape WorldShape()
        {
            var s = transform.lossyScale;
            float axisScale = m_Direction == 0 ? s.x : m_Direction == 2 ? s.z : s.y;
            float radial = m_Direction == 0 ? MaxAbs(s.y, s.z) : m_Direction == 2 ? MaxAbs(s.x, s.y) : MaxAbs(s.x, s.z);
            float r = Math.Abs(m_Radius) * radial;
            float halfSegment = Math.Max(Math.Abs(m_Height * axisScale) * 0.5f - r, 0f);
            var axis = m_Direction == 0 ? Vector3.right : m_Direction == 2 ? Vector3.forward : Vector3.up;
            var c = transform.TransformPoint(m_Center);
            var dir = transform.rotation * axis;
            return Shape.Capsule(c - dir * halfSegment, c + dir * halfSegment, r);
        }
    }
}
