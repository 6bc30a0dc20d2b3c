namespace GameDll
{
	/// <summary>
	/// The values are implicit and run from None 0 to ShowBigEffect 30. Inserting a member shifts
	/// every later one.
	/// </summary>
	public enum ECardAct
	{
		None,
		MoveToTrans,
		EnterZone,
		HeroEnter,
		HandEnter,
		TurnToBack,
		TurnToFront,
		ATTACK,
		ATTACK_PRE,
		CallBackFun,
		PreViewEnter,
		PreViewExit,
		DelayTime,
		EnterBattle,
		ExitBattle,
		Sleep,
		SkillAttack,
		ShowAttackValue,
		ShowEffect,
		UpdateProptVal,
		Block,
		Sequeue,
		DestroySelf,
		MoveTo,
		CreatureCardTalk,
		ClickHandCard,
		MoveBy,
		LeaveStackZone_out,
		LeaveStackZone_Fly,
		LeaveStackZone_Down,
		ShowBigEffect
	}
}
