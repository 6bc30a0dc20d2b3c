/*
 * Creates, places and removes particle effect instances for cards, and holds effect settings read
 * from XML. LoadEffectConfig fills two static dictionaries, one keyed by sound type for
 * enter-battle effects and one keyed by card id for big-skill effects. HasEnterBatteEffect and
 * HasBigSkillEffect read those dictionaries, so they return true only after a load. CreateParticle
 * instantiates a prefab from an already loaded "particle" asset, and every show method builds on
 * it. ShowSkillAttackEffect plays a skill hit: it flies a projectile with ShowSkillFlyEffect, then
 * spawns an impact with ShowSkillExplodeEffect, and each step picks its prefab name from the skill
 * effect type and the card color.
 */
using System;
using UnityEngine;
using System.Xml;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine.Events;
using DG.Tweening;

namespace GameDll
{
    /// <summary>
    /// Static-only helper. Its dictionaries are shared by every caller and nothing here clears
    /// them, so repeated config loads merge into them.
    /// </summary>
    internal class ParticleSystemMgr
    {
        /// <summary>
        /// Stops every active ParticleSystem under trans, including one on trans itself. If
        /// delayRemoveTime is positive, it then schedules trans for deletion after that many
        /// seconds. With 0 or less, the object is only stopped and stays in the scene.
        /// </summary>
        public static void StopParticl(Transform trans, float delayRemoveTime = 2)
        {
            if (trans == null)
            {
                return;
            }

            {
                ParticleSystem[] particalSystems = (ParticleSystem[])trans.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem ps in particalSystems)
                {
                    // Stop(false) halts only this system, not its children; the children are
                    // already in the array, so each of them gets its own call.
                    ps.Stop(false);
                }
            }
            if (delayRemoveTime > 0)
            {
                // With the default of 2 the object is deleted two seconds after the stop;
                // ShowSkillFlyEffect passes 0.5 instead.
                Util.DelayCall(delayRemoveTime, trans.gameObject, new UnityAction(() => { UiUtil.SafeDeleteObject(trans); }));                
            }
        }

        /// <summary>
        /// Plays every active ParticleSystem under trans, including trans itself, with one call per
        /// system because Play(false) does not reach children. trans must not be null here, as
        /// there is no check.
        /// </summary>
        public static void StartParticl(Transform trans)
        {
            {
                ParticleSystem[] particalSystems = (ParticleSystem[])trans.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem ps in particalSystems)
                {
                    ps.Play(false);
                }
            }
        }

        /// <summary>
        /// Settings for a card entering battle, one entry per sound type, built by LoadEffectConfig
        /// from each element under EnterBattel. If an attribute is absent, string fields stay
        /// empty, m_EffectDownFinishTime stays 1 and m_CardParent stays null.
        /// </summary>
        public class EnterBattelEffect
        {
            /// <summary>
            /// Read from cardActiveType as a plain integer in declaration order: 0 None, 1 Hiden, 2
            /// MoveToLeft, 3 ScaleToHiden, 4 ChangeToMini, 5 MoveToLeftToMini. Other integers are
            /// stored unchanged, because the cast does not check the range.
            /// </summary>
            public enum CardActiveType
            {
                None,           //默认，无处理
                Hiden,          //隐藏
                MoveToLeft,     //缓慢移动到左侧并变小（携带者移动）
                ScaleToHiden,   //隐藏
                ChangeToMini,       //直接变成小的
                MoveToLeftToMini,    //透明度变成60%
            }
            /// <summary>
            /// Read from cardFlyType the same way: 0 None, 1 Line, 2 arc, 3 LineEx.
            /// </summary>
            public enum CardFlyType
            {
                None,
                Line,      //直线移动
                arc,       //曲线移动
                LineEx,      //直线移动（带额外3个点）
            }
            /// <summary>
            /// Key in m_EnterBattelEffects. HasEnterBatteEffect looks it up using the card data's
            /// m_SndType.
            /// </summary>
            public ushort m_SndType;

            public string m_Effect_MoveOut = ""; //卡出来特效
            public string m_Effect_Fly = ""; //飞行特效
			public string m_Effect_Fly_Slot = ""; //插槽飞行特效
            public string m_Effect_Down = ""; //落地特效
            public string m_Effect_Preview = ""; //预览召唤的特效
            public CardActiveType m_CardType;
            public CardFlyType m_FlyType;
            public float m_EffectOutDelayTime;
            public float m_EffectFlyDelayTime;
            public float m_EffectDownFinishTime = 1f;
            public string m_CardParent;
        }

        /// <summary>
        /// Filled by LoadEffectConfig from EnterBattel entries. A later entry with the same type
        /// replaces the earlier one, and no code here removes entries.
        /// </summary>
        public static Dictionary<ushort, EnterBattelEffect> m_EnterBattelEffects = new Dictionary<UInt16, EnterBattelEffect>();
        /// <summary>
        /// True only for a non-null card whose data id is a key of m_BigSkillEffects. It therefore
        /// stays false until a BigSkill entry with that cardId has been loaded.
        /// </summary>
        public static bool HasBigSkillEffect(Card card)
        {
            bool isInit = false;
            if (card != null)
            {
                var cardId = card.GetCardData().GetId();
                if(m_BigSkillEffects.ContainsKey(cardId))
                {
                    isInit = true;
                }
            }
            return isInit;
        }

        /// <summary>
        /// Needs all three conditions: the card is a creature card, its rarity is Gold, and its
        /// m_SndType has an EnterBattel entry. Example: a Gold creature with m_SndType 5 returns
        /// true only if the config had an entry with type="5".
        /// </summary>
        public static bool HasEnterBatteEffect(Card card)
        {
            if (card.ToCreatureCard()==null)
            {
                return false;
            }
            if (card.GetCardData().GetRarityEum() != ECardRarity.Gold)
            {
                return false;
            }
            if(m_EnterBattelEffects.ContainsKey(card.GetCardData().m_SndType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses the effect XML and merges its entries into the two static dictionaries. Only
        /// EnterBattel and BigSkill elements under the root are read; other elements and
        /// non-element nodes are skipped. Any exception is logged and the method returns false, for
        /// example malformed XML, a missing or non-numeric type or cardId, or a bad number. Entries
        /// added before the failing element stay in the dictionaries.
        /// </summary>
        public static bool LoadEffectConfig(string text)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the text.
                document.XmlResolver = null;

                document.LoadXml(text);

                foreach (XmlNode node in document.DocumentElement)
                {
                    if (node is XmlElement)
                    {
                        XmlElement tag = node as XmlElement;
                        if (tag.Name == "EnterBattel")
                        {
                            // Only element children are read, so a comment or text node inside
                            // EnterBattel is skipped.
                            foreach (XmlElement elem in tag.SelectNodes("*"))
                            {
                                EnterBattelEffect effect = new EnterBattelEffect();
                                // type is required. When it is absent, GetAttribute returns an
                                // empty string, int.Parse throws, and the whole load ends with
                                // false.
                                effect.m_SndType = (ushort)(int.Parse(elem.GetAttribute("type")));
                                if (elem.HasAttribute("effect_MoveOut"))
                                {
                                    effect.m_Effect_MoveOut = (elem.GetAttribute("effect_MoveOut"));
                                }

                                if (elem.HasAttribute("effect_fly"))
                                {
                                    effect.m_Effect_Fly = (elem.GetAttribute("effect_fly"));
                                }
                                if (elem.HasAttribute("effect_Down"))
                                {
                                    effect.m_Effect_Down = (elem.GetAttribute("effect_Down"));
                                }
                                if (elem.HasAttribute("effect_Preview"))
                                {
                                    effect.m_Effect_Preview = (elem.GetAttribute("effect_Preview"));
                                }

								if (elem.HasAttribute("effect_fly_Slot"))
								{
									effect.m_Effect_Fly_Slot = (elem.GetAttribute("effect_fly_Slot"));
								}

								if (elem.HasAttribute("cardActiveType"))
                                {
                                    // The parsed integer is cast straight to the enum; for example
                                    // "2" gives MoveToLeft.
                                    effect.m_CardType = (EnterBattelEffect.CardActiveType)(int.Parse(elem.GetAttribute("cardActiveType")));
                                }
                                if (elem.HasAttribute("cardFlyType"))
                                {
                                    effect.m_FlyType = (EnterBattelEffect.CardFlyType)(int.Parse(elem.GetAttribute("cardFlyType")));
                                }
                                if (elem.HasAttribute("effectOutDelayTime"))
                                {
                                    effect.m_EffectOutDelayTime = float.Parse(elem.GetAttribute("effectOutDelayTime"), CultureInfo.InvariantCulture);
                                }
                                if (elem.HasAttribute("effectFlyDelayTime"))
                                {
                                    effect.m_EffectFlyDelayTime = float.Parse(elem.GetAttribute("effectFlyDelayTime"), CultureInfo.InvariantCulture);
                                }
                                if (elem.HasAttribute("effectDownFinishTime"))
                                {
                                    // float.Parse uses the invariant culture, so "1.5" reads the
                                    // same under a decimal comma locale.
                                    effect.m_EffectDownFinishTime = float.Parse(elem.GetAttribute("effectDownFinishTime"), CultureInfo.InvariantCulture);
                                }
                                if (elem.HasAttribute("cardParent"))
                                {
                                    effect.m_CardParent = (elem.GetAttribute("cardParent"));
                                }
                                // Uses the indexer, so a duplicate type overwrites the earlier
                                // entry instead of throwing as Add would.
                                m_EnterBattelEffects[effect.m_SndType] = effect;
                            }
                        }
                        else if (tag.Name == "BigSkill")
                        {
                            foreach (XmlElement elem in tag.SelectNodes("*"))
                            {
                                BigSkillEffect effect = new BigSkillEffect();
                                // cardId is required in the same way as type; a missing or
                                // non-numeric value aborts the load.
                                effect.m_CardId = (ushort)(int.Parse(elem.GetAttribute("cardId")));
                                if (elem.HasAttribute("effectName"))
                                {
                                    effect.m_efffectName = (elem.GetAttribute("effectName"));
                                }
                                if (elem.HasAttribute("needRota"))
                                {
                                    // Only the exact string "1" turns rotation on; "true" or "01"
                                    // leaves it false.
                                    effect.m_needRota = (elem.GetAttribute("needRota").Equals("1"));
                                }
                                if (elem.HasAttribute("delayTime"))
                                {
                                    effect.m_DelayTime = float.Parse(elem.GetAttribute("delayTime"), CultureInfo.InvariantCulture);
                                }
                                if (elem.HasAttribute("hitEffect"))
                                {
                                    effect.m_hitEfffectName = (elem.GetAttribute("hitEffect"));
                                }

                                if (elem.HasAttribute("shake"))
                                {
                                    // Same rule as needRota: only "1" turns shaking on.
                                    effect.m_needShake = (elem.GetAttribute("shake").Equals("1"));
                                }

                                if (elem.HasAttribute("shakeDelay"))
                                {
                                    effect.m_ShakeDelayTime = float.Parse(elem.GetAttribute("shakeDelay"), CultureInfo.InvariantCulture);
                                }

                                if (elem.HasAttribute("shakeTime"))
                                {
                                    effect.m_ShakeTime = float.Parse(elem.GetAttribute("shakeTime"), CultureInfo.InvariantCulture);
                                }

                                if (elem.HasAttribute("shakeStrength"))
                                {
                                    effect.m_ShakeStrength = float.Parse(elem.GetAttribute("shakeStrength"), CultureInfo.InvariantCulture);
                                }
                                if (elem.HasAttribute("shakeVibrato"))
                                {
                                    // Parsed as an integer, so a value such as "10.0" throws and
                                    // aborts the load.
                                    effect.m_ShakeVibrato = int.Parse(elem.GetAttribute("shakeVibrato"));
                                }

                                if (elem.HasAttribute("hitDelayShowDamage"))
                                {
                                    effect.m_HitDelayShowDamageTime = float.Parse(elem.GetAttribute("hitDelayShowDamage"), CultureInfo.InvariantCulture);
                                }
                                // Keyed by card id. As with EnterBattel, a repeated cardId
                                // replaces the earlier settings.
                                m_BigSkillEffects[effect.m_CardId] = effect;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged. The caller gets false, while entries
                // merged before the failure stay in place.
                LogUtil.LogError("ParticleSystemMgr. LoadEffectConfig fail,error:" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Big-skill effect settings for one card id. Fields missing from the XML keep these
        /// defaults: delay 1, shake time 1, strength 0.1, vibrato 10, shaking and rotation off, and
        /// effect names null.
        /// </summary>
        public class BigSkillEffect
        {
            public ushort m_CardId;
            public string m_efffectName;
            public bool m_needRota;
            public float m_DelayTime = 1f;
            public string m_hitEfffectName;
            public float m_HitDelayShowDamageTime;
            public bool m_needShake;
            public float m_ShakeDelayTime;
            public float m_ShakeTime = 1;
            public float m_ShakeStrength = 0.1f;
            public int m_ShakeVibrato =10;
        }

        /// <summary>
        /// Keyed by card id, filled from BigSkill entries and read by HasBigSkillEffect.
        /// </summary>
        public static Dictionary<ushort, BigSkillEffect> m_BigSkillEffects = new Dictionary <ushort, BigSkillEffect>();

        /// <summary>
        /// Returns a new instance of the prefab called name from the "particle" asset. Returns null
        /// if name is empty, if the asset is not loaded yet, or if the asset has no object with
        /// that name. It never loads the asset itself, so the asset must be loaded beforehand. The
        /// caller is responsible for parenting and destroying the result.
        /// </summary>
        public static GameObject CreateParticle(string name)
        {
            if (name == "")
            {
                return null;
            }

            string filePath = "particle";

            Asset asset = AssetMgr.Instance().GetAsset(filePath, name);
            if (asset != null && asset.m_HasLoaded)
            {
                UnityEngine.Object assetObject = asset.GetObjectByName(name);
                if (assetObject != null)
                {
                    return (GameObject)UnityEngine.Object.Instantiate(assetObject as GameObject) as GameObject;
                }
                else
                {
                    LogUtil.LogError("找不到特效资源!  file name: " + name);
                    return null;
                }
            }
            else
            {
                LogUtil.LogError("特效资源还未加载! load file: " + name);
                return null;
            }
        }


        /// <summary>
        /// Builds a child name tied to one parent, so each parent can hold and later find its own
        /// instance of each effect. Example: effect "fx" on a transform with instance id 1234 gives
        /// "fx1234_Effect", and id -1234 gives "fx-1234_Effect".
        /// </summary>
        public static string GetEffectInstanceName(Transform trans, string effectName)
        {
            string sufString = "_Effect";
            return effectName + trans.GetInstanceID() + sufString;
        }
        //新的播放特效逻辑
        public static Transform ShowEffect(Transform trans, string effectName, bool isShow = true, float rotaY = 0f, float offsetY = 0f)
        {
            // With isShow true, attaches a new instance under trans, named by
            // GetEffectInstanceName, and returns its transform. With isShow false, destroys the
            // child with that name and returns null. A null trans or an empty name does nothing
            // and returns null.
            if (trans != null && effectName != "")
            {
                string effectInstanceName = GetEffectInstanceName(trans, effectName);
                if (isShow)
                {
                    // Loop effects are limited to one instance per parent: if one is already
                    // attached, nothing is created and null is returned. Non-loop effects can
                    // stack several children with the same name, and hiding removes only the one
                    // Find returns.
                    if (ParticleConfig.IsLoopEffect(effectName))
                    {
                        if (trans.Find(effectInstanceName) != null)
                        {
                            return null;
                        }
                    }
                    GameObject tmpParticle = ParticleSystemMgr.CreateParticle(effectName);
                    if (tmpParticle != null)
                    {
                        tmpParticle.name = effectInstanceName;
                        tmpParticle.SetActive(true);
                        // SetParent with false keeps the prefab's local position, rotation and
                        // scale, now relative to trans, so the offsets below are added to the
                        // prefab's own values.
                        tmpParticle.transform.SetParent(trans, false);
                        // offsetY moves the instance along its local Z axis.
                        tmpParticle.transform.localPosition = tmpParticle.transform.localPosition + new Vector3(0, 0 , offsetY);
                        // Rotation is added only when the absolute value of rotaY exceeds 0.001
                        // degrees, so the default of 0 leaves the prefab's own rotation untouched.
                        if (Math.Abs(rotaY) > 0.001f)
                        {
                            tmpParticle.transform.localEulerAngles = tmpParticle.transform.localEulerAngles + new Vector3(0f, rotaY, 0f);
                        }
                        return tmpParticle.transform;
                    }
                }
                else
                {
                    // Find searches only the direct children of trans for this name.
                    Transform func = trans.Find(effectInstanceName);
                    if (func != null)
                    {
                        Util.SafeDestroyObject(func.gameObject);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same attach and remove rules as ShowEffect, but the new instance gets no offset
        /// and is turned to face away from castTrans. Its forward is the unit vector from
        /// castTrans's position to trans's position. Example: trans at (0,0,5) and castTrans at the
        /// origin give forward (0,0,1).
        /// </summary>
        public static void ShowEffectWithDirection(Transform trans, Transform castTrans, string effectName, bool isShow = true)
        {
            if (trans != null && effectName != "")
            {
                string effectInstanceName = GetEffectInstanceName(trans, effectName);
                if (isShow)
                {
                    if (ParticleConfig.IsLoopEffect(effectName))
                    {
                        if (trans.Find(effectInstanceName) != null)
                        {
                            return;
                        }
                    }
                    GameObject tmpParticle = ParticleSystemMgr.CreateParticle(effectName);
                    if (tmpParticle != null)
                    {
                        tmpParticle.name = effectInstanceName;
                        tmpParticle.SetActive(true);
                        tmpParticle.transform.SetParent(trans, false);
                        tmpParticle.transform.localPosition = tmpParticle.transform.localPosition;
                        var diru = (trans.position-castTrans.position);
                        diru.Normalize();
                        tmpParticle.transform.forward = diru;
                    }
                }
                else
                {
                    Transform func = trans.Find(effectInstanceName);
                    if (func != null)
                    {
                        Util.SafeDestroyObject(func.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Plays a skill hit between two cards and returns how long the caller should wait. The
        /// result is duration when the fly path or the explode path is taken, and 0 when an
        /// argument or a card object is missing. IsSkillHaveExplodeEffect is true for any input, so
        /// every case without a fly effect, such as a card targeting itself, takes the delayed
        /// explode branch instead.
        /// </summary>
        public static float ShowSkillAttackEffect(Card srcCard, Card targetCard, SkillPacketInfo skillpacketInfo, float duration)
        {
            float waitingTime = 0f;
            if (srcCard == null || targetCard == null || skillpacketInfo==null)
            {
                return waitingTime;
            }
            if (srcCard.GetGameObject() == null || targetCard.GetGameObject() == null)
            {
                return waitingTime;
            }
            bool haveFlyEffect = IsSkillHaveFlyEffect(srcCard, targetCard, skillpacketInfo);
            bool haveExplodeEffect = IsSkillHaveExplodeEffect(srcCard, targetCard, skillpacketInfo);
            float damageWaitingTime = 0.1f;

            if (haveFlyEffect && srcCard != targetCard)
            {
                waitingTime = waitingTime + duration;
                // The explode step runs inside the tween's completion callback, so it waits until
                // the projectile arrives.
                ShowSkillFlyEffect(srcCard, targetCard, skillpacketInfo, duration, () =>
                {
                    if (haveExplodeEffect)
                    {
                        waitingTime = waitingTime + damageWaitingTime;
                        ShowSkillExplodeEffect(srcCard, targetCard, skillpacketInfo, damageWaitingTime);
                    }
                });
            }
            else if (haveExplodeEffect)
            {
                waitingTime = waitingTime + duration;
                Util.DelayCall(duration,GameScene.GetTableRoot(), new UnityAction(() =>
                {
                    waitingTime = waitingTime + damageWaitingTime;
                    ShowSkillExplodeEffect(srcCard, targetCard, skillpacketInfo, damageWaitingTime);
                }));
            }
            return waitingTime;
        }

        /// <summary>
        /// Spawns the fly prefab beside the source card, points it at the target and tweens it to
        /// the target's world position over duration. On completion its particles are stopped, it
        /// is deleted 0.5 s later, and completeAction runs. Returns the tween, or null when a card
        /// or object is missing or the prefab cannot be created. In those null cases completeAction
        /// never runs, so a follow-up such as the explode in ShowSkillAttackEffect does not happen.
        /// </summary>
        public static Tweener ShowSkillFlyEffect(Card srcCard, Card targetCard, SkillPacketInfo skillpacketInfo, float duration, TweenCallback completeAction)
        {
            Tweener lineAction = null;
            if (srcCard == null || targetCard == null)
            {
                return lineAction;
            }
            if (srcCard.GetGameObject() == null || targetCard.GetGameObject() == null)
            {
                return lineAction;
            }
            string effectName = GetSkillFlyEffectName(srcCard, targetCard, skillpacketInfo);
            GameObject particle = CreateParticle(effectName);
            if (particle != null)
            {
                GameObject copyObject = particle;
                copyObject.SetActive(true);
                // Parented to the source card's parent rather than to the card, so moving or
                // removing the card itself does not carry the projectile along. The prefab's local
                // position is then raised 0.5 units on local Y.
                copyObject.transform.SetParent(srcCard.GetTransform().parent, false);
                copyObject.transform.localPosition = copyObject.transform.localPosition + new Vector3(0, 0.5f, 0);
                // Normalized from world positions, so forward becomes the unit direction from the
                // source card to the target.
                var d = targetCard.GetTransform().position - srcCard.GetTransform().position;
                d.Normalize();
                copyObject.transform.forward = d;
                lineAction = TweenAction.DoLineAction(copyObject, copyObject.transform.position, targetCard.GetTransform().position, () =>
                {
                    // Uses a 0.5 s removal delay instead of the default 2, and stops the particles
                    // before handing control to completeAction.
                    StopParticl(copyObject.transform, 0.5f);
                    completeAction();
                }, duration);
            }
            return lineAction;
        }

        /// <summary>
        /// Attaches the explode prefab to the target card, raised 0.25 units on local Y. The
        /// instance is not stopped or scheduled for removal here.
        /// </summary>
        public static void ShowSkillExplodeEffect(Card srcCard, Card targetCard, SkillPacketInfo skillpacketInfo, float damageWaitingTime)
        {
            if (targetCard == null)
            {
                return;
            }   
   
            if (targetCard.GetGameObject() == null)
            {
                return;
            }
            string effectName = GetSkillExplodeEffectName(srcCard, targetCard, skillpacketInfo);
            GameObject particle = CreateParticle(effectName);

            if (particle != null)
            {
                particle.SetActive(true);
                particle.transform.SetParent(targetCard.GetTransform(), false);
                particle.transform.localPosition = particle.transform.localPosition + new Vector3(0, 0.25f, 0);
            }
        }

        public static void ShowSkillBeAttackEffect(Card targetCard, SkillPacketInfo skillpacketInfo)
        {
            if (targetCard == null)
            {
                return ;
            }
            if (targetCard.GetGameObject() == null)
            {
                return ;
            }

            return ;
        }

        /// <summary>
        /// Uses white and a zero size; a zero size keeps the prefab's own size.
        /// </summary>
        public static Transform SetSelecedEffect(Transform tranform, bool isShow)
        {
            return SetSelecedEffect(tranform, isShow, Color.white, Vector2.zero);
        }

        /// <summary>
        /// Shows or hides a selection marker child named "xz" under tranform. On first use it
        /// creates the marker from the "xuanzhong" prefab and renames it, so later calls find and
        /// reuse it. color and size apply only at creation; later calls with other values only
        /// toggle visibility. Returns the marker, or null if tranform is null or the prefab could
        /// not be created.
        /// </summary>
        public static Transform SetSelecedEffect(Transform tranform, bool isShow, Color color, Vector2 size)
        {
            if (tranform != null)
            {
                Transform transformPlugEffect = tranform.FindChild("xz");
                if (transformPlugEffect == null)
                {
                    var gameObject = CreateParticle("xuanzhong");
                    // Uses Unity's object bool test, so a null or destroyed object counts as
                    // missing.
                    if (gameObject)
                    {
                        gameObject.name = "xz";
                        gameObject.transform.SetParent(tranform, false);
                        var rect = gameObject.transform.GetComponent<RectTransform>();
                        // A zero size keeps the prefab's sizeDelta. A non-zero size requires the
                        // prefab to carry a RectTransform.
                        if (size!=Vector2.zero)
                        {
                            rect.sizeDelta = size;
                        }
                        var anim = gameObject.GetComponent<Animation>();
                        if (anim)
                        {
                            // Loop mode is set before Play so the clip keeps repeating while the
                            // marker is shown.
                            anim.wrapMode = WrapMode.Loop;
                            anim.Play("xuanzhong_tx");
                        }
                        var image = gameObject.GetComponent<UnityEngine.UI.Image>();
                        if (image)
                        {
                            image.color = color;
                        }
                        transformPlugEffect = gameObject.transform;
                    }
                }
                if (transformPlugEffect != null)
                {
                    transformPlugEffect.gameObject.SetActive(isShow);
                }
                return transformPlugEffect;
            }
            return null;
        }

        public static bool IsSkillBulletEffectOnlyOne(Card srcCard, Card targetCard, SkillPacketInfo skillpacketInfo)
        {
            return false;
        }

        public static bool IsSkillShowDamageEffect(Card srcCard, Card targetCard, SkillPacketInfo skillpacketInfo)
        {

            return true;
        }
        //是否有攻击飞行特效
        public static bool IsSkillHaveFlyEffect(Card srcCard, Card targetCard, SkillPacketInfo skillpacketInfo)
        {
            // A fly effect needs two distinct cards that both have live objects, so a skill on its
            // own caster never flies. The result depends only on the two cards.
            if (srcCard == null || targetCard == null)
            {
                return false;
            }
            if (srcCard.GetGameObject() == null || targetCard.GetGameObject() == null)
            {
                return false;
            }
            if (srcCard == targetCard)
            {
                return false;
            }
            return true;
        }
        //是否有爆炸特效
        public static bool IsSkillHaveExplodeEffect(Card srcCard, Card targetCard, SkillPacketInfo skillpacketInfo)
        {
            return true;
        }
        //飞行特效的名字
        public static string GetSkillFlyEffectName(Card srcCard, Card targetCard, SkillPacketInfo skillpacketInfo)
        {
            // Attack, CreatureDecLife and KillCreature use the colored attack projectile. Any
            // other effect type, or a missing packet or effect data, uses ParticleType_Skill_Fly1.
            bool useAttackFlyEffect = false;
            if (skillpacketInfo != null && skillpacketInfo.m_SkillEffectData!=null )
            {
                ESkillEffect effect = skillpacketInfo.m_SkillEffectData.m_SkillEffectType;
                switch (effect)
                {
                    case ESkillEffect.Attack:
                    case ESkillEffect.CreatureDecLife:
                    case ESkillEffect.KillCreature:
                        {
                            useAttackFlyEffect = true;
                        }
                        break;
                    default:
                        break;
                }
            }
           
            string effectName = ParticleConfig.ParticleType_Skill_Fly1;
            if (useAttackFlyEffect)
            {
                effectName = ParticleConfig.ParticleType_Skill_Fly;

                CardData cardData = null;
                // skillpacketInfo is non-null here, because useAttackFlyEffect can only be set
                // when it is. Color comes from the skill's source card id first, falling back to
                // srcCard's own data. Example: an Attack whose source card is Fire gives
                // ParticleType_Skill_Fly_huo, while a None color keeps ParticleType_Skill_Fly.
                var cardDataCheck = CardDataMgr.GetInstance().GetCardData(skillpacketInfo.m_SkillSourceCardId);
                if (cardDataCheck != null)
                {
                    cardData = cardDataCheck;
                }
                else if (srcCard != null)
                {
                    cardData = srcCard.GetCardData();
                }

                if (cardData != null)
                {
                    switch (cardData.GetColor())
                    {
                        case ECardColor.None:
                            break;
                        case ECardColor.Gold:
                            effectName = ParticleConfig.ParticleType_Skill_Fly_jin;
                            break;
                        case ECardColor.Wood:
                            effectName = ParticleConfig.ParticleType_Skill_Fly_mu;
                            break;
                        case ECardColor.Water:
                            effectName = ParticleConfig.ParticleType_Skill_Fly_shui;
                            break;
                        case ECardColor.Fire:
                            effectName = ParticleConfig.ParticleType_Skill_Fly_huo;
                            break;
                        case ECardColor.Earth:
                            effectName = ParticleConfig.ParticleType_Skill_Fly_tu;
                            break;
                        default:
                            break;
                    }
                }
            }
            return effectName;
        }
        //爆炸特效的名字
        public static string GetSkillExplodeEffectName(Card srcCard, Card targetCard, SkillPacketInfo skillpacketInfo)
        {
            // Same selection as GetSkillFlyEffectName, except that the color step goes through the
            // color overload.
            bool useAttackExplodeEffect = false;
            if (skillpacketInfo != null && skillpacketInfo.m_SkillEffectData != null)
            {
                ESkillEffect effect = skillpacketInfo.m_SkillEffectData.m_SkillEffectType;
                switch (effect)
                {
                    case ESkillEffect.Attack:
                    case ESkillEffect.CreatureDecLife:
                    case ESkillEffect.KillCreature:
                        {
                            useAttackExplodeEffect = true;
                        }
                        break;
                    default:
                        break;
                }
            }

            string effectName = ParticleConfig.ParticleType_Skill_Explode1;
            if (useAttackExplodeEffect)
            {
                effectName = ParticleConfig.ParticleType_Skill_Explode;

                CardData cardData = null;
                var cardDataCheck = CardDataMgr.GetInstance().GetCardData(skillpacketInfo.m_SkillSourceCardId);
                if (cardDataCheck!=null)
                {
                    cardData = cardDataCheck;
                }
                else if (srcCard!=null)
                {
                    cardData = srcCard.GetCardData();
                }

                if (cardData!=null)
                {
                    // Once card data is found, the overload decides. A None color then gives
                    // ParticleType_Skill_Explode1, whereas an attack with no card data at all
                    // returns ParticleType_Skill_Explode.
                    return ParticleSystemMgr.GetSkillExplodeEffectName(cardData.GetColor());
                }                
            }
            return effectName;
        }

        /// <summary>
        /// Maps a card color to its explode prefab. None and any unlisted value give
        /// ParticleType_Skill_Explode1.
        /// </summary>
        public static string GetSkillExplodeEffectName(ECardColor color)
        {
            string effectName = ParticleConfig.ParticleType_Skill_Explode1;
            switch (color)
            {
                case ECardColor.None:
                    break;
                case ECardColor.Gold:
                    effectName = ParticleConfig.ParticleType_Skill_Explode_jin;
                    break;
                case ECardColor.Wood:
                    effectName = ParticleConfig.ParticleType_Skill_Explode_mu;
                    break;
                case ECardColor.Water:
                    effectName = ParticleConfig.ParticleType_Skill_Explode_shui;
                    break;
                case ECardColor.Fire:
                    effectName = ParticleConfig.ParticleType_Skill_Explode_huo;
                    break;
                case ECardColor.Earth:
                    effectName = ParticleConfig.ParticleType_Skill_Explode_tu;
                    break;
                default:
                    break;
            }
            return effectName;
        }
    }
}
