/*
 * Shows a ladder rank change. Init turns on a share button, draws the player's current rank and
 * adds a ResultActionEventReceiver to Center. Its completion callback goes through the static
 * OnCompleteAction to UpdateUIAtcion, which compares the live rank with the old values in
 * CreateArg and animates the star difference with a DOTween sequence. A star change within one
 * level is animated; a level change keeps the new rank as drawn, with no animation. OnClose hides
 * the share button and moves the popup queue on.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GamePlugin;

namespace GameDll
{
    public class LadderChangeUI : UiBase
    {

        public CreateArg m_CreateArg;

        
        public static LadderChangeUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            LadderChangeUI ret = new LadderChangeUI();
            ret.m_CreateArg = (LadderChangeUI.CreateArg)style.m_CreateArg;
            return ret;
        }

        public static LadderChangeUI GetInstance()
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.LadderChange) as LadderChangeUI;
        }

        public class CreateArg
        {
            /// <summary>
            /// The rank before the change; UpdateUIAtcion compares these with the live player
            /// values.
            /// </summary>
            public ushort m_OldLadderLvl;
            public ushort m_OldLadderStar;
            public ELadderType m_LadderType;

            public CreateArg(ELadderType ladderType, ushort oldLadderLvl, ushort oldLadderStar)
            {
                m_LadderType = ladderType;
                m_OldLadderLvl = oldLadderLvl;
                m_OldLadderStar = oldLadderStar;
            }
        }

        public override void Init()
        {
            // The share button appears at the top right while the popup is open; OnClose turns it
            // off again.
            TpSdk.Share.ActiveShareBtn(true, ShareUI.ShareType.Other, "TopRight");
            GameObject obj = GetObject();
            UiUtil.BtnAddOnClickListener(obj.transform, "bg", OnClose);
            // The animation starts only when this receiver reports completion, so Init just draws
            // the static state.
            ResultActionEventReceiver action = obj.transform.Find("Center").gameObject.AddComponent<ResultActionEventReceiver>();
            action.m_OnCompleteCallBack += OnCompleteAction;
            // The first draw uses the current player values. UpdateUIAtcion then puts the changed
            // stars back as they were and animates the difference from the old values.
            SetLadderData(Player.GetLocalPlayer().GetLadderLvl(), Player.GetLocalPlayer().GetLadderStar());
        }


        /// <summary>
        /// Draws one rank: it activates the rank part named by the key, sets the Xj icon, and then
        /// lays out the star slots. Example: with maxStar 5 and showStar 3, slots 1-3 are lit,
        /// slots 4-5 are shown unlit and slots 6-10 are hidden.
        /// </summary>
        public void SetLadderData(uint lvl, uint star)
        {
            string curKey = Util.GetLadderLvPartKey((int)lvl, (int)star, true, false);
            // This only activates the matching child under Center. It never deactivates the
            // others, so repeated calls can leave earlier parts visible.
            GetObject().transform.Find("Center/" + curKey).gameObject.SetActive(true);

            HeadImageMgr.Instance().SetXianJieIcon(GetObject().transform.Find("Center/Xj"), (int)lvl, (int)star,true);

            // Level 10 and above shows no stars at all.
            if (lvl >= 10u)
            {
                GetObject().transform.Find("Center/Stars").gameObject.SetActive(false);
                return;
            }


            // The 10 is only a starting value; the out parameter always replaces it.
            int maxStar = 10;
            int showStar = Util.ConvertLadderStarShow((int)lvl, (int)star, out maxStar);
            for (int i = 1; i <= 10; ++i)
            {
                // Slot numbers without a matching child are skipped.
                Transform starNode = GetObject().transform.Find("Center/Stars/" + i);
                if (starNode == null)
                {
                    continue;
                }
                if (i > maxStar)
                {
                    starNode.gameObject.SetActive(false);
                    continue;
                }

                starNode.gameObject.SetActive(true);
                if (showStar >= i)
                {
                    starNode.Find("light").gameObject.SetActive(true);
                }
                else
                {
                    starNode.Find("light").gameObject.SetActive(false);
                }

                
            }
            
        }

        /// <summary>
        /// Does nothing when the rank did not change. Otherwise it queues one step per changed
        /// slot, and the steps play one after another. Example: shown stars going from 2 to 4 light
        /// and pulse slots 3 and 4 in turn, 0.4 s each.
        /// </summary>
        public void UpdateUIAtcion()
        {
            ushort newLadderLvl =  Player.GetLocalPlayer().GetLadderLvl();
            ushort newLadderStar = Player.GetLocalPlayer().GetLadderStar();
            if(newLadderLvl != m_CreateArg.m_OldLadderLvl || newLadderStar != m_CreateArg.m_OldLadderStar)
            {
                Sequence s = DOTween.Sequence();
                if(m_CreateArg.m_OldLadderLvl == newLadderLvl)
                {
                    // Slots are numbered by the shown star (ConvertLadderStarShow), as SetLadderData
                    // lights them; a change across level 0's tiers animates nothing.
                    int maxStar;
                    int oldShowStar = Util.ConvertLadderStarShow(newLadderLvl, m_CreateArg.m_OldLadderStar, out maxStar);
                    int newShowStar = Util.ConvertLadderStarShow(newLadderLvl, newLadderStar, out maxStar);
                    // The direction comes from the raw star values, while the loop bounds use the
                    // shown values.
                    if(newLadderStar > m_CreateArg.m_OldLadderStar)
                    {
                        for(int i = oldShowStar + 1; i <= newShowStar; ++i)
                        {
                            Transform starNode = GetObject().transform.Find("Center/Stars/" + i + "/light");
                            if (starNode != null)
                            {
                                // Init drew the new count, so a gained star is put out until its
                                // turn lights it.
                                starNode.gameObject.SetActive(false);
                                // starNode is declared inside the loop body, so each callback
                                // captures its own slot rather than the last one.
                                s.AppendCallback(delegate() { starNode.gameObject.SetActive(true); });
                                s.Append(starNode.DOScale(new Vector3(1.3f,1.3f,1.3f),0.2f));
                                s.Append(starNode.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
                            }
                        }

                    }else if(newLadderStar < m_CreateArg.m_OldLadderStar)
                    {
                        // Walks down from the old shown count to just above the new one, popping
                        // each lost star, shrinking it over 0.3 s and then hiding it.
                        for (int i = oldShowStar; i > newShowStar; --i)
                        {
                            Transform starNode = GetObject().transform.Find("Center/Stars/" + i + "/light");
                            if (starNode != null)
                            {
                                // Init drew the new count, so a lost star is lit again until it goes.
                                starNode.gameObject.SetActive(true);
                                s.Append(starNode.DOScale(new Vector3(1.3f, 1.3f, 1.3f), 0.2f));
                                s.Append(starNode.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.3f));
                                s.AppendCallback(delegate() { starNode.gameObject.SetActive(false); });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Static, so it can be the receiver's callback. It finds the live popup and does nothing
        /// once that popup is gone.
        /// </summary>
        public static void OnCompleteAction()
        {
            if (LadderChangeUI.GetInstance() != null)
                LadderChangeUI.GetInstance().UpdateUIAtcion();
        }

        /// <summary>
        /// Hides the share button that Init turned on before passing control to the popup queue.
        /// </summary>
        public  void OnClose()
        {
            TpSdk.Share.ActiveShareBtn(false, ShareUI.ShareType.Other, "Center");
            PopUIMgr.GetInstance().ShowNextPopUI();
        }

    }
}
