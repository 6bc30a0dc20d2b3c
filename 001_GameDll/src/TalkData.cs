/*
 * Holds the data for one line of talk. The constructor zeroes every numeric field and sets the
 * content to an empty string, but leaves m_SampleName null.
 */
using GamePlugin;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace GameDll
{
	public class TalkData
	{
		public int m_Type;
		public string m_Content;
		public int m_Pause;
		public float m_LeftTime;
		public float m_TalkTime;
		public string m_SampleName;
		public float m_OffsetX;
		public float m_OffsetY;
		public ushort m_TalkNeedDelay;

		public TalkData()
		{
			m_Type = 0;
			m_Content = "";
			m_Pause = 0;
			m_LeftTime = 0;
			m_TalkTime = 0;
			m_OffsetX = 0;
			m_OffsetY = 0;
			m_TalkNeedDelay = 0;
		}
	}
}
