/*
 * Drives the in-battle table popups and the out-of-game hero cards: each side's chat or replay
 * info box, the hero detail tip and the hero skill tip. In-battle panels are found under
 * GameScene's table root by fixed paths, "up" for the opponent and "down" for the local side. They
 * are only toggled and refilled, while the out-of-game variants instantiate a fresh copy from the
 * card/allcard asset pack under a given parent. State is read from Scene (scene type, replay flag,
 * fighters), GuideMgr and FriendsMrg, and the only state kept here is the static timestamp that
 * throttles voice messages. Button handlers send requests through the client connection and then
 * close their box through ShowTalkBox.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening;

namespace GameDll
{
    //使用套路：在初始化的时候，把panel缓存下来，需要的时候再显示，尽量不用频繁new各种gameobj对象
    public class HeroTipPlane
    {
        //显示/隐藏局部聊天框
        private static float m_TalkBoxTimer;
        /// <summary>
        /// Shows or hides one side's chat box. A show request on a box that is already active is
        /// turned into a hide, so repeated clicks toggle it. Scene and GameScene must exist, since
        /// both are dereferenced before any null check.
        /// </summary>
        public static void ShowTalkBox(bool show,bool isLocal)
        {
            // watchMode ends up false only for the local side in a live game. The opponent side
            // always uses the info-style ViewBox, and so does the local side during a replay.
            bool watchMode = true;
            if(!Scene.Get().m_IsWatchMode && isLocal)
            {
                watchMode = false;
            }

            // Path choice traced: a live match with isLocal true gives down/TalkBox, a live match
            // with isLocal false gives up/ViewBox, and a replay with isLocal true gives
            // down/ViewBox.
            string path = "TabelCanvas/up/ViewBox";
            if (isLocal)
            {
                if (watchMode)
                {
                    path = "TabelCanvas/down/ViewBox";
                }
                else
                {
                    path = "TabelCanvas/down/TalkBox";
                }
            }
            Transform talkBoxTrans = GameScene.Get().m_TableRoot.FindChild(path);
            if (talkBoxTrans != null)
            {
                if (show && talkBoxTrans.gameObject.activeInHierarchy)
                {
                    show = false;
                }
                if (show)
                {
                    //如果是对方没有表情
                    bool isPve = Scene.IsPVE(Scene.Get().m_SceneType);
                    // In PVE the opponent side never opens a box.
                    if (isPve && isLocal == false)
                    {
                        show = false;
                    }

                    //本地表情框：单机没有表情，教学没有表情，匹配/普通对战有表情
                    if(!watchMode)
                    {
                        // The local voice box stays closed in PVE and in the welcome scene, which
                        // leaves voice only for player-versus-player battles.
                        if ((isPve || Scene.Get().m_SceneType == ESceneType.WelecomeScene))
                        {
                            show = false;
                        }
                    }
                }
                    

                // Only the local voice box closes through its closing animation, and it is
                // deactivated in the callback once the animation ends. The early return keeps
                // SetActive below from hiding it before the animation can play.
                if (show==false && talkBoxTrans.gameObject.activeInHierarchy && watchMode == false)
                {
                    Util.PlayAnimation(talkBoxTrans.FindChild("sounds"), "talkbox", -1, () =>
                    {
                        talkBoxTrans.gameObject.SetActive(false);
                    });                    
                    return;
                }
                talkBoxTrans.gameObject.SetActive(show);

                if (show)
                {
                    //回放观看模式，菜单不一样
                    if (watchMode)
                    {
                        // The mute toggle starts hidden and is turned back on below only for the
                        // opponent box in a live match.
                        Transform closeMsgButton = talkBoxTrans.Find("Button_CloseMsg");
                        if(closeMsgButton!=null)
                        {
                            closeMsgButton.gameObject.SetActive(false);                            
                        }

                        //点击通知服务器，要求查看此玩家的战斗数据
                        if(isLocal)
                        {
                            UiUtil.BtnAddOnClickListener(talkBoxTrans, "Button_Info", OnClickLocalHostInfo);
                        }
                        else
                        {
                            UiUtil.BtnAddOnClickListener(talkBoxTrans, "Button_Info", OnClickOpponentInfo);
                            // During a replay nobody can be muted, so the toggle stays hidden. The
                            // open and close child icons mirror the current mute flag, e.g. flag
                            // false shows open.
                            if (!(Scene.Get().m_IsWatchMode) && closeMsgButton!=null)
                            {
                                closeMsgButton.gameObject.SetActive(true);
                                UiUtil.BtnAddOnClickListener(talkBoxTrans, "Button_CloseMsg", OnClickCloseOpponentMsg);

                                closeMsgButton.Find("open").gameObject.SetActive(Scene.Get().m_CloseOppoentMsg ==false);
                                closeMsgButton.Find("close").gameObject.SetActive(Scene.Get().m_CloseOppoentMsg == true);
                            }
                        }

                        //是否添加好友按钮
                        Fighter who = Scene.Get().GetOpponentFighter();
                        // who defaults to the opponent and is swapped for the local fighter on the
                        // local box. The friend-request lambda captures this fighter, so it
                        // targets whoever was shown when the box opened.
                        if(isLocal)
                        {
                            who = Scene.Get().GetLocalFighter();
                        }
                        UiUtil.BtnAddOnClickListener(talkBoxTrans, "Button_Friend", () => {
                            FriendsMrg.GetInstance().SendAddFriendRequest(who.m_PlayerName, who.m_PlayerId, true);
                        });
                        // Exactly one of the two buttons is shown: existing friends get the
                        // record-view button, everyone else gets the add-friend button.
                        bool isFriend = FriendsMrg.GetInstance().IsFriend(who.m_PlayerId);
                        talkBoxTrans.Find("Button_Info").gameObject.SetActive(isFriend);
                        talkBoxTrans.Find("Button_Friend").gameObject.SetActive(!isFriend);
                    }
                    else
                    {
                        //防止按钮点击的速度过快
                        if(Time.time - m_TalkBoxTimer <3.0f)
                        {
                            // Opening the box again within 3 seconds of the last voice message
                            // keeps it closed. m_TalkBoxTimer starts at 0, so the same rule also
                            // applies during the first 3 seconds of play time.
                            talkBoxTrans.gameObject.SetActive(false);
                            return;
                        }
                        // Each child of sounds is one voice option. Its object name, together with
                        // the local player's icon ID, selects the message to send.
                        Transform soundNodes = talkBoxTrans.FindChild("sounds");
                        //播放包含用户语音选项title的动画
                        Util.PlayAnimation(soundNodes, "talkbox",1);
                        for (int i = 0; i < soundNodes.childCount; i++)
                        {
                            Transform trans = soundNodes.GetChild(i);
                            //点击的时候，先增加点击时间
                            UiUtil.BtnAddOnClickListener(trans.gameObject, () =>
                            {
                                // Stamping the time before sending is what arms the 3-second
                                // throttle checked above.
                                m_TalkBoxTimer = Time.time;
                                string name = SoundPlayMgr.GetSoundMessageName((int)Player.GetLocalPlayer().m_IconID, trans.name);
                                ChatBox.GetInstance().OnSendLocalVoiceMsg(EChatChannel.EChatChannel_Battle, name);
                                // The box is hidden directly here, without the closing animation
                                // used by the hide path above.
                                talkBoxTrans.gameObject.SetActive(false);
                            });
                        }
                    }
                }
            }
        }
        //屏蔽和解除屏蔽对手
        public static void OnClickCloseOpponentMsg()
        {
            // Flips the opponent-mute flag held on Scene, shows a matching muted or unmuted tip,
            // then closes the opponent box. That box runs in watchMode, so it is hidden at once
            // without animation.
            Scene scene = Scene.Get();
            if(scene==null)
            {
                return;
            }
            scene.m_CloseOppoentMsg = !scene.m_CloseOppoentMsg;
            if (scene.m_CloseOppoentMsg)
            {
                MessageBox.ShowUpTipString("已屏蔽对方", true);
            }
            else
            {
                MessageBox.ShowUpTipString("已解除屏蔽", true);
            }
            ShowTalkBox(false, false);
        }
        //回放查看对方战绩
        public static void OnClickOpponentInfo()
        {
            // Asks the server for the opponent's records, then closes the opponent box. It assumes
            // an opponent fighter exists whenever Scene does.
            if (Scene.Get() == null)
            {
                return;
            }
            OnClickInfo(Scene.Get().GetOpponentFighter().m_PlayerId);
            ShowTalkBox(false, false);
        }
        //回访查看本地玩家战绩
        public static void OnClickLocalHostInfo()
        {
            // Same flow for the local player. This handler is bound only on the replay box, so the
            // close call hides down/ViewBox.
            if(Scene.Get()==null)
            {
                return;
            }
            OnClickInfo(Scene.Get().GetLocalFighter().m_PlayerId);
            ShowTalkBox(false, true);
        }
        //点击玩家战绩
        public static void OnClickInfo(ulong playerId)
        {
            // Bit 0 of m_SceneFlag picks the ushort written before the player ID: 1 when the bit
            // is clear, 0 when it is set. Example: flag 6 writes 1, flag 5 writes 0. Both branches
            // use message 2310 and pair BeginWritePacket with EndPacket.
            if((Scene.Get().m_SceneFlag & 1u) == 0u)
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet packet = conn.BeginWritePacket(2310);
                packet.Write((ushort)1);
                packet.Write(playerId);
                conn.EndPacket();
            }
            else
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet packet = conn.BeginWritePacket(2310);
                packet.Write((ushort)0);
                packet.Write(playerId);
                conn.EndPacket();
            }
        }
        //点击添加好友
        public static void OnClickFriend()
        {
        }
        //点击关闭留言
        public static void OnClickCloseMessage()
        {
        }
        //点击发送留言
        public static void OnClickSendMessage()
        {
        }

        //显示/隐藏英雄详细弹框
        public static bool IsActivedHeroTip(bool isLocal)
        {
            // up holds the opponent's tip and down holds the local one; a missing node counts as
            // inactive.
            string path = "TabelCanvas/up/HeroTip";
            if (isLocal)
            {
                path = "TabelCanvas/down/HeroTip";
            }
            Transform tip = GameScene.Get().m_TableRoot.Find(path);
            return (tip != null && tip.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// True if either side's hero tip is open, checking the local side first.
        /// </summary>
        public static bool IsActivedHeroTip()
        {
            bool actived = IsActivedHeroTip(true);
            if(!actived)
            {
                actived = IsActivedHeroTip(false);
            }
            return actived;
        }

        /// <summary>
        /// The card is read before the show check, so both fighters' hero cards must exist even for
        /// a hide call.
        /// </summary>
        public static void ShowHeroTipPanel(bool show, bool isLocal)
        {
            string path = "TabelCanvas/up/HeroTip";
            if (isLocal)
            {
                path = "TabelCanvas/down/HeroTip";
            }
            Transform tip = GameScene.Get().m_TableRoot.Find(path);
            if (tip != null)
            {
                CreatureCard card = Scene.Get().GetLocalFighter().m_HeroCard;
                if (!isLocal)
                {
                    card = Scene.Get().GetOpponentFighter().m_HeroCard;
                }
                tip.gameObject.SetActive(show);
                if (show)
                {
                    // When the current guide step asks the player to look at this hero card,
                    // opening the tip completes that step: guide markers are cleared and m_SeeCard
                    // is set. GuideMgr and its current guide are null-checked before the card
                    // comparison.
                    if (GuideMgr.GetInstance() != null && GuideMgr.GetInstance().m_CurGuide != null 
                        && card.GetCardData().GetId()== GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardId
                        && GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeCard)
                    {
                        GuideMgr.GetInstance().ClearGuideObjects();
                        GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard = true;                        
                    }
                }
            }
        }

        /// <summary>
        /// Fills the in-battle hero tip text without changing its visibility, which is left to
        /// ShowHeroTipPanel.
        /// </summary>
        public static void SetHeroTipPanel(bool isLocal,CreatureCard card)
        {
            string path = "TabelCanvas/up/HeroTip";
            if (isLocal)
            {
                path = "TabelCanvas/down/HeroTip";
            }
            Transform tip = GameScene.Get().m_TableRoot.Find(path);
            if (tip != null)
            {
                // 新手期是否可以点击出牌
                bool allowClick = false;
                // 对发现船的处理
                if ((card.m_CardId >= 1060) && (card.m_CardId <= 1064))
                {
                    // Card IDs 1060 through 1064, inclusive, get the suffix even when CanPlayerUse
                    // is false.
                    allowClick = true;
                }
                // 如果是可出牌的
                else if (card.m_CardData.CanPlayerUse())
                {
                    allowClick = true;
                }
                
                // Cards that allow the click get the HeroTip_Dizi string appended after the
                // bracketed name.
                if (false == allowClick)
                {
                    tip.Find("Text_job").GetComponent<Text>().text = "【" + card.m_CardData.GetName() + "】";
                }
                else
                {
                    tip.Find("Text_job").GetComponent<Text>().text = "【" + card.m_CardData.GetName() + "】" + Util.GetString("HeroTip_Dizi");
                }

                //五行
                int level = card.m_CardData.GetLevel().m_Value;
                // The localized key is built from the level, so level 3 reads HeroTip_Wuxing_3,
                // and each level value needs a matching string entry.
                tip.Find("Text_wuxing").GetComponent<Text>().text = Util.GetString("HeroTip_KeyongWuxing") + Util.GetString("HeroTip_Wuxing_" + level);

                //寿命
                tip.Find("Text_life").GetComponent<Text>().text = Util.GetString("HeroTip_InitLife") + card.m_CardData.GetLife().m_Value;
            }
            
        }

        //主界面中的英雄技能
        public static void ShowHeroTipPanelOutGame(Transform parent, CardData cardData)
        {
            // Unlike the in-battle panel, each call instantiates a new tip under parent, and the
            // caller owns it. If the asset is missing, nothing is created or shown.
            string packName = "card/allcard";
            string assetName = "HeroTip";
            Transform tip = null;
            Asset asset = AssetMgr.Instance().GetAsset(packName,assetName);
            if (asset != null)
            {
                 tip = GameObject.Instantiate(asset.GetObjectByName(assetName) as GameObject, parent).transform;
            }
            if (tip != null)
            {
                //职业
                if (cardData.CanPlayerUse() == false)
                {
                    // Only CanPlayerUse decides the suffix here; the card ID range used in battle
                    // does not apply.
                    tip.Find("Text_job").GetComponent<Text>().text = "【" + cardData.GetName() + "】";
                }
                else
                {
                    tip.Find("Text_job").GetComponent<Text>().text = "【" + cardData.GetName() + "】" + Util.GetString("HeroTip_Dizi");
                }

                //五行
                int level = cardData.GetLevel().m_Value;
                tip.Find("Text_wuxing").GetComponent<Text>().text = Util.GetString("HeroTip_KeyongWuxing") + Util.GetString("HeroTip_Wuxing_" + level);

                //寿命
                tip.Find("Text_life").GetComponent<Text>().text = Util.GetString("HeroTip_InitLife") + cardData.GetLife().m_Value;

                // Activated only after all text is filled.
                tip.gameObject.SetActive(true);
            }
        }

        //显示/隐藏英雄技能tip
        public static void ShowHeroSkillTipPanel(bool show, bool isLocal)
        {
            // Before showing, hasUse is reset and then set only when the hero's first active skill
            // comes from this card, has already been used according to SkillSelectPanel, and has
            // active skill data. The tip is then suppressed if the hero has no rule text. Hiding
            // skips all of this and needs no fighters.
            string path = "TabelCanvas/up/HeroSkillTip";
            if (isLocal)
            {
                path = "TabelCanvas/down/HeroSkillTip";
            }
            Transform tip = GameScene.Get().m_TableRoot.Find(path);
            if (tip != null)
            {
                if (show)
                {
                    GetSkillData getSkill = null;
                    CreatureCard card = Scene.Get().GetLocalFighter().m_HeroCard;
                    if (!isLocal)
                    {
                        card = Scene.Get().GetOpponentFighter().m_HeroCard;
                    }
                    Transform hasUse = tip.Find("hasUse");
                    hasUse.gameObject.SetActive(false);
                    if (card.GetActiveSkillCount() > 0)
                    {
                        getSkill = card.m_GetActiveSkills[0];
                        //自己的卡牌才显示冷却时间
                        if (getSkill.GetSourceCard() == card && SkillSelectPanel.HasUseActiveSkill(card, getSkill) && getSkill.GetActiveSkillData() != null)
                        {
                            hasUse.gameObject.SetActive(true);
                        }
                    }
                    if (!CanShowHeroSkillTips(card.m_CardData))
                    {
                        show = false;
                    }
                }
                tip.gameObject.SetActive(show);
            }
        }

        // 技能描述为空时不显示技能Tips
        public static bool CanShowHeroSkillTips(CardData data)
        {
            // Only an exactly empty rule hides the tip; a null rule would throw here, because
            // Equals is called on it.
            if (data.GetRule().Equals(""))
            {
                return false;
            }
            return true;
        }

        public static string GetHeroSkillName(CardData data)
        {
            // The key is built from the card ID, e.g. ID 1001 reads HeroSkillName_1001.
            return Util.GetString("HeroSkillName_" + data.GetId());
        }

        /// <summary>
        /// Fills the in-battle skill tip for the given card, leaving visibility to
        /// ShowHeroSkillTipPanel.
        /// </summary>
        public static void SetHeroSkillTipPanel(bool isLocal,CreatureCard card)
        {
            string path = "TabelCanvas/up/HeroSkillTip";
            if (isLocal)
            {
                path = "TabelCanvas/down/HeroSkillTip";
            }
            Transform tip = GameScene.Get().m_TableRoot.Find(path);
            if (tip != null)
            {
                Transform skillicon = tip.Find("mask/RawImage");
                Transform hasUse = tip.Find("hasUse");
                Transform name = tip.Find("Name");
                Transform skillname = tip.Find("SkillName");
                Transform skillText = tip.Find("SkillText");

                //技能图片
                ushort skillIcon = SkillIconDataMgr.GetInstance().GetIconId(card.m_CardData.GetId());
                if (skillIcon >= 0)
                {                   
                    // The icon ID maps to a texture name in the ui/skillicon pack, e.g. ID 12
                    // loads skill12 into the RawImage.
                    string iconName = "skill" + skillIcon;
                    TextureMgs.GetInstance().LoadTexture("ui/skillicon", iconName, skillicon.GetComponent<RawImage>());
                }
                //技能名称
                string cardSkillName = HeroTipPlane.GetHeroSkillName(card.m_CardData);
                bool hasCardSkill = false;
                if(card.GetActiveSkillCount() > 0)
                {
                    hasCardSkill = true;
                }

                name.GetComponent<Text>().text = card.m_CardData.GetName();
                if (hasCardSkill)
                {
                    skillname.GetComponent<Text>().text = cardSkillName;
                }
                else
                {
                    skillname.GetComponent<Text>().text = cardSkillName;
                }
                //获取技能描述
                String desc = card.m_CardData.GetRule();

                // The text is cleared first, then filled by SetHeroDescpWithCompleLabel, which
                // gets the font size and the box width for its layout.
                skillText.GetComponent<Text>().text = "";
                //显示表情特殊
                PlayerInfoUI.SetHeroDescpWithCompleLabel(skillText, desc, skillText.GetComponent<Text>().fontSize, skillText.GetComponent<RectTransform>().sizeDelta.x, 0);

                //消耗信息
                GetSkillData costGetSkill = null;
                Transform manaCostTrans = tip.Find("feiyong_di");
                // The cost badge is hidden by default and shown only when the first active skill
                // has active skill data. Its value comes from SkillSelectPanel, using the card's
                // controller and the skill's activation conditions.
                manaCostTrans.gameObject.SetActive(false);
                
                if ((card.GetActiveSkillCount() > 0))
                {
                    costGetSkill = card.m_GetActiveSkills[0];
                    if (costGetSkill.GetActiveSkillData() != null)
                    {
                        int manaCost = SkillSelectPanel.GetActiveSkillManaCast(card.GetControler(), card, costGetSkill.GetActiveSkillData().m_ActiveConditions);
                        manaCostTrans.gameObject.SetActive(true);
                        tip.Find("feiyong_di/Text").GetComponent<Text>().text = manaCost.ToString();
                    }
                }

            }
        }

        //显示卡包界面HeroTip
        public static void ShowHeroSkillTipPanelOutGame(Transform parent, CardData cd)
        {
            // The check runs before loading, so a hero without rule text creates no object at all.
            if(!CanShowHeroSkillTips(cd))
            {
                return ;
            }

            string packName = "card/allcard";
            string assetName = "HeroSkillTip";
            Transform tip = null;
            Asset asset = AssetMgr.Instance().GetAsset(packName, assetName);
            if (asset != null)
            {
                tip = GameObject.Instantiate(asset.GetObjectByName(assetName) as GameObject, parent).transform;
            }
            if (tip != null)
            {
                Transform skillicon = tip.Find("mask/RawImage");
                Transform hasUse = tip.Find("hasUse");
                Transform name = tip.Find("Name");
                Transform skillname = tip.Find("SkillName");
                Transform skillText = tip.Find("SkillText");

               

                //技能图片
                ushort skillIcon = SkillIconDataMgr.GetInstance().GetIconId(cd.GetId());
                if (skillIcon >= 0)
                {                   
                    string iconName = "skill" + skillIcon;
                    TextureMgs.GetInstance().LoadTexture("ui/skillicon", iconName, skillicon.GetComponent<RawImage>());
                }

                //技能名称
                string cardSkillName = Util.GetString("HeroSkillName_" + cd.GetId());
                Int32 hasCardSkill = 0;

                name.GetComponent<Text>().text = cd.GetName();
                if (hasCardSkill !=0)
                {
                    skillname.GetComponent<Text>().text = cardSkillName;
                }
                else
                {
                    skillname.GetComponent<Text>().text = cardSkillName;
                }
                //获取技能描述
                String desc = cd.GetRule();

                skillText.GetComponent<Text>().text = "";
                //显示表情特殊
                PlayerInfoUI.SetHeroDescpWithCompleLabel(skillText, desc,(skillText.GetComponent<Text>().fontSize), skillText.GetComponent<RectTransform>().sizeDelta.x, 0);

                // The new copy starts at one tenth scale, then DOTween moves its local Y toward 0
                // before it is activated.
                tip.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                tip.DOLocalMoveY(0, tip.localPosition.y + 2);
                tip.gameObject.SetActive(true);

                //战斗消耗卡牌（英雄技能一般也不需要）
                Transform manaCostTrans = tip.Find("feiyong_di");
                // Both the cost marker and the used marker are hidden on this out-of-game copy.
                manaCostTrans.gameObject.SetActive(false);

                //hasuse
                hasUse.gameObject.SetActive(false);
                
            }
        }
    }
}
