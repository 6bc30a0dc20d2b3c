// Stand-in for DOTween (DG.Tweening): the enums the project names, and the ease formulas.
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear, InSine, OutSine, InOutSine, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, OutQuart, InExpo, OutCirc
    }

    public enum LoopType { Restart, Yoyo }

    /// <summary>Only Catmull-Rom is called: the path is a smooth curve through every waypoint.</summary>
    public enum PathType { CatmullRom }

    /// <summary>How a path tween would orient its target; no look-at is set by the callers, so it moves the same in each mode.</summary>
    public enum PathMode { Ignore, Full3D }

    public enum RotateMode
    {
        /// <summary>The shortest way to the end rotation.</summary>
        Fast,
        /// <summary>The Euler angles are tweened as given, so 0 to 360 is one full turn.</summary>
        FastBeyond360
    }

    static class EaseFormulas
    {
        /// <summary>Maps the elapsed share t (0 to 1) of a tween to the share of its value change.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.OutQuad: return t * (2f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: { if (t < 0.5f) return 4f * t * t * t; float u = 2f * t - 2f; return 0.5f * u * u * u + 1f; }
                case Ease.OutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutCirc: { float u = t - 1f; return Mathf.Sqrt(Mathf.Max(0f, 1f - u * u)); }
                default: return t;
            }
        }
    }
}
