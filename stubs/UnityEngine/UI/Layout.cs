// Stand-in for Unity's UI layout and effect components (GridLayoutGroup, ContentSizeFitter, Shadow, Outline,
// Mask): they keep their settings; nothing is laid out or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
    }

    public partial class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { PreferredSize = 2 }

        public FitMode verticalFit { get; set; }
    }

    public partial class Shadow : UIBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;
    }

    public partial class Outline : Shadow { }

    public partial class Mask : UIBehaviour { }
}
