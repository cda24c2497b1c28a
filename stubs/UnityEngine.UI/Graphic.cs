// Plain stand-in for UnityEngine.UI (Unity UI graphics: Graphic, Image, Text), written for this project.
// Nothing is drawn; the values are kept so the game and the host can read them.

namespace UnityEngine.UI {
    public abstract class Graphic : MonoBehaviour {
        private Color m_Color = Color.white;
        private bool m_RaycastTarget = true;

        public Color color {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool raycastTarget {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform {
            get { return transform as RectTransform; }
        }
    }

    public class Image : Graphic {
        private Sprite m_Sprite;
        private float m_FillAmount = 1f;

        public Sprite sprite {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount {
            get { return m_FillAmount; }
            set { m_FillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }

        /// <summary>Sizes the rect to the sprite's rect (64 x 64 for a placeholder sprite).</summary>
        public void SetNativeSize() {
            RectTransform rt = rectTransform;
            if (m_Sprite == null || rt == null) return;
            Rect r = m_Sprite.rect;
            if (r.width > 0f && r.height > 0f) rt.sizeDelta = new Vector2(r.width, r.height);
        }
    }

    public class Text : Graphic {
        private string m_Text = string.Empty;

        public string text {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
