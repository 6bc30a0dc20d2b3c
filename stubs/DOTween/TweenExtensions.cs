// Stand-in for DOTween (DG.Tweening): the controls called on a single tween.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>False once the tween has completed or been killed.</summary>
        public static bool IsActive(this Tween t)
        {
            return t != null && t.m_Active;
        }

        /// <summary>Stops the tween where it is, without its OnComplete.</summary>
        public static void Kill(this Tween t)
        {
            if (t != null) t.Kill();
        }
    }
}
