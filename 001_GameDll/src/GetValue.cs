/*
 * Subclasses of BaseGetValue parse their own payload after the shared header that base.ParseStream
 * reads, so the base call must stay first to keep the packet cursor aligned. GetValue adds a plain
 * int. SpecialAbilityValue and GetSkillData read a source reference whose layout depends on the
 * m_ValueFromType bits, then resolve it against static card data from CardDataMgr. Lookup failures
 * are logged and leave the result null instead of throwing.
 */
namespace GameDll
{
    public class GetValue : BaseGetValue
    {
        public int m_Value = 0;
		public GetValue()
		{
			
		}
        public override void ParseStream(Packet packet)
        {
			base.ParseStream(packet);
			m_Value = packet.ReadInt();
        }
    }

	public class SpecialAbilityValue : BaseGetValue
	{
		public SpecialAbility m_SpecialAbility = null;
		public SpecialAbilityValue()
		{
			
		}
		public override void ParseStream(Packet packet)
		{
			base.ParseStream (packet);
			// Bits are tested in the order Self, WeaponAttach, SkillEffect, so if several are set,
			// only the first matching layout is read. With none set, nothing more is read and the
			// null-ability error is logged.
			if ((m_ValueFromType & (ushort)EValueFromType.Self) > 0) {
				// Self layout is a ushort card id followed by an int16 index into the card's own
				// special abilities. Both are read before validation, so the payload is consumed
				// even when the lookup fails.
				ushort cardId = packet.ReadUInt16 ();
				short index = packet.ReadInt16 ();
				CardData cardData = CardDataMgr.GetInstance ().GetCardData (cardId);
				if (cardData == null) {
					LogUtil.LogErrorFormat ("SpecialAbilityValue:ParseStream Errror cardData == null cardId={0}", cardId);
					return;
				}
				// Negative and out-of-range indexes are both rejected; for example, index 2 with a
				// count of 2 is logged and leaves m_SpecialAbility null.
				if (index < 0 || index >= cardData.m_SpecialAbilityCount) {
					LogUtil.LogErrorFormat ("SpecialAbilityValue:ParseStream Errror index >= cardData.m_SpecialAbilityCount cardId={0} index={1}", cardId, index);
					return;
				}
				m_SpecialAbility = cardData.m_SpecialAbilitys [index];
			} else if ((m_ValueFromType & (ushort)EValueFromType.WeaponAttach) > 0) {
				// Same layout as Self, but the index selects from the card's attached special
				// abilities.
				ushort cardId = packet.ReadUInt16 ();
				short index = packet.ReadInt16 ();
				CardData cardData = CardDataMgr.GetInstance ().GetCardData (cardId);
				if (cardData == null) {
					LogUtil.LogErrorFormat ("SpecialAbilityValue:ParseStream Errror cardData == null cardId={0}", cardId);
					return;
				}
				if (index < 0 || index >= cardData.m_AttachSpecialAbilityCount) {
					LogUtil.LogErrorFormat ("SpecialAbilityValue:ParseStream Errror index >= cardData.m_AttachSpecialAbilityCount cardId={0} index={1}", cardId, index);
					return;
				}
				m_SpecialAbility = cardData.m_AttachSpecialAbilitys [index];
			} else if ((m_ValueFromType & (ushort)EValueFromType.SkillEffect) > 0) {
				ushort cardId = packet.ReadUInt16 ();
				// A card id of 0 means no further fields follow; m_SpecialAbility stays null and
				// the final error is logged.
				if (cardId > 0) {
					// SkillEffect layout is skill type, skill index, effect index and arg index,
					// all read before any lookup. They are then resolved step by step from card to
					// skill to effect to arg.
					ushort skillType = packet.ReadUInt16 ();
					ushort skillIndex = packet.ReadUInt16 ();
					ushort skillEffectIndex = packet.ReadUInt16 ();
					short argIndex = packet.ReadInt16 ();
					CardData cardData = CardDataMgr.GetInstance ().GetCardData (cardId);
					if (cardData == null) {
						LogUtil.LogErrorFormat ("SpecialAbilityValue:ParseStream Errror cardData == null cardId={0}", cardId);
						return;
					}
					SkillData skillData = cardData.GetSkillData ((ESkillType)skillType, skillIndex);
					if (skillData == null) {
						LogUtil.LogErrorFormat ("SpecialAbilityValue:ParseStream Errror skillData == null cardId={0} skillType={1} skillIndex={2}", cardId, skillType, skillIndex);
						return;
					}
					if (skillEffectIndex >= skillData.m_SkillEffectCount) {
						LogUtil.LogErrorFormat ("SpecialAbilityValue:ParseStream Errror skillEffectIndex >= skillData.m_SkillEffectCount cardId={0} skillType={1} skillIndex={2} skillEffectIndex={3}", cardId, skillType, skillIndex, skillEffectIndex);
						return;
					}
					SkillEffectData skillEffectData = skillData.m_SkillEffects [skillEffectIndex];
					if (argIndex < 0 || argIndex >= skillEffectData.GetArgCount ()) {
						LogUtil.LogErrorFormat ("SpecialAbilityValue:ParseStream Errror skillEffectArgIndex >= skillEffectData.GetArgCount() cardId={0} skillType={1} skillIndex={2} skillEffectIndex={3}", cardId, skillType, skillIndex, skillEffectIndex);
						return;
					}
					m_SpecialAbility = skillEffectData.GetSpecialAbility (argIndex);
				}
			}
			// Reached only when no branch returned early; each early return has already logged its
			// own message.
			if (m_SpecialAbility == null) {
				LogUtil.LogErrorFormat ("SpecialAbilityValue:ParseStream Errror m_SpecialAbility == null");
			}
		}
	}

	public class GetSkillData : BaseGetValue
	{
		public SkillData m_SkillData = null;
		public int m_UseCount = 0;
		public GetSkillData()
		{

		}
		public override void ParseStream(Packet packet)
		{
			base.ParseStream (packet);
			// m_UseCount comes right after the header for every value-from type, before the
			// branch-specific fields.
			m_UseCount = packet.ReadInt ();
			// Self and WeaponAttach share one layout here: a ushort card id, a ushort skill type
			// and a 32-bit int index, unlike the int16 index used in SpecialAbilityValue.
			if ((m_ValueFromType & (ushort)EValueFromType.Self) > 0 || 
				(m_ValueFromType & (ushort)EValueFromType.WeaponAttach) > 0) {
				ushort cardId = packet.ReadUInt16 ();
				ushort skillType = packet.ReadUInt16 ();
				int index = packet.ReadInt ();
				CardData cardData = CardDataMgr.GetInstance ().GetCardData (cardId);
				if (cardData == null) {
					LogUtil.LogErrorFormat ("GetSkillData:ParseStream Errror cardData == null cardId={0}", cardId);
					return;
				}
				// A null result here is reported by the final check instead of an early return.
				m_SkillData = cardData.GetSkillData ((ESkillType)skillType, index);
			} else if ((m_ValueFromType & (ushort)EValueFromType.SkillEffect) > 0) {
				ushort cardId = packet.ReadUInt16 ();
				if (cardId > 0) {
					ushort skillType = packet.ReadUInt16 ();
					ushort skillIndex = packet.ReadUInt16 ();
					ushort skillEffectIndex = packet.ReadUInt16 ();
					short argIndex = packet.ReadInt16 ();
					CardData cardData = CardDataMgr.GetInstance ().GetCardData (cardId);
					if (cardData == null) {
						LogUtil.LogErrorFormat ("GetSkillData:ParseStream Errror cardData == null cardId={0}", cardId);
						return;
					}
					SkillData skillData = cardData.GetSkillData ((ESkillType)skillType, skillIndex);
					if (skillData == null) {
						LogUtil.LogErrorFormat ("GetSkillData:ParseStream Errror skillData == null cardId={0} skillType={1} skillIndex={2}",
							cardId, skillType, skillIndex);
						return;
					}
					if (skillEffectIndex >= skillData.m_SkillEffectCount) {
						LogUtil.LogErrorFormat ("GetSkillData:ParseStream Errror skillEffectIndex >= skillData.m_SkillEffectCount cardId={0} skillType={1} skillIndex={2} skillEffectIndex={3}",
							cardId, skillType, skillIndex, skillEffectIndex);
						return;
					}
					SkillEffectData skillEffectData = skillData.m_SkillEffects [skillEffectIndex];
					if (argIndex < 0 || argIndex >= skillEffectData.GetArgCount ()) {
						LogUtil.LogErrorFormat ("GetSkillData:ParseStream Errror skillEffectArgIndex >= skillEffectData.GetArgCount() cardId={0} skillType={1} skillIndex={2} skillEffectIndex={3}",
							cardId, skillType, skillIndex, skillEffectIndex);
						return;
					}
					// The arg is taken only if it is a SkillData; any other arg type leaves
					// m_SkillData null.
					if (skillEffectData.GetArg (argIndex) is SkillData) {
						m_SkillData = (SkillData)skillEffectData.GetArg (argIndex);
					}
				}
			}
			if (m_SkillData == null) {
				LogUtil.LogErrorFormat ("GetSkillData:ParseStream Errror m_SkillData == null");
			}
		}
		public ActiveSkillData GetActiveSkillData() {
			// Returns the stored skill cast to ActiveSkillData only when its type is Active.
			// Otherwise, including when parsing left it null, it returns null.
			if (m_SkillData == null || m_SkillData.m_SkillType != ESkillType.Active) {
				return null;
			}
			return (ActiveSkillData)m_SkillData;
		}
	}
}
