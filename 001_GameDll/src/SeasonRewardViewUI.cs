/*
 * Builds the season ladder reward screen from the season reward config. Each ladder level, from
 * the last index down to 0, becomes a row cloned from a hidden template row and filled with item
 * cells cloned from a hidden template cell. The row whose index equals the local player's highest
 * ladder level this season shows the player's icon, and its position sets how far the list is
 * scrolled. After a short delay the content is tweened to that offset. OnClose hides the share
 * button again and closes the UI by its tag.
 */
using GamePlugin;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;


namespace GameDll
{
    /// <summary>
    /// Reward list window; all of its building happens in Init, and the only interaction wired up
    /// is the close button.
    /// </summary>
    public class SeasonRewardViewUI : UiBase
    {
        public SeasonRewardViewUI()
        {

        }

        /// <summary>
        /// Factory that ignores both arguments and returns a new, empty instance.
        /// </summary>
        public static SeasonRewardViewUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            SeasonRewardViewUI ret = new SeasonRewardViewUI();
            return ret;
        }

        /// <summary>
        /// Hides UiBase.GetObject with `new`, so only calls made through a SeasonRewardViewUI-typed
        /// reference get this version. It returns the "Root" child when present, otherwise the main
        /// object, and returns null if there is no main object.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject mainObject = base.GetObject();
            if (mainObject == null)
            {
                return null;
            }
            Transform child = mainObject.transform.FindChild("Root");
            if (child == null)
            {
                return mainObject;
            }
            return child.gameObject;
        }

        public override void Init()
        {

            // The share button is shown here and hidden again in OnClose, so the two calls stay
            // paired.
            TpSdk.Share.ActiveShareBtn(true, ShareUI.ShareType.Other, "TopRight");
            Transform rootTrans = GetObject().transform;
            RectTransform rewardListTrans = rootTrans.FindChild("Scroll_Rewards") as RectTransform;
            Transform rewardListTempRowTrans = rootTrans.FindChild("TempRow");
            Transform rewardsListTempCellTrans = rootTrans.FindChild("TempCell");
            UiUtil.BtnAddOnClickListener(GetObject().transform, "close", new OnClickHandler(OnClose));
            Transform scrollRewardsContent = rewardListTrans.FindChild("GridContent");
            // The grid content is emptied first so only rows built below are shown.
            Util.SafeDestroyObjectChildren(scrollRewardsContent);

            // The template row's item panel is emptied so every cloned row starts with no item
            // cells.
            Util.SafeDestroyObjectChildren(rewardListTempRowTrans.FindChild("Panel_Items"));
            // Both templates are hidden; each clone is activated explicitly after Instantiate.
            rewardListTempRowTrans.gameObject.SetActive(false);
            rewardsListTempCellTrans.gameObject.SetActive(false);
            int localLadderlevel = 0;
            SeasonLadderReward seasonReward = ValueConfigs.GetInstance().GetSeasonLadderReward();
            int levelLen = seasonReward.m_SeasonLadderLevelRewards.Length;
            // Rows are added from the highest level index down, so level i sits at row position
            // levelLen-1-i.
            for (int i = levelLen - 1; i >= 0; i--)
            {
                List<MultiItemData> itemList = seasonReward.m_SeasonLadderLevelRewards[i];
                GameObject rewardRow = GameObject.Instantiate(rewardListTempRowTrans.gameObject);
                rewardRow.SetActive(true);
                rewardRow.transform.SetParent(scrollRewardsContent, false);
                // Sets the row's LadderIcon for level index i.
                HeadImageMgr.Instance().SetXianJieIcon(rewardRow.transform.FindChild("LadderIcon"), i, 0, true);
                foreach (MultiItemData item in itemList)
                {
                    GameObject rewardItem = GameObject.Instantiate(rewardsListTempCellTrans.gameObject);
                    rewardItem.SetActive(true);
                    rewardItem.transform.SetParent(rewardRow.transform.FindChild("Panel_Items"), false);
                    UiUtil.SetItemIcon(rewardItem.transform.FindChild("Image"), item, rewardItem.transform.FindChild("Image/ItemCount"));
                }
                Transform playerIconTrans = rewardRow.transform.FindChild("PlayerIcon");
                // Only the row matching the player's max ladder level remembers its index and
                // shows the player icon. If no row matches, localLadderlevel stays 0.
                if(Player.GetLocalPlayer().m_MaxLadderLevelCurSeason == i)
                {
                    localLadderlevel = i;
                    playerIconTrans.gameObject.SetActive(true);
                    HeadImageMgr.SetPlayerIcon(playerIconTrans, Player.GetLocalPlayer().m_IconID, Player.GetLocalPlayer().m_Sex);
                }
                else
                {
                    playerIconTrans.gameObject.SetActive(false);
                }

            }
            // The content size must be updated before its sizeDelta is read below for maxY.
            Util.UpdateContentSize(rewardListTrans, scrollRewardsContent, true);
            GridLayoutGroup layout = scrollRewardsContent.gameObject.GetComponent<GridLayoutGroup>();
            // Converts the level index into a count from the top. Example: levelLen 10 and player
            // level 7 give 3, so initY = (3-2) * cellHeight, which is one cell. With no match the
            // value is levelLen, which gives the largest offset before clamping. Only cellSize.y
            // is used, not spacing.
            localLadderlevel = levelLen - localLadderlevel;
            float initY = (localLadderlevel-2) * layout.cellSize.y;
            if(initY <= 0)
            {
                initY = 0;
            }
            // The farthest the content can move is its height minus the viewport height. initY is
            // clamped to it so the tween stops at the end of the list.
            float maxY = (scrollRewardsContent as RectTransform).sizeDelta.y - rewardListTrans.sizeDelta.y;

            if(initY <= 0)
            {
                initY = 0;
            }
            if(initY > maxY)
            {
                initY = maxY;
            }
            // The move runs 0.1 s later as a 0.1 s DOTween local move to (0, initY). The lambda
            // captures the final clamped initY.
            Util.DelayCall(0.1f, scrollRewardsContent.gameObject, () =>
            {
                Debug.Log("GGGGGGNoLocal " + initY);
                scrollRewardsContent.GetComponent<RectTransform>().DOLocalMove(new Vector3(0f, initY), 0.1f);
             
            });


        }



        /// <summary>
        /// Hides the share button, then closes this UI through UiMgr using its tag.
        /// </summary>
        public void OnClose()
        {
            TpSdk.Share.ActiveShareBtn(false, ShareUI.ShareType.Other);
            UiMgr.GetInstance().CloseUi(this.m_UiTag);
        }

    }
}
