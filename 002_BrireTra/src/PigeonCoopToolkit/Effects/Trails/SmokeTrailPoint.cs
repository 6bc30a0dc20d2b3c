using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    /// <summary>
    /// Trail point that drifts along a random vector over time.
    /// </summary>
    public class SmokeTrailPoint : PCTrailPoint
    {
        public Vector3 RandomVec;

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            // Drift scales with deltaTime: a RandomVec of (0,1,0) moves the point up 1 unit per
            // second.
            Position += RandomVec * deltaTime;
        }
    }
}
