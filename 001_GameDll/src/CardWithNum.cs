/*
 * Pairs a card's data with a count of copies.
 */
using UnityEngine;

namespace GameDll
{
	public class CardWithNum
	{
		public CardData m_CardData;
		public int m_Num;
        public CardWithNum(CardData cardData, int num)
		{
			m_CardData = cardData;
			m_Num = num;
		}
	}

}
