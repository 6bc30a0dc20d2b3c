/*
 * Base class and factory for tutorial guides. Create picks a concrete guide for a guide type and
 * links guide and scene behaviour both ways. For most types it also calls bhv.OnCompleted at once,
 * so the scene goes on while the guide waits for the player. The scene then drives the guide
 * through the virtual hooks: OnActive when it starts, OnUpdate repeatedly, and the card, mana,
 * skill and button callbacks as the player acts. Subclasses keep their progress in m_Step and read
 * their card targets from m_Data, which must be set before OnActive because the log call reads it.
 */
using System.Collections.Generic;
using UnityEngine;
using GamePlugin;
using LitJson;

namespace GameDll
{
	public class GuideBase
	{
        public List<GameObject> m_ObjList = new List<GameObject>();
        public EGuideType m_Type;
		/// <summary>
		/// Step counter for the subclasses' state machines; it starts at 0, and the guides here do
		/// nothing in OnUpdate while it is 0.
		/// </summary>
		public int m_Step;
		public int m_CurStep;
		public SceneBehaviour m_SceneBhv;
		public GuideBoundleData m_Data;
        /// <summary>
        /// Transform of the tip object a guide last showed; GuideHelpTip fills it, and it stays
        /// unset when no tip object is returned.
        /// </summary>
        public Transform m_ShowTipForm;

		public GuideBase(EGuideType type)
		{
			m_Type = type;
			m_Step = 0;
			m_CurStep = 0;
		}

        /// <summary>
        /// Sends a RecordDupAction call as JSON through the main camera to a Lua function; the
        /// argument joins log id and both args with '#', so log id 12 with arg1 3 gives "12#3#0".
        /// </summary>
        public void OnRecordLogId(int arg1 = 0, int arg2 = 0)
        {
            JsonData data1 = new JsonData();
            data1["fun"] = "RecordDupAction";
            data1["arg"] = (int)m_Data.m_LogId + "#" + arg1 + "#" + arg2;
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", LitJson.JsonMapper.ToJson(data1));
        }

		/// <summary>
		/// Types are tested in order and the first match returns; any type not listed falls through
		/// to GuideNormalTip.
		/// </summary>
		public static GuideBase Create(EGuideType type, SceneBehaviour bhv)
		{
			switch (type)
			{
			case EGuideType.UseHandCard:
			case EGuideType.UseOneCard:
			case EGuideType.GroupMagicCard:
			case EGuideType.GroupMagicCardSed:
			case EGuideType.UseMagicCard:
			case EGuideType.UseMagicCardSed:
			case EGuideType.MagicCard:
				{
					GuideUseHandCard guide = new GuideUseHandCard(type);
					guide.m_SceneBhv = bhv;
                    if (guide.m_SceneBhv != null)
                    {
                        guide.m_SceneBhv.m_Guide = guide;
                    }
                    bhv.OnCompleted();
					return guide;
				}
			}

			if (type == EGuideType.HelpTipMana || type == EGuideType.HelpTipUse)
			{
				GuideHelpTip guide = new GuideHelpTip(type);
				guide.m_SceneBhv = bhv;
                if (guide.m_SceneBhv != null)
                {
                    guide.m_SceneBhv.m_Guide = guide;
                }
                bhv.OnCompleted();
				return guide;
			}

            // 瞬间使用法术
            if (type == EGuideType.UseInstantMagic)
            {
                GuideUseInstantMagic guide = new GuideUseInstantMagic(type);
                guide.m_SceneBhv = bhv;
                if (guide.m_SceneBhv != null)
                {
                    guide.m_SceneBhv.m_Guide = guide;
                }
                bhv.OnCompleted();
                return guide;
            }
			// 放入水晶
			switch (type)
			{
			case EGuideType.OperateMana:
			case EGuideType.RecommendGuide:
			case EGuideType.RecommendOne:
			case EGuideType.OperateManaFirst:
				{
					GuideOperateMana guide = new GuideOperateMana(type);
					guide.m_SceneBhv = bhv;
                    if (guide.m_SceneBhv != null)
                    {
                        guide.m_SceneBhv.m_Guide = guide;
                    }
                    bhv.OnCompleted();
					return guide;
				}
			}

			// 查看聊天记录
			if (type == EGuideType.SeeChat)
			{
				// The chat guide is the one branch that never calls bhv.OnCompleted, leaving the
				// scene to wait on the guide.
				GuideSeeChat guide = new GuideSeeChat(type);
				guide.m_SceneBhv = bhv;
                if (guide.m_SceneBhv != null)
                {
                    guide.m_SceneBhv.m_Guide = guide;
                }
                return guide;
			}
			// 提示框
			{
				GuideNormalTip guide = new GuideNormalTip(type,2);
				guide.m_SceneBhv = bhv;
                if (guide.m_SceneBhv != null)
                {
                    guide.m_SceneBhv.m_Guide = guide;
                }
				// Only these tip types let the scene continue at once; for any other type the
				// normal tip leaves completion to the guide.
				if (type == EGuideType.UseSkill || type == EGuideType.PlayerSkill ||
                    type == EGuideType.UseDamageSill || type == EGuideType.UseTwoCard || 
                    type == EGuideType.UseSkillSed || type == EGuideType.UseSkillThird ||
                    type == EGuideType.SeeNpcEquip || type == EGuideType.HelpNoUseSkill)
				{
					bhv.OnCompleted();
				}
				return guide;
			}
		}

		virtual public void OnUpdate()
		{
		}

		virtual public void OnActive()
		{
            this.OnRecordLogId();
		}

		virtual public void OnFinished()
		{
			return;
		}

		virtual public void OnOperatorReleaseCard(Card cd)
		{
		}

		virtual public void OnOperatorDragCard(Card cd)
		{
		}

		virtual public void OnUseCardResult(Card cd, bool isOk)
		{
		}

		/// <summary>
		/// Both button hooks answer true by default; an override can return a different value.
		/// </summary>
		virtual public bool OnClickedEndTurn()
		{
			return true;
		}

		virtual public bool OnClickedEndGraveyard()
		{
			return true;
		}

		virtual public void OnPutHandCardToManaResult(Card card, bool isOk)
		{
		}

		virtual public void OnUseSkillResult()
		{
		}

		virtual public void OnClickAwardCard()
		{
		}
	}
}
