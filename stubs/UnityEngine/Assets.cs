// Stand-in for the Unity engine: the asset types (blank: no pixels, sound or meshes) and the render-side components.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Texture : Object
    {
        public virtual int width { get; set; } = 4;
        public virtual int height { get; set; } = 4;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>No pixels: the texture keeps the image bytes it was given and reads its size from a PNG header.</summary>
    public partial class Texture2D : Texture
    {
        byte[] m_Image;

        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height) { }

        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            m_Image = data;
            // PNG: an 8-byte signature, then the IHDR chunk with the big-endian width and height.
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return true;
        }
        public byte[] EncodeToJPG() { return m_Image ?? new byte[0]; }
        public void LoadRawTextureData(byte[] data) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public partial class Sprite : Object
    {
        Texture2D m_Texture;
        /// <summary>A blank sprite has a blank texture of its rect's size.</summary>
        public Texture2D texture
        {
            get { return m_Texture ?? (m_Texture = new Texture2D((int)rect.width, (int)rect.height) { name = name }); }
            set { m_Texture = value; }
        }
        public Rect rect { get; set; }
        public Rect textureRect { get { return rect; } }
        /// <summary>The texture coordinates of the sprite's four corners.</summary>
        public Vector2[] uv
        {
            get
            {
                float w = texture.width == 0 ? 1f : texture.width, h = texture.height == 0 ? 1f : texture.height;
                return new[]
                {
                    new Vector2(rect.xMin / w, rect.yMax / h), new Vector2(rect.xMax / w, rect.yMax / h),
                    new Vector2(rect.xMin / w, rect.yMin / h), new Vector2(rect.xMax / w, rect.yMin / h)
                };
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? string.Empty : texture.name };
        }
    }

    public partial class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    /// <summary>A material keeps the values set on it, so tweens and fades can be read back.</summary>
    public partial class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value; }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public float GetFloat(string name) { return m_Values.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetColor(string name, Color value) { m_Values[name] = value; }
        public Color GetColor(string name) { return m_Values.TryGetValue(name, out object v) && v is Color c ? c : Color.white; }
        public void SetTexture(string name, Texture value) { m_Values[name] = value; }
        public Texture GetTexture(string name) { return m_Values.TryGetValue(name, out object v) ? v as Texture : null; }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public void SetTextureOffset(string name, Vector2 value) { m_Values[name + "/offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return m_Values.TryGetValue(name + "/offset", out object v) && v is Vector2 o ? o : Vector2.zero; }
        public void SetTextureScale(string name, Vector2 value) { m_Values[name + "/scale"] = value; }
        public Vector2 GetTextureScale(string name) { return m_Values.TryGetValue(name + "/scale", out object v) && v is Vector2 o ? o : Vector2.one; }
    }

    public partial class Font : Object { }

    public partial class TextAsset : Object
    {
        public TextAsset() { }
        public byte[] bytes { get; internal set; } = new byte[0];
        /// <summary>The bytes as text, as Unity decodes them.</summary>
        public override string ToString() { return Decode(bytes); }

        /// <summary>The bytes as UTF-8 (or the encoding a byte-order mark names; the mark is left out).</summary>
        internal static string Decode(byte[] data)
        {
            using (var reader = new System.IO.StreamReader(new System.IO.MemoryStream(data), System.Text.Encoding.UTF8, true))
                return reader.ReadToEnd();
        }
    }

    public partial class AudioClip : Object
    {
        public float length { get; set; }
    }

    public partial class Mesh : Object
    {
        Vector2[] m_Uv = new Vector2[0];
        /// <summary>A copy of the texture coordinates, as in Unity (assign the edited array back).</summary>
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
    }

    public partial class Renderer : Component
    {
        Material m_Material;
        public bool enabled { get; set; } = true;
        public Material material { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public int sortingOrder { get; set; }
    }

    public partial class Camera : Behaviour
    {
        /// <summary>The camera of the object named "Main Camera" (Unity's MainCamera tag; no tags here), else the first one.</summary>
        public static Camera main
        {
            get
            {
                Object[] cameras = FindObjectsOfType(typeof(Camera));
                foreach (Object c in cameras)
                    if (c.name == "Main Camera") return (Camera)c;
                return cameras.Length > 0 ? (Camera)cameras[0] : null;
            }
        }
        public float fieldOfView { get; set; } = 60f;
    }
}
