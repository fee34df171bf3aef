// Stand-in for the Unity engine (UnityEngine.RectTransform): a Transform with a layout rectangle
// worked out from its anchors, pivot and size against the parent's rectangle. Nothing is drawn.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        /// <summary>The rectangle in local space: its size stretches with the parent between the anchors, plus sizeDelta; the pivot sits at the origin.</summary>
        public Rect rect
        {
            get
            {
                var size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>The pivot's position relative to the anchor reference point, with localPosition.z.</summary>
        public Vector3 anchoredPosition3D
        {
            get
            {
                var reference = AnchorReference();
                return new Vector3(localPosition.x - reference.x, localPosition.y - reference.y, localPosition.z);
            }
            set
            {
                var reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, value.z);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var p = ParentRect();
            if (axis == Axis.Horizontal) m_SizeDelta.x = size - p.width * (m_AnchorMax.x - m_AnchorMin.x);
            else m_SizeDelta.y = size - p.height * (m_AnchorMax.y - m_AnchorMin.y);
        }

        Vector2 Size()
        {
            var p = ParentRect();
            return new Vector2(p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        /// <summary>Point in the parent's space the anchored position counts from.</summary>
        Vector2 AnchorReference()
        {
            var p = ParentRect();
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(p.x + p.width * ax, p.y + p.height * ay);
        }

        Rect ParentRect()
        {
            var parentRect = parent as RectTransform;
            return parentRect == null ? new Rect(0f, 0f, 0f, 0f) : parentRect.rect;
        }
    }
}
