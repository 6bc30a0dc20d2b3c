// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, run once per frame on the Unity stand-in's clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// A running animation. Its time goes: the delay, then loops of its duration. A tween plays from the frame after it
    /// is made, takes its start values when its delay is over, and is killed when it completes.
    /// </summary>
    public abstract class Tween
    {
        internal object m_Target;
        internal object m_Id;
        internal float m_Duration;
        internal float m_Delay;
        internal int m_Loops = 1;
        internal LoopType m_LoopType = LoopType.Restart;
        internal Ease m_Ease;
        internal bool m_IsRelative;
        internal TweenCallback m_OnStart;
        internal TweenCallback m_OnComplete;
        /// <summary>The sequence that drives this tween, or null for a tween the manager drives.</summary>
        internal Sequence m_Sequence;

        internal bool m_Active = true;
        internal bool m_Playing = true;
        internal float m_DelayElapsed;
        internal bool m_DelayDone;
        internal bool m_StartupDone;
        internal bool m_StartFired;
        /// <summary>Time since the delay ended, over all loops.</summary>
        internal float m_Position;
        /// <summary>Inside a sequence: OnComplete already fired in this pass of the sequence.</summary>
        internal bool m_CompletedInPass;

        internal Tween(Ease ease)
        {
            m_Ease = ease;
            TweenManager.Add(this);
        }

        /// <summary>The delay plus every loop (the time a sequence gives a nested tween).</summary>
        internal float Span { get { return m_Delay + m_Duration * Math.Max(m_Loops, 1); } }
        bool Infinite { get { return m_Loops < 0; } }
        float FullDuration { get { return m_Duration * m_Loops; } }

        /// <summary>Takes the start values (when the delay is over, or when completed before that).</summary>
        internal abstract void Startup();
        /// <summary>Sets the values at the given time since the delay ended.</summary>
        internal abstract void Render(float position, bool callbacks);
        /// <summary>Puts the values back at their start (a sequence's restart, a rewind).</summary>
        internal abstract void RenderStart();

        internal bool TargetDestroyed
        {
            get { return m_Target is UnityEngine.Object o && o == null; }
        }

        internal bool Matches(object targetOrId)
        {
            return ReferenceEquals(m_Target, targetOrId) || (m_Id != null && m_Id.Equals(targetOrId));
        }

        /// <summary>Splits a time since the delay into the loop it is in and the time inside that loop.</summary>
        internal void Split(float position, out int loop, out float local)
        {
            if (m_Duration <= 0f)
            {
                loop = Infinite ? 0 : m_Loops - 1;
                local = 0f;
                return;
            }
            loop = (int)Math.Floor(position / m_Duration);
            local = position - loop * m_Duration;
            if (!Infinite && loop >= m_Loops)
            {
                loop = m_Loops - 1;
                local = m_Duration;
            }
        }

        /// <summary>The eased share of the value change at a time inside a loop (a yoyo's odd loops run backward).</summary>
        internal float EasedShare(int loop, float local)
        {
            float t = m_Duration > 0f ? local / m_Duration : 1f;
            if (m_LoopType == LoopType.Yoyo && (loop & 1) == 1) t = 1f - t;
            return EaseFormulas.Evaluate(m_Ease, t);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal void StartIfNeeded(bool callbacks)
        {
            if (!m_StartupDone)
            {
                m_StartupDone = true;
                Startup();
            }
            if (callbacks && !m_StartFired)
            {
                m_StartFired = true;
                Fire(m_OnStart);
            }
        }

        /// <summary>One frame of a tween the manager drives.</summary>
        internal void Update(float dt)
        {
            if (!m_DelayDone)
            {
                m_DelayElapsed += dt;
                if (m_DelayElapsed < m_Delay) return;
                dt = m_DelayElapsed - m_Delay;
                m_DelayDone = true;
            }
            StartIfNeeded(true);
            if (!m_Active) return;
            m_Position += dt;
            if (!Infinite && m_Position >= FullDuration)
            {
                m_Position = FullDuration;
                Render(m_Position, true);
                if (!m_Active) return;
                Fire(m_OnComplete);
                Kill();
                return;
            }
            Render(m_Position, true);
        }

        /// <summary>Jumps to the end and fires OnComplete; an infinitely looping or nested tween is left alone.</summary>
        internal bool Complete(bool withCallbacks)
        {
            if (!m_Active || Infinite || m_Sequence != null) return false;
            m_DelayDone = true;
            StartIfNeeded(false);
            m_Position = FullDuration;
            Render(m_Position, withCallbacks);
            if (!m_Active) return true;
            Fire(m_OnComplete);
            Kill();
            return true;
        }

        /// <summary>Goes back to the start values and pauses.</summary>
        internal void Rewind(bool includeDelay)
        {
            if (m_StartupDone) RenderStart();
            m_Position = 0f;
            m_CompletedInPass = false;
            if (includeDelay)
            {
                m_DelayElapsed = 0f;
                m_DelayDone = false;
            }
            m_Playing = false;
        }

        internal void Kill()
        {
            if (!m_Active) return;
            m_Active = false;
            TweenManager.Remove(this);
        }
    }

    /// <summary>A tween of one value from its start to an end value.</summary>
    public class Tweener : Tween
    {
        /// <summary>Takes the start values; told whether the end is relative to the start.</summary>
        Action<bool> m_TakeStart;
        /// <summary>Sets the value at an eased share of the change (0 = start, 1 = end).</summary>
        Action<float> m_Apply;

        internal Tweener(object target, float duration, Action<bool> takeStart, Action<float> apply) : base(Ease.OutQuad)
        {
            m_Target = target;
            m_Duration = duration;
            m_TakeStart = takeStart;
            m_Apply = apply;
        }

        /// <summary>A tween of a value read by getter and written by setter, from its start to endValue.</summary>
        internal static Tweener Create<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            T start = default(T), end = endValue;
            return new Tweener(target, duration,
                relative => { start = getter(); end = relative && add != null ? add(start, endValue) : endValue; },
                share => setter(lerp(start, end, share)));
        }

        internal override void Startup() { m_TakeStart(m_IsRelative); }

        internal override void Render(float position, bool callbacks)
        {
            Split(position, out int loop, out float local);
            m_Apply(EasedShare(loop, local));
        }

        internal override void RenderStart() { m_Apply(0f); }
    }

    /// <summary>A timeline of tweens, intervals and callbacks; it drives the tweens put in it.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float m_At;
            public Tween m_Tween;
            public TweenCallback m_Callback;
            public bool m_Fired;
        }

        readonly List<Item> m_Items = new List<Item>();
        float m_LastInsertAt;
        int m_RenderedLoop = -1;

        internal Sequence() : base(Ease.Linear) { }

        internal void AddTween(Tween t, float at, bool setsLastInsert)
        {
            if (t == null || !t.m_Active || t.m_Sequence != null) return;
            TweenManager.Remove(t);
            t.m_Sequence = this;
            // A nested tween cannot loop forever: it plays its loop once per pass of the sequence.
            if (t.m_Loops < 0) t.m_Loops = 1;
            m_Items.Add(new Item { m_At = at, m_Tween = t });
            m_Duration = Math.Max(m_Duration, at + t.Span);
            if (setsLastInsert) m_LastInsertAt = at;
        }

        internal void DoAppend(Tween t) { AddTween(t, m_Duration, true); }
        internal void DoJoin(Tween t) { AddTween(t, m_LastInsertAt, false); }
        internal void DoAppendInterval(float interval) { m_Duration += interval; }
        internal void DoAppendCallback(TweenCallback callback)
        {
            m_Items.Add(new Item { m_At = m_Duration, m_Callback = callback });
        }

        internal override void Startup() { }

        internal override void Render(float position, bool callbacks)
        {
            Split(position, out int loop, out float local);
            if (loop != m_RenderedLoop)
            {
                // A new loop (loops restart; a yoyo is not called on sequences): finish the last one, then put
                // every tween back at its start, latest first.
                if (m_RenderedLoop >= 0)
                {
                    RenderItems(m_Duration, callbacks);
                    RenderStart();
                }
                m_RenderedLoop = loop;
            }
            float t = m_Duration > 0f ? EaseFormulas.Evaluate(m_Ease, local / m_Duration) * m_Duration : 0f;
            RenderItems(t, callbacks);
        }

        internal override void RenderStart()
        {
            m_RenderedLoop = -1;
            for (int i = m_Items.Count - 1; i >= 0; i--)
            {
                Item item = m_Items[i];
                item.m_Fired = false;
                Tween tw = item.m_Tween;
                if (tw == null) continue;
                if (tw.m_StartupDone && !tw.TargetDestroyed) tw.RenderStart();
                tw.m_CompletedInPass = false;
            }
        }

        /// <summary>Brings every tween and callback up to the sequence time t, in the order they were added.</summary>
        void RenderItems(float t, bool callbacks)
        {
            foreach (Item item in m_Items.ToArray())
            {
                if (!m_Active) return;
                if (item.m_At > t) continue;
                if (item.m_Callback != null)
                {
                    if (item.m_Fired) continue;
                    item.m_Fired = true;
                    if (callbacks) Fire(item.m_Callback);
                    continue;
                }
                Tween tw = item.m_Tween;
                if (tw.m_CompletedInPass || tw.TargetDestroyed) continue;
                float local = Math.Min(t - item.m_At, tw.Span);
                if (local < tw.m_Delay && local < tw.Span) continue;
                tw.StartIfNeeded(callbacks);
                float position = local - tw.m_Delay;
                tw.Render(position, callbacks);
                if (local >= tw.Span)
                {
                    tw.m_CompletedInPass = true;
                    if (callbacks) Fire(tw.m_OnComplete);
                }
            }
        }
    }
}
