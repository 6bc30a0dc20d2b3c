/*
 * Builds a popup summary screen whose contents depend on the scene type chosen at creation. Create
 * reads that type from the open style's creation argument, and Init then shows one of three panel
 * sets from the local player's match info or scene data. Tapping the background hands control to
 * PopUIMgr to show its next popup.
 */
namespace GameDll
{
    using GamePlugin;
    using UnityEngine;

    public class NowMatchWin12UI : UiBase
    {
        /// <summary>
        /// This default applies only when the object is built without Create; Create always
        /// replaces it.
        /// </summary>
        public ESceneType m_SceneType = ESceneType.NowMatch;

        public static NowMatchWin12UI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            // The style's creation argument must hold an ESceneType, since it is cast straight to
            // that enum.
            return new NowMatchWin12UI { m_SceneType = (ESceneType) style.m_CreateArg };
        }

        public GameObject GetObject()
        {
            GameObject obj2 = base.GetObject();
            if (obj2 != null)
            {
                Transform root = obj2.transform.FindChild("Root");
                return ((root == null) ? obj2 : root.gameObject);
            }
            return null;
        }

        public override void Init()
        {
            GameObject obj2 = this.GetObject();
            // Tapping the element named bg calls OnClose, which asks PopUIMgr for its next popup.
            UiUtil.BtnAddOnClickListener(obj2.transform, "bg", new OnClickHandler(this.OnClose), true, true);
            HeadImageMgr.SetPlayerIcon(obj2.transform.FindChild("playerIcon"), Player.GetLocalPlayer().m_IconID, Player.GetLocalPlayer().m_Sex, true, true, false);
            // A scene type other than the three handled here leaves every panel in the state the
            // prefab gives it.
            if (this.m_SceneType == ESceneType.NowMatch)
            {
                MatchInfo info = Player.GetLocalPlayer().m_MatchInfos[3];
                obj2.transform.FindChild("Panel_Now").gameObject.SetActive(true);
                obj2.transform.FindChild("Panel_NewPlayer").gameObject.SetActive(false);
                UiUtil.SetText(obj2.transform, "Panel_WinCount/Text", Util.GetString("NowWinMonth", new object[] { info.GetTenWinCount() }));
                UiUtil.SetText(obj2.transform, "Panel_TotalCount/Text", Util.GetString("NowWinTotal", new object[] { info.GetTotalTenWinCount() }));
                obj2.transform.FindChild("PlayCount").gameObject.SetActive(true);
                // num is the remaining allowed losses, and the loop counts down from the maximum,
                // showing pip i only when num >= i. For example, a maximum of 3 with 1 loss gives
                // num 2, so Count3 is hidden while Count2 and Count1 show. A loss count above the
                // maximum makes num negative and hides every pip.
                int num = ValueConfigs.GetInstance().m_NowMatchMaxLoseCount - Player.m_LocalPlayer.m_NowLoseCount;
                int index = ValueConfigs.GetInstance().m_NowMatchMaxLoseCount;
                while (index >= 1)
                {
                    bool flag = num >= index;
                    obj2.transform.FindChild("PlayCount").FindChild("Count" + index).gameObject.SetActive(flag);
                    index--;
                }
            }
            else if (this.m_SceneType == ESceneType.NewPlayerLadder)
            {
                // Slot 9 supplies the champion count; the win-count panel and pips are hidden for
                // this mode.
                MatchInfo info2 = Player.GetLocalPlayer().m_MatchInfos[9];
                obj2.transform.FindChild("Panel_Now").gameObject.SetActive(false);
                obj2.transform.FindChild("Panel_NewPlayer").gameObject.SetActive(true);
                obj2.transform.FindChild("PlayCount").gameObject.SetActive(false);
                obj2.transform.FindChild("Panel_WinCount").gameObject.SetActive(false);
                UiUtil.SetText(obj2.transform, "Panel_TotalCount/Text", Util.GetString("NewPlayerLadderChampionCount", new object[] { info2.GetTotalChampionCount() }));
            }
            else if (this.m_SceneType == ESceneType.YuXuGongScene)
            {
                // Every shared panel is hidden, and only the dedicated panel shows the weekly
                // count from the player's scene data.
                obj2.transform.FindChild("Panel_Now").gameObject.SetActive(false);
                obj2.transform.FindChild("Panel_NewPlayer").gameObject.SetActive(false);
                obj2.transform.FindChild("PlayCount").gameObject.SetActive(false);
                obj2.transform.FindChild("Panel_WinCount").gameObject.SetActive(false);
                obj2.transform.FindChild("Panel_TotalCount").gameObject.SetActive(false);
                obj2.transform.FindChild("Panel_YuXuGong").gameObject.SetActive(true);
                UiUtil.SetText(obj2.transform, "Panel_YuXuGong/Panel_FallCount/Text", Util.GetString("YuXuFallCount", new object[] { Player.GetLocalPlayer().m_DupScene.m_YuxuWeekFallCount }));
            }
        }

        public void OnClose()
        {
            PopUIMgr.GetInstance().ShowNextPopUI();
        }
    }
}
