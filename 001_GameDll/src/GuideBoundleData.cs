/*
 * Holds the parameters of one guide: card serial ids and card ids, counts, slot, log id, flags and
 * chat lines. The guides here read and write m_CardSid and m_CardId, and the base class reads
 * m_LogId.
 */
using System.Collections.Generic;
using LitJson;
using GamePlugin;

namespace GameDll
{
    public class GuideBoundleData
    {
		public List<int> m_CardList = new List<int>();
		public string m_String;
		// 卡片Id或序列Id
		public int m_CardSid;
		public int m_SelfCardSid;
		public int m_OppCardSid;
		public int m_DeadSid;
		// 卡片Id
		public int m_CardId;
		public int m_ToCardId;
		// 次数
		public int m_CardNum;
		public int m_Slot;
		// 日志Id
		public ushort m_LogId;
		public int m_Index;

		public bool m_PreCardFlag;
		public bool m_WinFlag;
		public bool m_MoveFlag;
		// 看到对手的牌
		public bool m_SeeCard;
		// 聊天数据
		public List<TalkData> m_TalksData = new List<TalkData>();
	}
}
