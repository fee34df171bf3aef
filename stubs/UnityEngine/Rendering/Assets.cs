// Stand-in for the Unity engine (Texture, RenderTexture, Cubemap, Sprite, Font, Mesh): held values
// only; no pixels, glyphs or GPU buffers.
namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

    public class Texture : Object
    {
        internal int widthValue, heightValue;

        public int width
        {
            get { return widthValue; }
        }

        public int height
        {
            get { return heightValue; }
        }
    }

    public class RenderTexture : Texture
    {
        readonly int depthValue;
        readonly RenderTextureFormat formatValue;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            widthValue = width;
            heightValue = height;
            depthValue = depth;
            formatValue = format;
        }

        public int depth
        {
            get { return depthValue; }
        }

        public RenderTextureFormat format
        {
            get { return formatValue; }
        }

        public void DiscardContents()
        {
        }

        public void Release()
        {
        }
    }

    public sealed class Cubemap : Texture
    {
        /// <summary>
        /// The texture format and the mip chain flag are dropped here, while Unity's Cubemap keeps
        /// its format and mip count.
        /// </summary>
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain)
        {
            widthValue = width;
            heightValue = width;
        }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Font : Object
    {
    }

    public sealed class Mesh : Object
    {
        Vector3[] verticesValue = new Vector3[0];
        Vector3[] normalsValue = new Vector3[0];
        Vector2[] uvValue = new Vector2[0];
        int[] trianglesValue = new int[0];
        Bounds boundsValue;

        /// <summary>The arrays are copied in and out, as in Unity, so clones never share changes.</summary>
        public Vector3[] vertices
        {
            get { return (Vector3[])verticesValue.Clone(); }
            set { verticesValue = (Vector3[])value.Clone(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])normalsValue.Clone(); }
            set { normalsValue = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])uvValue.Clone(); }
            set { uvValue = (Vector2[])value.Clone(); }
        }

        /// <summary>Assigning triangles recalculates the bounds from the vertices, as Unity does.</summary>
        public int[] triangles
        {
            get { return (int[])trianglesValue.Clone(); }
            set
            {
                // Indices are copied with no check against the vertex count, while Unity rejects
                // triangles that refer to vertices out of range and logs an error.
                trianglesValue = (int[])value.Clone();
                RecalculateBoundsFromVertices();
            }
        }

        public Bounds bounds
        {
            get { return boundsValue; }
            set { boundsValue = value; }
        }

        void RecalculateBoundsFromVertices()
        {
            if (verticesValue.Length == 0)
            {
                boundsValue = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var b = new Bounds(verticesValue[0], Vector3.zero);
            foreach (var v in verticesValue) b.Encapsulate(v);
            boundsValue = b;
        }
    }
}
