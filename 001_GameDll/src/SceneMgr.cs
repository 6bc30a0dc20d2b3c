/*
 * Keeps one shared scene manager that holds the current match data (Scene) and its UI (GameScene).
 * Register binds the OnPacket_InitSceneData handler, and each time that packet arrives the handler
 * throws away the previous Scene, reads a new one from the packet, builds the two fighters and
 * links them as opponents. If a game table object with a GameScene is already present, that UI is
 * reattached and reinitialised without loading anything. Otherwise it queues a scene-init
 * behaviour, closes the old UI and switches the UI to the game scene. GetConn works only once a
 * Scene has been built.
 */
using UnityEngine;
using GamePlugin;

namespace GameDll
{
    public class SceneMgr
    {
        /// <summary>
        /// Created on the first GetInstance call and then reused for the whole run.
        /// </summary>
        private static SceneMgr instance = null;

        public Scene m_Scene = null;//当前场景信息
        public GameScene m_GameScene = null;//当前场景UI

        #region GetInstance() GetConn()
        public static ClientConnection GetConn()
        {
            // m_Scene is set only by OnPacket_InitSceneData, so this works only after scene data
            // has arrived.
            return GetInstance().m_Scene.m_GameConn;
        }

        public static SceneMgr GetInstance()
        {
            if (SceneMgr.instance == null)
            {
                SceneMgr.instance = new SceneMgr();
            }
            return SceneMgr.instance;
        }
        #endregion

        public void Register()
        {
            // Register must run before scene data is received, because only this handler creates
            // m_Scene.
            GameDll.NetFramework.GetInstance().RegisterPacket(1031, new ClientConnection.PacketEventHandler(OnPacket_InitSceneData));
        }

        private void OnPacket_InitSceneData(Packet packet)
        {
            if (this.m_Scene != null)
            {
                // The old scene is cleared before the reference is replaced, so nothing keeps
                // pointing at stale state.
                this.m_Scene.Clear(false);
            }

            this.m_Scene = new Scene();
            this.m_Scene.m_GameConn = GameDll.NetFramework.GetInstance().GetClientConnection();
            // Fields are read in a fixed order that must match the packet layout exactly. Watch
            // mode is true for any nonzero UInt16.
            this.m_Scene.m_EntityId = packet.ReadUint64();
            this.m_Scene.m_EntityName = packet.ReadString();
            this.m_Scene.m_LocalFighterIndex = packet.ReadUInt16();
            this.m_Scene.m_IsWatchMode = packet.ReadUInt16() > 0;
            this.m_Scene.m_SceneType = (ESceneType)packet.ReadUint();
            this.m_Scene.m_SceneFlag = packet.ReadUint();
            this.m_Scene.m_SceneState = (ESceneState)packet.ReadUint();
            this.m_Scene.m_MatchId = packet.ReadUint();
            // The fighter id array must already hold at least two slots.
            this.m_Scene.m_FighterIds[0] = packet.ReadUint64();
            this.m_Scene.m_FighterIds[1] = packet.ReadUint64();
            this.m_Scene.m_GameSceneId = packet.ReadUInt16();
            TpSdk.TDM.ReportEvent("EnterBattle", m_Scene.m_SceneType.ToString());

            for (int i = 0; i < 2; i++)
            {
                Fighter fighter = new Fighter();
                fighter.m_Scene = this.m_Scene;
                fighter.m_PlayerId = this.m_Scene.m_FighterIds[i];
                fighter.m_FighterIndex = (ushort)i;
                this.m_Scene.m_Fighters[i] = fighter;
                // Only the fighter at the local index can see its own hand and mana zones. If the
                // local index is neither 0 nor 1, both fighters' zones are hidden.
                if (i != this.m_Scene.m_LocalFighterIndex)
                {
                    fighter.m_HandZone.m_IsLocalFighterCanSee = false;
                    fighter.m_ManaZone.m_IsLocalFighterCanSee = false;
                }
            }
            for (int j = 0; j < 2; j++)
            {
                // Each fighter is paired with the other one: (0+1)%2 = 1 and (1+1)%2 = 0.
                this.m_Scene.m_Fighters[j].m_OpponentFighter = this.m_Scene.m_Fighters[(j + 1) % 2];
            }
            LogUtil.Log("OnPacket_InitSceneData SceneId = " + this.m_Scene.m_EntityId + " m_IsWatchMode=" + this.m_Scene.m_IsWatchMode);
            this.m_Scene.Init();
            // A handler already on EventSystem is reused after Clear, so queued behaviour from the
            // previous scene does not carry over.
            SceneBehaviourHandler sceneBehaviourHandler = GameObject.Find("EventSystem").GetComponent<SceneBehaviourHandler>();
            if (sceneBehaviourHandler == null)
            {
                sceneBehaviourHandler = GameObject.Find("EventSystem").AddComponent<SceneBehaviourHandler>();
            }
            else
            {
                sceneBehaviourHandler.Clear();
            }
            this.m_Scene.m_BehaviourHandler = sceneBehaviourHandler;
            // Fast path: if the table object already holds a GameScene, it is rebound to the new
            // Scene and initialised. The early return skips the resource load below.
            GameObject o = GameObject.Find(GameScene.S_TABLENAME);
            if (o != null)
            {
                DataComponent component = o.GetComponent<DataComponent>();
                if (component != null)
                {
                    GameScene obj = component.GetObject() as GameScene;
                    if (obj != null)
                    {
                        LogUtil.Log("无需加载场景资源 GameTable Is Exist!!!!  " + this.m_Scene.m_EntityId);
                        this.m_GameScene = obj;
                        this.m_GameScene.m_Scene = this.m_Scene;
                        this.m_GameScene.Init();
                        // The deck-assist message box is closed only in non-PVE games that are not
                        // in watch mode.
                        if (!Scene.IsPVE(this.m_Scene.m_SceneType) && !this.m_Scene.m_IsWatchMode)
                        {
                            Player.GetLocalPlayer().m_DeckAssist.CloseExistMsgBox();
                        }
                        return;
                    }
                }
            }
            // Slow path: the init argument is queued before the UI switch, so it is there when the
            // behaviour handler processes the new scene.
            SceneInitBhvArg param = new SceneInitBhvArg(this.m_Scene);
            sceneBehaviourHandler.PushBehaviourArg(param);

            // 关掉原有的
            GameScene gameScene = SceneMgr.GetInstance().m_GameScene;
            if (gameScene != null)
            {
                // The previous UI is closed before GotoGameScene opens the new one.
                gameScene.Close(true);
            }

            UiMgr.GetInstance().GotoGameScene(this.m_Scene);
            if (!Scene.IsPVE(this.m_Scene.m_SceneType) && !this.m_Scene.m_IsWatchMode)
            {
                Player.GetLocalPlayer().m_DeckAssist.CloseExistMsgBox();
            }
            LogUtil.Log(string.Concat(new object[]
            {
                "开始加载场景资源 SceneState=",
                this.m_Scene.m_SceneState,
                " SceneId=",
                this.m_Scene.m_EntityId,
                " m_IsWatchMode=",
                this.m_Scene.m_IsWatchMode
            }));
        }
    }
}
