/*
 * Handles world-server packets for login and role data, tips, rewards, matching and battle errors,
 * as a lazily created singleton. Register must run before any of this: it stores the NetFramework
 * used later, binds each handler to its packet id, and registers MatchSys and m_WatchSys. A
 * successful match result stores the scene start data and the verify code. It then sends the scene
 * verify request at once, or, while an older battle scene is still running, defers it through a
 * coroutine for up to three seconds. Sending clears m_SceneStartData and the coroutine, so each
 * match sends at most one request. Several handlers read and write the shared
 * Player.m_LocalPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
    class WorldScene
    {
        /// <summary>
        /// Set only in Register and used by OnPacket_MatchResult to register the scene verify
        /// handler.
        /// </summary>
        private NetFramework m_NetFramework;

        private static WorldScene m_Instance;
        /// <summary>
        /// Written by each successful match result and written into the verify request.
        /// </summary>
        public static string m_SceneVerifyCode;      //战斗验证码
        public WatchSys m_WatchSys;
        /// <summary>
        /// Non-null only between a successful match result and the sending of its verify request;
        /// SendSceneVerifyRequest does nothing while it is null.
        /// </summary>
        public SceneStartData m_SceneStartData = null;        //场景启动参数
        /// <summary>
        /// Handle of the pending delayed-send coroutine, or null when none is pending.
        /// </summary>
        private Coroutine m_DelaySceneStart;

        private WorldScene()
        {
            m_Instance = null;
            m_WatchSys = new WatchSys();
        }

        public static WorldScene GetInstance()
        {
            if (m_Instance == null)
            {
                m_Instance = new WorldScene();
            }
            return m_Instance;
        }

        public void Register()
        {
            // The field and the local variable hold the same NetFramework instance.
            m_NetFramework = NetFramework.GetInstance();
            NetFramework netFramework = NetFramework.GetInstance();
            netFramework.RegisterPacket((ushort)ECommonPacket.ECommonPacket_ClientVerifyResult, this.OnPacket_ClientVerifyResult);
            netFramework.RegisterPacket((ushort)EWorldLoginPacket.PlayerListData, this.OnPacket_PlayerListData);
            netFramework.RegisterPacket((ushort)ECommonPacket.ECommonPacket_CreatePlayerResult, this.OnPacket_CreatePlayerResult);
            netFramework.RegisterPacket((ushort)EWorldLoginPacket.PlayerData, this.OnPacket_PlayerData);
            netFramework.RegisterPacket((ushort)EWorldLoginPacket.PlayerDataOK, this.OnPacket_PlayerDataOK);
            netFramework.RegisterPacket((ushort)ESocialPacket.Tip, OnPacket_Tip);
            netFramework.RegisterPacket((ushort)ESocialPacket.TipString, OnPacket_TipString);
            netFramework.RegisterPacket((ushort)ESocialPacket.W2C_UpdatePlayerStatus, this.OnPacket_UpdatePlayerStatus);

            netFramework.RegisterPacket((ushort)EMatchPacket.FightError, this.OnPacket_FightError);
            netFramework.RegisterPacket((ushort)EMatchPacket.W2C_MatchResult, this.OnPacket_MatchResult);
            netFramework.RegisterPacket((ushort)EMatchPacket.FighterLoadingError, this.OnPacket_FighterLoadingError);
            netFramework.RegisterPacket((ushort)EDataSyncPacket.CommonRewardTip, OnPacket_CommonRewardTip);
            netFramework.RegisterPacket((ushort)EDataSyncPacket.W2C_WatchRewardInfo, OnPacket_WatchRewardInfo);
            netFramework.RegisterPacket((ushort)EDataSyncPacket.W2C_ChangeName, OnPacket_ChangeName);
            netFramework.RegisterPacket((ushort)EDataSyncPacket.W2C_SteamUserPwd, OnPacket_SteamUserPwd);

            MatchSys.Register();
            m_WatchSys.Register();
        }

        // 定位状态
        void OnPacket_UpdatePlayerStatus(Packet packet)
        {
            // With no local player the packet is left unread.
            if (Player.GetLocalPlayer() != null)
            {
                Player.GetLocalPlayer().OnPacket_UpdatePlayerStatus(packet);
            }
        }

        // 客户端验证结果
        void OnPacket_ClientVerifyResult(Packet packet)
        {
            // Any code other than OK (the role data is to be fetched) is treated as a failure, and
            // the only way out is back to the login scene.
            uint errorId = packet.ReadUint();
            if (errorId != (uint)EErrorId.OK)
            {
                //GetActorDataOK			需要拉取角色数据
                var message = new MessageBoxArg(Util.GetString("Prompt"), "获取角色数据失败:" + Util.GetString("EErrorId_" + errorId), "返回", UiMgr.GetInstance().GotoLoginSceneWithArg, "", (UnityActionParameter)null)
                {
                    m_IsClickAnywhereToClose = false,
                };

                // The error text comes from a string key built from the code, e.g. code 5 looks up
                // "EErrorId_5".
                MessageBox.Show(message);
            }
        }

        // 角色数据返回，显示角色数据
        public void OnPacket_PlayerListData(Packet packet)
        {
            uint errorId = packet.ReadUint();
            uint type = packet.ReadUint();

            if (errorId == (uint)EErrorId.OK)
            {
                // Type 0 with OK sends the player to role creation and marks the save file with
                // NewPlayer = 1; with OK and any other type this handler does nothing further.
                if (type == 0)
                {
                    //没角色  创建角色
                    UiMgr.GetInstance().GotoCreateRoleScene();
                    var saveFile = GameDll.MainMonoBehaviour.s_CommonSaveFile;
                    saveFile.SetInt("NewPlayer", 1, true);
                    return;
                }
            }
            else
            {
                // Unlike the other handlers, this box shows the raw error number, not a looked-up
                // string.
                MessageBoxArg messageBoxArg = new MessageBoxArg(Util.GetString("Prompt"), "获取角色数据失败:" + errorId, "确定", UiMgr.GetInstance().GotoLoginSceneWithArg, "", (UnityActionParameter)null)
                {
                    m_IsClickAnywhereToClose = false
                };
                MessageBox.Show(messageBoxArg);
                LogUtil.LogFormat("获取角色数据失败:{0}", errorId);
            }
        }

        // 角色数据创建失败提示
        public void OnPacket_CreatePlayerResult(Packet packet)
        {
            uint errorId = packet.ReadUint();

            if (errorId == (uint)EErrorId.OK)
            {
                LogUtil.Log("创建角色成功");
                try
                {
                    // Any exception from the SDK callback is dropped so that it cannot break
                    // packet handling.
                    TpSdk.Channel.OnCreatePlayer();
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // An invalid name gets fixed text; every other code is looked up as
                // "EUserErrorType_" plus the code and is logged.
                if (errorId == (uint)EUserErrorType.NameNotValid)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "创建角色失败:可能含有系统不支持的字符", "__MessageBoxNormalTip__");
                }
                else
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "创建角色失败:" + Util.GetString("EUserErrorType_" + errorId), "__MessageBoxNormalTip__");
                    LogUtil.LogFormat("创建角色失败:{0}", errorId);
                }
            }
        }

        // 角色数据请求完成
        public void OnPacket_PlayerDataOK(Packet packet)
        {
            // keepScene is true only for the value 1, and inBattle for any nonzero value. The hall
            // is loaded when keepScene is false, or when it is true, a GameScene exists and
            // inBattle is false. For example, keepScene 1 with inBattle nonzero leaves the current
            // scene in place.
            bool keepScene = packet.ReadUInt16() == 1;
            bool inBattle = packet.ReadUint64() != 0;

            if (!keepScene)
            {
                UiMgr.GetInstance().GotoHallScene(null);
            }
            else if (null != GameScene.Get() && !inBattle)
            {
                UiMgr.GetInstance().GotoHallScene(null);
            }

            //作为技能解锁参数
            var retData = new LitJson.JsonData();
            retData["fun"] = "OnPlayerDataOK";
            retData["arg"] = 0 + "";

            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", LitJson.JsonMapper.ToJson(retData));
        }

        // 角色数据
        public void OnPacket_PlayerData(Packet packet)
        {
            // The reads must follow the server's field order, since each read advances the packet.
            ulong entityId = packet.ReadUint64();
            string entityName = packet.ReadString();
            uint level = packet.ReadUInt16();

            UInt32 iconID = packet.ReadUint();
            ushort sex = packet.ReadUInt16();
            UInt32 money = packet.ReadUint();
            UInt32 yuanbao = packet.ReadUint();
            UInt32 lingshi = packet.ReadUint();
            UInt32 AchievementPoint = packet.ReadUint();
            UInt32 setting = packet.ReadUint();
            UInt32 setting1 = packet.ReadUint();
            UInt64 playerStatus = packet.ReadUint64();
            UInt32 flag = packet.ReadUint();
            UInt32 longzhu = packet.ReadUint();

            UInt32 shopWeekId = packet.ReadUint();
            UInt32 createTime = packet.ReadUint();
            uint changeNameTime = packet.ReadUint();
            ushort changeNameCount = packet.ReadUInt16();

            LogUtil.LogFormat("角色数据:{0}", entityName);

            Player player = null;
            // A different entity id makes the old local player Quit and be replaced by a new one.
            // The same id reuses the existing object, so state on it that is not assigned below is
            // kept.
            if (Player.m_LocalPlayer == null || Player.m_LocalPlayer.m_EntityId != entityId)
            {
                if (Player.m_LocalPlayer != null)
                {
                    Player.m_LocalPlayer.Quit();
                    Player.m_LocalPlayer = null;
                }
                player = new Player();
            }
            else
            {
                player = Player.m_LocalPlayer;
            }

            player.m_EntityId = entityId;
            player.m_EntityName = entityName;
            player.m_Level = level;
            player.m_IconID = iconID;
            player.m_Money = money;
            player.m_Yuanbao = yuanbao;
            player.m_Lingshi = lingshi;
            player.m_AchievementPoint = AchievementPoint;
            player.m_Longzhu = longzhu;

            player.m_PlayerStatus = playerStatus;
            player.m_Flag = flag;

            player.m_Setting = setting;
            player.m_Setting2 = setting1;
            player.m_Sex = sex;

            Player.m_LocalPlayer = player;
            // Reset for both new and reused players after the player becomes the local one.
            player.m_HasLoadedConfig = false;
            player.m_shopWeekId = shopWeekId;
            player.m_CreateTime = createTime;
            player.m_ChangeNameCount = changeNameCount;
            player.m_ChangeNameTime = changeNameTime;

            TpSdk.TDM.ReportLogin(player);
            TpSdk.TDM.ReportEvent("STEP", "PlayerDataOk");
            try
            {
                // SDK exceptions are dropped here too, after the login and step events have been
                // reported.
                TpSdk.Channel.OnSetPlayerData(player, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the tip name, style and argument count, then the count arguments. "TipBuyMoney"
        /// returns before any arguments are read and opens the buy tip instead of showing text.
        /// "NotFindFightSceneInfo" refreshes an open watch list and then still shows its tip text.
        /// </summary>
        static public void OnPacket_Tip(Packet packet)
        {
            string tipName = packet.ReadString();
            ETipStyle style = (ETipStyle)packet.ReadUInt16();
            ushort argCount = packet.ReadUInt16();

            string tip = "";
            if (tipName == "TipBuyMoney")
            {
                BuyTipUI.ShowBuyMoneyTip();
                return;
            }
            if (tipName == "NotFindFightSceneInfo")
            {
                WatchList watchList = UiMgr.GetInstance().GetUiByTag(EUiTag.WatchList) as WatchList;
                if (watchList != null)
                {
                    watchList.OnRequstWatchRoomList();
                }
            }
            // With no arguments the name is used as a plain string key; otherwise each argument is
            // read with ReadVar and passed to the lookup as format values.
            if (argCount == 0)
            {
                tip = Util.GetString(tipName);
            }
            else
            {
                object[] args = new object[argCount];
                for (int i = 0; i < argCount; ++i)
                {
                    args[i] = packet.ReadVar();
                }
                tip = Util.GetString(tipName, args);
            }

            // UpTipString shows the text as an up tip; every other style uses a normal box under
            // the Prompt title.
            if (style == ETipStyle.UpTipString)
            {
                MessageBox.ShowUpTipString(tip, true);
            }
            else
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), tip, "");
            }
            LogUtil.LogFormat("OnPacket_Tip:{0}", tipName);
        }

        static public void OnPacket_TipString(Packet packet)
        {
            string tip = packet.ReadString();
            ushort isUpTip = packet.ReadUInt16();

            // Only the value 1 selects the up tip; any other value gives a normal box.
            if (isUpTip == 1)
            {
                MessageBox.ShowUpTipString(tip, true);
            }
            else
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), tip, "");
            }
            LogUtil.LogFormat("OnPacket_TipString:{0}", tip);
        }

        static public void OnPacket_WatchRewardInfo(Packet packet)
        {
            // With no local player the packet is left unread.
            if (Player.m_LocalPlayer == null)
                return;
            Player.m_LocalPlayer.m_WatchRewardTimer = packet.ReadUint();
            Player.m_LocalPlayer.m_WatchRewardCount = packet.ReadUInt16();

            // The game scene's watcher award display is refreshed only when a scene and its game
            // scene both exist.
            if (Scene.Get() != null && Scene.Get().m_GameScene != null)
                Scene.Get().m_GameScene.UpdateWatcherAwrd();

        }

        static public void OnPacket_ChangeName(Packet packet)
        {
            if (Player.m_LocalPlayer == null)
                return;
            Player.m_LocalPlayer.m_EntityName = packet.ReadString();
            Player.m_LocalPlayer.m_ChangeNameTime = packet.ReadUint();
            Player.m_LocalPlayer.m_ChangeNameCount = packet.ReadUInt16();

            // The personal panel is redrawn only if the player info UI is inited and that panel is
            // active; the confirmation tip shows in every case.
            PlayerInfoUI playerUi = UiMgr.GetInstance().GetUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
            if (playerUi != null && playerUi.IsInited())
            {
                Transform personalTrans = playerUi.GetObject().transform.Find("Panel_Personage");
                if (personalTrans != null && personalTrans.gameObject.activeSelf)
                {
                    playerUi.UpdatePersonInfor();
                }
            }
            MessageBox.ShowNormalTip(Util.GetString("ChangeName"), Util.GetString("ChangeNameOK", Player.m_LocalPlayer.m_EntityName), "__MessageBoxNormalTip__");
        }


        static public void OnPacket_CommonRewardTip(Packet packet)
        {
            ERewardUIStyle style = (ERewardUIStyle)packet.ReadUInt16();
            ushort rewardItemCount = packet.ReadUInt16();
            // On a zero count or with no local player, neither the items nor the content string
            // are read.
            if (rewardItemCount <= 0 || Player.m_LocalPlayer == null)
            {
                return;
            }
            UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
            CommonRewardUI.CreateArg arg = new CommonRewardUI.CreateArg();
            arg.m_ShowType = style;
            for (ushort i = 0; i < rewardItemCount; ++i)
            {
                // All three fields are read before the type check, so entries of unlisted types
                // are dropped from the display without misaligning the following reads.
                ushort itemType = packet.ReadUInt16();
                ushort subId = packet.ReadUInt16();
                UInt32 count = packet.ReadUint();
                if (itemType == (ushort)EItemId.Money ||
                    itemType == (ushort)EItemId.YuanBao ||
                    itemType == (ushort)EItemId.Lingshi ||
                    itemType == (ushort)EItemId.Card ||
                    itemType == (ushort)EItemId.FlashCard ||
                    itemType == (ushort)EItemId.Equipment ||
                    itemType == (ushort)EItemId.UnblockableEquip ||
                    itemType == (ushort)EItemId.Talent ||
                    itemType == (ushort)EItemId.ChatBox ||
                    itemType == (ushort)EItemId.Achievement ||
                    itemType == (ushort)EItemId.WingShi ||
                    itemType == (ushort)EItemId.PrettyGirl ||
                    itemType == (ushort)EItemId.ActivityAward ||
                    itemType == (ushort)EItemId.OpenedBox ||
                    (itemType >= (ushort)EItemId.StarGemStart && itemType <= (ushort)EItemId.StarGemEnd))
                {
                    // Listed types, and any type in the StarGemStart to StarGemEnd range
                    // inclusive, are passed on with their count unchanged.
                    arg.AddItem(itemType, subId, count);
                }
                else if (itemType == (ushort)EItemId.RandomCard)
                {
                    // A RandomCard entry is expanded into count single cards. Count 3 gives three
                    // AddCard calls on the local collection and three cards in the reward list.
                    for (ushort index = 0; index < count; ++index)
                    {
                        bool isFull = false;
                        // Fullness is checked before the card is added: sub ids above 10000 are
                        // counted as Flash and the rest as Normal, and a count of 255 or more
                        // marks the card as full.
                        if (subId > 10000)
                        {
                            if (Player.m_LocalPlayer.m_OwnCards.GetCardCount(subId, EOwnCardType.Flash) >= byte.MaxValue)
                                isFull = true;
                        }
                        else if (Player.m_LocalPlayer.m_OwnCards.GetCardCount(subId, EOwnCardType.Normal) >= byte.MaxValue)
                            isFull = true;
                        Player.m_LocalPlayer.m_OwnCards.AddCard(subId, 1);
                        arg.AddCard(subId, isFull);
                        // Lua is told once per card, and only while LuaUi2 is inited.
                        if (UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LuaUi2) != null)
                            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "Activity_KeyCard_Update");
                    }
                }
            }

            // The content string comes after all item entries and is used as a string key.
            arg.m_content = Util.GetString(packet.ReadString());

            option.m_CreateArg = arg;
            // ForcePop is inserted and shown at once; every other style is queued with AddPopUI.
            if (arg.m_ShowType == GameDll.ERewardUIStyle.ForcePop)
            {
                PopUIMgr.GetInstance().InsertPopUI(new PopUIArg(EUiTag.CommonRewardUI, option));
                PopUIMgr.GetInstance().ShowNextPopUI();
            }
            else
            {
                PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.CommonRewardUI, option));
            }
            ShopUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Shop) as ShopUI;
            if (ui != null)
            {
                ui.UpdateLongzhuShop();
            }
        }

        /// <summary>
        /// Reads the error id and scene id, then ignores the packet unless it names the current
        /// scene. The scene is set to End, and both the button and the close callback go to
        /// BackToHall with the scene id as argument.
        /// </summary>
        public void OnPacket_FightError(Packet packet)
        {
            UInt32 errorId = packet.ReadUint();
            ulong sceneId = packet.ReadUint64();
            Scene scene = SceneMgr.GetInstance().m_Scene;
            if (scene == null)
                return;
            if (scene.m_EntityId != sceneId)
                return;
            scene.m_SceneState = ESceneState.End; //结束计时
            // The error text is looked up as "EErrorId_" plus the code.
            string tip = "战斗出现异常:" + Util.GetString("EErrorId_" + errorId);
            MessageBox.Show(new MessageBoxArg("GameNet", Util.GetString("Prompt"), tip, "退出战斗", BackToHall, null, BackToHall) { m_CallbackArg = sceneId });
            LogUtil.Log("OnPacket_FightError errorId=" + errorId);
        }
        public void OnPacket_MatchResult(Packet packet)
        {
            // A non-OK result shows the tip and returns before reading the rest of the packet,
            // leaving any earlier start data untouched.
            UInt32 result = packet.ReadUint();

            if (result != (uint)EErrorId.OK)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "匹配失败:" + Util.GetString("EErrorId_" + result), "__MessageBoxNormalTip__");
                return;
            }

            // New start data replaces any earlier data that was not yet sent, so only the latest
            // match is verified.
            m_SceneStartData = new SceneStartData();
            UInt32 sceneIp = packet.ReadUint();
            m_SceneVerifyCode = packet.ReadString();
            m_SceneStartData.m_SceneId = packet.ReadUint64();
            m_SceneStartData.m_FighterIndex = packet.ReadUInt16();
            m_SceneStartData.m_IsReconnectGame = packet.ReadUInt16();
            // Scene packets and the verify handler are registered on each successful match, before
            // the request can be sent.
            SceneMgr.GetInstance().Register();
            m_NetFramework.RegisterPacket((ushort)EScenePacket.VerifyResult, this.OnPacket_VerifyResult);
            MainMonoBehaviour.BeginFlashWindow();
            //老对战场景还没销毁
            Scene scene = Scene.Get();
            // If an older battle scene has not yet reached End, the verify request waits
            // for it to close. The delay coroutine restarts on each new match, so only one request
            // is ever pending.
            if (scene != null && scene.m_EntityId != m_SceneStartData.m_SceneId && scene.m_SceneState < ESceneState.End)
            {
                // This is reached only for an existing scene with a different id whose state is
                // still before End. A scene with the same id, or one already at End, falls through
                // to an immediate send.
                scene.m_NextSceneId = m_SceneStartData.m_SceneId;
                Util.StopCoroutineEx(null, m_DelaySceneStart);
                m_DelaySceneStart = Util.StartCoroutineEx(null, DelaySendSceneVerifyRequest());
                LogUtil.LogWarning("OnPacket_MatchResult OldScene=" + scene.m_EntityId + " NextSceneId=" + scene.m_NextSceneId);
                return;
            }
            SendSceneVerifyRequest();
        }
        /// <summary>
        /// Writes the player id, the framework verify code, the scene id, the scene verify code,
        /// the fighter index and the reconnect flag, in this order, into packet 0x401. It needs a
        /// local player. Clearing the start data and the coroutine afterwards means a later direct
        /// or delayed call sends nothing.
        /// </summary>
        public void SendSceneVerifyRequest()
        {
            if (m_SceneStartData == null)
            {
                return;
            }
            ClientConnection clientCon = NetFramework.GetInstance().GetClientConnection();
            Packet packet = clientCon.BeginWritePacket(0x401);
            packet.Write(Player.m_LocalPlayer.m_EntityId);
            packet.Write(NetFramework.GetInstance().m_VerifyCode);
            packet.Write(m_SceneStartData.m_SceneId);
            packet.Write(m_SceneVerifyCode);
            packet.Write(m_SceneStartData.m_FighterIndex);
            packet.Write(m_SceneStartData.m_IsReconnectGame);
            clientCon.EndPacket();

            m_SceneStartData = null;
            Util.StopCoroutineEx(null, m_DelaySceneStart);
            m_DelaySceneStart = null;
        }
        private IEnumerator DelaySendSceneVerifyRequest()
        {
            //等3秒老对战场景还是没销毁就强制进入匹配
            yield return new WaitForSeconds(3);
            // Only logs; the send below runs either way and returns on its own if the request was
            // already sent.
            if (m_SceneStartData != null && m_SceneStartData.m_SceneId > 0)
            {
                LogUtil.LogWarning("DelaySendSceneVerifyRequest NextSceneId=" + m_SceneStartData.m_SceneId);
            }
            SendSceneVerifyRequest();
        }

        // 战斗服务器验证结果
        void OnPacket_VerifyResult(Packet packet)
        {
            // Removes any box opened under the "GameNet" fix name before the result is shown.
            TipsCanvas.Instance().RemoveUiByFixName("GameNet");
            uint errorId = packet.ReadUint();
            LogUtil.LogFormat("战斗服务器验证结果:{0}", errorId);
            if (errorId != (uint)EErrorId.OK)
            {
                MessageBox.Show(new MessageBoxArg("GameNet", Util.GetString("Prompt"), "对战服务器验证失败:" + Util.GetString("EErrorId_" + errorId), "确定"));
            }
        }

        void OnPacket_FighterLoadingError(Packet packet)
        {
            TipsCanvas.Instance().RemoveUiByFixName("GameNet");
            UInt64 sceneId = packet.ReadUint64();
            UInt16 myIndex = packet.ReadUInt16();
            // The whole packet is read before the scene check. Entry myIndex is our side and
            // (myIndex + 1) % 2 is the other, e.g. myIndex 1 compares entry 1 with entry 0.
            UInt16[] connectState = new UInt16[2];
            UInt16[] loadingState = new UInt16[2];
            connectState[0] = packet.ReadUInt16();
            connectState[1] = packet.ReadUInt16();
            loadingState[0] = packet.ReadUInt16();
            loadingState[1] = packet.ReadUInt16();

            Scene scene = SceneMgr.GetInstance().m_Scene;
            if (scene == null)
                return;
            if (scene.m_EntityId != sceneId)
                return;
            scene.m_SceneState = ESceneState.End; //结束计时

            string tip = "战斗场景创建失败:";
            // A state of 1 reads as success; every other value reads as failure.
            tip += "\n连接状态  我方:" + (connectState[myIndex] == 1 ? "成功" : "失败") + " 对方:" + (connectState[(myIndex + 1) % 2] == 1 ? "成功" : "失败");
            tip += "\n加载状态  我方:" + (loadingState[myIndex] == 1 ? "成功" : "失败") + " 对方:" + (loadingState[(myIndex + 1) % 2] == 1 ? "成功" : "失败");
            MessageBox.Show(new MessageBoxArg("GameNet", Util.GetString("Prompt"), tip, "确定", BackToHall, null, BackToHall) { m_CallbackArg = sceneId });
            LogUtil.Log("OnPacket_FighterLoadingError tip=" + tip);
        }


        /// <summary>
        /// Acts only when arg is a boxed UInt64 equal to the current scene id, so a box left from
        /// an older scene does nothing once the scene has changed.
        /// </summary>
        public void BackToHall(object arg)
        {
            Scene curScene = SceneMgr.GetInstance().m_Scene;
            if (curScene != null && arg != null && arg is UInt64 && (UInt64)arg == curScene.m_EntityId)
                curScene.BackToHall(arg);
        }

        static public void OnPacket_SteamUserPwd(Packet packet)
        {
            if (Player.m_LocalPlayer == null)
                return;
            // Type 1 reports a new binding and type 2 an existing one; any other type shows
            // nothing.
            UInt32 type = packet.ReadUint();
            if (type == 1)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("SteamUserBindOK"), "__MessageBoxNormalTip__");
                return;
            }
            if (type == 2)//已经绑定
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("AlreadySteamUserBind"), "__MessageBoxNormalTip__");
                return;
            }
        }
    }
}
