/*
 * Keeps the client's copy of the player's quest progress and answers the server's quest packets.
 * Register must run first, so that the handlers below are called. OnPacket_QuestList then rebuilds
 * the daily, activity and seven-day lists from a full snapshot, and the other handlers patch
 * single entries. Each entry pairs server progress (id, current count, state) with its static
 * QuestData row from QuestDataMgr, which must already be loaded for that lookup to succeed. After
 * changing state, the handlers notify QuestUI if it exists. CanRewardQuest and CanReward7DayQuest
 * work out from the stored lists and activity values whether anything is ready to claim.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace GameDll
{
    /// <summary>
    /// One quest's progress as the server sent it, plus its static table row. m_QuestData stays
    /// null when the id has no row in QuestDataMgr, so code that uses it checks for null first.
    /// </summary>
    public class PlayerQuestData
    {
        public ushort m_QuestId;
        public ushort m_Cur;
        public QuestData m_QuestData;
        public ushort m_State;

        public const ushort STATE_NONE = 0;
        public const ushort STATE_DONE = 1;
        public const ushort STATE_CLOSED = 2;

        //0:未开始,1:已完成,2:已领取
        public PlayerQuestData()
        {
            m_QuestId = 0;
            m_Cur = 0;
            m_QuestData = null;
            m_State = 0;
        }

        /// <summary>
        /// Reads one quest entry in fixed wire order: id, current count, state, then a 4-byte int.
        /// That int is read and discarded so the packet cursor lands on the next entry. The table
        /// row is looked up by id, so QuestDataMgr.Init must have run first; an unknown id leaves
        /// m_QuestData null.
        /// </summary>
        public void ParseStream(Packet packet)
        {
            m_QuestId = packet.ReadUInt16();
            m_Cur = packet.ReadUInt16();
            m_State = packet.ReadUInt16();
            packet.ReadInt();//uint AccountTimer;
            m_QuestData = QuestDataMgr.GetInstance().GetQuestData(m_QuestId);
        }
    }

    public class Quest
    {
        public Player m_Player;
        public List<PlayerQuestData> m_Quests = new List<PlayerQuestData>();
        public List<PlayerQuestData> m_ActivityQuests = new List<PlayerQuestData>();
        public List<PlayerQuestData> m_7DayQuests = new List<PlayerQuestData>();

        /// <summary>
        /// Set from both the quest list snapshot and ChangeDailyOK replies, and stored exactly as
        /// sent.
        /// </summary>
        public uint m_LastChangeDailyDateInt;

        public uint m_DayActivityValue;
        public uint m_WeekActivityValue;

        /// <summary>
        /// Holds activity thresholds (the Value keys of QuestDataMgr's reward tables) that are
        /// already claimed. CanRewardQuest treats a reached threshold missing from these lists as
        /// claimable.
        /// </summary>
        public List<uint> m_DayActivityRewardGet = new List<uint>();
        public List<uint> m_WeekActivityRewardGet = new List<uint>();

        //月卡结束时间
        public uint m_MonthCardEndDate;
        public uint m_MonthCard2EndDate;

        /// <summary>
        /// Holds seven-day reward values already claimed; these are sorted ascending after each
        /// quest list.
        /// </summary>
        public List<uint> m_7DayRewardGet = new List<uint>();
        public ushort m_Day7QuestLvl;

        public Quest()
        {
            m_LastChangeDailyDateInt = 0;
            m_DayActivityValue = 0;
            m_WeekActivityValue = 0;
        }


        /// <summary>
        /// Binds each quest packet id to its handler on the shared NetFramework. The handlers here
        /// only run for the packets registered by this call.
        /// </summary>
        public void Register()
        {
            NetFramework nf = NetFramework.GetInstance();

            nf.RegisterPacket((int)(EQuestPacket.QuestList), new ClientConnection.PacketEventHandler(OnPacket_QuestList));
            nf.RegisterPacket((int)(EQuestPacket.QuestUpdate), new ClientConnection.PacketEventHandler(OnPacket_QuestUpdate));
            nf.RegisterPacket((int)(EQuestPacket.AddQuest), new ClientConnection.PacketEventHandler(OnPacket_AddQuest));
            nf.RegisterPacket((int)(EQuestPacket.RemoveQuest), new ClientConnection.PacketEventHandler(OnPacket_RemoveQuest));
            nf.RegisterPacket((int)(EQuestPacket.ChangeDailyOK), new ClientConnection.PacketEventHandler(OnPacket_ChangeDailyOK));
            nf.RegisterPacket((int)(EQuestPacket.GiveReward), new ClientConnection.PacketEventHandler(OnPacket_GiveReward));

            nf.RegisterPacket((int)(EQuestPacket.W2C_UpateActivityValue), new ClientConnection.PacketEventHandler(OnPacket_UpateActivityValue));
        }

        /// <summary>
        /// Overwrites both activity totals, day then week in that wire order. The value is redrawn
        /// on the quest screen only if that screen is already initialised.
        /// </summary>
        public void OnPacket_UpateActivityValue(Packet packet)
        {
            m_DayActivityValue = packet.ReadUint();
            m_WeekActivityValue = packet.ReadUint();
            QuestUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Quest) as QuestUI;
            if (null != ui)
            {
                ui.UpdateActivityValue();
            }
        }

        /// <summary>
        /// Rebuilds state from a full snapshot. The read order below is the wire layout; every
        /// field must be consumed in sequence, or all later reads misalign. Each list is cleared
        /// before it is refilled, so quests missing from the snapshot disappear, while the two
        /// month-card dates are simply overwritten. A count of 0 leaves the matching list empty.
        /// </summary>
        public void OnPacket_QuestList(Packet packet)
        {
            m_LastChangeDailyDateInt = packet.ReadUint();
            m_DayActivityValue = packet.ReadUint();
            m_WeekActivityValue = packet.ReadUint();
            m_Quests.Clear();
            // Each section starts with its own ushort count, so one section holds at most 65535
            // entries.
            ushort questCount = packet.ReadUInt16();
            for (ushort i = 0; i < questCount; i++)
            {
                PlayerQuestData questData = new PlayerQuestData();
                questData.ParseStream(packet);    // 读包
                m_Quests.Add(questData);
            }

            m_ActivityQuests.Clear();
            questCount = packet.ReadUInt16();
            for (ushort i = 0; i < questCount; i++)
            {
                PlayerQuestData questData = new PlayerQuestData();
                questData.ParseStream(packet);    // 读包
                m_ActivityQuests.Add(questData);
            }
            m_DayActivityRewardGet.Clear();
            questCount = packet.ReadUInt16();
            for (ushort i = 0; i < questCount; i++)
            {
                uint id = packet.ReadUint();
                m_DayActivityRewardGet.Add(id);
            }

            m_WeekActivityRewardGet.Clear();
            questCount = packet.ReadUInt16();
            for (ushort i = 0; i < questCount; i++)
            {
                uint id = packet.ReadUint();
                m_WeekActivityRewardGet.Add(id);
            }
            m_MonthCardEndDate = packet.ReadUint();

            //7大天任务
            m_7DayQuests.Clear();
            questCount = packet.ReadUInt16();
            for (ushort i = 0; i < questCount; i++)
            {
                PlayerQuestData questData = new PlayerQuestData();
                questData.ParseStream(packet);    // 读包
                m_7DayQuests.Add(questData);
            }
            m_7DayRewardGet.Clear();
            questCount = packet.ReadUInt16();
            for (ushort i = 0; i < questCount; i++)
            {
                uint id = packet.ReadUint();
                m_7DayRewardGet.Add(id);
            }
            // Sorting keeps the claimed seven-day values ascending whatever order the server used.
            m_7DayRewardGet.Sort();
            m_Day7QuestLvl = packet.ReadUInt16();//0未激活,领取1,加代表不能领取		
            m_MonthCard2EndDate = packet.ReadUint();
        }

        public void OnGetRewards()
        {
        }

        /// <summary>
        /// Applies a progress count to the quest with that id in any of the three lists, using the
        /// first match: daily, then activity, then seven-day. An unknown id, or id 0, is logged and
        /// ignored.
        /// </summary>
        public void OnPacket_QuestUpdate(Packet packet)
        {
            ushort questId = packet.ReadUInt16();
            ushort cur = packet.ReadUInt16();

            PlayerQuestData questData = GetQuestById(questId);
            if (questData == null)
            {
                LogUtil.LogError("OnPacket_QuestUpdate questData == null :" + questId);
                return;
            }

            questData.m_Cur = cur;
            // Reaching m_Total marks the quest completed (1). A quest whose id is missing from the
            // table keeps its state.
            if (questData.m_QuestData != null && questData.m_Cur >= questData.m_QuestData.m_Total)
            {
                // State only moves to completed here. A count below m_Total leaves whatever state
                // the quest already had, and a quest at state 2 is set back to 1 if the count
                // still reaches m_Total. Example: with m_Total 5, cur 5 sets state 1, while cur 3
                // changes nothing.
                questData.m_State = 1;
                if(m_ActivityQuests.Contains(questData))
                {
                    // Only activity quests trigger this Lua callback. A JSON object with fun and
                    // arg fields is serialised and passed through Unity SendMessage to
                    // OnCallLuaFunWithArg on the main camera.
                    JsonData json = new JsonData();
                    json["fun"] = "ActivityCommonCompleteReceive";
                    json["arg"] = (0).ToString();
                    MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(json));
                }
            }

            // The UI is notified even when the state did not change.
            QuestUI ui = QuestUI.Get();
            if (ui != null)
            {
                ui.OnUpdateQuest(questData);
            }
        }

        /// <summary>
        /// Adds a quest to the daily list only. An id with no table row is logged and dropped
        /// before anything changes. Any entry with the same id is first removed from all three
        /// lists, so adding again replaces the entry instead of duplicating it. The new entry keeps
        /// state 0 from its constructor.
        /// </summary>
        public void OnPacket_AddQuest(Packet packet)
        {
            ushort questId = packet.ReadUInt16();
            ushort cur = packet.ReadUInt16();
            QuestData data = QuestDataMgr.GetInstance().GetQuestData(questId);
            if (data == null)
            {
                LogUtil.LogError("OnPacket_AddQuest:" + questId + " questData == null");
                return;
            }

            PlayerQuestData questData = null;

            // 先移除，再添加
            RemoveQuest(questId);
            questData = new PlayerQuestData();
            questData.m_QuestId = questId;
            questData.m_Cur = cur;
            questData.m_QuestData = data;
            m_Quests.Add(questData);
            QuestUI ui = QuestUI.Get();
            if (ui != null)
            {
                ui.OnAddQuest(questData);
            }
        }

        /// <summary>
        /// Removes the id from every list, and tells the UI even when no entry matched.
        /// </summary>
        public void OnPacket_RemoveQuest(Packet packet)
        {
            ushort questId = packet.ReadUInt16();
            RemoveQuest(questId);
            QuestUI ui = QuestUI.Get();
            if (ui != null)
            {
                ui.OnRemoveQuest(questId);
            }
        }

        /// <summary>
        /// Swaps a daily quest for another in place. The entry keeps its list position and m_State,
        /// while its id, count and table row are replaced. The change date is stored before the
        /// lookup, so it updates even when oldId is not found. If newId has no table row,
        /// m_QuestData becomes null and the update and reward checks skip that entry.
        /// </summary>
        void OnPacket_ChangeDailyOK(Packet packet)
        {
            ushort oldId = packet.ReadUInt16();
            ushort newId = packet.ReadUInt16();
            ushort cur = packet.ReadUInt16();
            m_LastChangeDailyDateInt = packet.ReadUint();

            PlayerQuestData questData = GetQuestById(oldId);
            if (questData == null)
            {
                LogUtil.LogError("OnPacket_ChangeDailyOK questData == null questId=" + oldId + " newQuestId=" + newId);
                return;
            }
            questData.m_QuestId = newId;
            questData.m_Cur = cur;
            questData.m_QuestData = QuestDataMgr.GetInstance().GetQuestData(newId);
            QuestUI ui = QuestUI.Get();
            if (ui != null)
            {
                ui.OnChangeDailyOK(oldId, questData);
            }

            LogUtil.Log("OnPacket_ChangeDailyOK:" + oldId + "->" + newId);
        }

        /// <summary>
        /// Shows the award popup, with the quest id as its create argument, only when the quest is
        /// known locally and has a table row. The removal and the UI notice happen in every case.
        /// </summary>
        public void OnPacket_GiveReward(Packet packet)
        {
            ushort questId = packet.ReadUInt16();
            PlayerQuestData questData = GetQuestById(questId);
            if (questData != null && questData.m_QuestData != null)
            {
                UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
                option.m_CreateArg = questId;
                PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.QuestAward, option));
            }
            RemoveQuest(questId);
            QuestUI ui = QuestUI.Get();
            if (ui != null)
            {
                ui.OnRemoveQuest(questId);
            }

            LogUtil.Log("OnPacket_GiveReward:" + questId);
        }

        /// <summary>
        /// Removes at most the first matching entry from each of the three lists. An id found
        /// nowhere changes nothing.
        /// </summary>
        public void RemoveQuest(ushort questId)
        {
            for (int i = 0; i < m_Quests.Count; i++)
            {
                if (m_Quests[i].m_QuestId == questId)
                {
                    m_Quests.RemoveAt(i);
                    break;
                }
            }

            for (int i = 0; i < m_ActivityQuests.Count; i++)
            {
                if (m_ActivityQuests[i].m_QuestId == questId)
                {
                    m_ActivityQuests.RemoveAt(i);
                    break;
                }
            }

            for (int i = 0; i < m_7DayQuests.Count; i++)
            {
                if (m_7DayQuests[i].m_QuestId == questId)
                {
                    m_7DayQuests.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Searches daily, then activity, then seven-day quests and returns the first match, so an
        /// id in several lists resolves to the daily entry. Id 0 returns null without searching.
        /// </summary>
        public PlayerQuestData GetQuestById(ushort questId)
        {
            if (questId == 0)
                return null;

            for (int i = 0; i < m_Quests.Count; i++)
            {
                if (m_Quests[i].m_QuestId == questId)
                {
                    return m_Quests[i];
                }
            }
            for (int i = 0; i < m_ActivityQuests.Count; i++)
            {
                if (m_ActivityQuests[i].m_QuestId == questId)
                {
                    return m_ActivityQuests[i];
                }
            }
            for (int i = 0; i < m_7DayQuests.Count; i++)
            {
                if (m_7DayQuests[i].m_QuestId == questId)
                {
                    return m_7DayQuests[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at the daily list. An unknown id returns 0, the same value as a quest in
        /// state 0.
        /// </summary>
        public ushort GetDayQuestStateById(ushort questId)
        {
            for (int i = 0; i < m_Quests.Count; i++)
            {
                if (m_Quests[i].m_QuestId == questId)
                {
                    return m_Quests[i].m_State;
                }
            }
            return 0;
        }

        /// <summary>
        /// Tells the quest UI to drop each daily quest, then clears the daily list only. The
        /// activity and seven-day lists, the activity values and the claimed lists are left as they
        /// are. QuestUI.Get is called again for each entry.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_Quests.Count; i++)
            {
                QuestUI ui = QuestUI.Get();
                if (ui != null)
                {
                    ui.OnRemoveQuest(m_Quests[i].m_QuestId);
                }
            }
            m_Quests.Clear();
        }

        /// <summary>
        /// Returns true when any daily quest with a table row is in state 1, or when a day or week
        /// activity threshold is reached and not yet claimed. Thresholds are the keys of
        /// QuestDataMgr's reward tables, sorted ascending and scanned until the first claimable
        /// one. Example: day thresholds 30, 60 and 90, m_DayActivityValue 65 and claimed {30}: 30
        /// is claimed, but 60 is reached and unclaimed, so the result is true. Activity and
        /// seven-day quests are not checked here.
        /// </summary>
        public bool CanRewardQuest()
        {
            bool ret = false;

            for (int i = 0; i < m_Quests.Count; i++)
            {
                PlayerQuestData questData = m_Quests[i];
                if (questData.m_QuestData == null)
                    continue;
                if (questData.m_State == 1)
                {
                    ret = true;
                    break;
                }
            }

            uint count = 1;
            List<uint> objValues = new List<uint>();
            foreach (DictionaryEntry de in QuestDataMgr.GetInstance().m_DayActivityRewardList)
            {
                // The keys are boxed uint values put there by QuestDataMgr.Init, so this unboxing
                // cast matches their type.
                objValues.Add((uint)de.Key);
            }
            objValues.Sort();
            for (int i = 0; i < objValues.Count; i++)
            {
                uint value = objValues[i];
                if (m_DayActivityValue >= value && m_DayActivityRewardGet.Contains(value) == false)
                {
                    ret = true;
                    break;
                }
                count++;
            }
            objValues.Clear();
            foreach (DictionaryEntry de in QuestDataMgr.GetInstance().m_WeekActivityRewardList)
            {
                objValues.Add((uint)de.Key);
            }
            objValues.Sort();
            count = 1;
            for (int i = 0; i < objValues.Count; i++)
            {
                uint value = objValues[i];
                if (m_WeekActivityValue >= value && m_WeekActivityRewardGet.Contains(value) == false)
                {
                    ret = true;
                    break;
                }
                count++;
            }
            return ret;
        }

        /// <summary>
        /// Returns true in three cases. Some seven-day quest with a table row is in state 1. No
        /// such quest is in state 0, and an empty list counts here. Or m_Day7QuestLvl is 2 and no
        /// seven-day reward is recorded, a test that reads the local player's Quest object rather
        /// than this instance. Quests without a table row are ignored by the first two tests.
        /// </summary>
        public bool CanReward7DayQuest()
        {
            bool ret = false;
            bool allDone = true;
            for (int i = 0; i < m_7DayQuests.Count; i++)
            {
                PlayerQuestData questData = m_7DayQuests[i];
                // This break runs on the iteration after a state-1 hit, so allDone reflects only
                // quests up to that one. The result is true either way.
                if (ret == true)
                    break;

                if (questData.m_QuestData != null &&  questData.m_State == 1)
                {
                    ret = true;
                }
                if (questData.m_QuestData != null && questData.m_State == 0)
                {
                    allDone = false;
                }
            }
            if (allDone == true)
                ret = true;
            if (Player.GetLocalPlayer().m_Quest.m_Day7QuestLvl == 2 && Player.GetLocalPlayer().m_Quest.m_7DayRewardGet.Count <= 0)
            {
                ret = true;
            }
            return ret;
        }
    }
}
