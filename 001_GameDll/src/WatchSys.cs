using System;

namespace GameDll
{
    /// <summary>
    /// Entering a battle as a watcher. A watch request (C2W_WatchRequest from the watch list, a
    /// player's detail view or an accepted invitation) or a replay request (C2W_WatchReplayRequest)
    /// is answered by the world server with the scene to enter, the watched fighter's index and the
    /// scene's verify code. The watcher then verifies itself to the scene with WatchVerifyRequest,
    /// as WorldScene.SendSceneVerifyRequest does for a fighter, and the scene's data follows as for
    /// a fighter (InitSceneData, with the watch flag set). After a reconnect in watch mode the
    /// verify request is sent again for the same scene.
    /// </summary>
    public class WatchSys
    {
        public UInt64 m_SceneId;              //观战的场景编号
        public ushort m_WatchFighterIndex;    //观看的一方
        public string m_WatchVerifyCode;      //观战验证码

        public WatchSys()
        {
            m_SceneId = 0;
            m_WatchFighterIndex = 0;
            m_WatchVerifyCode = "";
        }

        public void Register()
        {
            NetFramework framework = NetFramework.GetInstance();
            framework.RegisterPacket((ushort)EMatchPacket.W2C_WatchResult, this.OnPacket_WatchResult);
            framework.RegisterPacket((ushort)EMatchPacket.W2C_WatchReplayResult, this.OnPacket_WatchResult);
            framework.RegisterPacket((ushort)EScenePacket.WatchVerifyResult, this.OnPacket_WatchVerifyResult);
        }

        /// <summary>
        /// Reads, in the server's order: the result, then on success the scene id, the watched
        /// fighter's index and the verify code. A failure leaves the last watched scene as it was.
        /// </summary>
        public void OnPacket_WatchResult(Packet packet)
        {
            uint result = packet.ReadUint();
            if (result != (uint)EErrorId.OK)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "观战失败:" + Util.GetString("EErrorId_" + result), "__MessageBoxNormalTip__");
                LogUtil.Log("OnPacket_WatchResult result=" + result);
                return;
            }
            m_SceneId = packet.ReadUint64();
            m_WatchFighterIndex = packet.ReadUInt16();
            m_WatchVerifyCode = packet.ReadString();
            // The scene data that follows the verify is handled by SceneMgr, as after a match.
            SceneMgr.GetInstance().Register();
            LogUtil.Log("OnPacket_WatchResult SceneId=" + m_SceneId + " WatchFighterIndex=" + m_WatchFighterIndex);
            SendWatchVerifyRequest();
        }

        /// <summary>
        /// The fields follow the fighter's verify request (0x401) without its reconnect flag:
        /// player id, account verify code, scene id, scene verify code, watched fighter index.
        /// Nothing is sent before a scene to watch is known.
        /// </summary>
        public void SendWatchVerifyRequest()
        {
            if (m_SceneId == 0)
            {
                return;
            }
            ClientConnection clientCon = NetFramework.GetInstance().GetClientConnection();
            Packet packet = clientCon.BeginWritePacket((ushort)EScenePacket.WatchVerifyRequest);
            packet.Write(Player.m_LocalPlayer.m_EntityId);
            packet.Write(NetFramework.GetInstance().m_VerifyCode);
            packet.Write(m_SceneId);
            packet.Write(m_WatchVerifyCode);
            packet.Write(m_WatchFighterIndex);
            clientCon.EndPacket();
        }

        // 观战验证结果
        public void OnPacket_WatchVerifyResult(Packet packet)
        {
            TipsCanvas.Instance().RemoveUiByFixName("GameNet");
            uint errorId = packet.ReadUint();
            LogUtil.LogFormat("观战验证结果:{0}", errorId);
            if (errorId != (uint)EErrorId.OK)
            {
                MessageBox.Show(new MessageBoxArg("GameNet", Util.GetString("Prompt"), "观战验证失败:" + Util.GetString("EErrorId_" + errorId), "确定"));
            }
        }
    }
}
