/*
 * Plain data holders for the scene and level definitions that DupDataMgr loads. Constructors set
 * strings to empty, numbers to zero and lists to new empty lists, so the loader can assign
 * optional attributes and append without null checks.
 */
using System.Collections.Generic;

namespace GameDll
{
    public class LevelData
    {
        public ushort m_LevelId;
        public ushort m_HardId;
        public ushort m_SkillId;
        public string m_LevelName;
        public string m_NpcName;
        public ushort m_Icon;
        public string m_ShowMsg;
        public string m_AwardMsg;
        public string m_ShowTips;
        public ushort m_PicId;
        /// <summary>
        /// Filled from the level's AwardItem nodes in document order.
        /// </summary>
        public List<MultiItemData> m_DropItem;
        /// <summary>
        /// NpcTalk nodes feed this list and PlayerTalk nodes feed the one below.
        /// </summary>
        public List<CardTalkData> m_NpcCardTalkDatas;
        public List<CardTalkData> m_PlayerCardTalkDatas;

        public LevelData()
        {
            m_LevelId = 0;
            m_HardId = 0;
            m_LevelName = "";
            m_NpcName = "";
            m_Icon = 0;
            m_ShowMsg = "";
            m_AwardMsg = "";
            m_ShowTips = "";
            m_SkillId = 0;
            m_PicId = 0;
            m_DropItem = new List<MultiItemData>();
            m_NpcCardTalkDatas = new List<CardTalkData>();
            m_PlayerCardTalkDatas = new List<CardTalkData>();
        }
    };

    public class CardTalkData
    {
        public ushort m_CardId;
        public string m_Msg;
        /// <summary>
        /// Parsed with the invariant culture, so a dot is always the decimal separator.
        /// </summary>
        public float m_DelayTime;
        /// <summary>
        /// The loader leaves this at its default of false.
        /// </summary>
        public bool m_isShow;

        public CardTalkData()
        {
            m_CardId = 0;
            m_Msg = "";
            m_DelayTime = 0;
            m_isShow = false;
        }
    }

    public class DupData
    {
        public ushort m_SceneId;
        public string m_SceneMsg;
        public string m_SceneName;
        /// <summary>
        /// Holds the levels in the order they appear under the Scene node; DupDataMgr searches it
        /// linearly by m_LevelId.
        /// </summary>
        public List<LevelData> m_DupList;
        public List<MultiItemData> m_ItemDropDatas;

        public string m_AwardTip1;
        public string m_AwardTip2;

        public ushort m_AwardHero;

        public string m_SceneBuff;

        public ushort m_OpenLvl;
        public DupData()
        {
            m_SceneId = 0;
            m_SceneMsg = "";
            m_AwardTip1 = "";
            m_AwardTip2 = "";
            m_SceneName = "";
            m_AwardHero = 0;
            m_DupList = new List<LevelData>();

            m_ItemDropDatas = new List<MultiItemData>();
            m_SceneBuff = "";
            m_OpenLvl = 0;
        }
    }
}
