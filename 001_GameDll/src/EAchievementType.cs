/*
 * Achievement identifiers with sparse explicit values; any member without a value takes one more
 * than the member before it.
 */
using System.Runtime.CompilerServices;

namespace GameDll
{
	public enum EAchievementType
	{
		None,
		LadderMatchStreak10LEVEL = 2,
		LadderMatchTop10 = 3,
		LadderMatchTop100 = 4,
		LadderMatchTop1 = 5,
		NowMatchTop10 = 13,
		/// <summary>
		/// NowMatchTop100 and NowMatchTop1 follow NowMatchTop10 as 14 and 15.
		/// </summary>
		NowMatchTop100,
		NowMatchTop1,
		UnFinishWX = 41,
		/// <summary>
		/// UnFinishHH through UnFinishHardZX continue from UnFinishWX as 42 to 46.
		/// </summary>
		UnFinishHH,
		UnFinishZX,
		UnFinishHardWX,
		UnFinishHardHH,
		UnFinishHardZX,
		TeacherInvite = 52,
		FullActivityReward = 101,
		StreakLoginDay = 121,
		WatchTotalTime = 141,
		OneBuy3CardPack = 151,
		OneBuy10CardPack,
		OneBuy50CardPack,
		NowMatchStreakFail = 191,
		LadderMatch10StreakFail = 201,
		LadderMatchOneLifeWin = 211,
		LadderMatchNoCardWin = 221,
		OnePack4Tian = 231,
		OneTurn40 = 241,
		/// <summary>
		/// TotalNumTypeBegin is 1000, and every member declared after it has a value above 1000.
		/// </summary>
		TotalNumTypeBegin = 1000,
		LadderMatchWin = 1001,
		NowMatchWin = 1011,
		NowMatch12Win,
		Now8MatchWin = 1021,
		Now8MatchTop1,
		WeekQualifierWin = 1031,
		WeekWeekendCount,
		WeekWeekendTop1,
		FinishStudent = 1051,
		LadderMatch100WinHero = 1061,
		LadderMatch500WinHero,
		CardOneGold = 1071,
		CardOneWood,
		CardOneWater,
		CardOneFire,
		CardOneEarth,
		/// <summary>
		/// The Flash entries continue the same run, so FlashCardOneGold is 1076 and
		/// FlashCardOneEarth is 1080.
		/// </summary>
		FlashCardOneGold,
		FlashCardOneWood,
		FlashCardOneWater,
		FlashCardOneFire,
		FlashCardOneEarth,
		CardTwoGold = 1081,
		CardTwoWood,
		CardTwoWater,
		CardTwoFire,
		CardTwoEarth,
		FlashCardTwoGold,
		FlashCardTwoWood,
		FlashCardTwoWater,
		FlashCardTwoFire,
		FlashCardTwoEarth,
		/// <summary>
		/// XiyouCardNum follows FlashCardTwoEarth at 1090, giving 1091.
		/// </summary>
		XiyouCardNum,
		FriendCount = 1111,
		DeckCount = 1161,
		HeadCount = 1171,
		CardBackCount = 1181,
		FlashCardCount = 1191,
		CardOneAll = 1201,
		CardTwoAll = 1202,
		FlashCardOneTwoAll = 1203
	}
}
