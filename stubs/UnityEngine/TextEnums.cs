// Stand-in for the Unity engine: the text layout enums shared by UI Text and TextMesh.
namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Overflow = 1 }
    public enum TextAlignment { Left, Center }
}
