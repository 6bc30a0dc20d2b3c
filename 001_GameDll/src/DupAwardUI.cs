/*
 * Shows a card reward as a card picture with an "x<count>" label. Init builds the card from its
 * id, and a click on the background hands control to PopUIMgr's popup queue.
 */
using UnityEngine;
using GamePlugin;
using UnityEngine.UI;

namespace GameDll
{
    public class DupAwardUI : UiBase
    {
        public CreateArg m_CreateArg;

        public static DupAwardUI GetInstance()
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.DupAward) as DupAwardUI;
        }

        public static DupAwardUI Create(EUiTag tag,  UiOpenOptionAndStyle style)
        {
            DupAwardUI ui  = new DupAwardUI();
            ui.m_CreateArg = (DupAwardUI.CreateArg)style.m_CreateArg;
            return ui;
        }

        public class CreateArg
        {
            /// <summary>
            /// Looked up in CardDataMgr by Init; an id with no data shows only the count.
            /// </summary>
            public ushort m_CardId;
            public ushort m_CardCount;

            public CreateArg(ushort cardId, ushort cardCount)
            {
                m_CardId = cardId;
                m_CardCount = cardCount;
            }
        }

        public override void Init()
        {
            GameObject obj = GetObject();
            UiUtil.BtnAddOnClickListener(obj.transform, "bg", OnClose);
            Transform center = obj.transform.Find("Center");
            UiUtil.SetText(center, "Count", "x" + m_CreateArg.m_CardCount??"");
            // With unknown card data the card slot stays empty but the count text is already set.
            CardData data = CardDataMgr.GetInstance().GetCardData(m_CreateArg.m_CardId);
            if (data != null)
            {
                // A bare Card that carries only the data, built just to feed the renderer.
                Card serverCard = new Card();           
                serverCard.m_CardData = data;
                // The instance is placed under Center/temp/card and moved to that slot's origin.
                GameObject cardObject = CardRenderCreator.GetRenderInstance(serverCard, center.Find("temp/card"), false, true);
                cardObject.transform.localPosition = new Vector3(0,0,0);
                cardObject.SetActive(true);
                CardRender render = new CardRender(serverCard, cardObject);
                render.SetPreviewCard(true, false);
                render.SetAllCardInfo();
            }
        }

        /// <summary>
        /// The popup does not close itself here; dismissal goes through PopUIMgr.ShowNextPopUI.
        /// </summary>
        public  void OnClose()
        {
            PopUIMgr.GetInstance().ShowNextPopUI();
        }
    }
}
