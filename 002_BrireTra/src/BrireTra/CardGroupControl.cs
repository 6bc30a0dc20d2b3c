using UnityEngine;
namespace BrireTra{
	public enum ECardTouchType
	{
		None,//不能点击
		Battle,//在自己的手牌去点击
		CardGroup,//在弹出框中点击
		ChooseTable,//在某人场上选择卡牌触发
	};
	public enum ESortCardData
	{
		None,
		CardLvl,
		CardColor,
		CardType,
		CardRarity,
	};
	/// <summary>
	/// Members have no explicit values, so SelectHero is 1 through Creature 6. Inserting a member
	/// renumbers every member after it.
	/// </summary>
	public enum EGroupSavaFailType
	{
		None,
		SelectHero,// 未选择英雄
		MinCard,//卡牌未到最小数量
		MaxCard,//卡牌超过最大数量
		ColorCard,//某种属性的卡牌小于半数
		MagicCard,//魔法卡不能太多
		Creature, //生物卡太高
	};
}
