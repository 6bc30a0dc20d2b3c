/*
 * Shows the in-match options popup and fits its buttons to the current Scene. A player in an
 * unfinished scene gets restart and help, a scene with a match id gets a match-info button, and
 * any other scene gets neither. Init wires the buttons, destroys the unwanted ones, resizes the
 * panel from its child count and turns on GameScene's touch block. OnClose closes the popup and
 * turns the block off. Give up, continue, restart, help and match info all go through OnClose.
 */
using System;
using GamePlugin;
using UnityEngine.UI;
using UnityEngine;

namespace GameDll
{
    public class SceneOptionUI : UiBase
    {
        private Transform m_Panel_Option;

        public static SceneOptionUI GetInstance()
		{
            return UiMgr.GetInstance().GetUiByTag(EUiTag.SceneOption) as SceneOptionUI;
		}

        public static SceneOptionUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            SceneOptionUI ui = new SceneOptionUI();
            return ui;
        }

        public override void Init()
        {
            GameObject obj = GetObject();
            m_Panel_Option = obj.transform.FindChild("Panel_Option");

            Scene scene = Scene.Get();
            if (scene == null)
            {
                // Without a Scene, no button handlers are attached and the touch block is left as
                // it was.
                return;
            }

            UiUtil.BtnAddOnClickListener(obj.transform, "Button_Close", OnClick_Continue, true, true);
            UiUtil.BtnAddOnClickListener(m_Panel_Option, "Button_Giveup", OnClick_Giveup, true, true);
            UiUtil.BtnAddOnClickListener(m_Panel_Option, "Button_Continue", OnClick_Continue, true, true);
            UiUtil.BtnAddOnClickListener(m_Panel_Option, "Button_Setting", OnClick_Setting, true, true);
            UiUtil.BtnAddOnClickListener(m_Panel_Option, "Button_Bangzhu", OnClick_Bangzhu, true, true);

            // The three branches are exclusive and are checked in order: an unfinished scene for a
            // non-watcher, then a match id above zero, then everything else.
            if (scene.m_SceneType == ESceneType.UnFinishScene && !scene.m_IsWatchMode)
            {
                m_Panel_Option.FindChild("Button_Restart").gameObject.SetActive(true);
                m_Panel_Option.FindChild("Button_Help").gameObject.SetActive(true);
                Util.SafeDestroyObject(m_Panel_Option.FindChild("Button_Now8Match").gameObject);

                UiUtil.BtnAddOnClickListener(m_Panel_Option, "Button_Restart", OnClick_Restart, true, true);
                UiUtil.BtnAddOnClickListener(m_Panel_Option, "Button_Help", OnClick_Help, true, true);

                LevelData levelData = DupDataMgr.GetInstance().GetLevelData(Player.GetLocalPlayer().m_DupScene.m_CurLevelId);
                if (levelData != null)
                {
                    // Help is removed when the current level's m_HardId is zero or less. If no
                    // LevelData is found, help stays.
                    if (levelData.m_HardId <= 0)
                    {
                        Util.SafeDestroyObject(m_Panel_Option.FindChild("Button_Help").gameObject);
                    }
               }
            }
            else if(scene.m_MatchId > 0)
            {
                Util.SafeDestroyObject(m_Panel_Option.FindChild("Button_Restart").gameObject);
                Util.SafeDestroyObject(m_Panel_Option.FindChild("Button_Help").gameObject);
                m_Panel_Option.FindChild("Button_Now8Match").gameObject.SetActive(true);
                UiUtil.BtnAddOnClickListener(m_Panel_Option, "Button_Now8Match", OnClick_MatchInfo, true, true);
            }
            else
            {
                Util.SafeDestroyObject(m_Panel_Option.FindChild("Button_Restart").gameObject);
                Util.SafeDestroyObject(m_Panel_Option.FindChild("Button_Help").gameObject);
                Util.SafeDestroyObject(m_Panel_Option.FindChild("Button_Now8Match").gameObject);
            }

            // A watcher, or a scene at or past ShowResult, gets the give-up button relabelled with
            // the exit text instead.
            if (scene.m_IsWatchMode || scene.m_SceneState >= ESceneState.ShowResult)
            {
                m_Panel_Option.FindChild("Button_Giveup/Text").GetComponent<Text>().text = "退出";
            }

            RectTransform rectTransform = m_Panel_Option.gameObject.GetComponent<RectTransform>();
            GridLayoutGroup gridLayoutGroup = m_Panel_Option.gameObject.GetComponent<GridLayoutGroup>();
            // The height is the cell height times the child count, plus spacing between
            // neighbours. For example, 4 children of 80 with spacing 10 give 4*80 + 3*10 = 350. It
            // counts whatever children the panel reports at this point.
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, gridLayoutGroup.cellSize.y * m_Panel_Option.childCount + (m_Panel_Option.childCount - 1) * gridLayoutGroup.spacing.y);

            // 屏蔽滑动块儿
            GameScene gs = GameScene.Get();
            // The touch block stays on while the popup is open, and OnClose releases it.
            if (gs != null)
            {
                gs.EnableTouchBlock(true);
            }
        }

        void OnClose()
        {
            UiMgr.GetInstance().CloseUi(EUiTag.SceneOption);

            // 解除屏蔽滑动块儿
            GameScene gs = GameScene.Get();
            if (gs != null)
            {
                gs.EnableTouchBlock(false);
            }
        }

        void OnClick_Giveup()
        {
            OnClose();
            // Only a player, not a watcher, sends a local battle voice message, chosen by icon id,
            // before the give-up is passed to the game scene.
            if (!Scene.Get().m_IsWatchMode)
            {
                string filePath = SoundPlayMgr.GetSoundMessageName((int)Player.GetLocalPlayer().m_IconID, "rs");
                ChatBox.GetInstance().OnSendLocalVoiceMsg(EChatChannel.EChatChannel_Battle, filePath);
            }
            SceneMgr.GetInstance().m_GameScene.OnGiveup();
        }

        void OnClick_Continue()
        {
            OnClose();
        }		

        void OnClick_Bangzhu()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenBase), null);
        }        

        void OnClick_Setting()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Setting, UiOpenOptionAndStyle.OPEN_POPUP_SCENE, null);
        }

        void OnClick_Restart()
        {
            Scene scene = Scene.Get();
            if (scene == null)
            {
                return;
            }
            OnClose();
            // After closing, sends packet 1093 with the value 1 on the scene's game connection.
            Packet pkt = scene.m_GameConn.BeginWritePacket(1093);
            pkt.Write((UInt16)1);
            scene.m_GameConn.EndPacket();
        }

        void OnClick_Help()
        {
            OnClose();
            GameScene.PushHelpTipsUI();
        }

        void OnClick_MatchInfo()
        {
            OnClose();
            Scene scene = Scene.Get();
            if(scene == null)
            {
                return;
            }
            // 若是自己参战
            if (!scene.m_IsWatchMode)
            {
                // A player opens the match view only when their own room's match id equals the
                // scene's; otherwise nothing opens.
                if (Player.GetLocalPlayer().m_MatchRoom != null && Player.GetLocalPlayer().m_MatchRoom.m_MatchId == scene.m_MatchId)
                {
                    MatchRoomUI.OpenUI(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, 
                                        MatchRoomUI.ESubUIType.ViewMatchInScene, 
                                       Player.GetLocalPlayer().m_MatchRoom.m_MatchId, 
                                       Player.GetLocalPlayer().m_MatchRoom);
                }
            }
            // 若是旁观
            else
            { 
                // A watcher opens the view with the scene's stored room, then requests match data
                // with packet 2099 carrying the match id.
                MatchRoomUI.OpenUI(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, 
                                    MatchRoomUI.ESubUIType.ViewMatchInScene, 
                                    scene.m_MatchId, scene.m_MatchRoom);
                // 发包请求match数据
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet pkt = conn.BeginWritePacket(2099);
                pkt.Write(scene.m_MatchId);
                conn.EndPacket();
            }
        }
    }
}
