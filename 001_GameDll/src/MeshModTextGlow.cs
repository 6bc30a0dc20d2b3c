using UnityEngine;

namespace GameDll
{
    /// <summary>
    /// Glow for a Text drawn with the TextOutline material: it carries the glow colour, taken from
    /// the text's Outline, that the material draws around the letters.
    /// </summary>
    public class MeshModTextGlow : MonoBehaviour
    {
        public Color m_glowColor = Color.black;     // 发光颜色
    }
}
