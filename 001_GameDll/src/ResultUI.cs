/*
 * Shows the end-of-match screen from the ResultData passed as the create argument. For a watcher
 * it shows the win or lose art, sound, effects and the watcher's icon. For a player it also shows
 * the level, the experience gained and an experience bar. Init builds the static parts and calls
 * ShowWorldData for a player, or ShowAllResultUi with false for a watcher. It then adds a
 * ResultActionEventReceiver on Center and subscribes OnCompleteAction to it. When that callback
 * fires, FinishShowUI runs in watch mode or once m_HasGetWorldData is set. FinishShowUI tweens the
 * bar from the old experience to the local player's current experience, filling it once for each
 * level gained.
 */
using System;
using DG.Tweening;
using GamePlugin;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace GameDll
{
    ///	<summary>
    ///	游戏结束的结果UI，
    ///	</summary>
    public class ResultUI : UiBase
    {
        /// <summary>
        /// Carries the match outcome into Create. The old level, old experience and needed
        /// experience describe the bar before the match, while the local Player supplies the values
        /// after it.
        /// </summary>
        public class ResultData
        {
            public ulong m_SceneId;               //场景ID
            public bool m_IsWin;                  //是否胜利
            public bool m_IsWatchMode;            //是否是观战
            public string m_WatcherName = "";     //观战着名字
            public uint m_WatchHeadIcon = 0;      //观战者头像
            public ushort m_WatcherSex = 0;       //观战者性别
            public bool m_HasGetWorldData = false;  //是否已经获取了世界数据

            public int m_AddMoney = 0;            //增加的金币

            /// <summary>
            /// These ushort cap flags are compared against 1 to mean that today's limit was
            /// reached.
            /// </summary>
            public ushort m_IsTodayExpMax = 0;    //今日经验是否达到上限
            public ushort m_IsTodayWinMoneyMax = 0;  //胜利金币是否已达上限
            public ushort m_IsTodayWinLingshiMax = 0; //胜利灵石是否已达到上限

            public uint m_OldExp = 0;             //记录UI前面升级前的等级和经验

            public uint m_OldLvl = 0;             //记录UI前面升级前的等级和经验
            public uint m_NeedUpExp = 0;          //保存升级需要的经验

            public int m_AddExp = 0;             //经验增加的值
        }

        public ResultData m_ResultData = null;
        public bool m_IsActionComplete = false;

        public static ResultUI GetInstance()
        {
            return UiMgr.GetInstance().GetUiByTag(EUiTag.Result) as ResultUI;
        }

        public static ResultUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            ResultUI ui = new ResultUI();
            ui.m_ResultData = (ResultData)style.m_CreateArg;
            return ui;
        }

        /// <summary>
        /// Static so it can serve as the receiver's callback. It looks the UI up through UiMgr, and
        /// if the Result UI is not open it changes nothing on it. The share button is activated in
        /// either case.
        /// </summary>
        public static void OnCompleteAction()
        {            
            ResultUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.Result) as ResultUI;
            if(ui != null)
            {
                ui.m_IsActionComplete = true;
                if(ui.m_ResultData != null)
                {
                    // For a player, FinishShowUI runs only when m_HasGetWorldData is true;
                    // otherwise the bar keeps the width DoShowUI gave it.
                    if (ui.m_ResultData.m_IsWatchMode || ui.m_ResultData.m_HasGetWorldData)
                    {
                        ui.FinishShowUI();
                    }
                }
            }
           TpSdk.Share.ActiveShareBtn( true, ShareUI.ShareType.GameResult,"TopRight");
        }

        public override void Init()
        {
            // Any exception during setup is logged and followed by OnClose, so a missing child
            // does not leave a half-built result screen waiting.
            try
            {
                var obj = GetObject();
                var form = obj.transform.FindChild("Center/Result");
                Transform shareBtn = null;

                UiUtil.BtnAddOnClickListener(form, "btns/Continue", OnClose, true, true);

                form.FindChild("Image_Win").gameObject.SetActive(m_ResultData.m_IsWin);  //胜利标识
                form.FindChild("Image_Lose").gameObject.SetActive(!m_ResultData.m_IsWin); //失败标识

                SoundPlayMgr.GetInstance().StopBgMusic();
                SoundPlayMgr.GetInstance().PlayEffect(m_ResultData.m_IsWin ? "shengli" : "shibai", ESoundPlayChannel.None);
                form.FindChild("Win_Effect").gameObject.SetActive(m_ResultData.m_IsWin);
                form.FindChild("Lose_Effect").gameObject.SetActive(!m_ResultData.m_IsWin);
                form.FindChild("Particle System").gameObject.SetActive(m_ResultData.m_IsWin);
                shareBtn = form.FindChild("btns/Share");

                // A watcher gets the watcher's head icon and has every level and experience widget
                // hidden.
                if (m_ResultData.m_IsWatchMode)
                {
                    HeadImageMgr.SetPlayerIcon(form.Find("playerIcon"), m_ResultData.m_WatchHeadIcon, m_ResultData.m_WatcherSex, false, true, false);
                    ShowAllResultUi(form, false);
                }
                else
                {
                    ShowWorldData();
                }

                ResultActionEventReceiver receiver = obj.transform.Find("Center").gameObject.AddComponent<ResultActionEventReceiver>();
                receiver.m_OnCompleteCallBack += OnCompleteAction;

                // Sharing is offered only to a winning player, outside the welcome scene, and only
                // when Util.NeedShare allows it. Otherwise the share button is hidden.
                if (!m_ResultData.m_IsWatchMode && shareBtn != null)
                {
                    bool needShare = Util.NeedShare();
                    if (Scene.Get() != null && Scene.Get().m_SceneType == ESceneType.WelecomeScene)
                    {
                        needShare = false;
                    }
                    if (needShare && m_ResultData.m_IsWin)
                    {
                        TpSdk.Share.ActiveSharePanelWithType(shareBtn.gameObject, ShareUI.ShareType.GameResult);
                    }
                    else
                    {
                        shareBtn.gameObject.SetActive(false);
                    }
                }


                // After a win in the welcome or Penglai scene, this sends a JSON object with fun
                // and arg fields to the main camera's OnCallLuaFunWithArg. OnClose sends the
                // matching reward call for the same case.
                if (m_ResultData.m_IsWin && Scene.Get() != null)
                {
                    if (Scene.Get().m_SceneType == ESceneType.WelecomeScene ||
                        Scene.Get().m_SceneType == ESceneType.PenglaiScene)
                    {
                        JsonData data = new JsonData();
                        data["fun"] = "RecordDupAction_ShowWinUi";
                        data["arg"] = "" + 0;

                        MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(data));
                    }
                }
                
            }
            catch (Exception e)
            {
                LogUtil.LogError("ResultUI.init Error:" + e.Message);
                OnClose();
            }
        }

        /// <summary>
        /// Player-only path. DoShowUI fills in the level and experience, and each daily-cap notice
        /// shows only when its flag equals 1.
        /// </summary>
        public void ShowWorldData()
        {
            var form = GetObject().transform.FindChild("Center/Result");
            DoShowUI(form);

            form.FindChild("Text_TodayMoneyMax").gameObject.SetActive(m_ResultData.m_IsTodayWinMoneyMax == 1); //金币是否达到上限
            form.FindChild("Text_TodayLingshiMax").gameObject.SetActive(m_ResultData.m_IsTodayWinLingshiMax == 1); //灵石是否达到上限
        }

        /// <summary>
        /// Hides the share button, moves on to the next queued popup and, after a win in the
        /// welcome or Penglai scene, sends the reward call.
        /// </summary>
        public void OnClose()
        {
          TpSdk.Share.ActiveShareBtn(false, ShareUI.ShareType.Other,"Center");
            PopUIMgr.GetInstance().ShowNextPopUI();

            if (m_ResultData.m_IsWin && Scene.Get() != null)
            {
                if (Scene.Get().m_SceneType == ESceneType.WelecomeScene || Scene.Get().m_SceneType == ESceneType.PenglaiScene)
                {
                    JsonData data = new JsonData();
                    data["fun"] = "RecordDupAction_ShowRewardUi";
                    data["arg"] = "" + 0;

                    MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(data));
                }
            }            
        }

        public void FinishShowUI()
        {
            var form = GetObject().transform.Find("Center/Result");
            Sequence mySequence = DOTween.Sequence();

            var expForm = form.Find("exp").GetComponent<RectTransform>();
            // The width of the tempExp element is the full-bar width, and every bar width is a
            // fraction of it.
            Vector2 oldSize = form.Find("tempExp").GetComponent<RectTransform>().GetComponent<RectTransform>().sizeDelta;

            float maxWidth = oldSize.x;
            float minWidth = 50f;

            // The start width is old experience divided by needed experience, times the full
            // width, with a floor of 50. For example, 300 of 600 on a 400-wide bar gives 200, and
            // 10 of 600 gives 6.67, which is raised to 50.
            if (m_ResultData.m_NeedUpExp > 0)
            {
                minWidth = (float)m_ResultData.m_OldExp / (float)m_ResultData.m_NeedUpExp * maxWidth;
            }
            if (minWidth < 50f)
            {
                minWidth = 50f;
            }
            expForm.sizeDelta = new Vector2(minWidth, oldSize.y);
            // The target width uses the local player's experience after the match, with the same
            // floor of 50.
            float tempWidth = (float)Player.GetLocalPlayer().m_Exp / (float)Player.GetLocalPlayer().m_UpNeedExp * maxWidth;
            if (tempWidth < 50f)
            {
                tempWidth = 50f;
            }

            // At the same level there is one one-second tween to the target. On a level-up the bar
            // fills, then empties and refills once for each further level, then empties and grows
            // to the target.
            if (Player.GetLocalPlayer().m_Level == m_ResultData.m_OldLvl)
            {
                var one = DOTween.To(() => expForm.sizeDelta, x => expForm.sizeDelta = x, new Vector2(tempWidth, oldSize.y), 1f);                
                mySequence.Append(one);                
            }
            else if (Player.GetLocalPlayer().m_Level > m_ResultData.m_OldLvl)
            {
                // curLvl starts at the first new level. Each full-bar tween writes it to Lvl when
                // it completes, and the later ones add one first, so the label rises one level per
                // fill.
                uint curLvl = m_ResultData.m_OldLvl + 1;
                var myTweener = DOTween.To(() => expForm.sizeDelta, x => expForm.sizeDelta = x, new Vector2(maxWidth, oldSize.y), 1f);
                myTweener.OnComplete(() =>
                {
                    UiUtil.SetText(form, "Lvl", "" + curLvl);
                });
                mySequence.Append(myTweener); //经验条到顶

                // For example, going from level 3 to level 5 gives one loop. The bar fills (label
                // 4), resets, fills (label 5), resets, then grows to the target. The 0.01-second
                // resets look instant.
                for (int i = 0; i < (int)(Player.GetLocalPlayer().m_Level - m_ResultData.m_OldLvl) - 1; i++)
                {
                    var myTween1 = DOTween.To(() => expForm.sizeDelta, x => expForm.sizeDelta = x, new Vector2(0, oldSize.y), 0.01f);
                    mySequence.Append(myTween1);

                    var myTween = DOTween.To(() => expForm.sizeDelta, x => expForm.sizeDelta = x, new Vector2(maxWidth, oldSize.y), 1f);                    
                    myTween.OnComplete(() =>
                    {
                        UiUtil.SetText(form, "Lvl", "" + (curLvl += 1));
                    });                    
                    mySequence.Append(myTween); //经验条到顶
                }

                var temp1 = DOTween.To(() => expForm.sizeDelta, x => expForm.sizeDelta = x, new Vector2(0, oldSize.y), 0.01f);
                mySequence.Append(temp1); //经验条到底

                var temp = DOTween.To(() => expForm.sizeDelta, x => expForm.sizeDelta = x, new Vector2(tempWidth, oldSize.y), 1f);                
                mySequence.Append(temp); //经验条到升级前的值
            }
        }

        /// <summary>
        /// Shows or hides all the level and experience widgets together. The share button is
        /// optional and is touched only when it exists.
        /// </summary>
        public void ShowAllResultUi(Transform form, bool isShow)
        {
            if (form.Find("btns/Share") != null)
            {
                form.Find("btns/Share").gameObject.SetActive(isShow);   //分享
            }
            form.FindChild("Lvl").gameObject.SetActive(isShow);         //等级
            form.Find("AddExp").gameObject.SetActive(isShow);          //加的经验
            form.Find("exp").gameObject.SetActive(isShow);            //经验条
            form.Find("Text").gameObject.SetActive(isShow);           //VIP字样
            form.Find("Lvlbg").gameObject.SetActive(isShow);          //等级背景板
            form.Find("Image").gameObject.SetActive(isShow);          //经验条背景
        }

        public void DoShowUI(Transform form)
        {
            var headIcon = form.Find("playerIcon");

            ShowAllResultUi(form, true);

            if (!m_ResultData.m_IsWatchMode)
            {
                HeadImageMgr.SetPlayerIcon(headIcon, Player.m_LocalPlayer.m_IconID, Player.m_LocalPlayer.m_Sex, false, true, true);


                // After a level-up the label starts at the old level so FinishShowUI can count it
                // upward; otherwise it shows the current level.
                if (Player.GetLocalPlayer().m_Level > m_ResultData.m_OldLvl)
                {
                    UiUtil.SetText(form, "Lvl", "" + m_ResultData.m_OldLvl);
                }
                else
                {
                    UiUtil.SetText(form, "Lvl", "" + Player.GetLocalPlayer().m_Level);
                }

                if (m_ResultData.m_IsTodayExpMax == 1)
                {
                    UiUtil.SetText(form, "AddExp", "今日已达上限");      //加的经验
                }
                else
                {
                    UiUtil.SetText(form, "AddExp", "+" + m_ResultData.m_AddExp + "");      //加的经验
                }

                // The gained-experience text shows when experience was added or the cap message
                // applies, and is hidden otherwise.
                if (m_ResultData.m_AddExp > 0 || m_ResultData.m_IsTodayExpMax == 1)
                    form.Find("AddExp").gameObject.SetActive(true);
                else
                    form.Find("AddExp").gameObject.SetActive(false);

                var expForm = form.Find("exp").GetComponent<RectTransform>();
                Vector2 oldSize = form.Find("tempExp").GetComponent<RectTransform>().GetComponent<RectTransform>().sizeDelta;

                float maxWidth = oldSize.x;

                // Uses the same start-width rule as FinishShowUI, so the bar is already at the old
                // value when the tween sequence begins.
                float myWidth = (float)m_ResultData.m_OldExp / (float)m_ResultData.m_NeedUpExp * maxWidth;
                if (myWidth < 50f)
                {
                    myWidth = 50f;
                }
                expForm.sizeDelta = new Vector2(myWidth, oldSize.y);
            }

            var sceneForm = GetObject().transform.Find("Center");
            // Runs for both players and watchers, after the player-only fields are filled in.
            sceneForm.GetComponent<Animation>().Play();  //设置Root的动作播放
        }
    }
}
