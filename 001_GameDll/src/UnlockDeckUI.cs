/*
 * Offers to unlock the next deck slot for yuanbao. Create keeps an optional prefix text from the
 * open style's create argument, and Init wires the buttons and writes a prompt with the fee. The
 * fee is looked up by the player's current deck count. Unlocking checks the balance, sends packet
 * 2564 with that count and 1, then closes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
	public class UnlockDeckUI : UiBase
	{
		public static UnlockDeckUI Create(EUiTag tag, UiOpenOptionAndStyle style)
		{
			return new UnlockDeckUI
			{
				m_TipStr = (style.m_CreateArg as string)
			};
		}

		/// <summary>
		/// Hides the base GetObject: returns the "Root" child when it exists, otherwise the base
		/// object, or null.
		/// </summary>
		public new GameObject GetObject()
		{
			GameObject gameObject = base.GetObject();
			if (gameObject == null)
			{
				return null;
			}
			Transform transform = gameObject.transform.FindChild("Root");
			if (transform == null)
			{
				return gameObject;
			}
			return transform.gameObject;
		}

		public override void Init()
		{
			GameObject @object = this.GetObject();
			UiUtil.BtnAddOnClickListener(@object.transform, "Button_Close", new OnClickHandler(this.OnClick_Close), true, true);
			UiUtil.BtnAddOnClickListener(@object.transform, "Button_Unlock1", new OnClickHandler(this.OnClick_Unlock1), true, true);
			Text component = @object.transform.FindChild("Text_Tip").GetComponent<Text>();
			int needYuanbao = this.GetNeedYuanbao();
			// A null or empty prefix uses the generic prompt; otherwise the prefix is followed by
			// a shorter prompt.
			if (this.m_TipStr == null || this.m_TipStr.Length <= 0)
			{
				component.text = "是否用" + needYuanbao + "元宝,解锁下一个空牌组?";
			}
			else
			{
				component.text = string.Concat(new object[]
				{
					this.m_TipStr,
					"是否用",
					needYuanbao,
					"元宝,解锁?"
				});
			}
		}

		/// <summary>
		/// Indexed by the current deck count, so a count of 2 reads m_UnlockFees[2].
		/// </summary>
		private int GetNeedYuanbao()
		{
			return (int)ValueConfigs.GetInstance().m_DecksConfig.m_UnlockFees[(int)Player.GetLocalPlayer().m_Decks.m_DeckCount];
		}

		public void OnClick_Close()
		{
			UiMgr.GetInstance().CloseUi(EUiTag.UnlockDeck);
		}

		public void OnClick_Unlock1()
		{
			int needYuanbao = this.GetNeedYuanbao();
			// With too little yuanbao, a purchase tip appears and the dialog stays open.
			if ((long)((ulong)Player.GetLocalPlayer().m_Yuanbao) < (long)needYuanbao)
			{
				BuyTipUI.ShowBuyYuanbaoTip(Util.GetString("BuyYuanBaoTip"));
				return;
			}
			ClientConnection clientConnection = NetFramework.GetInstance().GetClientConnection();
			Packet packet = clientConnection.BeginWritePacket(2564);
			packet.Write((ushort)Player.GetLocalPlayer().m_Decks.m_DeckCount);
			packet.Write((ushort)1);
			clientConnection.EndPacket();
			UiMgr.GetInstance().CloseUi(EUiTag.UnlockDeck);
		}

		private string m_TipStr;
	}
}
