// Stand-in for the Unity engine's animation (Animation, AnimationState, AnimationClip, Animator) and ParticleSystem:
// nothing moves or is drawn; they keep their state. A clip of the blank art has no length, so a clip played once
// counts as playing until the next frame.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public partial class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public partial class AnimationState
    {
        internal bool m_Playing;
        internal int m_PlayFrame;
        internal float m_PlayTime;

        public string name { get; set; }
        public AnimationClip clip { get; set; }
        public bool enabled { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public float length { get { return clip == null ? 0f : clip.length; } }
        public WrapMode wrapMode { get; set; }
        public float time { get { return m_Playing ? (Time.time - m_PlayTime) * speed : 0f; } set { m_PlayTime = Time.time - (speed == 0f ? 0f : value / speed); } }
        public float normalizedTime { get { return length == 0f ? (Playing ? 0f : 1f) : time / length; } set { time = value * length; } }

        internal void Start() { m_Playing = true; enabled = true; m_PlayFrame = Time.frameCount; m_PlayTime = Time.time; }

        /// <summary>Playing until the clip's length has passed (at least one frame), unless it loops.</summary>
        internal bool Playing
        {
            get
            {
                if (!m_Playing) return false;
                if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever) return true;
                if (Time.frameCount <= m_PlayFrame || (Time.time - m_PlayTime) * Mathf.Abs(speed) < length) return true;
                m_Playing = false;
                enabled = false;
                return false;
            }
        }
    }

    public partial class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool playAutomatically { get; set; } = true;
        public bool isPlaying { get { return m_States.Any(s => s.Playing); } }

        /// <summary>The state of a clip; the blank art has every clip, so a missing one is made (kept).</summary>
        public AnimationState this[string name] { get { return State(name); } }

        AnimationState State(string name)
        {
            AnimationState s = m_States.FirstOrDefault(x => x.name == name);
            if (s == null)
            {
                s = new AnimationState { name = name, clip = new AnimationClip { name = name }, wrapMode = wrapMode };
                m_States.Add(s);
            }
            return s;
        }

        public bool Play() { return Play(clip != null ? clip.name : m_States.Count > 0 ? m_States[0].name : name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            foreach (AnimationState s in m_States) s.m_Playing = false;
            State(animation).Start();
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public bool IsPlaying(string name) { AnimationState s = m_States.FirstOrDefault(x => x.name == name); return s != null && s.Playing; }
        public void Stop() { foreach (AnimationState s in m_States) { s.m_Playing = false; s.enabled = false; } }
        public void Stop(string name) { AnimationState s = State(name); s.m_Playing = false; s.enabled = false; }
        public void Rewind() { foreach (AnimationState s in m_States) s.time = 0f; }
        public void Sample() { }
        public AnimationClip GetClip(string name) { return State(name).clip; }
        public void AddClip(AnimationClip clip, string newName) { State(newName).clip = clip; }
        public int GetClipCount() { return m_States.Count; }

        public IEnumerator GetEnumerator() { return m_States.ToList().GetEnumerator(); }
    }

    public partial class RuntimeAnimatorController : Object { }

    public partial struct AnimatorStateInfo
    {
        internal string m_Name;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public int shortNameHash { get { return Animator.StringToHash(m_Name ?? string.Empty); } }
        public bool IsName(string name) { return m_Name == name; }
    }

    /// <summary>Keeps its parameters and the state last played; a blank state ends one frame after it began.</summary>
    public partial class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        string m_State = string.Empty;
        int m_StateFrame;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name) { return name.GetHashCode(); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { m_State = stateName; m_StateFrame = Time.frameCount; }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State, normalizedTime = Time.frameCount > m_StateFrame ? 1f : 0f };
        }

        public void SetTrigger(string name) { m_Parameters[name] = true; }
        public void ResetTrigger(string name) { m_Parameters.Remove(name); }
        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public bool GetBool(string name) { return m_Parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public int GetInteger(string name) { return m_Parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { m_Parameters[name] = value; }
        public float GetFloat(string name) { return m_Parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void Rebind() { m_Parameters.Clear(); m_State = string.Empty; }
        public void Update(float deltaTime) { }
    }

    /// <summary>No particles: the system keeps whether it plays and its settings.</summary>
    public partial class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;
        int m_PlayFrame;
        float m_PlayTime;
        readonly MainModule m_Main = new MainModule();

        public partial class MainModule
        {
            public float duration { get; set; } = 5f;
            public bool loop { get; set; } = true;
            public float startDelay { get; set; }
            public float simulationSpeed { get; set; } = 1f;
            public bool playOnAwake { get; set; } = true;
        }

        public MainModule main { get { return m_Main; } }
        public float duration { get { return m_Main.duration; } }
        public bool loop { get { return m_Main.loop; } set { m_Main.loop = value; } }
        public float startDelay { get { return m_Main.startDelay; } set { m_Main.startDelay = value; } }
        public float playbackSpeed { get { return m_Main.simulationSpeed; } set { m_Main.simulationSpeed = value; } }
        public float time { get { return m_Playing ? Time.time - m_PlayTime : 0f; } set { m_PlayTime = Time.time - value; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !isPlaying && !m_Paused; } }
        /// <summary>A looping system plays until stopped; another one for its duration (at least one frame).</summary>
        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (m_Main.loop || Time.frameCount <= m_PlayFrame || Time.time - m_PlayTime < m_Main.startDelay + m_Main.duration) return true;
                m_Playing = false;
                return false;
            }
        }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return isPlaying; }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (!m_Paused) { m_PlayFrame = Time.frameCount; m_PlayTime = Time.time; }
            m_Playing = true; m_Paused = false;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            m_Playing = false; m_Paused = false;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false);
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            if (m_Playing) { m_Paused = true; m_Playing = false; }
            if (withChildren) foreach (ParticleSystem p in Children()) p.Pause(false);
        }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }

        IEnumerable<ParticleSystem> Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this); }
    }
}
