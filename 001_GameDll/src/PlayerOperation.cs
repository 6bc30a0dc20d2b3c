/*
 * Static handlers that finish or undo the local player's card operations and feed released cards
 * into the skill argument setup. Use-card results and cancels first put the card back, or leave it
 * standing on success, then clear the status and refresh the tip unless Scene.GetSetSkillArgs
 * reports a forced operation. ClearStatus returns pending cards to the scene root and resets zone
 * and card tips. OnReleaseOtherCard passes a released card as an argument and opens the choose
 * table when several candidates exist; that table's callback re-enters it. CardTouchEvent2.USE
 * switches between two input-state models throughout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace GameDll
{
	public class PlayerOperation 
	{

		/// <summary>
		/// Failure and cancel both send the card back to its zone and clear the status as
		/// unsuccessful.
		/// </summary>
		public static void OnUseCardResultError(Card cd)
		{
			RevertLocalOperatorCard (cd, false);
			if (Scene.GetSetSkillArgs ().IsForceOperate ())
				return;
			CloseSelSkillArgMaskTips (false, false);
		}

		/// <summary>
		/// On success the card is reverted with cardStand true, so it is not moved back into its
		/// zone, and the status is cleared as successful with notAddToStayList set.
		/// </summary>
		public static void OnUseCardResultOk(Card cd)
		{
			RevertLocalOperatorCard (cd, true);
			GuideMgr.GetInstance ().OnUseCardResult (cd, true);
			if (Scene.GetSetSkillArgs ().IsForceOperate ())
				return;
			CloseSelSkillArgMaskTips (true, true);
		}

		public static void OnUseCardCancel(Card card)
		{
			RevertLocalOperatorCard (card, false);
			if (Scene.GetSetSkillArgs ().IsForceOperate ())
				return;			
			CloseSelSkillArgMaskTips (false ,false);
		}

		/// <summary>
		/// In CardTouchEvent2 mode this drops the card in use and the card under the mouse;
		/// otherwise it cancels the skill setup and the operator's use state.
		/// </summary>
		public static void RevertLocalOperations()
		{
			if (CardTouchEvent2.USE)
			{
				CardTouchEvent2.ResetCardOnUse();
				CardTouchEvent2.ResetCardMouseIn();
			}
			else
			{
				Scene.GetSetSkillArgs().OnUseSkillCancel();
				OperatorMgr.Get().CleanUseStatus();
			}
		}

		/// <summary>
		/// Does nothing in watch mode or for a null card. With cardStand false, the card goes back
		/// to its current zone, leaves the stay list in CardTouchEvent2 mode and hides its
		/// use-skill tips. In every case its highlight and can-use particle are turned off, and
		/// creature cards also lose their battle-zone drag state.
		/// </summary>
		public static void RevertLocalOperatorCard(Card cd, bool cardStand = false)
		{
			if (Scene.Get().m_IsWatchMode)
				return;
			if (cd != null)
			{
				cd.m_IsInOperation = false;
				if (!cardStand)
				{
					if (CardTouchEvent2.USE)
					{
						if (CardTouchEvent2.s_UsedStayCards.Remove (cd)) {
							LogUtil.Log ("s_UsedStayCards remove " + cd.GetDebugString ());

						}
					}
					MoveCard.LocalOperationRefreshZone(cd, cd.GetCardZone(), 0);
					cd.GetCardRender().HidenUseSkillTips(false);
				}
				if (cd.GetCardRender() != null)
				{
					cd.GetCardRender().SetHighLight(false);
				}
				ParticleSystemMgr.ShowEffect(cd.GetTransform(), ParticleConfig.ParticleType_HandCardCanUseing, false, 0f, 0f);
				var bcard = cd.ToCreatureCard();
				if (bcard != null)
				{
					cd.GetCardRender().ShowBattleZoneDragState(false);
				}
				cd.GetCardRender().SetHighLight(false);
			}
		}

		static public Scene GetScene()
		{
			return SceneMgr.GetInstance().m_Scene;
		}



		static public void CloseSelSkillArgMaskTips(bool isSucess = false, bool notAddToStayList = false)
		{
			if (Scene.GetSetSkillArgs ().IsForceOperate ())
				return;
			
			ClearStatus (isSucess, true, notAddToStayList);
			Scene.Get().RefreshOperateTip();
		}

		static public void ClearStatus(bool isSucess = true, bool hasCardAction = true, bool notAddToStayList = false)
		{
			LogUtil.Log ("PlayerOperation   ClearStatus         ===" + isSucess + "  Tim " + Time.time);
			if (SceneMgr.GetInstance().m_GameScene == null) {
				return;
			}
			if (SceneMgr.GetInstance().m_GameScene.GetObject() == null) {
				return;
			}


			//渲染没排序的卡


			Transform trans = SceneMgr.GetInstance().m_GameScene.m_PendingSetSkillCardTrans;
			// Children are moved from last to first because SetParent takes each one out of trans
			// at once, and going forward would skip every other child. World position is kept so
			// the cards do not jump.
			for (int i = trans.childCount - 1; i >= 0; --i)
			{
				Transform transChild = trans.GetChild(i);
				if (transChild)
				{
					transChild.SetParent(GameScene.GetRootTransform(), true);
				}
			}
			trans.gameObject.SetActive(false);

			if (CardTouchEvent2.USE)
			{
				CardTouchEvent2.Clear(isSucess, hasCardAction, notAddToStayList);
			}

			SlotOperationTip.ClearAllZoneTips();
			CardOperationTip.ClearAllCardsTips();
			// During the local player's own step, the hand cards get their tips set again after
			// being cleared above.
			if (Scene.IsSelfActionStep())
			{
				CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone, false);
			}
		}

		/// <summary>
		/// Commits the skill arguments once all are set and clears the status as successful;
		/// returns whether that happened.
		/// </summary>
		static public bool CheckSetArgsStatus()
		{
			if (Scene.GetSetSkillArgs().IsSetAllArgsOK())
			{
				Scene.GetSetSkillArgs().OnSetAllArgsOK();
				ClearStatus(true, true, false);
				return true; 
			}
			return false;
		}
		/// <summary>
		/// Callback of the reselect choose table. The chosen entry is a clone, so the real card is
		/// found again by serial id, then released with needCheckReSelect false so the table does
		/// not open again. In watch mode no selection is read and the table is only closed.
		/// </summary>
		static public void OnReSelectCardsCallback(List<Card> cards)
		{
			Card toBeSet = null;
			var ctable = Scene.Get().m_GameScene.m_ChooseTable;
			if (!Scene.Get().m_IsWatchMode)
			{
				var cs = ctable.GetSelectedCards();
				if (cs.Count == 0)
				{
					LogUtil.Log("没有卡牌被选择");
					return;
				}
				toBeSet = Scene.Get().GetCardBySerialId(cs[0].m_SerialId);
			}
			
			ctable.CloseTable(false);
			if (toBeSet != null)
			{
				OnReleaseOtherCard(toBeSet, false);
			}
		}

		static public void OnReleaseOtherCard(Card cd, bool needCheckReSelect = true)
		{
			// isOnUse means the released card is the one already being used; releasing it cancels
			// the operation unless it is forced.
			bool isOnUse = false;
			if (CardTouchEvent2.USE)
			{
				if (CardTouchEvent2.s_CardOnUse == cd)
				{
					isOnUse = true;
				}
			}
			else
			{
				if (cd.m_IsInOperation)
				{
					isOnUse = true;
				}
			}

			if (!isOnUse)   //点击其他卡，检查重选
			{
				List<Card> listCard = new List<Card>();
				// CheckNeedReSelectCards may replace cd and fills listCard with candidates. A
				// single candidate is set directly; several open the choose table for one pick.
				if (needCheckReSelect && Scene.GetSetSkillArgs().CheckNeedReSelectCards(ref cd, listCard))
				{
					if (!Util.IS_TOUCH_OPERATION)
					{
						GameScene.ClosePreviewCard(null);
					}
					if (listCard.Count == 1)
					{
						if (Scene.GetSetSkillArgs().OnSetCardArg(listCard[0]))
						{
							CardOperationTip.SetCardTip(true, cd, true, true);
							CheckSetArgsStatus();
						}
					}
					else if (listCard.Count > 1)
					{
						if (!Scene.Get().m_IsWatchMode)
						{
							var ctable = Scene.Get().m_GameScene.m_ChooseTable;
							ctable.ActiveTable(() =>
							{
								ctable.Init(BhvArgType.ReSelectCard);
								ctable.m_NeedChooseNum = 1;
								foreach (var c in listCard)
								{
									// Clones are pushed so the table can show and move them
									// without touching the real cards.
									Card clone = c.CloneCard();
									clone.GetGameObject().SetActive (true);
									ctable.PushCard(clone);
								}
								ctable.PushCardEnded();
								ctable.m_CallBackFun += OnReSelectCardsCallback;
							});
						}
					}

				}
				else
				{
					if (Scene.GetSetSkillArgs().OnSetCardArg(cd))
					{
						if (!Util.IS_TOUCH_OPERATION)
						{
							GameScene.ClosePreviewCard (null);
						}
						CardOperationTip.SetCardTip(true, cd, true, true);
						CheckSetArgsStatus();
					}
				}
			}
			else
			{
				if (Scene.GetSetSkillArgs().IsForceOperate())
				{
					if (!Util.IS_TOUCH_OPERATION)
					{
						GameScene.ClosePreviewCard(null);
					}
					return;
				}
				ClearStatus(false, true, false);
			}
		}

		/// <summary>
		/// In CardTouchEvent2 mode, choosing the local mana zone while a card is in use tries to
		/// pay that card to mana. It returns true only when the operation is not forced and
		/// OnToMana succeeds, and then clears the status; any other zone goes to OnSelectSlot.
		/// </summary>
		static public bool OnSelectZoneSlot(CardZone zone, int id)
		{
			if (CardTouchEvent2.USE)
			{
				if (CardTouchEvent2.s_CardOnUse != null && zone == Scene.Get().GetLocalFighter().m_ManaZone)  //マナに支払い
				{
					if (!Scene.GetSetSkillArgs().IsForceOperate() && Scene.GetSetSkillArgs().OnToMana(CardTouchEvent2.s_CardOnUse))
					{
						ClearStatus();
						return true;
					}
					return false;
				}
				else
				{
					return Scene.GetSetSkillArgs().OnSelectSlot(zone, id);
				}
			}
			return Scene.GetSetSkillArgs().OnSelectSlot(zone, id);
		}
	}
}
