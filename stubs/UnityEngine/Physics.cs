// Stand-in for the Unity engine's physics (Ray, RaycastHit, Physics, LayerMask, colliders): no colliders are
// simulated; a ray hits the object under the host's pointer.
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
        internal Transform m_Transform;
        public Transform transform { get { return m_Transform; } }
    }

    /// <summary>
    /// No colliders are simulated: while the host's pointer is over an object (EventSystems.HostPointer.Under), any
    /// ray hits that object, whatever the layer mask (the project's layers are editor settings, not here); with no
    /// object under the pointer every ray misses.
    /// </summary>
    public static partial class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, -1); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            GameObject under = EventSystems.HostPointer.Under;
            hitInfo = new RaycastHit { m_Transform = under != null && under.activeInHierarchy ? under.transform : null };
            return hitInfo.m_Transform != null;
        }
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
