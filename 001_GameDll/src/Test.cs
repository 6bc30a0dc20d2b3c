/*
 * A developer test-command console for the game client. CheckCheat watches key releases for the C,
 * C, T sequence, and EnableCheck is a direct switch; both flip the shared s_OpenCheat flag. OnTest
 * splits a typed line, lowercases the first word and dispatches on it. Many branches run only in
 * the Unity editor. A branch either writes a packet to the client or scene connection, opens or
 * queues UI, or changes local settings. The private export and import helpers turn a deck into a
 * text file and read such a file back into a SaveDeck packet.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using System.Collections;

namespace GameDll
{
    class Test
    {
        /// <summary>
        /// Both EnableCheck and a completed key sequence in CheckCheat flip this same flag, so
        /// either path undoes the other.
        /// </summary>
        public static bool s_OpenCheat = false;
        /// <summary>
        /// 测试命令输入index,输入了cct将打开/关闭测试面板
        /// </summary>
        public static int s_InputIndex = 0;
        /// <summary>
        /// 打开/关闭测试命令
        /// </summary>
        public static void EnableCheck()
        {
            // Flips the flag and then shows a tip that matches the new state.
            s_OpenCheat = !s_OpenCheat;
            if (s_OpenCheat == true)
                MessageBox.ShowUpTipString("开启测试命令", true, 0);
            else
                MessageBox.ShowUpTipString("关闭测试命令", true, 0);
        }
        /// <summary>
        /// 监测测试命令
        /// 输入cct将打开测试面板
        /// </summary>
        public static void CheckCheat()
        {
            // The sequence to type; s_InputIndex counts how many of its keys have been matched so
            // far.
            KeyCode[] c_Cheat = { KeyCode.C, KeyCode.C, KeyCode.T};
            // The index goes back to 0 after a full match or a miss, so this bound holds on every
            // call.
            if (s_InputIndex >= 0 && s_InputIndex < c_Cheat.Length)
            {
                // Only the next expected key is checked. Any call in which that key is not
                // released resets progress to 0, including a call with no key input at all.
                if (Input.GetKeyUp(c_Cheat[s_InputIndex]) == true)
                {
                    s_InputIndex++;
                    // Example: releasing C takes the index to 1, C to 2 and T to 3. Since 3 equals
                    // Length, the index resets to 0 and the flag toggles.
                    if (s_InputIndex == c_Cheat.Length)
                    {
                        s_InputIndex = 0;
                        s_OpenCheat = !s_OpenCheat;
                        if (s_OpenCheat == true)
                            MessageBox.ShowUpTipString("开启测试命令", true, 0);
                        else
                            MessageBox.ShowUpTipString("关闭测试命令", true, 0);
                    }
                }
                else
                {
                    s_InputIndex = 0;
                }
            }
        }
        /// <summary>
        /// 当点击测试命令
        /// </summary>
        public static bool OnTest(string cmds)
        {
            string tempcmds = cmds;
            // Splits on single spaces, so arguments are positional and two spaces in a row produce
            // an empty element.
            string[] cmdarray = tempcmds.Split(' ');
            if (cmdarray.Length == 0)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "命令不能为空");
                return false;
            }
            // Fetched once up front and reused by the branches that send over the client
            // connection.
            ClientConnection clientConnection = (ClientConnection)NetFramework.GetInstance().GetClientConnection();

            // Only the command word is trimmed and lowercased. Arguments keep their case, so
            // "customroom create" matches the command but not the "Create" sub-command.
            string cmdidx = cmdarray[0].Trim().ToLower();
            // Any command that is editor-only here falls through to the final else when run
            // outside the editor, and OnTest returns false.
            if (cmdidx == "dup" && UnityEngine.Application.isEditor == true)
            {
                // Both values start at 0; int.TryParse leaves 0 when an argument does not parse.
                int tsId = 0;
                int fighterIndex = 0;
                if (cmdarray.Length > 1)
                {
                    int.TryParse(cmdarray[1], out tsId);
                }

                if (cmdarray.Length > 2)
                {
                    int.TryParse(cmdarray[2], out fighterIndex);
                }

                // Example: "dup 5 1" sends SendStart(5, 1). A missing or non-positive id sends
                // nothing, but the command still counts as handled.
                if (0 < tsId)
                {
                    Player.m_LocalPlayer.m_DupScene.SendStart((UInt16)tsId, (UInt16)fighterIndex);
                }
            }
            else if (cmdidx == "help" && UnityEngine.Application.isEditor == true)
            {
                GameScene.PushHelpTipsUI();
            }
            else if (cmdidx == "wel" && UnityEngine.Application.isEditor == true)
            {
                // 欢迎界面
                UiMgr.GetInstance().OpenUi(EUiTag.Welcome, UiOpenOptionAndStyle.OPEN_POPUP_SCENE_L1, null);
            }
            else if (cmdidx == "open" && UnityEngine.Application.isEditor == true)
            {
                // Sets the in-memory flag and also stores 1 under "OpenFlag" through
                // Util.SetSaveIndex.
                OpenMgr.m_OpenFlag = true;
                Util.SetSaveIndex("OpenFlag", 1);
            }
            else if (cmdidx == "addexp" && UnityEngine.Application.isEditor == true)
            {
                // The amount is required; uint.Parse throws on text that is not an unsigned
                // number.
                if (cmdarray.Length < 2)
                    return false;
                Player.GetLocalPlayer().OnTestAddExp(uint.Parse(cmdarray[1]));
            }
            else if (cmdidx == "addlingshi" && UnityEngine.Application.isEditor == true)
            {
                if (cmdarray.Length < 2)
                    return false;
                // Same argument rule as addexp, with the amount applied to the Lingshi money type.
                Player.GetLocalPlayer().OnTestAddMoney(EMoneyType.Lingshi, uint.Parse(cmdarray[1]));
            }    
            else if(cmdidx == "fg" && UnityEngine.Application.isEditor == true)
            {
                // Sends a packet with no payload: BeginWritePacket starts it with the opcode and
                // EndPacket finishes it. The local guide mask is then closed and the guide marked
                // finished.
                Packet refreshpacket = clientConnection.BeginWritePacket((ushort)EGuidePacket.OnTestFinishAll);
                clientConnection.EndPacket();
                GuideMgr.GetInstance().CloseMaskHighLight();
                GuideMgr.GetInstance().FinishGuide();
            }
            else if (cmdidx == "show" && UnityEngine.Application.isEditor == true)
            {
                // Scene commands go over SceneMgr's connection, not clientConnection. Nothing is
                // sent when no scene connection exists.
                if (SceneMgr.GetConn() != null)
                {
                    Packet refreshpacket = (Packet)SceneMgr.GetConn().BeginWritePacket((ushort)EScenePacket.OnTestShowCardResult);
                    SceneMgr.GetConn().EndPacket();
                }
            }
            else if (cmdidx == "win" && UnityEngine.Application.isEditor == true)
            {
                if (SceneMgr.GetConn() != null)
                {
                    // Same empty-payload pattern as "show", with the win opcode.
                    Packet refreshpacket = (Packet)SceneMgr.GetConn().BeginWritePacket((ushort)EScenePacket.OnTestWin);
                    SceneMgr.GetConn().EndPacket();
                }
            }
            else if (cmdidx == "card" && UnityEngine.Application.isEditor == true)
            {
                if (SceneMgr.GetConn() != null)
                {
                    // The card id is required and the count defaults to 1. For example, "card 1001
                    // 2" writes 1001 and then 2.
                    if (cmdarray.Length < 2)
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), "给指定手牌命令: card CardId CardCount");
                        return false;
                    }
                    UInt16 ms_CardId = UInt16.Parse(cmdarray[1]);
                    UInt16 ms_CardCount = 1;
                    if (cmdarray.Length > 2)
                    {
                        ms_CardCount = UInt16.Parse(cmdarray[2]);
                    }
                    Packet cardpacket = (Packet)SceneMgr.GetConn().BeginWritePacket((ushort)EScenePacket.OnGetHandCard);
	                cardpacket.Write(ms_CardId);
                    cardpacket.Write(ms_CardCount);
                    SceneMgr.GetConn().EndPacket();
                }
            }
            else if (cmdidx == "replay")
            {
                if (cmdarray.Length < 2)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "观看录像命令: replay ReplayId WatchFighterIndex");
                    return false;
                }
                UInt16 ms_FighterIndex = 0;
                if (cmdarray.Length == 3)
                {
                    ms_FighterIndex = UInt16.Parse(cmdarray[2]);
                }
                // This request is built from a raw opcode rather than an EMatchPacket member.
                Packet refreshpacket = (Packet)clientConnection.BeginWritePacket((ushort)2078);
                // Payload order: the replay id as UInt64, then the fighter index as UInt16.
                refreshpacket.Write(UInt64.Parse(cmdarray[1]));
                refreshpacket.Write(ms_FighterIndex);
                clientConnection.EndPacket();
            }
            else if (cmdidx == "watch")
            {
                if (cmdarray.Length < 2)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "观战命令: watch SceneId WatchFighterIndex");
                    return false;
                }
                UInt16 ms_FighterIndex = 0;
                if (cmdarray.Length == 3)
                {
                    ms_FighterIndex = UInt16.Parse(cmdarray[2]);
                }
                Packet refreshpacket = (Packet)clientConnection.BeginWritePacket((ushort)EMatchPacket.C2W_WatchRequest);
                // The enter type goes first, ahead of the scene id and fighter index, which use
                // the same argument rules as "replay".
                refreshpacket.Write((uint)EWatchReplayEnterType.EWRET_WatchBattle);
                refreshpacket.Write(UInt64.Parse(cmdarray[1]));
                refreshpacket.Write(ms_FighterIndex);
                clientConnection.EndPacket();
            }
            else if (cmdidx == "disconnect" && UnityEngine.Application.isEditor == true)
            {
                var connection = NetFramework.GetInstance().GetClientConnection();
                // Acts only on a connection that is currently Connected. After Close, the state is
                // set to Disconnected here as well.
                if (connection != null && connection.m_ConnectionState == ConnectionState.Connected)
                {
                    connection.Close();
                    connection.m_ConnectionState = ConnectionState.Disconnected;
                    LogUtil.Log("OnTest Disconnect");
                }
            }
            else if (cmdidx == "disconnecttimeout" && UnityEngine.Application.isEditor == true)
            {
                var connection = NetFramework.GetInstance().GetClientConnection();
                if (connection != null)
                {
                    // Overwrites the connection's last-receive time with 0.1f; the log names this
                    // the timeout test.
                    connection.m_LastRecvPacketTime = 0.1f;
                    LogUtil.Log("OnTest Disconnect Timeout");
                }
            }
            else if (cmdidx == "reconnect" && UnityEngine.Application.isEditor == true)
            {
                var connection = NetFramework.GetInstance().GetClientConnection();
                if (connection != null)
                {
                    // Delegates to the connection's own reconnect test; nothing happens without a
                    // connection.
                    connection.StartReconnectTest();
                    LogUtil.Log("OnTest StartReconnectTest");
                }
            }
            else if (cmdidx == "mute")
            {
                // 每点一次 in out循环
                AudioListener.volume = AudioListener.volume == 0 ? 1 : 0; 
                // Any volume other than exactly 0 becomes 0, and 0 becomes 1. The result is
                // persisted under "Volume" in the common save file.
                MainMonoBehaviour.s_CommonSaveFile.SetFloat("Volume", AudioListener.volume, true);
            }
            else if (cmdidx == "add" && UnityEngine.Application.isEditor == true)
            {
                // With three tokens, the type is copied from the id: "add 10 5" gives id 10, type
                // 10, count 5. With four or more, "add 10 3 5" gives id 10, type 3, count 5. With
                // fewer, all stay 0 and nothing is added.
                int itemid_ = 0;
                int itemtype_ = 0;
                int count_ = 0;
                if (cmdarray.Length == 3)
                {
                    int.TryParse(cmdarray[1], out itemid_);
                    int.TryParse(cmdarray[2], out count_);
                    itemtype_ = itemid_;
                }
                else if (cmdarray.Length > 3)
                {
                    int.TryParse(cmdarray[1], out itemid_);
                    int.TryParse(cmdarray[2], out itemtype_);
                    int.TryParse(cmdarray[3], out count_);
                }
                // Requires a positive id and count; the values are then narrowed to the widths
                // OnTestAdd takes.
                if (0 < itemid_ && count_ > 0)
                {
                    Player.m_LocalPlayer.m_Bag.OnTestAdd((UInt16)itemid_, (UInt16)itemtype_, (UInt32)count_);
                }
            }
            else if (cmdidx == "questaccept" && UnityEngine.Application.isEditor == true)
            {
                if (cmdarray.Length < 2)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "接日常任务命令: QuestAccept QuestId");
                    return false;
                }
                // The quest Test opcode carries a string sub-command, here "Accept", followed by
                // the quest id.
                Packet questpacket = (Packet)clientConnection.BeginWritePacket((UInt16)EQuestPacket.Test);
                questpacket.Write("Accept");
                questpacket.Write(UInt16.Parse(cmdarray[1]));
                clientConnection.EndPacket();
            }
            else if (cmdidx == "questclear" && UnityEngine.Application.isEditor == true)
            {
                //清空任务
                Packet questpacket = (Packet)clientConnection.BeginWritePacket((UInt16)EQuestPacket.Test);
                // Sends the "Clear" sub-command with no other fields, then also empties the local
                // quest list.
                questpacket.Write("Clear");
                clientConnection.EndPacket();
                //清空已收到的
                Player.GetLocalPlayer().m_Quest.Clear();
            }
            else if (cmdidx == "bp" && UnityEngine.Application.isEditor == true)
            {
                // Passes the local player's ban-pick room to the UI as its creation argument.
                BanPickRoom room = Player.GetLocalPlayer().m_BanPickRoom;
                UiOpenOptionAndStyle style = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, room);
                UiMgr.GetInstance().OpenUi(EUiTag.BanPick, style, null);
            }
            else if (cmdidx == "deckassist" && UnityEngine.Application.isEditor == true)
            {
                // Opens the deck-assist screen with the fixed argument values 123 and "Name".
                DeckAssistSelectDeckUI.CreateArg arg = new DeckAssistSelectDeckUI.CreateArg( 123, "Name" );
                UiOpenOptionAndStyle style = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, arg);
                UiMgr.GetInstance().OpenUi(EUiTag.DeckAssistSelectDeck, style, null);
            }
            else if (cmdidx == "teacherui" && UnityEngine.Application.isEditor == true)
            {
                // 导师界面
                UiMgr.GetInstance().OpenUi(EUiTag.TeccherUi, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN, null);
            }
            // 申请拜师 
            else if (cmdidx == "apprenticerequest" && UnityEngine.Application.isEditor == true)
            {
                ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
                Packet packet = connection.BeginWritePacket((ushort)ESocialPacket.ApprenticeRequest);
                // Convert.ToUInt64 throws when the text is not a valid unsigned number.
                packet.Write(Convert.ToUInt64(cmdarray[1]));	// 导师ID 
                connection.EndPacket();
            }
            else if (cmdidx == "recommendteacherlist" && UnityEngine.Application.isEditor == true)
            {
                // 拉取推荐导师列表  
                ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
                // Empty-payload request.
                Packet packet = connection.BeginWritePacket((ushort)ESocialPacket.RecommendTeacherList);
                connection.EndPacket();
            }
            // 拜师响应
            else if (cmdidx == "apprenticeresponse" && UnityEngine.Application.isEditor == true)
            {
                ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
                Packet packet = connection.BeginWritePacket((ushort)ESocialPacket.ApprenticeResponse);
                packet.Write(Convert.ToUInt64(cmdarray[1]));	// 导师ID
                // The second field is written as a UInt16 after the teacher id.
                packet.Write(Convert.ToUInt16(cmdarray[2]));	// 是否同意
                connection.EndPacket();
            }
            // 毕业请求 
            else if (cmdidx == "graduaterequest" && UnityEngine.Application.isEditor == true)
            {
                ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
                Packet packet = connection.BeginWritePacket((ushort)ESocialPacket.GraduateRequest);
                // Empty-payload request.
                connection.EndPacket();
            }
            // 离开导师请求 
            else if (cmdidx == "leaveteacherrequest" && UnityEngine.Application.isEditor == true)
            {
                ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
                Packet packet = connection.BeginWritePacket((ushort)ESocialPacket.LeaveTeacherRequest);
                // Empty-payload request.
                connection.EndPacket();
            }
            // 踢除学生
            else if (cmdidx == "kickstudentrequest" && UnityEngine.Application.isEditor == true)
            {
                ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
                Packet packet = connection.BeginWritePacket((ushort)ESocialPacket.KickStudentRequest);
                // Writes one UInt64 taken from the first argument.
                packet.Write(Convert.ToUInt64(cmdarray[1]));	//  kId
                connection.EndPacket();
            }
            else if (cmdidx == "customroom")
            {
                // Not limited to the editor. Each sub-command checks its own token count. An
                // unrecognised sub-command sends nothing but still reaches the log and returns
                // true.
                if (cmdarray.Length < 2)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "自定义比赛房间命令: CustomRoom Cmd Args");
                    return false;
                }

                if (cmdarray[1] == "Create")
                {
                    // 创建房间
                    if (cmdarray.Length < 4)
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), "自定义比赛房间命令: CustomRoom Create SceneType BanPickType");
                        return false;
                    }

                    // Example: "CustomRoom Create 3 1" writes 3 and then 1 as uint.
                    Packet packet = (Packet)clientConnection.BeginWritePacket((ushort)EMatchPacket.CustomRoomCreate);
                    packet.Write(uint.Parse(cmdarray[2]));	// SceneType
                    packet.Write(uint.Parse(cmdarray[3]));	// BanPickType
                    clientConnection.EndPacket();
                }
                else if (cmdarray[1] == "Join")
                {
                    // 进入房间
                    if (cmdarray.Length < 3)
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), "自定义比赛房间命令: CustomRoom Join RoomId");
                        return false;
                    }

                    // The room id is the only field.
                    Packet packet = (Packet)clientConnection.BeginWritePacket((ushort)EMatchPacket.CustomRoomJoin);
                    packet.Write(uint.Parse(cmdarray[2]));	// RoomId
                    clientConnection.EndPacket();
                }
                else if (cmdarray[1] == "Leave")
                {
                    // 离开房间
                    if (cmdarray.Length < 3)
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), "自定义比赛房间命令: CustomRoom Leave RoomId");
                        return false;
                    }

                    // The room id is the only field.
                    Packet packet = (Packet)clientConnection.BeginWritePacket((ushort)EMatchPacket.CustomRoomLeave);
                    packet.Write(uint.Parse(cmdarray[2]));	// RoomId
                    clientConnection.EndPacket();
                }
                else if (cmdarray[1] == "Deck")
                {
                    // 推荐卡组
                    if (cmdarray.Length < 5)
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), "自定义比赛房间命令: CustomRoom Deck RoomId SceneType BanPickType");
                        return false;
                    }

                    // 选牌组界面
                    MultiDeckSelectUI.CreateArg arg = new MultiDeckSelectUI.CreateArg((ESceneType)uint.Parse(cmdarray[3]), (EBanPickType)uint.Parse(cmdarray[4]));
                    // Marks the deck screen as opened for a custom room, so the room id set next
                    // goes with it.
                    arg.m_IsCustomRoom = true;
                    arg.m_RoomId = uint.Parse(cmdarray[2]);
                    UiOpenOptionAndStyle style = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN, arg);
                    UiMgr.GetInstance().OpenUi(EUiTag.MultiDeckSelect, style, null);
                }
                else if (cmdarray[1] == "Start")
                {
                    // 开始比赛
                    if (cmdarray.Length < 3)
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), "自定义比赛房间命令: CustomRoom Start RoomId");
                        return false;
                    }

                    // The room id is the only field.
                    Packet packet = (Packet)clientConnection.BeginWritePacket((ushort)EMatchPacket.CustomRoomStart);
                    packet.Write(uint.Parse(cmdarray[2]));	// RoomId
                    clientConnection.EndPacket();
                }
            }
            else if( cmdidx == "uitest" )
            {
                // Queues the popup through PopUIMgr rather than opening it directly, with 2 as its
                // creation argument.
                UiOpenOptionAndStyle style = UiOpenOptionAndStyle.NewPopupScene();
                style.m_CreateArg = new MaxLadderLevelUI.CreateArg(2);
                PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.MaxLadderLevel, style, null));
            }
            else if (cmdidx == "exportdeck" )
            {
                if (cmdarray.Length < 2)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "导出牌组数据 ExportDeck DeckIndex(从1开始)");
                    return false;
                }

                // The user gives a 1-based index: "exportdeck 1" reads deck 0. A missing deck
                // returns false with no tip.
                int index = int.Parse(cmdarray[1]) -1;
                Deck deck = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(index);
                if (deck == null)
                {
                    return false;
                }

                if (ExportDeckDataToFile(deck))
                {
                    // This path rebuilds the ExportDecks\<entityId>\<index+1>.deck name that
                    // ExportDeckDataToFile writes to.
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "保存到:" + Util.GetWritePath("ExportDecks\\") + Player.GetLocalPlayer().m_EntityId + "\\" + (deck.m_DeckIndex + 1) + ".deck");
                }
            }
            else if (cmdidx == "exportdeckall"  )
            {
                // Counts only successful exports; decks that fail export are skipped without a
                // message.
                int count = 0;
                for( int i = 0; i < Player.GetLocalPlayer().m_Decks.GetDeckCount(); i++ )
                {
                    Deck deck = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(i);
                    // A null deck ends the whole command with false, so decks after it are not
                    // exported and no summary is shown.
                    if (deck == null)
                    {
                        return false;
                    }
                    if (ExportDeckDataToFile(deck) == true)
                    { 
                        count++;
                    }
                }
                if (count > 0)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "保存" + count + "个牌组到:" + Util.GetWritePath("ExportDecks\\") + Player.GetLocalPlayer().m_EntityId);
                }
            }
            else if (cmdidx == "importdeck")
            {
                if (cmdarray.Length < 3)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "导入牌组数据 ImportDeck DeckIndex(从1开始) fileName");
                    return false;
                }

                // A 1-based index as in exportdeck. The file name is one token, so it cannot
                // contain spaces after the split.
                int index = int.Parse(cmdarray[1]) - 1;
                string filename = cmdarray[2];
                Deck deck = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(index);
                if (deck == null)
                {
                    return false;
                }
                if (ImportDeckDataFromFile(deck, filename) == false)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "导入失败");
                }
            }
            else if (cmdidx == "importdeckall")
            {
                if (cmdarray.Length < 2)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "批量导入牌组数据 ImportDeckAll DirPath");
                    return false;
                }

                // Looks for 1.deck, 2.deck and so on in the folder, matching the export naming.
                // The result of each import is not checked.
                string path = cmdarray[1];
                for (int i = 0; i < Player.GetLocalPlayer().m_Decks.GetDeckCount(); i++)
                {
                    Deck deck = Player.GetLocalPlayer().m_Decks.GetDeckByIndex(i);
                    if (deck == null)
                    {
                        return false;
                    }

                    string filename = path + "\\" + (i+1) + ".deck";
                    ImportDeckDataFromFile(deck, filename);
                    
                }
            }
            else if (cmdidx == "cards" && UnityEngine.Application.isEditor == true)
            {
                var connection = NetFramework.GetInstance().GetClientConnection();
                // The item TestCommand opcode carries a string sub-command, here "GetAllCards".
                Packet packet = (Packet)connection.BeginWritePacket((ushort)EItemPacket.TestCommand);
                packet.Write("GetAllCards");
                connection.EndPacket();
            }
            else if (cmdidx == "code" && UnityEngine.Application.isEditor == true)
            {
                var connection = NetFramework.GetInstance().GetClientConnection();
                // Writes the fixed field values below in this order and sends them.
                Packet packet = (Packet)connection.BeginWritePacket((ushort)EItemPacket.C2W_ItemExchangeCode);
                packet.Write("<REDEEM_CODE>");
                packet.Write("uc");
                packet.Write(0);
                connection.EndPacket();
            }
            else if (cmdidx == "luaload" && UnityEngine.Application.isEditor == true)
            {
                // Unity's SendMessage calls a StartLoadLua method on the components of the main
                // camera's GameObject.
                MainMonoBehaviour.s_MainCamera.SendMessage("StartLoadLua");
            }
            else if( cmdidx == "juanzhoumove" && UnityEngine.Application.isEditor == true )
            {
                // Needs a UI name and a back flag. The flag is true only for "true" in any case.
                if( cmdarray.Length < 3 )
                {
                    return false;
                }


                string uiname_ = cmdarray[1];
                string isback = cmdarray[2];


                if (HallScene.GetInstance() != null)
                {
                    // The name is matched without regard to case against four EUiTag names. Any
                    // other name shows a tip, and nothing happens when there is no hall scene
                    // instance.
                    if (uiname_.ToLower() == EUiTag.Pve.ToString().ToLower())
                    { 
                        HallScene.GetInstance().JuanzhouGotoFront( EUiTag.Pve, isback.ToLower() == "true" );
                    }
                    else if(uiname_.ToLower() == EUiTag.LadderMatch.ToString().ToLower())
                    {
                        HallScene.GetInstance().JuanzhouGotoFront( EUiTag.LadderMatch, isback.ToLower() == "true" );
                    }
                    else if( uiname_.ToLower() == EUiTag.NowMatch.ToString().ToLower() )
                    {
                        HallScene.GetInstance().JuanzhouGotoFront( EUiTag.NowMatch, isback.ToLower() == "true" );
                    }
                    else if( uiname_.ToLower() == EUiTag.UnFinishDup.ToString().ToLower() )
                    { 
                        HallScene.GetInstance().JuanzhouGotoFront( EUiTag.UnFinishDup, isback.ToLower() == "true" );
                    }
                    else
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), "参数不正确:" + cmdidx );
                    }
                }
            }
            else if( cmdidx == "shownode" )
            {
                string nodename_ = cmdarray[1];
                string show_ = cmdarray[2];
                // GameObject.Find looks the node up by name; "1" activates it and any other value
                // deactivates it.
                UnityEngine.GameObject go = UnityEngine.GameObject.Find(nodename_);
                if( go != null )
                { 
                    UiUtil.SafeActiveObject( go.transform, show_ == "1" );
                }
            }
            else if (cmdidx == "forceenglish")
            {
                // Stores the parsed integer in PlayerPrefs and saves at once, so it persists
                // across runs.
                int en = int.Parse(cmdarray[1]);
                UnityEngine.PlayerPrefs.SetInt("ForceEnglish", en);
                UnityEngine.PlayerPrefs.Save();
            }
            else
            {
                // Reached by unknown commands and by editor-only commands outside the editor;
                // these return false without logging.
                return false;
            }
            // Only matched commands reach this log line, including those whose arguments were
            // ignored.
            LogUtil.Log(" 点击了测试命令:" + cmds);
            return true;
        }

        private static bool ExportDeckDataToFile(Deck deck)
        {
            if (Util.IsMobilePlatform())
            {
                return false;
            }
            if (deck.m_IsValid == false)
            {
                return false;
            }

            ulong entityId = Player.GetLocalPlayer().m_EntityId;
            string content = deck.m_DeckName;
            CardData heroData = CardDataMgr.GetInstance().GetCardData(deck.m_HeroCardId);
            if (heroData == null)
            {
                return false;
            }
            // Names are only for reading; ImportDeckDataFromFile uses just the leading numbers of
            // each line.
            content += "\n" + deck.m_HeroCardId + " " + heroData.GetName();
            foreach (UInt16 cardId in deck.m_MainCards.Keys)
            {
                // The stored count is narrowed to ushort for the line.
                ushort cardCount = (ushort)deck.m_MainCards[cardId];
                CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                if (cardData == null)
                {
                    return false;
                }
                content += "\n" + cardId + " " + cardCount + " " + cardData.GetName();
            }

            try
            {
                // Folder layout is ExportDecks\<entityId>, with each level created if missing.
                string path = Util.GetWritePath("ExportDecks");
                if (Directory.Exists(path) == false)
                {
                    Directory.CreateDirectory(path);
                }
                path = path + "\\" + entityId;
                if (Directory.Exists(path) == false)
                {
                    Directory.CreateDirectory(path);
                }

                // The file name is the 1-based deck index, e.g. deck 0 becomes "1.deck";
                // CreateText overwrites an existing file.
                FileInfo fileInfo = new FileInfo(path + "\\" + (deck.m_DeckIndex + 1) + ".deck");

                StreamWriter sw = fileInfo.CreateText();
                sw.Write(content);
                sw.Flush();
                sw.Close();
                sw.Dispose();

                return true;
            }
            catch (System.Exception e)
            {
                // A file-system error is shown as a tip and the method falls through to return
                // false.
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "保存失败:" + e.Message);
            }

            return false;
        }

        /// <summary>
        /// Reads the format that ExportDeckDataToFile writes and sends it as a SaveDeck packet for
        /// the given deck's slot. The local Deck object is not changed here. It returns false on
        /// mobile, for a missing file, an empty hero line, a card line with fewer than two fields,
        /// or an unknown id. Non-numeric ids or counts make UInt16.Parse throw.
        /// </summary>
        private static bool ImportDeckDataFromFile(Deck deck, string fileName)
        {
            if (Util.IsMobilePlatform())
            {
                return false;
            }

            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Exists == false)
            {
                return false;
            }

            StreamReader sr = File.OpenText(fileName);

            // The first line is the deck name; an empty or missing one is sent as "".
            string name = sr.ReadLine();

            string heroLine = sr.ReadLine();
            if (string.IsNullOrEmpty(heroLine))
            {
                return false;
            }
            string[] heroArray = heroLine.Split(' ');
            if (heroArray.Length < 1)
            {
                return false;
            }
            // Only the first field of the hero line is used; the hero's name after it is ignored.
            UInt16 heroId = UInt16.Parse(heroArray[0]);
            if (CardDataMgr.GetInstance().GetCardData(heroId) == null)
            {
                return false;
            }

            Hashtable mainCards = new Hashtable();
            // Card lines run until the first empty line or the end of the file, where ReadLine
            // returns null.
            while (true)
            {
                string cardLine = sr.ReadLine();
                if (string.IsNullOrEmpty(cardLine))
                {
                    break;
                }

                string[] cardArray = cardLine.Split(' ');
                if (cardArray.Length < 2)
                {
                    return false;
                }
                UInt16 cardId = UInt16.Parse(cardArray[0]);
                UInt16 cardCount = UInt16.Parse(cardArray[1]);
                if (CardDataMgr.GetInstance().GetCardData(cardId) == null)
                {
                    return false;
                }

                // A card id listed twice makes Hashtable.Add throw.
                mainCards.Add(cardId, cardCount);
            }

            ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
            Packet packet = (Packet)connection.BeginWritePacket((ushort)EDeckPacket.SaveDeck);
            // Layout: deck index, modify count, name, hero id, main-card count, a second count
            // always 0, then id/count pairs.
            packet.Write(deck.m_DeckIndex);
            // The deck's current modify count is sent back unchanged.
            packet.Write(deck.m_ModifyCount);
            packet.Write(string.IsNullOrEmpty(name) ? "" : name);
            packet.Write(heroId);
            // The number of id/count pairs that follow.
            packet.Write((UInt16)mainCards.Count);
            packet.Write((UInt16)0);
            // Hashtable key order is not defined, so pairs may be sent in a different order than
            // the file.
            foreach (UInt16 cardId in mainCards.Keys)
            {
                packet.Write(cardId);
                packet.Write((UInt16)mainCards[cardId]);
            }

            // The import counts as successful exactly when EndPacket reports success.
            return connection.EndPacket();
        }


    }
}
