// Stand-in for DOTween (DG.Tweening): the DOTween and DOVirtual entry points, and the manager that runs every tween
// once per frame from the Unity stand-in's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweener.Create(null, getter, setter, endValue, duration, Vector2.LerpUnclamped, (a, b) => a + b);
        }

        /// <summary>Kills the tweens with this target or id; complete first jumps them to their end.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.Find(targetOrId))
            {
                if (complete) t.Complete(false);
                t.Kill();
                count++;
            }
            return count;
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween t in TweenManager.Find(targetOrId))
                if (t.Complete(withCallbacks)) count++;
            return count;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (Tween t in TweenManager.Find(targetOrId))
                if (!alsoCheckIfIsPlaying || t.m_Playing) return true;
            return false;
        }

        public static int Play(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in TweenManager.Find(targetOrId))
            {
                if (t.m_Playing) continue;
                t.m_Playing = true;
                count++;
            }
            return count;
        }

        internal static int Pause(object targetOrId)
        {
            int count = 0;
            foreach (Tween t in TweenManager.Find(targetOrId))
            {
                if (!t.m_Playing) continue;
                t.m_Playing = false;
                count++;
            }
            return count;
        }

        internal static int Rewind(object targetOrId, bool includeDelay)
        {
            int count = 0;
            foreach (Tween t in TweenManager.Find(targetOrId))
            {
                t.Rewind(includeDelay);
                count++;
            }
            return count;
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls callback after delay seconds (the stand-in's clock has no time scale to ignore).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.DoAppendInterval(delay);
            s.m_OnComplete = callback;
            return s;
        }
    }

    /// <summary>Holds the tweens that are not inside a sequence and moves them on at the start of every frame.</summary>
    static class TweenManager
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();

        static TweenManager()
        {
            Engine.BeforeUpdate += Update;
            Engine.ResetHooks += s_Tweens.Clear;
        }

        internal static void Add(Tween t) { s_Tweens.Add(t); }
        internal static void Remove(Tween t) { s_Tweens.Remove(t); }

        internal static List<Tween> Find(object targetOrId)
        {
            var found = new List<Tween>();
            if (targetOrId == null) return found;
            foreach (Tween t in s_Tweens)
                if (t.m_Active && t.Matches(targetOrId)) found.Add(t);
            return found;
        }

        static void Update()
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (!t.m_Active || !t.m_Playing) continue;
                // A tween whose target has been destroyed is dropped without a word, as DOTween's safe mode does.
                if (t.TargetDestroyed)
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    t.Update(Time.deltaTime);
                }
                catch (Exception e)
                {
                    // A getter or setter that throws ends its tween (callbacks log their own exceptions and go on).
                    Debug.LogException(e);
                    t.Kill();
                }
            }
        }
    }
}
