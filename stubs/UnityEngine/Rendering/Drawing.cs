// Stand-in for the Unity engine (GL, Graphics, Gizmos, Projector, TextMesh): immediate drawing calls
// are accepted and do nothing; components hold their values.
namespace UnityEngine
{
    public static class GL
    {
        public const int QUADS = 7;

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }

        /// <summary>
        /// Unity's GL draws the vertices sent between Begin and End; in this stub every GL call is
        /// accepted and nothing is drawn.
        /// </summary>
        public static void Begin(int mode)
        {
        }

        public static void Vertex3(float x, float y, float z)
        {
        }

        public static void End()
        {
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Unity copies source into dest, through the material's shader in the other overload; in
        /// this stub both overloads leave dest unchanged.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public static class Gizmos
    {
        static Color colorValue = new Color(1f, 1f, 1f, 1f);
        static Matrix4x4 matrixValue = Matrix4x4.identity;

        static Gizmos()
        {
            Engine.ResetEvent += () =>
            {
                colorValue = new Color(1f, 1f, 1f, 1f);
                matrixValue = Matrix4x4.identity;
            };
        }

        public static Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }

        public static Matrix4x4 matrix
        {
            get { return matrixValue; }
            set { matrixValue = value; }
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class Projector : Behaviour
    {
        [SerializeField] Material m_Material;

        /// <summary>The projector's material itself (no per-object copy, as in Unity).</summary>
        public Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }
    }

    public class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }
    }
}
