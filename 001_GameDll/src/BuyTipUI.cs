/*
 * Static helpers that ask the player to buy currency and, on confirm, open the matching screen.
 * Each tip shows a two-button message box whose confirm button runs one of the OnClick handlers
 * and whose cancel button has no handler. The handlers either open a UI through UiMgr or pass a
 * request to scene objects with Unity's SendMessage.
 */
using System;
using UnityEngine;
using Type = System.Type;

namespace GameDll
{
    /// <summary>
    /// 购买提示
    /// </summary>
    public class BuyTipUI
    {
        // 仙币不足提示
        public static void ShowBuyMoneyTip()
        {
            MessageBox.Show(new MessageBoxArg("BuyMoneyTip", "", "仙币不足,是否前往购买?",
                "确定", new GamePlugin.UnityActionParameter(OnClick_BuyMoney),
                "取消", null));
        }
        // 灵石不足提示
        public static void ShowBuyYuanbaoTip(string tip)
        {
            // The caller supplies the message text; only the handler behind the confirm button is
            // fixed.
            MessageBox.Show(new MessageBoxArg("BuyYuanBaoTip", "", tip,
                "确定", new GamePlugin.UnityActionParameter(OnClick_BuyYuanbao),
                "取消", null));
        }

        public static void OnClick_BuyMoney(System.Object arg)
        {
            // 打开购买仙币画面
            UiMgr.GetInstance().OpenUi(EUiTag.BuyMoney, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(null, ELayerTag.UnTaged), null, null);
        }

        public static void OnClick_BuyYuanbao(System.Object arg)
        {
            // Asks the scripts on the main camera to run OnCallLuaFun with the name OpenBuyUi.
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "OpenBuyUi");
        }

        /// <summary>
        /// Does nothing unless both TopInterfaceCanvas and its YuanbaoShop child are found.
        /// Otherwise it activates the shop and sends OnBuy to each of its direct children.
        /// </summary>
        public static void OnOpenYuanbaoList()
        {
            // 灵石不足提示
            GameObject goAppUI = GameObject.Find("TopInterfaceCanvas");
            if (goAppUI != null)
            {
                Transform appUI = goAppUI.transform.FindChild("YuanbaoShop");
                if (appUI != null)
                {
                    LogUtil.Log("FFFFFound App UI");
                    appUI.gameObject.SetActive(true);
                    for (int i = 0; i < appUI.childCount; i++)
                    {
                        Transform child = appUI.GetChild(i);
                        if(child != null)
                        {
                            child.gameObject.SendMessage("OnBuy");
                        }
                        
                    }
                }
            }
            
        }

        public static void OnClick_BuyLingshi(System.Object arg)
        {
        }

        public static void OnClick_BuyLingshi_OneCard(System.Object arg)
        {
            // Opens the deck list with the lingshi tip only when there is no initialised Deck UI.
            // The flag is then set on the instance OpenUi just registered, so GetUiByTag must
            // return it right away.
            if (!(UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) is DeckUI))
            {
                var createArg = new DeckUI.CreateArg(ESceneType.None);
                createArg.m_SubUIType = DeckUI.ESubUIType.DeckList;
                createArg.m_ShowLingshiTips = true;

                UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(createArg, ELayerTag.UnTaged), null, null);
                (UiMgr.GetInstance().GetUiByTag(EUiTag.Deck) as DeckUI).m_StayInWhenSubUiBack = false; 
                
            }

        }

    }
}
