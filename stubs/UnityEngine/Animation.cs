// Stand-in for the Unity engine's animation (Animation, AnimationState, AnimationClip, Animator) and ParticleSystem:
// nothing moves or is drawn; they keep their state. A clip of the blank art has no length, so a clip played once
// counts as playing until the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Loop = 2 }

    public partial class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public partial class AnimationState
    {
        internal bool m_Playing;
        int m_PlayFrame;
        float m_PlayTime;
        float m_StartAt;

        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public WrapMode wrapMode { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip.length; } }
        public float time
        {
            get { return m_Playing ? m_StartAt + (Time.time - m_PlayTime) * speed : m_StartAt; }
            set { m_StartAt = value; m_PlayTime = Time.time; }
        }
        public float normalizedTime { get { return length == 0f ? (Playing ? 0f : 1f) : time / length; } set { time = value * length; } }

        internal void Start() { m_Playing = true; m_PlayFrame = Time.frameCount; m_PlayTime = Time.time; }

        /// <summary>Playing until its time runs past either end of the clip (at least one frame), unless it loops.</summary>
        internal bool Playing
        {
            get
            {
                if (!m_Playing) return false;
                if (wrapMode == WrapMode.Loop) return true;
                float t = time;
                if (Time.frameCount <= m_PlayFrame || t >= 0f && t < length || speed < 0f && t > 0f) return true;
                m_Playing = false;
                m_StartAt = 0f;
                return false;
            }
        }
    }

    public partial class Animation : Behaviour
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();

        public WrapMode wrapMode { get; set; }
        public bool isPlaying { get { return m_States.Any(s => s.Playing); } }

        /// <summary>The state of a clip; the blank art has every clip, so a missing one is made (kept).</summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s = m_States.FirstOrDefault(x => x.name == name);
                if (s == null)
                {
                    s = new AnimationState { name = name, clip = new AnimationClip { name = name }, wrapMode = wrapMode };
                    m_States.Add(s);
                }
                return s;
            }
        }

        /// <summary>Plays the default clip: the blank art sets none, so the first one asked for.</summary>
        public bool Play() { return Play(m_States.Count > 0 ? m_States[0].name : string.Empty); }
        public bool Play(string animation)
        {
            foreach (AnimationState s in m_States) s.m_Playing = false;
            this[animation].Start();
            return true;
        }
        public bool IsPlaying(string name) { AnimationState s = m_States.FirstOrDefault(x => x.name == name); return s != null && s.Playing; }
        public void Stop() { foreach (AnimationState s in m_States) s.m_Playing = false; }
        public AnimationClip GetClip(string name) { return this[name].clip; }
    }

    public partial struct AnimatorStateInfo
    {
        /// <summary>The blank art's states have no length.</summary>
        public float length { get; internal set; }
    }

    /// <summary>Keeps its parameters and the state last played.</summary>
    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        string m_State = string.Empty;

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; }
        public void Update(float deltaTime) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
    }

    /// <summary>No particles: playing and stopping show nothing.</summary>
    public partial class ParticleSystem : Component
    {
        public void Play(bool withChildren) { }
        public void Stop(bool withChildren) { }
    }
}
