/*
 * Shows a badge and a level name for a maximum ladder level passed in through a CreateArg. Its
 * button either opens the season reward view or sends a reward request. The share button is turned
 * on in Init and off in OnClose, which then shows the next queued popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameDll
{
    public class MaxLadderLevelUI : UiBase
    {
        /// <summary>
        /// Holds the level to display and whether the button only opens the reward view (the
        /// default) or claims the reward.
        /// </summary>
        public class CreateArg
        {
            public Int16 m_MaxLadderLevel;
            public bool m_IsOnlyView = true;

            public CreateArg(Int16 maxLadderLevel, bool isOnlyView = true)
            {
                m_MaxLadderLevel = maxLadderLevel;
                m_IsOnlyView = isOnlyView;
            }
        }

        public MaxLadderLevelUI.CreateArg m_CreateArg;

        public static MaxLadderLevelUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            // m_CreateArg is cast directly, so the opener must pass a CreateArg.
            return new MaxLadderLevelUI() {m_CreateArg = (MaxLadderLevelUI.CreateArg)style.m_CreateArg};
        }

        public override void Init()
        {
            //分享还是放在这个界面的右上角比较好，所以要再初始分享按钮
            TpSdk.Share.ActiveShareBtn(true, ShareUI.ShareType.Other, "TopRight");
            Transform centerTransform = GetObject().transform.FindChild("Center");
            UiUtil.BtnAddOnClickListener(centerTransform, "Button_Close", OnClose);
           if(m_CreateArg.m_IsOnlyView) //在天界峰排行界面显示过了，就只是查看
            {
                UiUtil.BtnAddOnClickListener(centerTransform, "Button_View", OnView); 
            } else
            {
                UiUtil.SetText(centerTransform.FindChild("Button_View"), "Text", "领取奖励");
                UiUtil.BtnAddOnClickListener(centerTransform, "Button_View", OnRewardRequest);
            }
           //根据段位设置徽章
            Transform honor = centerTransform.FindChild("honor");
            // The badge and the "LadderLvl_" text key both come from the same level number.
            HeadImageMgr.Instance().SetXianJieIcon(honor, m_CreateArg.m_MaxLadderLevel);
            UiUtil.SetText(centerTransform, "Text_LadderLevel", Util.GetString("LadderLvl_" + m_CreateArg.m_MaxLadderLevel));



        }

        public void OnView()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.SeasonRewardView, UiOpenOptionAndStyle.NewPopupScene());
        }

        public void OnRewardRequest()
        {
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            conn.BeginWritePacket(776);
            // The last-season level is reset to -1 only when EndPacket returns true; the screen
            // closes either way.
            if (conn.EndPacket())
            {
                Player.GetLocalPlayer().m_MaxLadderLevelLastSeason = -1;
            }

           OnClose();
        }

        public void OnClose()
        {
            TpSdk.Share.ActiveShareBtn(false, ShareUI.ShareType.Other, "Center");
            PopUIMgr.GetInstance().ShowNextPopUI();
        }

    }
}
