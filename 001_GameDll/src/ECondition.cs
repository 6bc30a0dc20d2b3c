namespace GameDll
{
    /// <summary>
    /// Trigger condition types (Condition.m_ConditionType) that the client itself looks for.
    /// OtherCardUpManaEffect marks a trigger skill that fires when another card is put to mana;
    /// Scene.ShowManaTrigerCard shows such a card. Its id stays clear of the EConditionType ids.
    /// </summary>
    public enum ECondition
    {
        OtherCardUpManaEffect = 401,
    }
}
