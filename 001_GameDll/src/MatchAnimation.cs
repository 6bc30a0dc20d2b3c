/*
 * Draws the two portraits of the matchmaking area and plays the searching effect. The owner must
 * call SetObject first, because SetPlayInfor, InitRandomPlayerInfor and the start and stop methods
 * all find MatchNode under that root. SetPlayInfor fills one side for a known player, and
 * InitRandomPlayerInfor resets a side to a blank placeholder. StartMatching attaches an
 * UpdateComponent with m_FrameTime 0.2 that drives UpdateMatching, which animates the hint dots
 * and shuffles the opponent portrait. StopMatching removes that component.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
    public class MatchAnimation
    {
        private GameObject m_Root;
        public bool m_IsLadderShow = false; //是否显示每阶梯的动画特效
        /// <summary>
        /// Never reset in this class, so the dot count resumes from where the previous search
        /// stopped.
        /// </summary>
        private int m_FrameCounter; //正在匹配计数器
        
        public void SetObject(GameObject root)
        {
            m_Root = root;
        }

        public GameObject GetObject()
        {
            return m_Root;
        }

        /// <summary>
        /// The default arguments draw a nameless player with icon 10000, sex 0, level 0 and no
        /// stars.
        /// </summary>
        public void SetPlayInfor(Transform root, Player player = null, int lv = 0, int starNum = 0)
        {
            GetObject().transform.FindChild("MatchNode/Finder").gameObject.SetActive(false);
            Transform playerIcon = root.FindChild("playerIcon");
            Transform honor = root.FindChild("honor");
            Transform starTrans = root.FindChild("Stars");
            Transform tishiTrans = root.FindChild("tishi");
            if (tishiTrans != null)
            {
                tishiTrans.gameObject.SetActive(false);
            }

            honor.gameObject.SetActive(true);
            string playerName = "";
            uint iconId = 10000;
            uint sex = 0;
            int blueLevel = 0;
            if (player != null)
            {
                playerName = player.m_EntityName;
                iconId = player.m_IconID;
                // The sex value comes from the player argument.
                sex = player.m_Sex;
                blueLevel = player.m_BlueLevel;
            }
            HeadImageMgr.SetPlayerIcon(playerIcon, iconId, sex, true, true);
            UiUtil.ShowPlayerName(root.FindChild("Name"), playerName, blueLevel);

            if (m_IsLadderShow)
            {
                honor.gameObject.SetActive(true);
                HeadImageMgr.Instance().SetXianJieIcon(honor, lv, starNum);
                // Level 10 and above hides the stars. Below that, Util.ConvertLadderStarShow gives
                // the lit count and total slots. For example, a return of 2 with total 3 shows
                // children 1 to 3, lights 1 and 2, and hides 4 onward.
                if (lv >= 10)
                {
                    starTrans.gameObject.SetActive(false);
                }
                else
                {
                    starTrans.gameObject.SetActive(true);
                    // 小阶梯刷新
                    int totalStarCount = 10;
                    int nowStarCount = Util.ConvertLadderStarShow(lv, starNum, out totalStarCount);
                    for (int i = 0; i < starTrans.childCount; i++)
                    {
                        // Stars are found by child name 1, 2, 3, matching the loop index plus one;
                        // a missing name is skipped.
                        Transform starTmp = starTrans.FindChild((i + 1).ToString());
                        if (starTmp != null)
                        {
                            if (i >= totalStarCount)
                            {
                                starTmp.gameObject.SetActive(false);
                            }
                            else
                            {
                                starTmp.gameObject.SetActive(true);
                                if (i < nowStarCount)
                                {
                                    starTmp.FindChild("light").gameObject.SetActive(true);
                                }
                                else
                                {
                                    starTmp.FindChild("light").gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With m_IsLadderShow false, the honor badge and stars are hidden.
                honor.gameObject.SetActive(false);
                starTrans.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Resets a side to the placeholder look: hint object shown but blank, no badge or stars,
        /// and default icon 10000 with sex 0.
        /// </summary>
        public void InitRandomPlayerInfor(Transform root)
        {
            GetObject().transform.FindChild("MatchNode/Finder").gameObject.SetActive(false);
            Transform playerIcon = root.FindChild("playerIcon");
            Transform honor = root.FindChild("honor");
            Transform starTrans = root.FindChild("Stars");
            Transform tishiTrans = root.FindChild("tishi");
            if (tishiTrans != null)
            {
                tishiTrans.gameObject.SetActive(true);
            }
            honor.gameObject.SetActive(false);
            starTrans.gameObject.SetActive(false);

            HeadImageMgr.SetPlayerIcon(playerIcon, 10000, 0, true, true);
            UiUtil.SetText(root, "tishi", "");
        }

        /// <summary>
        /// 开始匹配
        /// </summary>
        public void StartMatching()
        {
            GameObject root = GetObject();
            root.transform.FindChild("MatchNode").GetComponent<Animation>().Play("Matching");

            Transform matchRight = root.transform.FindChild("MatchNode/Right");
            InitRandomPlayerInfor(matchRight);
            root.transform.FindChild("MatchNode/Finder").gameObject.SetActive(true);

            // Reuses an existing UpdateComponent, so repeated StartMatching calls do not stack
            // components on the Right node.
            UpdateComponent com = matchRight.GetComponent<UpdateComponent>();
            if (com == null)
            {
                com = matchRight.gameObject.AddComponent<UpdateComponent>();
            }
            com.SetUpdateFun(UpdateMatching);
            com.m_FrameTime = 0.2f;
        }

        /// <summary>
        /// 停止匹配动画特效
        /// </summary>
        public void StopMatching()
        {
            GameObject root = GetObject();
            Transform matchRight = root.transform.FindChild("MatchNode/Right");
            root.transform.FindChild("MatchNode").GetComponent<Animation>().Stop();
            root.transform.FindChild("MatchNode/Finder").gameObject.SetActive(false);

            // Clears the handler and active flag first, because Unity destroys the component only
            // later in the frame.
            UpdateComponent com = matchRight.GetComponent<UpdateComponent>();
            if (com != null)
            {
                com.m_IsActived = false;
                com.m_Hander = null;
                UnityEngine.Object.DestroyObject(com);
            }
            // Resets the right side afterwards so the last shuffled portrait and dots are cleared.
            InitRandomPlayerInfor(matchRight);
        }

        public void UpdateMatching(Transform root)
        {
            // The text changes on every second tick, with (counter / 2) % 4 dots; ticks 2, 4, 6, 8
            // and 10 give 1, 2, 3, 0 and 1 dots.
            m_FrameCounter++;
            if (m_FrameCounter % 2 == 0)
            {
                string str = "正在挑选对手";
                for (int i = 0; i < (m_FrameCounter / 2) % 4; i++)
                {
                    str += ".";
                }
                UiUtil.SetText(root, "tishi", str);
            }

            Transform playerIcon = root.FindChild("playerIcon");
            // Picks icon id 1 to 9 and sex 0 or 1, since integer Random.Range excludes its upper
            // bound.
            HeadImageMgr.SetPlayerIcon(playerIcon, (uint)UnityEngine.Random.Range(1, 10), (uint)UnityEngine.Random.Range(0, 2), true, true);
        }
    }
}
