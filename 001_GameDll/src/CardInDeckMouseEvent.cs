/*
 * Forwards mouse events on a card in the deck list to the DeckUI: pressing selects the cell and
 * readies a preview, and releasing hides the preview and then calls m_OnClick.
 */
using UnityEngine;

namespace GameDll
{
internal class CardInDeckMouseEvent : MonoBehaviour {
	public DeckUI m_DeckUI;
	public CardData m_Data;

	public delegate void OnClickEventHandler(CardData cardData) ;
	public OnClickEventHandler m_OnClick = null;

	// Use this for initialization
	public void Start ()
    {
	}

    public void OnMouseUpAsButton() {
    }

	public void OnMouseUp()
    {
        // The preview is hidden on release even when no click handler is set.
        if (m_DeckUI != null)
        {
		    m_DeckUI.HidePreviewCard();
        }

        if (m_OnClick != null && m_Data != null)
        {
            m_OnClick(m_Data);
        }
	}

	public void OnMouseOver()
    {
	}

	public void OnMouseExit()
    {
	}
    
	public void OnMouseEnter()
    {
	}

	public void OnMouseDrag()
    {
	}

	public void OnMouseDown()
    {
        // While the card book's Adv panel is active, a press is ignored, so no preview is readied
        // and the selection is left unchanged.
        if (m_DeckUI != null && m_DeckUI.m_CardBookControl.m_Panel_Adv.gameObject.activeInHierarchy)
        {
            return ;
        }

        if (m_DeckUI != null)
        {
            m_DeckUI.OnClick_EmptySpace(null);
            m_DeckUI.ReadyShowPreviewCard(m_Data);
            m_DeckUI.SetSelectedCardCellInDeck(this.transform);
        }      
	}
}
}
