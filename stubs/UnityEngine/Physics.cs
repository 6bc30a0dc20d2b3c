// Stand-in for the Unity engine's physics (Ray, RaycastHit, Physics, LayerMask, colliders): nothing to hit here.
namespace UnityEngine
{
    public partial struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }

    public partial struct RaycastHit
    {
        /// <summary>No collider is ever hit here, so a hit has no transform.</summary>
        public Transform transform { get { return null; } }
    }

    /// <summary>No colliders are simulated: every ray misses.</summary>
    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
    }

    public partial struct LayerMask
    {
        // Unity's built-in layers; a project's own layers are set in its editor settings, which are not here.
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The layer's index, or -1 for a name that is no layer.</summary>
        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(s_Names, layerName); }
    }

    public partial class BoxCollider : Collider { }

    public partial class Collider2D : Behaviour { }

    public partial class BoxCollider2D : Collider2D { }
}
