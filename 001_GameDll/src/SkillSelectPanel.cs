/*
 * Shows a card's active skills as a grid of up to five clickable cells inside one of three panel
 * slots under the table's skill panel: two preview slots ("up" and "down") and one operator slot.
 * Show finds or clones the slot's panel and fills the grid. For the operator slot it also wires a
 * cancel button, and it leaves the panel active only when the card has active skills. A cell click
 * starts that skill through the scene's skill arguments and then hides the operator panel. The
 * static helpers decide whether a skill is used up or usable, and read a skill's mana cost from
 * its conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GamePlugin;

namespace GameDll
{
    public class SkillSelectPanel
    {
        private const int m_maxSkill = 5;

        private bool m_isPreView;
        private bool m_isUp;

        /// <summary>
        /// Preview with isUp picks "up" and preview without it picks "down". Any non-preview call
        /// picks "opter" whatever isUp is. A slot with no "SkillPanel" child gets a clone of the
        /// "Sample" template at unit scale and zero local position, named so that later calls find
        /// and reuse it.
        /// </summary>
        private GameObject GetPanelObject(bool isPreView, bool isUp)
        {
            var skillsTransform = GameScene.GetTableRoot().transform.FindChild("TabelCanvas/SkillPanel");

            Transform realParent = null;

            if (isPreView & isUp)
            {
                realParent = skillsTransform.FindChild("up");
            }
            else if (isPreView && !isUp)
            {
                realParent = skillsTransform.FindChild("down");
            }
            else
            {
                realParent = skillsTransform.FindChild("opter");
            }

            Transform panelTransform = realParent.FindChild("SkillPanel");

            if (panelTransform == null)
            {
                var newObj = UnityEngine.Object.Instantiate(skillsTransform.FindChild("Sample").gameObject);
                newObj.name = "SkillPanel";
                newObj.transform.SetParent(realParent, false);
                newObj.transform.localScale = new Vector3(1f,1f,1f);
                newObj.transform.localPosition = new Vector3(0, 0, 0);
                panelTransform = newObj.transform;
            }

            return panelTransform.gameObject;
        }

        /// <summary>
        /// A null card returns at once and leaves the panel in whatever state it was.
        /// </summary>
        public void Show(CreatureCard card, bool isPreview, bool isUp)
        {

            if (card == null)
            {
                return;
            }

            var obj = GetPanelObject(isPreview, isUp);

            // Only the operator panel gets the under-button listener, attached 0.1 s later on the
            // table root. Clicking it while an active-skill index is being chosen and the operator
            // panel is open hides the panel and reports the operation as failed.
            if (!isPreview)
            {
                Util.DelayCall(0.1f, GameScene.GetTableRoot(), () =>
                {
                    UiUtil.BtnAddOnClickListener(obj.transform.Find("underButton").gameObject, () =>
                    {
                        LogUtil.Log("SkillSelectPanel Clicked UnderButton");
                        if (Scene.Get().m_SetSkillArgs.m_OperateType == EOperateType.UseActiveSkill
                            && Scene.Get().m_SetSkillArgs.m_IsSelectingSkillIndex
                            && Scene.Get().m_GameScene.m_SkillSelectPanel.IsActive()
                            )
                        {
                            Scene.Get().m_GameScene.m_SkillSelectPanel.Hiden();
                            Scene.Get().m_SetSkillArgs.OnOperateFailed();
                        }
                    }
                    );
                });
            }

            // setGrid is false when the card has no active skills, so the panel is switched off
            // instead of showing an empty grid.
            var isShow = setGrid(card, isPreview, isUp);
            obj.SetActive(isShow);
        }

        /// <summary>
        /// The defaults target the operator slot. Deactivation runs 0.15 s later, so IsActive stays
        /// true until then, and a Show in that window is undone when the pending hide fires.
        /// </summary>
        public void Hiden(bool isPreView = false,bool isUp = false)
        {
            Util.DelayCall(0.15f, GameScene.GetTableRoot(), () =>
            {
                var obj = GetPanelObject(isPreView,isUp);

                if (obj != null)
                {
                    obj.SetActive(false);
                }
            }
            );
        }

        /// <summary>
        /// Checks only the operator slot. activeInHierarchy is also false when any parent is
        /// inactive.
        /// </summary>
        public bool IsActive()
        {
            var obj = GetPanelObject(false, false);

            return obj != null && obj.activeInHierarchy;
        }

        /// <summary>
        /// Cells live under mask/Grid as Panel0 to Panel4 and are cloned from the mask/Panel
        /// template when missing. For example, with 3 skills Panel0–Panel2 are filled and
        /// Panel3–Panel4 are deleted, so cells left over from a card with more skills disappear.
        /// Skills past the fifth are not shown.
        /// </summary>
        private bool setGrid(CreatureCard card, bool isPreView, bool isUp)
        {
            var obj = GetPanelObject(isPreView, isUp);

            if (obj != null)
            {
                var maskObj = obj.transform.Find("mask");
                var panelTransform = maskObj.Find("Panel");
                var gridTransform = maskObj.Find("Grid");
                var count = card.GetActiveSkillCount();

                // This returns before any cell is touched, so old cells remain, but Show then
                // hides the panel.
                if (count <= 0)
                {
                    return false;
                }

                for (var i = 0; i < m_maxSkill; i++)
                {
                    var panelObj = gridTransform.Find("Panel" + i);
                    if (i >= count)
                    {
                        UiUtil.SafeDeleteObject(panelObj);
                        continue;
                    }

                    if (panelObj == null)
                    {
                        panelObj = UnityEngine.Object.Instantiate(panelTransform);
                        panelObj.name = "Panel" + i;

                        panelObj.SetParent(gridTransform, false);
                    }


                    // Each cell gets its skill's content, click handler and state.
                    var skillData = card.m_GetActiveSkills[i];

                    setGridCell(panelObj, card, i, skillData, isUp);
                }
            }

            return true;
        }

        /// <summary>
        /// Cells are reused between cards, so the button's interactable state and the hasUse marker
        /// are reset before being evaluated again.
        /// </summary>
        private void setGridCell(Transform transPanel, CreatureCard card, int index, GetSkillData getSkillData, bool isUp)
        {
            if (transPanel != null)
            {
                transPanel.gameObject.SetActive(true);

                // The captured index is the cell's grid position, which matches the skill's
                // position in m_GetActiveSkills.
                UiUtil.BtnAddOnClickListener(transPanel.gameObject, () =>
                {
                    Scene.Get().m_SetSkillArgs.BeginUseActiveSkillByIndex(card, index);
                    Hiden();
                }
                );

                var rawImageTransform = transPanel.Find("RawImage");
                var textImageTransform = transPanel.Find("Text");
                var hasUseObjTransform = transPanel.Find("hasUse");
                UInt16 iconId = 0;
                // The icon comes from a hero card, the opponent's for the up slot and the local
                // fighter's otherwise, so every cell in the panel shows the same icon. An id of 0
                // loads nothing and keeps the previous image.
                if(isUp)
                {
                    iconId = SkillIconDataMgr.GetInstance().GetIconId(Scene.Get().GetOpponentFighter().m_HeroCard.GetCardData().GetId());
                }else
                {
                    iconId = SkillIconDataMgr.GetInstance().GetIconId(Scene.Get().GetLocalFighter().m_HeroCard.GetCardData().GetId());
                }
                if (iconId > 0)
                {
                    String name = "skill" + iconId;
                    TextureMgs.GetInstance().LoadTexture("ui/skillicon", name, rawImageTransform.GetComponent<RawImage>());
                }
                var text = getSkillData.m_SkillData.m_Text;
                // An empty skill text falls back to the rule text of the skill's source card.
                if (text == null || text.Equals(""))
                {
                    text = getSkillData.GetSourceCard().m_CardData.GetRule();
                }
                PlayerInfoUI.SetHeroDescpWithCompleLabel(textImageTransform, text, 30, 330f, 0);

                var button = transPanel.GetComponent<Button>();
                button.interactable = true;
                hasUseObjTransform.gameObject.SetActive(false);
                // A used-up skill is disabled. The hasUse marker is shown only when the limit type
                // equals exactly 4.
                if (HasUseActiveSkill(card, getSkillData))
                {
                    button.interactable = false;
                    if (getSkillData.GetActiveSkillData() != null
                        && getSkillData.GetActiveSkillData().m_UseSkillLimitType == 4)
                    {
                        hasUseObjTransform.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// With no active-skill data this returns false. The first rule tests the Continue bit:
        /// without it, the skill counts as used once its use count exceeds the card's
        /// ExtraActiveSkillCount argument. For example, with argument 0 a count of 1 blocks it, and
        /// with argument 1 a count of 2 does. The second rule is an exact match on NextTurn and
        /// blocks the skill on a card whose turn count is still 0.
        /// </summary>
        public static bool HasUseActiveSkill(CreatureCard card, GetSkillData getSkillData)
        {
            if (getSkillData.GetActiveSkillData() == null)
            {
                return false;
            }

            if (
                    ((getSkillData.GetActiveSkillData().m_UseSkillLimitType & (byte)EUseSkillLimitType.Continue) == 0)
                    &&
                    getSkillData.m_UseCount > card.GetSpecialAbilityArg(ESpecialAbilityType.ExtraActiveSkillCount)
               )
            {
                return true;
            }
            else if (getSkillData.GetActiveSkillData().m_UseSkillLimitType == (byte)EUseSkillLimitType.NextTurn
                   && card.m_TurnCount == 0
               )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cheap status checks run first and the target search runs last. Cards the local fighter
        /// doesn't control are rejected unless checkOpponent is set. HasUseActiveSkill already
        /// returns false for null data, so the null check after it is still reached.
        /// </summary>
        public static bool CanUseActiveSkill(CreatureCard card, GetSkillData getSkillData, bool checkOpponent = false)
        {

            if (card.GetControler() != Scene.Get().GetLocalFighter() && !checkOpponent)
            {
                return false;
            }

            if (card.HasSpecialAbility(ESpecialAbilityType.Sleep))
            {
                return false;
            }

            if (card.HasSpecialAbility(ESpecialAbilityType.Silence))
            {
                return false;
            }

            if (card.HasSpecialAbility(ESpecialAbilityType.CantUseSkill))
            {
                return false;
            }

            if (HasUseActiveSkill(card, getSkillData))
            {
                return false;
            }

            if (getSkillData.GetActiveSkillData() == null)
            {
                return false;
            }

            if (!ConditionUtil.GetInstance().CheckCondition(card.GetControler(),
                card,
                getSkillData.GetActiveSkillData().m_Conditions))
            {
                return false;
            }

            // The prepared arguments and the target list are thrown away, so only the pass or fail
            // results count.
            var checkArgs = new ArgCheckerArgs();

            if (!ArgChecker.PrepareActiveConditionArgs(card.GetControler(),
                    card,
                    getSkillData.GetActiveSkillData().m_ActiveConditions,
                    checkArgs)
                )
            {
                return false;
            }

            var tempList = new List<Card>();

            if (!FightUtil.IsSkillHasValidTarget(card.GetControler(), card, getSkillData.GetActiveSkillData(), tempList))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the mana value of the first IsNeedMana condition. Returns -1 when there is
        /// no such condition, no number, or a value that depends on a target card that is not known
        /// yet.
        /// </summary>
        public static int GetActiveSkillManaCast(Fighter caster, Card card, Condition[] activeConditions)
        {

            if (activeConditions == null || activeConditions.Length == 0)
            {
                return -1;
            }

            // Only the first IsNeedMana condition is used, and any later ones are ignored.
            for (var i = 0; i < activeConditions.Length; i++)
            {
                var condition = activeConditions[i];
                if (condition.m_ConditionType != (byte)EConditionType.IsNeedMana)
                {
                    continue;
                }
                var num = condition.GetNumber(0);
                if (num == null)
                {
                    return -1;
                }

                // Number types from CardCount to MaxCardPower are read off a card
                // option, so a Target option cannot be resolved here.
                if (num.m_NumberType >= ENumberType.CardCount
                    && num.m_NumberType <= ENumberType.MaxCardPower
                    )
                {
                    // Only the number's first card option is checked.
                    var cardOption = num.GetCardOption(0);

                    if (cardOption != null && cardOption.m_CardOption == ECardOption.Target)
                    {
                        return -1;
                    }
                }

                return NumberUtil.GetInstance().GetValue(num, caster, card);
            }

            return -1;
        }
    }
}
