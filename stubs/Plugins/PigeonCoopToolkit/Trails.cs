// Stand-in for PigeonCoopToolkit's trail package (Better Trails): the trail point and trail renderer bases.
// No trail is drawn here, so a renderer holds no points.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    /// <summary>
    /// One point of a trail; subclasses move it in Update.
    /// </summary>
    public partial class PCTrailPoint
    {
        public Vector3 Position;

        /// <summary>
        /// Called once a frame with the frame's time; the base point stays where it is.
        /// </summary>
        public virtual void Update(float deltaTime)
        {
        }
    }

    public abstract partial class TrailRenderer_Base : MonoBehaviour
    {
        /// <summary>
        /// Shifts the trail's points by t; the stand-in draws no trail and so has no points to shift.
        /// </summary>
        public void Translate(Vector3 t)
        {
        }
    }
}
