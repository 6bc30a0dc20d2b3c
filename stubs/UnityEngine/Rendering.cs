// Stand-in for the Unity engine's render side (renderers, TextMesh, Gizmos, Matrix4x4, the camera's projection):
// nothing is drawn; the camera's point conversions are real (a full-screen camera on Screen.width x height).
namespace UnityEngine
{
    public partial class Renderer
    {
        /// <summary>
        /// Always one element, the renderer's single material; Unity's materials returns a copy of
        /// every material on the renderer.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SkinnedMeshRenderer : Renderer { }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public partial class MeshFilter : Component
    {
        Mesh m_Mesh;
        /// <summary>
        /// An empty Mesh made on first read and kept; Unity instead gives a copy of the filter's
        /// shared mesh.
        /// </summary>
        public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } }
    }

    public partial class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
    }

    public partial struct CharacterInfo
    {
        public int advance { get; set; }
        public int glyphHeight { get; set; }
    }

    /// <summary>No glyphs are rendered: a font has no character info, and callers use their own sizes.</summary>
    public partial class Font
    {
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style) { info = default(CharacterInfo); return false; }
        /// <summary>
        /// Loads no system font and ignores the size, so the font carries only the name; Unity
        /// builds the font from the named system font.
        /// </summary>
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font { name = fontname }; }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    /// <summary>A 4x4 matrix as Unity's (mRC: row R, column C).</summary>
    public partial struct Matrix4x4
    {
        public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

        public static Matrix4x4 identity { get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; } }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 x = q * new Vector3(s.x, 0f, 0f), y = q * new Vector3(0f, s.y, 0f), z = q * new Vector3(0f, 0f, s.z);
            return new Matrix4x4
            {
                m00 = x.x, m10 = x.y, m20 = x.z,
                m01 = y.x, m11 = y.y, m21 = y.z,
                m02 = z.x, m12 = z.y, m22 = z.z,
                m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1f
            };
        }
    }

    public partial class Transform
    {
        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                // The world placement as one TRS (exact unless a parent's scale is skewed by a rotation below it).
                return Matrix4x4.TRS(position, rotation, lossyScale);
            }
        }
    }

    public partial class Camera
    {
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>
        /// The screen's ratio, fixed at 1280/720 by the Screen stub; Unity's camera.aspect also
        /// follows the camera's viewport rect and may be set.
        /// </summary>
        static float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Half the height and width of the (perspective) view at the given distance in front of the camera.</summary>
        Vector2 HalfExtent(float distance)
        {
            float h = distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtent(local.z);
            if (half.x == 0f || half.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtent(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }
}
