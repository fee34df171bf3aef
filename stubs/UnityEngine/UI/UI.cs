// Stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems): held values only, nothing is
// laid out or drawn; Text.text holds its text.
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>UI components live on a RectTransform: adding one swaps the object's Transform for it.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultMaterial;

        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] Material m_Material;

        static Graphic()
        {
            Engine.ResetEvent += () => defaultMaterial = null;
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The material set on this graphic, or else the shared default UI material.</summary>
        public Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (defaultMaterial == null)
                {
                    defaultMaterial = new Material(Shader.Find("UI/Default"));
                    defaultMaterial.name = "Default UI Material";
                }
                return defaultMaterial;
            }
            set { m_Material = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;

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

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
    }
}
