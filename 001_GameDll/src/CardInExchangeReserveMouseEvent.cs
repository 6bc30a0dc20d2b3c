/*
 * Handles mouse presses on one card in the exchange reserve view. Pressing starts a preview of
 * m_Data through m_ExchangeReserveUI. Releasing hides that preview and then reports the card's
 * m_Index and data to m_OnClick.
 */
namespace GameDll
{
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using UnityEngine.Events;

    public class CardInExchangeReserveMouseEvent : MonoBehaviour
    {
        public ExchangeReserveUI m_ExchangeReserveUI;
        public CardData m_Data;
        public int m_Index;
        public OnClickEventHandler m_OnClick;

        public void OnMouseDown()
        {
            LogUtil.Log("CardInExchangeReserveMouseEvent OnMouseDown" + this.m_Data.GetName());
            if (this.m_ExchangeReserveUI != null)
            {
                this.m_ExchangeReserveUI.ReadyShowPreviewCard(this.m_Data);
            }
        }

        public void OnMouseUp()
        {
            LogUtil.Log("CardInExchangeReserveMouseEvent OnMouseUpAsButton " + this.m_Data.GetName());
            if (this.m_ExchangeReserveUI != null)
            {
                this.m_ExchangeReserveUI.HidePreviewCard();
            }
            // Runs after the preview is hidden, and is skipped when no handler or no card data is
            // assigned.
            if ((this.m_OnClick != null) && (this.m_Data != null))
            {
                this.m_OnClick(this.m_Index, this.m_Data);
            }
        }

        public delegate void OnClickEventHandler(int index, CardData cardData);
    }
}
