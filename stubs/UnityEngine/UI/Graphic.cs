// Stand-in for Unity's UI graphics (UnityEngine.UI Graphic, Image, RawImage, Text): they keep their state;
// nothing is drawn. On a blank placeholder object an image or text gets blank art (a sprite, texture, font).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;
        Material m_Material;

        public virtual Color color { get; set; } = Color.white;
        /// <summary>Without a material of its own a graphic answers the shared default UI material, as in Unity.</summary>
        public virtual Material material
        {
            get { return m_Material ?? (s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" })); }
            set { m_Material = value; }
        }
        public virtual Texture mainTexture { get { return null; } }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public partial class MaskableGraphic : Graphic { }

    public partial class Image : MaskableGraphic, IComponentSetup
    {
        public enum Type { Sliced = 1 }

        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public override Texture mainTexture { get { return sprite == null ? null : sprite.texture; } }

        void IComponentSetup.OnAdded()
        {
            if (gameObject.m_Placeholder && sprite == null) sprite = (Sprite)Engine.MakeBlank(typeof(Sprite), name);
        }
    }

    public partial class RawImage : MaskableGraphic, IComponentSetup
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public override Texture mainTexture { get { return texture; } }

        void IComponentSetup.OnAdded()
        {
            if (gameObject.m_Placeholder && texture == null) texture = (Texture)Engine.MakeBlank(typeof(Texture2D), name);
        }
    }

    public partial class Text : MaskableGraphic, IComponentSetup
    {
        string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        /// <summary>No glyphs are laid out: half the font size for a narrow (ASCII) character, the full size for others.</summary>
        public float preferredWidth { get { return WidthOf(m_Text); } }

        float WidthOf(string text)
        {
            float width = 0f;
            foreach (char c in text) width += c < 0x80 ? fontSize * 0.5f : fontSize;
            return width;
        }

        /// <summary>One line of the font size per line of text; a wrapping text also breaks where a line outgrows its rect's width.</summary>
        public float preferredHeight
        {
            get
            {
                float width = rectTransform.sizeDelta.x, lines = 0f;
                foreach (string line in m_Text.Split('\n'))
                {
                    lines += horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f ? Mathf.Max(1f, Mathf.Ceil(WidthOf(line) / width)) : 1f;
                }
                return lines * fontSize * lineSpacing;
            }
        }

        void IComponentSetup.OnAdded()
        {
            if (gameObject.m_Placeholder && font == null) font = (Font)Engine.MakeBlank(typeof(Font), "Arial");
        }
    }
}
