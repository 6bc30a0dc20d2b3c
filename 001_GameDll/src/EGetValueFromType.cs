namespace GameDll
{
    /// <summary>
    /// Source bits of BaseGetValue.m_ValueFromType, the same bits as EValueFromType: 1 from the
    /// card's own data, 2 attached by a weapon card (its AttachSpecialAbility, tested as bit 2 in
    /// CreatureCard), 4 from a skill effect's argument. Each bit picks the layout GetValue.cs reads.
    /// </summary>
    public enum EGetValueFromType
    {
        None = 0,
        SpecialAbilty = 1,
        SpecialAbiltyWithContinue = 2,
        SpecialAbiltyAttach = 4,
        SkillDataFromCardData = 1,
        SkillDataFromCardDataWithContinue = 2,
        SkillDataAttach = 4,
    }
}
