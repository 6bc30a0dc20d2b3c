/*
 * Decides whether a UI or sub-UI is unlocked from a static table of conditions keyed by string.
 * Keys without an entry are always open, m_OpenFlag opens everything, and otherwise the condition
 * type is checked against the local player's level, dungeon stars, ladder history or flags.
 */
using System.Collections.Generic;

namespace GameDll
{
    public class OpenMgr
    {
        public enum EUnlockUIType
        {
            None = 0,
            Level = 1, //玩家等级 角色达到指定等级
            FinishDup = 2,      //副本ID
            FinishQuest = 3,    //Npc任务ID
            FirstIntoTogong=4,  //首次进入天梯
            FirstPassTraining=5,    //通关新手教程
        }

        public class UnlockUiData
        {
            public ushort m_uiUnlockType;
            public int m_Value;
        }

        /// <summary>
        /// Keys are EUiTag names for IsOpenedUI or arbitrary strings for IsOpenedSubUI;
        /// AddUnlockData overwrites an existing key.
        /// </summary>
        static public Dictionary<string, UnlockUiData> m_UnlockData = new Dictionary<string, UnlockUiData>();
        static public bool m_OpenFlag = false;

        static public void ClearUnlockData()
        {
            m_UnlockData.Clear();
        }

        static public void AddUnlockData(string key, ushort type, int value)
        {
            UnlockUiData unlockUiData = new UnlockUiData();
            unlockUiData.m_uiUnlockType = type;
            unlockUiData.m_Value = value;
            m_UnlockData[key] = unlockUiData;
        }

        static public bool IsOpenedUI(EUiTag tag)
        {
            string key = tag.ToString();
            if (!m_UnlockData.ContainsKey(key))
            {
                return true;
            }
            return isOpendUI(m_UnlockData[key]);
        }
        static public bool IsOpenedSubUI(string key)
        {
            if (!m_UnlockData.ContainsKey(key))
            {
                return true;
            }
            return isOpendUI(m_UnlockData[key]);
        }
        /// <summary>
        /// No local player means closed. Level passes when the player's level reaches m_Value;
        /// FinishDup when dungeon m_Value has a star record above zero; FirstIntoTogong when match
        /// info slot 1 has any total win or loss. None, FinishQuest and unknown types pass.
        /// </summary>
        static private bool isOpendUI(UnlockUiData data)
        {
            if(m_OpenFlag)
            {
                return true;
            }
            if(Player.GetLocalPlayer() == null)
            {
                return false;
            }
            switch (data.m_uiUnlockType)
            {
                case (ushort)EUnlockUIType.Level:
                    {
                        return Player.GetLocalPlayer().GetLevel() >= data.m_Value;
                    }
                case (ushort)EUnlockUIType.FinishDup:
                    {
                        return Player.GetLocalPlayer().m_DupScene.GetRecordStar((ushort)data.m_Value) > 0;
                    }
                case (ushort)EUnlockUIType.FirstIntoTogong:
                    {
                        return Player.m_LocalPlayer.m_MatchInfos[1].m_TotalWinCount + Player.m_LocalPlayer.m_MatchInfos[1].m_TotalLoseCount != 0;
                    }
                case (ushort)EUnlockUIType.FirstPassTraining:
                    {
                        return Player.GetLocalPlayer().HasFlag((uint)EPlayerFlag.FirstWinTraining);
                    }
            default:
                return true;
             }
        }
    }
}
