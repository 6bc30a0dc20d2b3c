// Stand-in for USpeak's core (RalriVel.USpeak.Core): the USpeaker component and its default talk controller.
// There is no microphone and no audio output here: nothing is recorded or sent, received audio is dropped.
// It builds into GameDll because it uses that part's own SendBehavior and USpeak interfaces.
using RalriVel.USpeak.Interface;
using UnityEngine;

namespace RalriVel.USpeak.Core
{
    public partial class USpeaker : MonoBehaviour
    {
        /// <summary>
        /// Plays the local recording back to the speaker itself.
        /// </summary>
        public bool DebugPlayback;

        public SendBehavior SendingMode;

        private int m_Settings;

        /// <summary>
        /// The USpeaker on the object of source (a GameObject or a component on it), or null.
        /// </summary>
        public static USpeaker Get(Object source)
        {
            if (source is GameObject)
            {
                return ((GameObject)source).GetComponent<USpeaker>();
            }
            if (source is Component)
            {
                return ((Component)source).GetComponent<USpeaker>();
            }
            return null;
        }

        /// <summary>
        /// Takes the remote speaker's audio settings, which received audio is decoded with.
        /// </summary>
        public void InitializeSettings(int settings)
        {
            m_Settings = settings;
        }

        /// <summary>
        /// Received audio would be decoded and played; with no audio output it is dropped.
        /// </summary>
        public void ReceiveAudio(byte[] data)
        {
        }
    }

    /// <summary>
    /// Decides when the speaker sends: with no microphone there is never anything to send.
    /// </summary>
    public partial class DefaultTalkController : MonoBehaviour, IUSpeakTalkController
    {
        public void OnInspectorGUI()
        {
        }

        public bool ShouldSend()
        {
            return false;
        }
    }
}
