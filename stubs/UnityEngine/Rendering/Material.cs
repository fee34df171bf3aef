// Stand-in for the Unity engine (Material, MaterialPropertyBlock, Shader): held values only.
// Properties are kept by id so a get returns what was set; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> propertyIds = new Dictionary<string, int>();

        internal Shader()
        {
        }

        /// <summary>The shader of that name (one instance per name).</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                shaders[name] = shader;
            }
            return shader;
        }

        /// <summary>A stable id for the property name, the same for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!propertyIds.TryGetValue(name, out id))
            {
                id = propertyIds.Count + 1;
                propertyIds[name] = id;
            }
            return id;
        }
    }

    public class Material : Object
    {
        /// <summary>Property values and keywords; a copy made by Instantiate takes its own on its first use.</summary>
        sealed class Store
        {
            public Material owner;
            public readonly Dictionary<int, object> values = new Dictionary<int, object>();
            public readonly HashSet<string> keywords = new HashSet<string>();
            public Shader shader;
            public int renderQueue = -1;

            public Store CopyFor(Material newOwner)
            {
                var copy = new Store { owner = newOwner, shader = shader, renderQueue = renderQueue };
                foreach (var pair in values) copy.values[pair.Key] = pair.Value;
                copy.keywords.UnionWith(keywords);
                return copy;
            }
        }

        Store store;

        public Material(Shader shader)
        {
            store = new Store { owner = this, shader = shader };
            name = shader == null ? "" : shader.name;
        }

        public Material(Material source)
        {
            store = source.Own().CopyFor(this);
            name = source.name;
        }

        /// <summary>Instantiate copies the object member by member and then renames it: the copy detaches its store here.</summary>
        public override string name
        {
            get { return base.name; }
            set
            {
                Own();
                base.name = value;
            }
        }

        Store Own()
        {
            if (!ReferenceEquals(store.owner, this)) store = store.CopyFor(this);
            return store;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>-1 (the default) means the shader's queue, which here is Geometry (2000).</summary>
        public int renderQueue
        {
            get { return Own().renderQueue < 0 ? 2000 : Own().renderQueue; }
            set { Own().renderQueue = value; }
        }

        /// <summary>Shaders carry no property list here: a property exists once it has been set.</summary>
        public bool HasProperty(string name)
        {
            return Own().values.ContainsKey(Shader.PropertyToID(name));
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(Shader.PropertyToID(name), value);
        }

        public void SetFloat(int nameID, float value)
        {
            Own().values[nameID] = value;
        }

        public float GetFloat(int nameID)
        {
            object value;
            return Own().values.TryGetValue(nameID, out value) && value is float ? (float)value : 0f;
        }

        internal void SetColor(string name, Color value)
        {
            SetVector(name, value);
        }

        internal Color GetColor(string name)
        {
            object value;
            return Own().values.TryGetValue(Shader.PropertyToID(name), out value) && value is Vector4 ? (Color)(Vector4)value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetVector(string name, Vector4 value)
        {
            Own().values[Shader.PropertyToID(name)] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            Own().values[Shader.PropertyToID(name)] = value;
        }

        internal Texture GetTexture(string name)
        {
            object value;
            return Own().values.TryGetValue(Shader.PropertyToID(name), out value) ? value as Texture : null;
        }

        /// <summary>Kept, as in Unity, in the "name_ST" vector: scale in x,y and offset in z,w.</summary>
        public void SetTextureOffset(string name, Vector2 value)
        {
            object old;
            var st = Own().values.TryGetValue(Shader.PropertyToID(name + "_ST"), out old) && old is Vector4 ? (Vector4)old : new Vector4(1f, 1f, 0f, 0f);
            st.z = value.x;
            st.w = value.y;
            Own().values[Shader.PropertyToID(name + "_ST")] = st;
        }

        public void EnableKeyword(string keyword)
        {
            Own().keywords.Add(keyword);
        }

        /// <summary>Nothing is drawn; the pass is accepted when the material has a shader.</summary>
        public bool SetPass(int pass)
        {
            return Own().shader != null && pass == 0;
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void SetFloat(string name, float value)
        {
            values[Shader.PropertyToID(name)] = value;
        }

        internal void CopyTo(MaterialPropertyBlock target)
        {
            target.values.Clear();
            foreach (var pair in values) target.values[pair.Key] = pair.Value;
        }
    }
}
