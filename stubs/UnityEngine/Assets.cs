// Stand-in for the Unity engine: the asset types (blank: no pixels, sound or meshes) and the render-side components.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Texture : Object
    {
        public virtual int width { get; set; } = 4;
        public virtual int height { get; set; } = 4;
    }

    public partial class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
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
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string name) { return m_Values.ContainsKey(name) || name == "_Color"; }
        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public float GetFloat(string name) { return m_Values.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetInt(string name, int value) { m_Values[name] = (float)value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetColor(string name, Color value) { m_Values[name] = value; }
        public Color GetColor(string name) { return m_Values.TryGetValue(name, out object v) && v is Color c ? c : Color.white; }
        public void SetTexture(string name, Texture value) { m_Values[name] = value; }
        public Texture GetTexture(string name) { return m_Values.TryGetValue(name, out object v) ? v as Texture : null; }
        public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
        public Vector4 GetVector(string name) { return m_Values.TryGetValue(name, out object v) && v is Vector4 c ? c : Vector4.zero; }
    }

    public partial class Font : Object { }

    public partial class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { bytes = System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty); }
        public byte[] bytes { get; internal set; } = new byte[0];
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public partial class AudioClip : Object
    {
        public float length { get; set; }
    }

    public partial class Mesh : Object { }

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
        public static Camera main { get { return FindObjectOfType<Camera>(); } }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public Color backgroundColor { get; set; }
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
    }
}
