// Stand-in for the Unity engine (Renderer and its kinds, MeshFilter): held values only, nothing is
// drawn. renderer.material / meshFilter.mesh make a per-object copy on first access, as in Unity.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] int m_SortingOrder;
        /// <summary>The material this renderer made (or was given) through .material; not copied by Instantiate.</summary>
        Material ownMaterial;
        MaterialPropertyBlock propertyBlock;

        /// <summary>A Component with its own switch (not a Behaviour): no messages follow it.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of the first material, made from sharedMaterial on first access.</summary>
        public Material material
        {
            get
            {
                var shared = sharedMaterial;
                if (shared == null) return null;
                if (!ReferenceEquals(shared, ownMaterial))
                {
                    ownMaterial = Instantiate(shared);
                    ownMaterial.name = shared.name + " (Instance)";
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = value;
            }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>World-space box around the drawn geometry (a point at the position when there is none).</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local;
                if (!LocalBounds(out local)) return new Bounds(transform.position, Vector3.zero);
                var m = transform.localToWorldMatrix;
                Vector3 min = local.min, max = local.max;
                var world = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                    world.Encapsulate(m.MultiplyPoint3x4(corner));
                }
                return world;
            }
        }

        internal virtual bool LocalBounds(out Bounds local)
        {
            local = default(Bounds);
            return false;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null)
            {
                propertyBlock = null;
                return;
            }
            if (propertyBlock == null) propertyBlock = new MaterialPropertyBlock();
            properties.CopyTo(propertyBlock);
        }

        /// <summary>Fills dest with the values last set (empty if none).</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (propertyBlock == null) dest.values.Clear();
            else propertyBlock.CopyTo(dest);
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override bool LocalBounds(out Bounds local)
        {
            var filter = GetComponent<MeshFilter>();
            var mesh = filter == null ? null : filter.sharedMesh;
            local = mesh == null ? default(Bounds) : mesh.bounds;
            return mesh != null;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[2];
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;
        [SerializeField] Color m_StartColor = new Color(1f, 1f, 1f, 1f);
        [SerializeField] Color m_EndColor = new Color(1f, 1f, 1f, 1f);

        /// <summary>The point count is art (set on the prefab); here the list grows to take the index.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= m_Positions.Length) System.Array.Resize(ref m_Positions, index + 1);
            m_Positions[index] = position;
        }

        public float startWidth
        {
            get { return m_StartWidth; }
            set { m_StartWidth = value; }
        }

        public float endWidth
        {
            get { return m_EndWidth; }
            set { m_EndWidth = value; }
        }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public Color endColor
        {
            get { return m_EndColor; }
            set { m_EndColor = value; }
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        /// <summary>The mesh this filter made (or was given) through .mesh; not copied by Instantiate.</summary>
        Mesh ownMesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        /// <summary>This filter's own copy of the shared mesh (a new empty mesh if there is none).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = ownMesh = new Mesh();
                }
                else if (!ReferenceEquals(m_Mesh, ownMesh))
                {
                    var copy = Instantiate(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = ownMesh = copy;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                ownMesh = value;
            }
        }
    }
}
