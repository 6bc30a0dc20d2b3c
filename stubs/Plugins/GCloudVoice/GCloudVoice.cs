// Stand-in for the GVoice SDK (gcloud_voice): an engine with no voice service behind it. Joining a room fails
// on the next Poll, leaving one completes on the next Poll, and there is no microphone or speaker to open.
using System.Collections.Generic;

namespace gcloud_voice
{
    public enum GCloudVoiceMode
    {
        RealTime = 0,
    }

    public abstract partial class IGCloudVoice
    {
        public enum GCloudVoiceCompleteCode
        {
            GV_ON_JOINROOM_SVR_ERR = 3,
            GV_ON_QUITROOM_SUCC = 6,
        }

        public delegate void JoinRoomCompleteHandler(GCloudVoiceCompleteCode code, string roomName, int memberID);

        public delegate void QuitRoomCompleteHandler(GCloudVoiceCompleteCode code, string roomName, int memberID);

        public event JoinRoomCompleteHandler OnJoinRoomComplete;

        public event QuitRoomCompleteHandler OnQuitRoomComplete;

        public abstract int SetAppInfo(string appID, string appKey, string openID);

        public abstract int Init();

        public abstract int SetMode(GCloudVoiceMode mode);

        /// <summary>
        /// Delivers the answers to earlier requests through the events; call it every frame.
        /// </summary>
        public abstract int Poll();

        public abstract int JoinTeamRoom(string roomName, int msTimeout);

        public abstract int QuitRoom(string roomName, int msTimeout);

        public abstract int OpenMic();

        public abstract int CloseMic();

        public abstract int OpenSpeaker();

        public abstract int CloseSpeaker();

        protected void RaiseJoinRoomComplete(GCloudVoiceCompleteCode code, string roomName, int memberID)
        {
            if (OnJoinRoomComplete != null)
            {
                OnJoinRoomComplete(code, roomName, memberID);
            }
        }

        protected void RaiseQuitRoomComplete(GCloudVoiceCompleteCode code, string roomName, int memberID)
        {
            if (OnQuitRoomComplete != null)
            {
                OnQuitRoomComplete(code, roomName, memberID);
            }
        }
    }

    public static partial class GCloudVoice
    {
        private static IGCloudVoice s_Engine;

        /// <summary>
        /// The one engine, created on first use.
        /// </summary>
        public static IGCloudVoice GetEngine()
        {
            if (s_Engine == null)
            {
                s_Engine = new GCloudVoiceEngine();
            }
            return s_Engine;
        }
    }

    /// <summary>
    /// The engine without a voice service: requests are accepted (0) and answered on the next Poll; there is
    /// never a room to be in, so the microphone and the speaker cannot be opened.
    /// </summary>
    internal sealed partial class GCloudVoiceEngine : IGCloudVoice
    {
        private const int k_Success = 0;
        private const int k_NotInRoom = 1;

        private readonly Queue<System.Action> m_Pending = new Queue<System.Action>();

        public override int SetAppInfo(string appID, string appKey, string openID) { return k_Success; }

        public override int Init() { return k_Success; }

        public override int SetMode(GCloudVoiceMode mode) { return k_Success; }

        public override int Poll()
        {
            // Only the answers queued before this call are delivered; a handler's new request waits for the
            // next Poll.
            int count = m_Pending.Count;
            for (int i = 0; i < count; i++)
            {
                m_Pending.Dequeue()();
            }
            return k_Success;
        }

        public override int JoinTeamRoom(string roomName, int msTimeout)
        {
            m_Pending.Enqueue(() => RaiseJoinRoomComplete(GCloudVoiceCompleteCode.GV_ON_JOINROOM_SVR_ERR, roomName, 0));
            return k_Success;
        }

        public override int QuitRoom(string roomName, int msTimeout)
        {
            m_Pending.Enqueue(() => RaiseQuitRoomComplete(GCloudVoiceCompleteCode.GV_ON_QUITROOM_SUCC, roomName, 0));
            return k_Success;
        }

        public override int OpenMic() { return k_NotInRoom; }

        public override int CloseMic() { return k_Success; }

        public override int OpenSpeaker() { return k_NotInRoom; }

        public override int CloseSpeaker() { return k_Success; }
    }
}
