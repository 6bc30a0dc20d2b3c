// Stand-in for DOTween (DG.Tweening): the chained settings of a tween and the building of a sequence.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.m_Ease = ease;
            return t;
        }

        /// <summary>loops -1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null) t.m_Loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null)
            {
                t.m_Loops = loops;
                t.m_LoopType = loopType;
            }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null) t.m_Delay = delay;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null) t.m_Id = id;
            return t;
        }

        /// <summary>The end value is added to the start value taken when the tween starts.</summary>
        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (t != null) t.m_IsRelative = true;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.m_OnStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.m_OnComplete = action;
            return t;
        }

        /// <summary>Adds the tween after everything already in the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            s.DoAppend(t);
            return s;
        }

        /// <summary>Adds the tween at the same time as the last one appended.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            s.DoJoin(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.DoAppendInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            s.DoAppendCallback(callback);
            return s;
        }
    }
}
