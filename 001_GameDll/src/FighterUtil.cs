/*
 * Resolves which fighter a skill effect applies to by looking up a resolver for the option's
 * integer value in a table held by a lazily created singleton. Init must run before GetFighter;
 * until then the table is empty and every lookup returns null. The registered resolvers return the
 * caster, its opponent, or the casting card's owner or controller.
 */
using UnityEngine;
using System.Collections;

namespace GameDll
{
    public class FighterUtil
    {
        private static FighterUtil instance;
        /// <summary>
        /// Keys are EFighterOption values cast to int; values are FighterSearchCallback delegates.
        /// </summary>
        private Hashtable m_FighterSearchCallbacks = new Hashtable();

        public FighterUtil()
        {
        }

        /// <summary>
        /// Creates the instance on first call without calling Init, so its table starts empty.
        /// </summary>
        public static FighterUtil GetInstance()
        {
            if (instance == null)
            {
                instance = new FighterUtil();
            }
            return instance;
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException on a duplicate key, so calling Init twice fails
        /// on the first entry.
        /// </summary>
        public void Init()
        {
            m_FighterSearchCallbacks.Add((int)EFighterOption.Caster, new FighterSearchCallback(OnCaster));
            m_FighterSearchCallbacks.Add((int)EFighterOption.CasterOpponent, new FighterSearchCallback(OnCasterOpponent));
            m_FighterSearchCallbacks.Add((int)EFighterOption.CasterCardOwner, new FighterSearchCallback(OnCasterCardOwner));
            m_FighterSearchCallbacks.Add((int)EFighterOption.CasterCardControler, new FighterSearchCallback(OnCasterCardControler));
        }
        public delegate Fighter FighterSearchCallback(Fighter caster, Card casterCard, EFighterOption fighterOption, SkillEffectData skillEffectData, System.Object stackArg);

        public static Fighter OnCaster(Fighter caster, Card casterCard, EFighterOption fighterOption, SkillEffectData skillEffectData, System.Object stackArg)
        {
            return caster;
        }

        public static Fighter OnCasterOpponent(Fighter caster, Card casterCard, EFighterOption fighterOption, SkillEffectData skillEffectData, System.Object stackArg)
        {
            return caster.GetOpponent();
        }

        public static Fighter OnCasterCardOwner(Fighter caster, Card casterCard, EFighterOption fighterOption, SkillEffectData skillEffectData, System.Object stackArg)
        {
            return casterCard.m_Owner;
        }

        public static Fighter OnCasterCardControler(Fighter caster, Card casterCard, EFighterOption fighterOption, SkillEffectData skillEffectData, System.Object stackArg)
        {
            return casterCard.m_Controler;
        }

        public static Fighter GetFighter(Fighter caster, Card casterCard, EFighterOption fighterOption, SkillEffectData skillEffectData, System.Object stackArg)
        {
            // The Hashtable indexer yields null for a missing key, and casting null succeeds, so
            // an unregistered option reaches the null return instead of throwing.
            FighterSearchCallback callback = (FighterSearchCallback)GetInstance().m_FighterSearchCallbacks[(int)fighterOption];
            if (callback != null)
            {
                return callback(caster, casterCard, fighterOption, skillEffectData, stackArg);
            }
            return null;
        }
    }
}
