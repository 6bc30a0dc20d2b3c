/*
 * Shows a list of currency exchange entries and sends a purchase request when one is clicked. Init
 * clones one cell per entry of ShopDataMgr's money shop map, labels it with the entry's key and
 * value, and wires its button to BuyBuyBao with that key. The scroll content is resized once every
 * cell has been added. The client connection is looked up once in the constructor and reused for
 * every request.
 */
using System;
using UnityEngine;
using GamePlugin;
using UnityEngine.UI;

namespace GameDll
{
    public class BuyMoneyUI : UiBase
    {
        NetFramework m_NetFramework;
        ClientConnection m_WorldConn;
        public Player m_Player;

        public BuyMoneyUI()
        {
            m_NetFramework = NetFramework.GetInstance();
            m_WorldConn = m_NetFramework.GetClientConnection();
        }

        public static BuyMoneyUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            return new BuyMoneyUI();
        }

        /// <summary>
        /// Returns null when no UI is registered under BuyMoney or the registered one is not a
        /// BuyMoneyUI.
        /// </summary>
        public static BuyMoneyUI GetInstance()
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.BuyMoney) as BuyMoneyUI;
        }
        /// <summary>
        /// Returns the Root child when one exists, otherwise the base object, or null when there is
        /// no object yet.
        /// </summary>
        override public GameObject GetObject()
        {
            GameObject uiObject = base.GetObject();
            if (uiObject == null)
            {
                return null;
            }
            Transform rootTransform = uiObject.transform.FindChild("Root");
            if (rootTransform == null)
            {
                return uiObject;
            }

            return rootTransform.gameObject;
        }

        public override void Init()
        {
            // 返回按钮
            UiUtil.BtnAddOnClickListener(GetObject().transform, "close", OnClose);

            Transform cellMall = GetObject().transform.FindChild("cell");
            Transform Content = GetObject().transform.FindChild("scroll/GridContent");
            RectTransform ContentRect = Content.gameObject.GetComponent<RectTransform>();

            // 准备物品列表
            Util.SafeDestroyObjectChildren(Content);

            foreach (uint yuanbao in (ShopDataMgr.GetInstance().m_MoneyShopMap.Keys))
            {
                uint money = ShopDataMgr.GetInstance().m_MoneyShopMap[yuanbao];

                GameObject goCell = UnityEngine.Object.Instantiate(cellMall.gameObject) as GameObject;
                goCell.SetActive(true);
                goCell.transform.SetParent(Content, false);

                Button button = goCell.transform.Find("Button_Duihuan").GetComponent<Button>();
                // Each button sends the key of its own entry.
                UiUtil.BtnAddOnClickListener(button.gameObject,
                    () => { uint refYuanbao = yuanbao; BuyBuyBao(refYuanbao); });
                UiUtil.SetText(goCell.transform, "yuanbao", yuanbao + "");
                UiUtil.SetText(goCell.transform, "money", money + "");
            }

            Transform Tpanel = GetObject().transform.FindChild("scroll");
            
            // This must run after the loop so that the size includes every cell.
            Util.UpdateContentSize(Tpanel , Content);

            // 刷新
            UiUtil.UpdateMoneyNumAll(GetObject().transform.Find("Panel_Money"));
        }

        /// <summary>
        /// Writes only the map key, as a uint, into message 1804 on the cached connection. No reply
        /// is handled here.
        /// </summary>
        public void BuyBuyBao(uint buyYuanbao)
        {
            ClientConnection conn = m_WorldConn;
            Packet pkt = conn.BeginWritePacket(1804); ;
            pkt.Write(buyYuanbao);
            conn.EndPacket();
        }

        public void OnClose()
        {
            UiMgr.GetInstance().CloseUi(EUiTag.BuyMoney);
        }
    }
}
