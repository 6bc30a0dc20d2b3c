// Stand-in for the Unity engine's audio (AudioSource, AudioListener): nothing is heard; sources keep their state.
namespace UnityEngine
{
    public enum AudioRolloffMode { Linear = 1 }

    /// <summary>Plays for its clip's length (a blank clip: until the next frame), or until stopped when looping.</summary>
    public partial class AudioSource : Behaviour
    {
        bool m_Playing;
        int m_PlayFrame;
        float m_PlayTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying
        {
            get
            {
                if (!m_Playing) return false;
                if (loop || Time.frameCount <= m_PlayFrame || clip != null && Time.time - m_PlayTime < clip.length) return true;
                m_Playing = false;
                return false;
            }
        }

        public void Play() { m_Playing = true; m_PlayFrame = Time.frameCount; m_PlayTime = Time.time; }
        public void Stop() { m_Playing = false; }
    }

    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
