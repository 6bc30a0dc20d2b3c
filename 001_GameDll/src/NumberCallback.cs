/*
 * Signature for computing an int from a Number within a skill-cast context.
 */
namespace GameDll
{
    public delegate int NumberCallback(Number number, Fighter caster, Card casterCard, SkillEffectData skillEffectData, object stackArg);
}
