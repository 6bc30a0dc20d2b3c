/*
 * Runs the in-battle tutorial. PushGuide queues guides, and Update activates the first queued one,
 * forwards player actions to it and ends it when its card, mana, turn or priority condition is
 * met. FinishBattleGuide removes the finished guide from the queue and clears its on-screen
 * objects, so the next Update starts the following guide. Static transforms found once by
 * GuideCanvas.Init hold the mask, talk box, action overlay and tip roots, which the highlight and
 * tip methods show, hide and position. LoadCommonGuideData fills static talk and card-id tables
 * from XML, and the static lookups find cards on the current Scene by name, card id or serial id.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Xml;
using System;
using System.IO;
using UnityEngine.UI;
using DG.Tweening;
using GamePlugin;

namespace GameDll
{
    /// <summary>
    /// One instance sits on the guide canvas object and GetInstance returns it. The static
    /// transforms below are shared by every method and stay null until GuideCanvas.Init runs, so
    /// that must happen before any highlight, tip or finish call.
    /// </summary>
    public class GuideMgr : MonoBehaviour
    {
        /// <summary>
        /// Queue of pending guides. Index 0 is the next one Update activates, and the current guide
        /// stays in the list until FinishBattleGuide removes it. PushGuide keeps at most one entry
        /// per EGuideType.
        /// </summary>
        public List<GuideBase> m_Guides = new List<GuideBase>();
       
        /// <summary>
        /// Created once by Init. Its own Init sets the component instance and every static
        /// transform below.
        /// </summary>
        public static GuideMgr.GuideCanvas s_GuideCanvas = null;

        /// <summary>
        /// Hidden template objects. CommonTip and ShowMsgTip clone a child of it chosen by sample
        /// name.
        /// </summary>
        static Transform s_GuideSample = null;
        /// <summary>
        /// Parent of tips made by ShowMsgTip and ShowMsgTipOnTransPosCt. ClearGuideObjects destroys
        /// all its children, and UpdateChooseCard removes the active child named after a card
        /// serial id.
        /// </summary>
        public static Transform s_GuideRoot = null;
        /// <summary>
        /// Mask overlay carrying the GuideMask component. Its btn child is the clickable highlight
        /// and its finger child is the bobbing pointer.
        /// </summary>
        public static Transform s_GuideMask = null;
        /// <summary>
        /// Talk box with box/Talk text, a tempBtn click target and a black backdrop. SetTempBtn
        /// toggles it opposite to the mask.
        /// </summary>
        public static Transform s_GuideTalk = null;
        /// <summary>
        /// Action overlay. ActiveMaskAction shows it, and every highlight path hides it first.
        /// </summary>
        public static Transform s_GuideAction = null;
        /// <summary>
        /// Parent for tips made through ShowCommonTip.
        /// </summary>
        public static Transform s_CommonRoot = null;

        /// <summary>
        /// Set in GuideCanvas.Init from the component added there, and returned by GetInstance.
        /// </summary>
        static GuideMgr s_GuideMgr = null;


        // 存储那些是否操作过的指引,只操作一次,flag
        public static bool m_NoteFlag = true;
        // 在player回合结束时候指引是需要完成的，并保存一次标记
        public static bool m_ClickEndFlag = false;
        // 五行指引，有时候收到五行出现，其实还没看完整指引过程
        public static bool m_WuXingFlag = true;
        // 帮助指引，只会显示一次
        public static bool m_HelpTipFlag = true;
        //统计点击的mana次数
        public static ushort m_HasClickManaCount = 0;
        //统计点击技能的次数
        public static ushort m_HasClickSkillCount = 0;
        // 为对战场景准备的对话，没有声音的就存"NULL"
        public static List<string> s_BattleSounds = new List<string>();
        /// <summary>
        /// Seconds accumulated by Update while a guide is active. Past 2 it is reset to 0 and the
        /// tip form is moved back over its hand card, so the move happens about every two seconds.
        /// </summary>
        public float m_ChangeTime;

        public uint m_CurCommonGuideType;
        /// <summary>
        /// Card ids read from the SkillCantAttackSelf section of the XML. Each LoadCommonGuideData
        /// call rebuilds it, and duplicate ids are kept.
        /// </summary>
        public static List<ushort> m_SkillCantAttckSlefIds = null;

        /// <summary>
        /// Talk lines keyed by the scene attribute, each list in XML order. Null until the first
        /// LoadCommonGuideData call.
        /// </summary>
        public static Dictionary<int, List<HallGuideTalk>> m_HallTalks = null;

        /// <summary>
        /// One talk line from a Talks element. m_LogId stays 0 when the logId attribute is absent.
        /// </summary>
        public struct HallGuideTalk
        {
            public int m_type;
            public string m_content;
            public string m_Sound0;
            public string m_Sound1;
            public ushort m_LogId;
        }

        /// <summary>
        /// Guide sub-steps (GuideBase.m_Step and m_CurStep) the scene sets from outside the guide.
        /// SelectCard2 and ActionOpperate are the steps a failed skill use goes back to, as
        /// SetSkillArgs sets them (1 and 2); SelectTarget is the hand-card step after which the
        /// target step (2) follows.
        /// </summary>
        public enum GuideStep
        {
            SelectTarget = 1,
            SelectCard2 = 1,
            ActionOpperate = 2,
        }

        /// <summary>
        /// Guide being run. When it is null, Update promotes m_Guides[0]. When it is set, Update
        /// checks its completion rule every frame.
        /// </summary>
        public GuideBase m_CurGuide;

        /// <summary>
        /// UI wrapper for the guide canvas prefab. Its Init attaches the GuideMgr component and
        /// fills every static transform the manager uses.
        /// </summary>
        public class GuideCanvas : UiBase
        {
            /// <summary>
            /// Name given to the canvas object in Init.
            /// </summary>
            public static string TAG = "GuideCanvas";
            public static GuideMgr.GuideCanvas Create()
            {
                // Resource path and object name handed to UiBase, which loads the object that
                // GetObject returns.
                return new GuideMgr.GuideCanvas("ui/guidecanvas", "guidecanvas");
            }

            public GuideCanvas(string path, string name)
                : base(path, name)
            {
            }

            /// <summary>
            /// Adds the GuideMgr component, then looks up each overlay child by name. A missing
            /// child leaves its static field null.
            /// </summary>
            public override void Init()
            {
                LogUtil.Log("Performance GuideMgr.Init Finished");
                GameObject guideCanvasObj = GetObject();
                guideCanvasObj.name = GuideMgr.GuideCanvas.TAG;
                guideCanvasObj.SetActive(true);

                GuideMgr comp = guideCanvasObj.AddComponent<GuideMgr>();
                GuideMgr.s_GuideSample = guideCanvasObj.transform.FindChild("Samples");
                GuideMgr.s_GuideRoot = guideCanvasObj.transform.FindChild("GuideRoot");
                GuideMgr.s_CommonRoot = guideCanvasObj.transform.FindChild("GuideCommon");
                GuideMgr.s_GuideMask = guideCanvasObj.transform.FindChild("GuideMask");
                GuideMgr.s_GuideTalk = guideCanvasObj.transform.FindChild("GuideTalk2");
                GuideMgr.s_GuideAction = guideCanvasObj.transform.FindChild("GuideMove");
                // GetComponent finds the component added just above, so GetInstance returns a live
                // instance from here on.
                GuideMgr.s_GuideMgr = guideCanvasObj.GetComponent<GuideMgr>();

                // StartActiveMaskHighLight and ActiveMaskHighLightPos fetch GuideMask from the
                // mask object, so it is attached here, and the mask starts hidden until a
                // highlight turns it on.
                GuideMgr.s_GuideMask.gameObject.AddComponent<GuideMask>();
                GuideMgr.s_GuideMask.gameObject.SetActive(false);

                // The drag callbacks are bound only when GuideMove/black exists. Without it, drags
                // on the action overlay reach none of these handlers.
                Transform touchTrn = guideCanvasObj.transform.FindChild("GuideMove/black");
                if (touchTrn) {
                    EventTriggerListener.Get(touchTrn.gameObject).onBeginDrag = BeginTouch;
                    EventTriggerListener.Get(touchTrn.gameObject).onDrag = DragTouch;
                    EventTriggerListener.Get(touchTrn.gameObject).onEndDrag = EndDrag;
                }
            }

            
           
            /// <summary>
            /// Screen position where the current drag began. Vector3.zero marks that no drag is in
            /// progress, which EndDrag restores.
            /// </summary>
            private Vector3 m_TouchPos = Vector3.zero;
            public void BeginTouch(GameObject obj) {
                m_TouchPos = Input.mousePosition;
            }

            /// <summary>
            /// Acts only during a drag, and only once the pointer is more than three times
            /// Util.MOVETOUCH_MIN_DIS away from the start point.
            /// </summary>
            public void DragTouch(GameObject obj) {
                if (!m_TouchPos.Equals(Vector3.zero) && Vector3.Distance(Input.mousePosition, m_TouchPos) > Util.MOVETOUCH_MIN_DIS *3){
                    var dirX = Input.mousePosition.x - m_TouchPos.x;
                }
            }
            public void EndDrag(GameObject obj) {
                m_TouchPos = Vector3.zero;
            }
        }
        /// <summary>
        /// Returns null until GuideCanvas.Init has run.
        /// </summary>
        public static GuideMgr GetInstance()
        {
            return GuideMgr.s_GuideMgr;
        }
        /// <summary>
        /// Creates the canvas only on the first call. Later calls keep the existing canvas and its
        /// statics.
        /// </summary>
        public static void Init()
        {
            if (GuideMgr.s_GuideCanvas == null)
            {
                GuideMgr.s_GuideCanvas = GuideMgr.GuideCanvas.Create();
            }
        }

        /// <summary>
        /// A key starting with StoryTalk_Hero gets the _nv suffix when the local player's head data
        /// has m_Sex equal to 1, so StoryTalk_Hero3 would play as StoryTalk_Hero3_nv. Other keys
        /// play unchanged. snd must not be null, because StartsWith is called on it.
        /// </summary>
        public static void PlayBattleGuideSound(string snd)
        {
            if(snd.StartsWith("StoryTalk_Hero"))
            {
                LoginHeadData headData = HeadImageMgr.GetHeadInforById(Player.GetLocalPlayer().m_IconID);
                if(headData!=null&&headData.m_Sex==1)
                {
                    snd += "_nv";
                }
            }
             SoundPlayMgr.GetInstance().PlayGuideDubbing(snd);
        }
        // 加载通用教练live数据,广播，精灵台词
        public static bool LoadCommonGuideData(string text)
        {
            // The dictionary is reused and cleared, so a reload replaces every scene rather than
            // appending to the old lists.
            if (m_HallTalks == null)
                m_HallTalks = new Dictionary<int, List<HallGuideTalk>>();
            else
                m_HallTalks.Clear();

            // A parse error, a missing HallGuide or SkillCantAttackSelf node, a non-element child
            // inside Talks, or a number outside the ushort range throws here. The catch below logs
            // it and returns false, and the tables keep whatever was added before the error.
            try
            {
                XmlDocument doc = new XmlDocument();
                // With a null XmlResolver, no external DTDs or entities are fetched while the text
                // is loaded.
                doc.XmlResolver = null;
                doc.LoadXml(text);
                //读取根节点
                XmlElement root = doc.DocumentElement;
                //教练
                foreach (XmlElement element in root.SelectSingleNode("HallGuide").SelectNodes("*"))
                {
                    if (element.Name == "Talks")
                    {
                        // The scene value is parsed as a ushort, so only 0 to 65535 is accepted.
                        // Two Talks elements with the same scene append to one list.
                        int scene = ushort.Parse(element.GetAttribute("scene"));
                        if (!m_HallTalks.ContainsKey(scene))
                            m_HallTalks[scene] = new List<HallGuideTalk>();

                        foreach (XmlNode xmlNode in element.ChildNodes)
                        {
                            HallGuideTalk talk = new HallGuideTalk();
                            // Every child of Talks is cast to XmlElement. An XML comment inside
                            // Talks therefore throws and aborts the whole load.
                            XmlElement talkElement = (XmlElement)xmlNode;
                            talk.m_type = ushort.Parse(talkElement.GetAttribute("type"));
                            talk.m_content = talkElement.GetAttribute("content");
                            talk.m_Sound0 = talkElement.GetAttribute("snd0");
                            talk.m_Sound1 = talkElement.GetAttribute("snd1");
                            // logId is optional. Without it the talk keeps the default 0.
                            if (talkElement.HasAttribute("logId")) {
                                talk.m_LogId = ushort.Parse(talkElement.GetAttribute("logId"));
                            }
                            m_HallTalks[scene].Add(talk);
                        }
                    }
                }
               
                // Cleared before reading, so the card ids reflect only this document.
                if (m_SkillCantAttckSlefIds == null)
                    m_SkillCantAttckSlefIds = new List<ushort>();
                else
                    m_SkillCantAttckSlefIds.Clear();

                // Only Card children are read, and other element names are skipped. For example,
                // two Card elements with id 12 add 12 twice.
                foreach (XmlElement element in root.SelectSingleNode("SkillCantAttackSelf").SelectNodes("*"))
                {
                    if (element.Name == "Card")
                    {
                        ushort cardid = ushort.Parse(element.GetAttribute("id"));
                        m_SkillCantAttckSlefIds.Add(cardid);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.LogError("LoadCommonGuideData fail,error:" + e.Message);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans every card in scene.m_Cards and returns the first whose data name equals name.
        /// When names repeat, the dictionary's key order decides which card wins. Returns null with
        /// no scene or no match.
        /// </summary>
        static public Card GetSceneCard(string name) {
            Scene scene = Scene.Get();
            if (scene != null) {
                foreach (uint key in scene.m_Cards.Keys) {
                    Card card = (Card)scene.m_Cards[key];
                    if (card != null && card.GetCardData() != null) {
                        if (card.GetCardData().GetName() == name) {
                            return card;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the opponent's battle slots from 0 up to MAX_SLOT_COUNT - 1 and returns the first
        /// card that has entered the zone. Given a non-empty name, it returns the first entered
        /// card with that name instead. A null or empty name matches any card.
        /// </summary>
        static public Card GetOppenBattleCard(string name = null)
        {
            Scene scene = Scene.Get();
            if (scene != null)
            {
                CardZone battleZone = scene.GetOpponentFighter().m_BattleZone;
                for (int i = 0; i < (int)CardZone.MAX_SLOT_COUNT; i++)
                {
                    Card card = battleZone.m_CardModels[i];
                    if (card != null && battleZone.IsInEnteredCardModel(card))
                    {
                        if (name != null && name != "")
                        {
                            if (card.GetCardData().GetName() == name)
                            {
                                return card;
                            }
                        }
                        else {
                            return card;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same slot walk as GetOppenBattleCard, but over the local fighter's battle zone.
        /// </summary>
        static public Card GetHostBattleCard(string name = null)
        {
            Scene scene = Scene.Get();
            if (scene != null)
            {
                CardZone battleZone = scene.GetLocalFighter().m_BattleZone;
                for (int i = 0; i < (int)CardZone.MAX_SLOT_COUNT; i++)
                {
                    Card card = battleZone.m_CardModels[i];
                    if (card != null && battleZone.IsInEnteredCardModel(card))
                    {
                        if (name != null && name != "")
                        {
                            if (card.GetCardData().GetName() == name)
                            {
                                return card;
                            }
                        }
                        else {
                            return card;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks through the weapons of each entered creature card in the fighter's battle zone for
        /// one whose serial id is sid. Cards for which ToCreatureCard returns null are skipped.
        /// Returns null for a null fighter or when nothing matches.
        /// </summary>
        static public Card GetEquipCardById(int sid, Fighter fighter)
        {
            if (fighter != null)
            {
                CardZone zone = fighter.m_BattleZone;
                for (int i = 0; i <= (int)CardZone.MAX_SLOT_COUNT; ++i)
                {
                    Card card = zone.m_CardModels[i];
                    if (card != null && zone.IsInEnteredCardModel(card))
                    {
                        CreatureCard cc = card.ToCreatureCard();
                        if (cc != null)
                        {
                            for (int j = 0; j < cc.GetMaxWeaponCount(); j++)
                            {
                                Card weapon = cc.m_Weapons[j];
                                if (weapon != null && weapon.m_SerialId == sid)
                                {
                                    return weapon;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the entered battle-zone card of the given fighter whose serial id equals sid, or
        /// null.
        /// </summary>
        static public Card GetBattleCardById(int sid, Fighter fighter)
        {
            if (fighter != null)
            {
                CardZone zone = fighter.m_BattleZone;
                for (int i = 0; i <= (int)CardZone.MAX_SLOT_COUNT; ++i)
                {
                    Card card = zone.m_CardModels[i];
                    if (card != null && zone.IsInEnteredCardModel(card))
                    {
                        if (sid == card.m_SerialId)
                        {
                            return card;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first hand card in m_EnteredCardModels order whose card data id equals
        /// cardId. Update uses it to tell whether a guided card is still in hand.
        /// </summary>
        static public Card GetHostHandCardByCardId(int cardId)
        {
            Scene scene = Scene.Get();
            if (scene != null)
            {
                CardZone zone = scene.GetLocalFighter().m_HandZone;
                foreach(Card card in zone.m_EnteredCardModels)
                {
                    if (card != null && card.GetCardData().GetId() == cardId)
                    {
                        return card;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Same match as GetHostHandCardByCardId, searched from the end of the list. With two
        /// copies of one card id in hand, it returns the later entry and not the first.
        /// </summary>
        static public Card GetHostHandCardByCardIdRight(int cardId)
        {
            Scene scene = Scene.Get();
            if (scene != null) {
                CardZone zone = scene.GetLocalFighter().m_HandZone;
                for (int i = zone.m_EnteredCardModels.Count - 1; i >= 0; i--) {
                    Card card = zone.m_EnteredCardModels[i];
                    if (card != null && card.GetCardData().GetId() == cardId) {
                        return card;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Matches by serial id, which tells apart copies that share a card id. Update uses it to
        /// find the card that the tip form follows.
        /// </summary>
        static public Card GetHostHandCardBySerialId(int sid) {
            Scene scene = Scene.Get();
            if (scene != null)
            {
                CardZone zone = scene.GetLocalFighter().m_HandZone;
                foreach (Card card in zone.m_EnteredCardModels)
                {
                    if (card != null && card.GetCardData() != null && card.m_SerialId == sid)
                    {
                        return card;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the first hand card whose level value is at most the local fighter's mana. With
        /// 3 mana, a level-3 card qualifies and a level-4 card does not. Returns null when nothing
        /// is affordable.
        /// </summary>
        static public Card GetCouldUseCard() {
            Scene scene = Scene.Get();
            if (scene != null) {
                CardZone zone = scene.GetLocalFighter().m_HandZone;
                foreach (Card card in zone.m_EnteredCardModels) {
                    if (card != null && card.GetCardData() != null) {
                        if (card.GetCardData().GetLevel().m_Value <= Scene.Get().GetLocalFighter().m_Mana) {
                            return card;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Without a name, it returns the first hand card, or the first one that is not exitCard
        /// when exitCard is given. With a name, it returns the first card whose data name matches,
        /// and exitCard is ignored.
        /// </summary>
        static public Card GetHostHandCard(string name = null,Card exitCard = null)
        {
            Scene scene = Scene.Get();
            if (scene != null)
            {
                CardZone zone = scene.GetLocalFighter().m_HandZone;
                foreach (Card card in zone.m_EnteredCardModels)
                {
                    if (card != null && card.GetCardData() != null)
                    {
                        if (name == null || name == "")
                        {
                            if (exitCard != null) {
                                if (exitCard != card) {
                                    return card;
                                }
                            }
                            else {
                                return card;
                            }
                        }
                        else
                        {
                            if (card.GetCardData().GetName() == name)
                            {
                                return card;
                            }
                        }
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Clears tips and overlays first, then calls OnFinished on the current guide and drops it
        /// from the queue. The next Update therefore activates the following queued guide.
        /// </summary>
        public void FinishBattleGuide()
        {

            ClearGuideObjects();
            CloseMaskHighLight();

            if (m_CurGuide != null)
            {
                // The type is saved before m_CurGuide is cleared, because the talk check below
                // still needs it.
                EGuideType nType = m_CurGuide.m_Type;
                LogUtil.Log("<------------ 结束Battle引导  " + m_CurGuide.m_Type);
                m_CurGuide.OnFinished();

                // The guide is removed from the list as well as unset. Update promotes
                // m_Guides[0], so a guide left in the list would be started again.
                m_Guides.Remove(m_CurGuide);
                m_CurGuide = null;
                // Talk guides switch the hand card tips off again when they end, as they did when
                // they started.
                if(nType == EGuideType.ShowBeginTalk || nType == EGuideType.ShowTalks)
                {
                    if (Scene.Get() != null)
                    {
                        CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone, false);
                    }
                }
            }
        }

        /// <summary>
        /// Destroys the first active child of GuideRoot named after the card's serial id. A card
        /// with m_SerialId 57 removes the child named 57. Only the first match goes, and inactive
        /// children are skipped.
        /// </summary>
        public void UpdateChooseCard(Card card) {
            for (int i = 0; i < GuideMgr.s_GuideRoot.childCount; i++) {
                Transform trn = GuideMgr.s_GuideRoot.GetChild(i);
                if (trn != null && trn.gameObject.activeInHierarchy) {
                    if (trn.name == ("" + card.m_SerialId)) {
                        GameObject.Destroy(trn.gameObject);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing outside a battle Scene, so the guide state is left as it was.
        /// </summary>
        public void FinishGuide() {

            if (Scene.Get() != null) {
                FinishBattleGuide();
            }
        }
        /// <summary>
        /// A type already in the queue is not added again; this includes the current guide, which
        /// stays listed while it runs. In that case bhv is completed at once, so the behaviour
        /// still reports completion. When GuideBase.Create returns null, nothing is queued and bhv
        /// is not completed.
        /// </summary>
        public void PushGuide(EGuideType type, SceneBehaviour bhv ,GuideBoundleData data)
        {
            for (int i = 0; i < m_Guides.Count; i++) {
                if (m_Guides[i].m_Type == type) {
                    if (bhv != null) {
                        bhv.OnCompleted();
                    }
                    return;
                }
            }

            GuideBase guide = GuideBase.Create(type, bhv);
            if (guide != null)
            {
                m_Guides.Add(guide);
                // The data is set right after the Add, before any Update reads m_Data.
                guide.m_Data = data;
            }
        }
        public void Awake() {
            
        }
        public void Start() {
            
        }
        /// <summary>
        /// Does nothing without a Scene. With no current guide, it promotes m_Guides[0]. Otherwise
        /// it advances the timer, lets the guide update, applies the completion rule for the
        /// guide's type, and then ends guides when priority or scene state changes.
        /// </summary>
        public void Update()
        {
            if (Scene.Get() != null)
            {
               
                if (m_CurGuide != null)
                {
                    m_ChangeTime += Time.deltaTime;
                    // OnUpdate may finish the guide and null m_CurGuide, which is why the guide is
                    // checked again below.
                    m_CurGuide.OnUpdate();

                    if (m_CurGuide != null)
                    {
                        if (m_CurGuide.m_Type == EGuideType.UseHandCard || m_CurGuide.m_Type == EGuideType.UseHandCardTip || m_CurGuide.m_Type == EGuideType.HelpTipUse)
                        {
                            // Hand-card guides normally end once the guided card id is no longer
                            // in the local hand.
                            if (GetHostHandCardByCardId(m_CurGuide.m_Data.m_CardId) == null)
                            {

                                // A UseHandCard guide is kept running even though the card has
                                // left the hand in two cases: it has a slot plus a self or
                                // opponent target, or it has a dead card serial id. For example,
                                // m_Slot 2 with m_OppCardSid 14 gives isOK false. The same test
                                // recurs further down and in IsNoAddTime.
                                bool isOK = true;
                                if (m_CurGuide.m_Type == EGuideType.UseHandCard) {
                                    if (m_CurGuide.m_Data.m_Slot > 0) {
                                        if (m_CurGuide.m_Data.m_SelfCardSid > 0 || m_CurGuide.m_Data.m_OppCardSid > 0) {
                                            isOK = false;
                                        }
                                    }
                                    if (m_CurGuide.m_Data.m_DeadSid > 0) {
                                        isOK = false;
                                    }
                                }

                                if (isOK) 
                                {
                                     
                                    if (m_CurGuide != null && m_CurGuide.m_SceneBhv != null)
                                    {
                                        m_CurGuide.m_SceneBhv.OnCompleted();
                                    }
                                    GuideMgr.GetInstance().FinishGuide();
                                }
                            }
                            else
                            {
                                if (Scene.Get() != null) 
                                {
                                    bool isOK = true;
                                    if (m_CurGuide.m_Type == EGuideType.UseHandCard) {
                                        if (m_CurGuide.m_Data.m_Slot > 0) {
                                            if (m_CurGuide.m_Data.m_SelfCardSid > 0 || m_CurGuide.m_Data.m_OppCardSid > 0) {
                                                isOK = false;
                                            }
                                        }
                                        if (m_CurGuide.m_Data.m_DeadSid > 0) {
                                            isOK = false;
                                        }
                                    }
                                    // Ends the guide when the fighter can no longer pay for the
                                    // card; 2 mana against a level-3 card ends it. The hand lookup
                                    // cannot be null here, because this branch runs only while the
                                    // card is still in hand.
                                    if (isOK && Scene.Get().GetLocalFighter().m_Mana < GetHostHandCardByCardId(m_CurGuide.m_Data.m_CardId).GetCardData().GetLevel().m_Value)
                                    {
                                        if (m_CurGuide != null && m_CurGuide.m_SceneBhv != null)
                                        {
                                            m_CurGuide.m_SceneBhv.OnCompleted();
                                        }
                                        GuideMgr.GetInstance().FinishGuide();
                                        
                                        // Returning here skips the priority and scene-state checks
                                        // below for this frame.
                                        return;
                                    }
                                }
                                // Every two seconds, unless a drag is in progress, the tip form is
                                // moved to the screen point of the hand card with m_CardSid.
                                // m_CardSid is a serial id, unlike the m_CardId used for the
                                // presence check.
                                if (m_ChangeTime > 2)
                                {
                                    m_ChangeTime = 0;
                                    if (m_CurGuide.m_ShowTipForm != null && !OperatorMgr.Get().IsInDragState())
                                    {
                                        Card card = GuideMgr.GetHostHandCardBySerialId(m_CurGuide.m_Data.m_CardSid);
                                        Vector3 pos = Camera.main.WorldToScreenPoint(card.GetTransform().position);
                                        m_CurGuide.m_ShowTipForm.transform.position = new Vector3(pos.x, pos.y, 0);
                                    }
                                }
                            }
                        }
                        else if (m_CurGuide.m_Type == EGuideType.OperateMana || m_CurGuide.m_Type == EGuideType.OperateManaTip || m_CurGuide.m_Type == EGuideType.HelpTipMana)
                        {
                            
                            // Mana guides end when the guided card has left the hand or when the
                            // local fighter's m_HasPutToMana is set.
                            if (GetHostHandCardByCardId(m_CurGuide.m_Data.m_CardId) == null || Scene.Get().GetLocalFighter().m_HasPutToMana)
                            {
                                if (m_CurGuide != null && m_CurGuide.m_SceneBhv != null)
                                {
                                    m_CurGuide.m_SceneBhv.OnCompleted();
                                }
                                GuideMgr.GetInstance().FinishGuide();
                            }
                            else
                            {
                                if (m_ChangeTime > 2)
                                {
                                    m_ChangeTime = 0;
                                    if (m_CurGuide.m_ShowTipForm != null && !OperatorMgr.Get().IsInDragState())
                                    {
                                        Card card = GuideMgr.GetHostHandCardBySerialId(m_CurGuide.m_Data.m_CardSid);
                                        Vector3 pos = Camera.main.WorldToScreenPoint(card.GetTransform().position);
                                        m_CurGuide.m_ShowTipForm.transform.position = new Vector3(pos.x, pos.y, 0);
                                    }
                                }
                            }
                        }
                        else if (m_CurGuide.m_Type == EGuideType.FinishTurn)
                        {
                            // Inside a game scene, a FinishTurn guide waits for m_ClickEndFlag.
                            // Without a game scene, it ends at once.
                            if (Scene.Get() != null && Scene.Get().m_GameScene != null)
                            {
                                if (m_ClickEndFlag == true)
                                {
                                    if (m_CurGuide != null && m_CurGuide.m_SceneBhv != null)
                                    {
                                        m_CurGuide.m_SceneBhv.OnCompleted();
                                    }
                                    GuideMgr.GetInstance().FinishGuide();
                                }
                            }
                            else
                            {
                                if (m_CurGuide != null && m_CurGuide.m_SceneBhv != null)
                                {
                                    m_CurGuide.m_SceneBhv.OnCompleted();
                                }
                                GuideMgr.GetInstance().FinishGuide();
                            }
                        }
                        // When the local fighter does not hold priority, every guide ends except
                        // the talk, win and NPC talk types. The UseHandCard exception above still
                        // applies.
                        if (Scene.Get().m_PriorityFighterIndex != Scene.Get().GetLocalFighter().m_FighterIndex)
                        {
                            if (m_CurGuide != null
                                 && m_CurGuide.m_Type != EGuideType.ShowBeginTalk
                                 && m_CurGuide.m_Type != EGuideType.ShowTalks
                                 && m_CurGuide.m_Type != EGuideType.WinGame
                                 && m_CurGuide.m_Type != EGuideType.ShowTalk_NPC)
                            {
                                bool isOK = true;
                                if (m_CurGuide.m_Type == EGuideType.UseHandCard) {
                                    if (m_CurGuide.m_Data.m_Slot > 0) {
                                        if (m_CurGuide.m_Data.m_SelfCardSid > 0 || m_CurGuide.m_Data.m_OppCardSid > 0) {
                                            isOK = false;
                                        }
                                    }
                                    if (m_CurGuide.m_Data.m_DeadSid > 0) {
                                        isOK = false;
                                    }
                                }
                                if (isOK) {
                                    if (m_CurGuide.m_SceneBhv != null) {
                                        m_CurGuide.m_SceneBhv.OnCompleted();
                                    }
                                    GuideMgr.GetInstance().FinishGuide();
                                    return;
                                }
                            }
                        }
                        else if (Scene.Get().m_SceneState != ESceneState.Action && m_CurGuide != null
                                    && m_CurGuide.m_Type != EGuideType.ShowBeginTalk
                                     && m_CurGuide.m_Type != EGuideType.ShowTalks
                                     && m_CurGuide.m_Type != EGuideType.WinGame
                                      && m_CurGuide.m_Type != EGuideType.ShowTalk_NPC) {
                            if (m_CurGuide.m_SceneBhv != null) {
                                m_CurGuide.m_SceneBhv.OnCompleted();
                            }
                            GuideMgr.GetInstance().FinishGuide();
                            return;
                        }
                    }
                }
                else
                {
                    if (m_Guides.Count > 0)
                    {
                        // The guide stays in m_Guides while it runs. Only FinishBattleGuide
                        // removes it.
                        m_CurGuide = m_Guides[0];
                        m_CurGuide.OnActive();
                        LogUtil.Log("------------> 开启引导  " + m_CurGuide.m_Type);
                        // Talk guides switch off the hand card tips while the talk plays.
                        if (m_CurGuide.m_Type == EGuideType.ShowTalks
                            || m_CurGuide.m_Type == EGuideType.ShowBeginTalk)
                        {
                            CardOperationTip.SetCardsTipInHand(Scene.Get().GetLocalFighter().m_HandZone, false);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends the current guide and empties the local player's guide list. Other entries already
        /// in m_Guides are left queued.
        /// </summary>
        public void ClearBattleZoneGuide()
        {
            FinishBattleGuide();

            if (Player.m_LocalPlayer != null)
            {
                Player.m_LocalPlayer.m_Guide.m_GuideList.Clear();
            }
        }
        /// <summary>
        /// With a target, it highlights the target through the rect overload with type 1 and the
        /// talk box shown. Without one, it only plays the talk sound and sets the talk text. In
        /// both cases the talk box's tempBtn then becomes the click target, carrying parm.
        /// </summary>
        public void ActiveMaskRectHighLight(Transform trans = null, OnClickHandlerParameter evt = null, object parm = null, string talk = "")
        {
            HidenIdleGuideFinger();
            CardTouchEvent2.ClearClickData();
            GuideMgr.s_GuideAction.gameObject.SetActive(false);

            if (trans != null)
            {
                ActiveMaskRectHighLight(trans, 1, null, null, talk, true);
            }
            else
            {
                PlayBattleGuideSound(talk);
                GuideMgr.s_GuideTalk.FindChild("box/Talk").GetComponent<Text>().text = Util.GetString(talk);
            }

            // SetTempBtn(true) hides the mask. When there is a target, the block at the end turns
            // the mask back on and hides its finger and the talk backdrop, leaving the target
            // visible.
            SetTempBtn(true);
            Transform realBtn = GuideMgr.s_GuideTalk.FindChild("tempBtn");
            var dataComponent = realBtn.gameObject.GetComponent<DataComponent>();
            // parm is stored on tempBtn through a DataComponent, reusing an existing one. The else
            // belongs to the inner test, so nothing is stored when parm is null.
            if (parm != null) 
                if (dataComponent == null)
                    realBtn.gameObject.AddComponent<DataComponent>().SetObject(parm);
                else
                    dataComponent.SetObject(parm);

            // The listener is first set with a null handler, and evt is attached only after a
            // one-second delay.
            UiUtil.BtnAddOnClickListenerParameter(realBtn.gameObject, null, true, true);
            Util.DelayCall(1f, GuideMgr.s_GuideTalk.parent.gameObject, delegate() {
                UiUtil.BtnAddOnClickListenerParameter(realBtn.gameObject, evt, true, true);
            }); 
            if (trans != null)
            {
                GuideMgr.s_GuideMask.gameObject.SetActive(true);
                GuideMgr.s_GuideMask.Find("finger").gameObject.SetActive(false);
                GuideMgr.s_GuideTalk.Find("black").gameObject.SetActive(false);
            }
        }
        public void SetActiveTalk(bool flag)
        {
        }
        /// <summary>
        /// Switches between two click modes. True shows the talk box with tempBtn and backdrop and
        /// hides the mask, its btn and its finger. False does the reverse, and
        /// StartActiveMaskHighLight then sets the talk box itself from its flag.
        /// </summary>
        public void SetTempBtn(bool flag)
        {
            GuideMgr.s_GuideMask.gameObject.SetActive(!flag);
            GuideMgr.s_GuideMask.Find("btn").gameObject.SetActive(!flag);
            GuideMgr.s_GuideMask.Find("finger").gameObject.SetActive(!flag);
            GuideMgr.s_GuideTalk.gameObject.SetActive(flag);
            GuideMgr.s_GuideTalk.Find("tempBtn").gameObject.SetActive(flag);
            GuideMgr.s_GuideTalk.Find("black").gameObject.SetActive(flag);
        }
        /// <summary>
        /// Closes every mask and talk overlay first, so the action overlay is shown alone.
        /// </summary>
        public void ActiveMaskAction()
        {
            GetInstance().CloseMaskHighLight();
            GuideMgr.s_GuideAction.gameObject.SetActive(true);
        }
        /// <summary>
        /// Single-target entry point. It passes false so the mask uses one highlight.
        /// </summary>
        public void ActiveMaskRectHighLight(Transform trans, int type = 0, OnClickHandlerParameter evt = null, object parm = null, string talk = "", bool flag = false, bool roateFlag = false)
        {

            StartActiveMaskHighLight(false, trans, type, evt, parm, talk, flag, roateFlag); 
         
        }
        /// <summary>
        /// True shows the bare mask with no btn, finger, talk box or action overlay. False hides
        /// only the mask.
        /// </summary>
        public void ActiveMaskRect(bool isShow = true) {
            if (isShow) {
                HidenIdleGuideFinger();
                GuideMgr.s_GuideAction.gameObject.SetActive(false);
                GuideMgr.s_GuideTalk.gameObject.SetActive(false);
                GuideMgr.s_GuideMask.gameObject.SetActive(true);
                GuideMgr.s_GuideMask.Find("btn").gameObject.SetActive(false);
                GuideMgr.s_GuideMask.Find("finger").gameObject.SetActive(false);
            }
            else {
                GuideMgr.s_GuideMask.gameObject.SetActive(false);
            }

        }
        /// <summary>
        /// Puts the mask's btn over a RectTransform target, sizes it, binds evt and parm to it, and
        /// animates the finger beside it. When trans is not a RectTransform, only the overlays are
        /// hidden and the talk box is set from flag.
        /// </summary>
        void StartActiveMaskHighLight(bool isTwo,Transform trans, int type = 0, OnClickHandlerParameter evt = null, object parm = null, string talk = "", bool flag = false, bool roateFlag = false)
        {
            HidenIdleGuideFinger();
            GuideMgr.s_GuideAction.gameObject.SetActive(false);
            SetTempBtn(false);
            GuideMgr.s_GuideTalk.gameObject.SetActive(flag);
            var rect = trans as RectTransform;
            if (rect != null)
            {
                var mask = GuideMgr.s_GuideMask.GetComponent<GuideMask>();
                // ActiveMaskHighLight2 passes true here because it adds a second highlight
                // afterwards.
                mask.Use2HighLights(isTwo);

                var localPos = rect.position;
                var localLocal = rect.localPosition;
                var localCamera = MainMonoBehaviour.s_MainCamera.GetComponent<Camera>();
                // The viewport position is mapped onto the mask parent's size with the origin at
                // its centre. On a 1280 by 720 parent, viewport (0.75, 0.5) gives (320, 0). The
                // screen point computed first keeps only its zeroed z.
                var vPos = localCamera.WorldToViewportPoint(rect.position);
                var uiPos = localCamera.WorldToScreenPoint(rect.position);
                uiPos.z = 0;

                var cs = GuideMgr.s_GuideMask.parent.GetComponent<RectTransform>().sizeDelta;
                uiPos.x = (cs.x * vPos.x) - cs.x / 2.0f;
                uiPos.y = (cs.y * vPos.y) - cs.y / 2.0f;

                GuideMgr.s_GuideMask.gameObject.SetActive(true);
                Transform uiTrans = GuideMgr.s_GuideMask.FindChild("btn");

                uiTrans.localPosition = uiPos;
                // The finger's running tweens are paused before a new bob loop starts from the new
                // position.
                GuideMgr.s_GuideMask.FindChild("finger").DOPause();

                // With roateFlag, the finger sits half the target's height below its centre,
                // flipped 180 degrees on x, and bobs 30 units down and back. Otherwise it sits
                // above and bobs up. For a target 100 high, the offset is 50.
                if (roateFlag)
                {
                    GuideMgr.s_GuideMask.FindChild("finger").localPosition = uiPos + new Vector3(0, -rect.sizeDelta.y / 2.0f * 1.0f, 0);
                    GuideMgr.s_GuideMask.FindChild("finger").eulerAngles = new Vector3(180, 0, 0);
                    GuideMgr.s_GuideMask.FindChild("finger").DOLocalMoveY(-30, 0.7f).SetRelative().SetLoops(-1, LoopType.Yoyo);
                }
                else
                {
                    GuideMgr.s_GuideMask.FindChild("finger").localPosition = uiPos + new Vector3(0, rect.sizeDelta.y / 2.0f * 1.0f, 0);
                    GuideMgr.s_GuideMask.FindChild("finger").eulerAngles = new Vector3(0, 0, 0);
                    GuideMgr.s_GuideMask.FindChild("finger").DOLocalMoveY(30, 0.7f).SetRelative().SetLoops(-1, LoopType.Yoyo);
                }
                
                LogUtil.Log(" View Pos " + vPos + "Ui Local Pos " + uiTrans.localPosition);
                UiUtil.SetText(uiTrans, "Text", "");
                (uiTrans as RectTransform).sizeDelta = rect.sizeDelta * 1.2f * 1.2f;
                if (parm != null)
                {
                    if (uiTrans.gameObject.GetComponent<DataComponent>() == null)
                        uiTrans.gameObject.AddComponent<DataComponent>().SetObject(parm);
                    else
                        uiTrans.gameObject.GetComponent<DataComponent>().SetObject(parm);
                }

                GuideMgr.s_GuideTalk.FindChild("box/Talk").GetComponent<Text>().text = Util.GetString(talk);
                PlayBattleGuideSound(talk);
                
                // evt is bound immediately, unlike the delayed tempBtn binding in the talk-only
                // overload.
                UiUtil.BtnAddOnClickListenerParameter(uiTrans.gameObject, evt, true, true);
                // The mask receives the btn position as its offset, together with the highlight
                // type.
                mask.m_OffsetPos = uiTrans.localPosition;
                mask.ActiveMask(type);
            }
        }

        //mask也支持的play window侧面的教学!!
        public void ActiveMaskHighLight2(Transform[] transes, int[] types, OnClickHandlerParameter evt = null, object parm = null, string talk = "",bool flag = false, bool roateFlag = false)
        {
            // Highlights transes[0] with types[0] through the shared path. It then maps transes[1]
            // the same way and hands it to ActiveMask2 at 1.5 times its size. Both arrays need at
            // least two entries.
            this.StartActiveMaskHighLight(true, transes[0], types[0],evt, parm, talk , flag, roateFlag);

            GuideMgr.s_GuideAction.gameObject.SetActive(false);
            var rect = transes[1] as RectTransform;
            if (rect != null)
            {
                var localCamera = MainMonoBehaviour.s_MainCamera.GetComponent<Camera>();
                var vPos = localCamera.WorldToViewportPoint(rect.position);
                var uiPos = localCamera.WorldToScreenPoint(rect.position);
                uiPos.z = 0;

                var cs = GuideMgr.s_GuideMask.parent.GetComponent<RectTransform>().sizeDelta;
                uiPos.x = (cs.x * vPos.x) - cs.x / 2.0f;
                uiPos.y = (cs.y * vPos.y) - cs.y / 2.0f;
                GuideMgr.s_GuideMask.gameObject.SetActive(true);
                GuideMgr.s_GuideMask.GetComponent<GuideMask>().ActiveMask2(types[1], uiPos, rect.sizeDelta*1.5f);
            }
        }


        /// <summary>
        /// Unlike the rect path, the btn goes to a fixed local position at the given size, and cpos
        /// is used only as the mask offset. The talk text goes to the mask's own Talk child, and no
        /// sound is played.
        /// </summary>
        public void ActiveMaskHighLightPos(Vector3 cpos, Vector2 size, int type = 0, OnClickHandlerParameter evt = null, object parm = null, string talk = "")
        {
            GuideMgr.s_GuideAction.gameObject.SetActive(false);

            GuideMgr.s_GuideMask.gameObject.SetActive(true);
            Transform uiTrans = GuideMgr.s_GuideMask.FindChild("btn");
            UiUtil.SetText(uiTrans, "Text", "");
            uiTrans.localPosition = new Vector3(148f, -306f, 0f);
            (uiTrans as RectTransform).sizeDelta = size;
            if (parm != null)
            {
                if (uiTrans.gameObject.GetComponent<DataComponent>() == null)
                    uiTrans.gameObject.AddComponent<DataComponent>().SetObject(parm);
                else
                    uiTrans.gameObject.GetComponent<DataComponent>().SetObject(parm);
            }
            GuideMgr.s_GuideMask.FindChild("Talk").GetComponent<Text>().text = Util.GetString(talk);
            UiUtil.BtnAddOnClickListenerParameter(uiTrans.gameObject, evt, true, true);
            GuideMask guideMask = GuideMgr.s_GuideMask.GetComponent<GuideMask>();
            guideMask.m_OffsetPos = cpos;
            guideMask.ActiveMask(type);
        }
        /// <summary>
        /// Hides the talk box, mask, action overlay and idle finger, leaving no guide overlay on
        /// screen.
        /// </summary>
        public void CloseMaskHighLight()
        {
            GuideMgr.s_GuideTalk.gameObject.SetActive(false);
            GuideMgr.s_GuideMask.gameObject.SetActive(false);
            GuideMgr.s_GuideAction.gameObject.SetActive(false);
            this.ActiveMaskRect(false);
            HidenIdleGuideFinger();
        }
        /// <summary>
        /// Like the other event methods below, it forwards the player action to the current guide
        /// and does nothing between guides.
        /// </summary>
        public void OnOperatorReleaseCard(Card cd)
        {
            if (m_CurGuide != null)
            {
                m_CurGuide.OnOperatorReleaseCard(cd);
            }
        }
        public void OnOperatorDragCard(Card cd)
        {
            if (m_CurGuide != null)
            {
                m_CurGuide.OnOperatorDragCard(cd);
            }
        }

        public void OnUseCardResult(Card cd, bool isOk)
        {

            if (m_CurGuide != null)
            {
                m_CurGuide.OnUseCardResult(cd, isOk);
            }

        }
        public void OnPutHandCardToManaResult(Card card, bool isOk)
        {

            if (m_CurGuide != null)
            {
                m_CurGuide.OnPutHandCardToManaResult(card, isOk);
            }
        }

        public void OnClickAwardCard()
        {

            if (m_CurGuide != null)
            {
                m_CurGuide.OnClickAwardCard();
            }

        }
        /// <summary>
        /// Returns true between guides. While a guide runs, the guide's own answer is returned.
        /// </summary>
        public bool OnClickedEndTurn()
        {

            if (m_CurGuide != null) {
                return m_CurGuide.OnClickedEndTurn();
            }

            return true;
        }
        /// <summary>
        /// Returns true between guides, otherwise the current guide's answer.
        /// </summary>
        public bool OnClickedEndGraveyard()
        {

            if (m_CurGuide != null) {
                return m_CurGuide.OnClickedEndGraveyard();
            }

            return true;
        }
        public void OnUseSkillResult()
        {

            if (m_CurGuide != null)
            {
                m_CurGuide.OnUseSkillResult();
            }

        }
        /// <summary>
        /// Hides the talk box and destroys every child of GuideRoot. It also destroys MainCanvas
        /// children whose name contains NTipGuide, such as the NTipGuideStackCardTip that
        /// ShowStackCard moves there.
        /// </summary>
        public void ClearGuideObjects()
        {
            GuideMgr.s_GuideTalk.gameObject.SetActive(false);
            Util.SafeDestroyObjectChildren(GuideMgr.s_GuideRoot);
            GameObject cs = GameObject.Find("MainCanvas");
            if (cs != null) {
                for (int i = 0; i < cs.transform.childCount; i++) {
                    Transform t = cs.transform.GetChild(i);
                    if (t.name.Contains("NTipGuide")) {
                        Util.SafeDestroyObject(t.gameObject);
                    }
                }
            }
            
        }

        /// <summary>
        /// index must be below GuideRoot.childCount, because GetChild throws for an index out of
        /// range.
        /// </summary>
        public void ClearGuideObjectsByIndex(int index)
        {

            Transform t = GuideMgr.s_GuideRoot.GetChild(index);
            if (t != null)
            {
                Util.SafeDestroyObject(t.gameObject);
            }

        }

        /// <summary>
        /// Shows or hides the GuideRoot tips without destroying them.
        /// </summary>
        public void SetGuideObjectsActive(bool flag)
        {
            for (int i = 0; i < GuideMgr.s_GuideRoot.childCount; i++)
            {
                Transform t = GuideMgr.s_GuideRoot.GetChild(i);
                if (t != null)
                {
                    t.gameObject.SetActive(flag);
                }
            }
        }
        /// <summary>
        /// Places the tip under CommonRoot with no offset and an empty tips string, and keeps it
        /// until destroyed.
        /// </summary>
        public GameObject ShowCommonTip(Transform trans3d, string sampleName, float lifeTime = -1)
        {
            return CommonTip(s_CommonRoot, trans3d, sampleName, new Vector3(0, 0, 0), "", lifeTime);
        }
        /// <summary>
        /// Allows one tip per sample and target. Its name is Tip plus sampleName plus the target's
        /// name, so sample Arrow on object Hero gives TipArrowHero. A repeat call finds that name
        /// under root and returns null instead of a duplicate. A null target, null root or unknown
        /// sample also returns null.
        /// </summary>
        public GameObject CommonTip(Transform root, Transform trans3d, string sampleName, Vector3 offset, string tips = null, float lifeTime = -1)  
        {

            //显示位置要转换
            Transform trans = trans3d;
            Transform root2 = root;
            if (trans != null && root2!=null)
            {
                string tempName = "Tip" + sampleName + trans3d.gameObject.name;
                if (root2.FindChild(tempName) == null)
                {
                    // The offset is added in world space before projecting, so it shifts the
                    // anchor point and not the screen position.
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(trans.position + offset);
                    var sampleTr = GuideMgr.s_GuideSample.FindChild(sampleName);
                    if (sampleTr != null)
                    {
                        GameObject tipGo = GameObject.Instantiate(sampleTr.gameObject);
                        tipGo.SetActive(true);

                        // The localized text goes into each of Text, temp/Text and box/Text that
                        // the sample has. A null tips leaves the sample's text unchanged.
                        if (tips != null)
                        {
                            if (tipGo.transform.FindChild("Text") != null)
                            {
                                tipGo.transform.FindChild("Text").gameObject.GetComponent<Text>().text = Util.GetString(tips);
                            }
                        }
                        if (tips != null)
                        {
                            if (tipGo.transform.FindChild("temp/Text") != null)
                            {
                                tipGo.transform.FindChild("temp/Text").gameObject.GetComponent<Text>().text = Util.GetString(tips);
                            }
                        }
                        
                        if (tips != null)
                        {
                            if (tipGo.transform.FindChild("box/Text") != null)
                            {
                                tipGo.transform.FindChild("box/Text").gameObject.GetComponent<Text>().text = Util.GetString(tips);
                            }
                        }
                       

                        tipGo.name = tempName;

                        // Parented without keeping world values, then placed at the target's
                        // screen x and y with z 0 and scale reset to 1.
                        tipGo.transform.SetParent(root, false);

                        LogUtil.Log("  SSSSSSSShowTips Card Screen Pos " + screenPos.x + "  " + screenPos.y + " " + screenPos.z);
                        tipGo.transform.position = new Vector3(screenPos.x, screenPos.y, 0);
                        tipGo.transform.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);


                        if (tips != null)
                        {
                            PlayBattleGuideSound(tips);
                        }

                        // With a positive lifeTime the tip is destroyed after that many seconds.
                        // The default -1 keeps it until ClearGuideObjects or a similar call
                        // removes it.
                        if (lifeTime > 0)
                        {
                            Util.DelayCall(lifeTime, null, delegate() {
                                GameObject.DestroyObject(tipGo);
                            }); 
                        }
                        return tipGo;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Localizes tips and plays its sound here, then passes the localized text on to CommonTip
        /// under GuideRoot. A null tips passes an empty string, and no sound plays.
        /// </summary>
        public GameObject ShowMsgTipOnTransPos(Transform trans3d, string sampleName, Vector3 offset = default(Vector3), string tips = null, float lifeTime = -1)
        {
            string tipStr = "";
            if (tips != null)
            {
                tipStr = Util.GetString(tips);
                PlayBattleGuideSound(tips);
            }
           return ShowMsgTipOnTransPosCt(trans3d, sampleName, offset, tipStr, lifeTime);
        }
        public GameObject ShowMsgTipOnTransPosCt(Transform trans3d, string sampleName, Vector3 offset, string tips = null, float lifeTime = -1)
        {
            return CommonTip(GuideMgr.s_GuideRoot, trans3d, sampleName, offset, tips, lifeTime);
        }
        /// <summary>
        /// Named NTip plus sampleName, so sample GuideStackCardTip yields NTipGuideStackCardTip.
        /// Only one tip per sample can exist under GuideRoot. Returns null when one already does or
        /// the sample is missing.
        /// </summary>
        public GameObject ShowMsgTip(string sampleName, Vector3 offset = default(Vector3), string tips = null, float lifeTime = -1)
        {
            Transform root = GuideMgr.s_GuideRoot;
            string tempName = "NTip" + sampleName;
            if (root.FindChild(tempName) == null)
            {
                var sampleTr = GuideMgr.s_GuideSample.FindChild(sampleName);
                if (sampleTr != null)
                {
                    GameObject tipGo = GameObject.Instantiate(sampleTr.gameObject);
                    tipGo.SetActive(true);

                    // A null or empty tips skips both the sound and the text, leaving the sample's
                    // own text.
                    if (tips != null && tips != "")
                    {
                        PlayBattleGuideSound(tips);
                        tips = Util.GetString(tips);
                        if (tipGo.transform.FindChild("Text") != null)
                        {
                            tipGo.transform.FindChild("Text").gameObject.GetComponent<Text>().text = tips;
                        }
                        var temp = tipGo.transform.FindChild("GuideLevel/Text");
                        if (temp != null)
                        {
                            temp.gameObject.GetComponent<Text>().text = tips;
                        }
                        var temp2 = tipGo.transform.FindChild("temp/Text");
                        if (temp2 != null)
                        {
                            temp2.gameObject.GetComponent<Text>().text = tips;
                        }
                    }
                   

                    tipGo.name = tempName;
                    var temp3 = tipGo.GetComponent<RectTransform>();
                    // Parented while keeping world values, then moved to offset in root's local
                    // space with z forced to 0.
                    temp3.SetParent(root, true);

                    offset.z = 0;
                    temp3.localPosition = offset;
                    temp3.localScale = new Vector3(1, 1, 1);
                    if (lifeTime > 0)
                    {
                        Util.DelayCall(lifeTime, null, delegate() {
                            GameObject.DestroyObject(tipGo);
                        }); 
                    }
                   
                    return tipGo;
                }
            }
            return null;


        }
        /// <summary>
        /// True in the welcome scene while a MoveCard behaviour waits and no card has moved yet.
        /// Also true while the current guide is a talk, auto-mana, mana-add or card-type
        /// explanation guide.
        /// </summary>
        public bool IsNoActionGuide()
        {
            //取消按钮显示
            if (Scene.Get() != null && Scene.Get().m_SceneType == ESceneType.WelecomeScene && Scene.Get().m_BehaviourHandler.GetBehaviourByType(BhvArgType.MoveCard) != null && !Scene.Get().m_HasMoveCard)
            {
                return true;
            }
            if (m_CurGuide != null)
            {
                if (m_CurGuide.m_Type == EGuideType.ShowTalks || m_CurGuide.m_Type == EGuideType.AutoFullMana || m_CurGuide.m_Type == EGuideType.PlayerManaAdd || m_CurGuide.m_Type == EGuideType.TellUseCardType)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Builds the stack-card tip, renders card data 1504 into its temp/card slot, and moves the
        /// tip to MainCanvas. Its Button finishes the current guide and destroys the tip 0.1
        /// seconds later.
        /// </summary>
        public void ShowStackCard() {
            GameObject shuxingObj = GetInstance().ShowMsgTip("GuideStackCardTip", new Vector3(0f, 0f, 0f), "Guide_SeeStackCard");
            Transform grid = shuxingObj.transform.FindChild("temp/card");
            CardData temData = CardDataMgr.GetInstance().GetCardData(1504);
            if (temData != null) {
                Card card = new Card();
                card.m_CardData = temData;
                GameObject cardObject = CardRenderCreator.GetRenderInstance(card, grid);
                cardObject.transform.localPosition = new Vector3(0, 0, 0);
                cardObject.SetActive(true);
                CardRender cardRender = new CardRender(card, cardObject);
                cardRender.SetAllCardInfo();
            }
            // Once it is under MainCanvas, ClearGuideObjects no longer sees the tip as a GuideRoot
            // child and removes it by its NTipGuide name instead.
            shuxingObj.transform.SetParent(UnityEngine.GameObject.Find("MainCanvas").transform, false);
            Transform tra = shuxingObj.transform.Find("Button");
            if (tra != null)
            {
                var closeButton = tra.gameObject.GetComponent<Button>();
                UiUtil.BtnAddOnClickListener(tra.gameObject, delegate
                {
                    GetInstance().FinishGuide();
                    Util.DelayCall(0.1f, GameScene.GetTableRoot(), delegate () {
                        GameObject.DestroyObject(shuxingObj);
                    });
                }, true, true);
            }

        }
        /// <summary>
        /// Checks run in a fixed order and the first match decides. First comes a forced skill
        /// operation, then open chat, options, friends, help, settings or choose-table UI, then
        /// per-guide rules. Last come the talk box, the listed guides with an active summon card,
        /// and two MainCanvas tips. With no Scene or no current guide, only the forced-operation
        /// check runs.
        /// </summary>
        public bool IsNoAddTime()
        {
            // During a forced skill operation the answer is true, except for a UseHandCard guide
            // with a slot target or a dead card, which gives false.
            if (Scene.GetSetSkillArgs().IsForceOperate())
            {
                if (GetInstance().m_CurGuide != null && GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard) {
                    if (GetInstance().m_CurGuide.m_Data.m_Slot > 0) {
                        if (GetInstance().m_CurGuide.m_Data.m_SelfCardSid > 0 || GetInstance().m_CurGuide.m_Data.m_OppCardSid > 0) {
                            return false;
                        }
                    }
                    if (GetInstance().m_CurGuide.m_Data.m_DeadSid > 0) {
                        return false;
                    }
                }
                return true;
            }

            if (Scene.Get() != null && GetInstance().m_CurGuide != null)
            {
                // An open chat box counts unless the current guide is SeeChat itself.
                if (ChatBox.GetInstance().m_ActiveBox && GuideMgr.GetInstance().m_CurGuide.m_Type != EGuideType.SeeChat)
                {
                    return true;
                }

                var sceneOptionUi = UiMgr.GetInstance().GetUiByTag(EUiTag.SceneOption);

                if (sceneOptionUi != null)
                {
                    return true;
                }
                if (FriendsScene.GetInstance().ShowFriendUI())
                {
                    return true;
                }

                if (UiMgr.GetInstance().GetUiByTag(EUiTag.Help) != null)
                {
                    return true;
                }

                if (UiMgr.GetInstance().m_MainCanvas != null && UiMgr.GetInstance().m_MainCanvas.Find("SettingUi") != null)
                {
                    return true;
                }
                // An active choose table gives true, with two exceptions. A UseSkillSed guide with
                // a slot, a dead card and step 2 or later gives false, for example m_Slot 1,
                // m_DeadSid 9 and m_CurStep 3. A UseHandCard guide with a dead card at exactly
                // step 2 also gives false.
                if (SceneMgr.GetInstance().m_GameScene != null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable != null && SceneMgr.GetInstance().m_GameScene.m_ChooseTable.IsActived())
                {
                    if (GetInstance().m_CurGuide != null) {
                        if (GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillSed) {
                            if (GetInstance().m_CurGuide.m_Data.m_Slot > 0 && GetInstance().m_CurGuide.m_Data.m_DeadSid > 0 && GetInstance().m_CurGuide.m_CurStep >= 2) {
                                return false;
                            }
                        }
                        else if (GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard) {
                            if (GetInstance().m_CurGuide.m_Data.m_DeadSid > 0 && GetInstance().m_CurGuide.m_CurStep == 2) {
                                return false;
                            }
                        }
                    }
                    return true;
                }

                // Set when any child of s_TempSaveCardParent is active in the hierarchy. One
                // active child is enough, so the loop stops at the first.
                bool isActiveBackCard = false;
                for (int i = 0; i < MainMonoBehaviour.s_TempSaveCardParent.childCount; i++)
                {
                    var child = MainMonoBehaviour.s_TempSaveCardParent.GetChild(i);
                    if (child != null && child.gameObject.activeInHierarchy)
                    {
                        isActiveBackCard = true;
                        break;
                    }

                }
                if (GetInstance().m_CurGuide != null)
                {
                    EGuideType curType = GetInstance().m_CurGuide.m_Type;

                    // Graveyard and NPC skill guides give false even if the talk box is visible.
                    // Mana guides depend only on the active summon card and skip every later
                    // check.
                    if (curType == EGuideType.SeeGraveyard || curType == EGuideType.NpcSkill)
                    {
                        return false;
                    }
                    else if (curType == EGuideType.OperateMana
                        || curType == EGuideType.OperateManaFirst)
                    {
                        if (isActiveBackCard)
                            return true;
                        return false;
                    }
                }


                // A visible talk box gives true for every remaining guide type.
                if(s_GuideTalk!= null  &&  s_GuideTalk.gameObject.activeInHierarchy)
                {
                    return true;
                }
              

                if (GetInstance().m_CurGuide != null)
                {
                    EGuideType curType = GetInstance().m_CurGuide.m_Type;
                    // The listed guide types give true only while a summon card is active. Any
                    // other type falls through to the tip check.
                    if (isActiveBackCard)//召唤状态
                    {
                        if (curType == EGuideType.RecommendGuide
                            || curType == EGuideType.SeeCard
                            || curType == EGuideType.UseHandCard
                            || curType == EGuideType.UseSkill
                            || curType == EGuideType.PlayerSkill
                            || curType == EGuideType.GroupMagicCard
                            || curType == EGuideType.UseMagicCard
                           || curType == EGuideType.UseMagicCardSed
                            || curType == EGuideType.MagicCard
                            || curType == EGuideType.SeeNpcCard
                            || curType == EGuideType.GroupMagicCardSed
                            || curType == EGuideType.SeeMagicCard
                            || curType == EGuideType.FirstAttack
                            || curType == EGuideType.UseTwoCard
                            || curType == EGuideType.UseOneCard
                            || curType == EGuideType.ChangeSlotTip
                             || curType == EGuideType.HelpTipMana
                             || curType == EGuideType.SeeNpcEquip
                             || curType == EGuideType.UseHandCardTip
                             || curType == EGuideType.OperateManaTip
                             || curType == EGuideType.HelpTipUse
                            ) {
                            return true;
                        }
                    }
                }
                // Either of these two tips left on MainCanvas also gives true.
                if (GameObject.Find("MainCanvas/NTipGuideShuXing") != null || GameObject.Find("MainCanvas/NTipGuideSeeCardTip") != null) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the IdleGuide overlay at a RectTransform target, with either the bobbing finger
        /// or, when isShowFinger is false, the UI_kuang01 frame. It uses the same viewport mapping
        /// and finger placement as StartActiveMaskHighLight. A target that is not a RectTransform
        /// leaves the overlay unchanged.
        /// </summary>
        public void ShowIdleGuideFinger(Transform trans, bool roateFlag = false, bool isShowFinger = true) {
            var idleTr = GuideMgr.s_GuideCanvas.GetObject().transform.FindChild("IdleGuide");
            var rect = trans as RectTransform;
            if (rect != null)
            {
                var localCamera = MainMonoBehaviour.s_MainCamera.GetComponent<Camera>();
                var vPos = localCamera.WorldToViewportPoint(rect.position);
                var uiPos = localCamera.WorldToScreenPoint(rect.position);
                uiPos.z = 0;

                var cs = GuideMgr.s_GuideMask.parent.GetComponent<RectTransform>().sizeDelta;
                uiPos.x = (cs.x * vPos.x) - cs.x / 2.0f;
                uiPos.y = (cs.y * vPos.y) - cs.y / 2.0f;

                Canvas localCanvas = idleTr.parent.GetComponent<Canvas>();
                idleTr.gameObject.SetActive(true);

                idleTr.FindChild("finger").DOPause();
                if (roateFlag)
                {
                    idleTr.FindChild("finger").localPosition = uiPos + new Vector3(0, -rect.sizeDelta.y / 2.0f * 1.0f, 0);
                    idleTr.FindChild("finger").eulerAngles = new Vector3(180, 0, 0);
                    idleTr.FindChild("finger").DOLocalMoveY(-30, 0.7f).SetRelative().SetLoops(-1, LoopType.Yoyo);
                }
                else
                {
                    idleTr.FindChild("finger").localPosition = uiPos + new Vector3(0, rect.sizeDelta.y / 2.0f * 1.0f, 0);
                    idleTr.FindChild("finger").eulerAngles = new Vector3(0, 0, 0);
                    idleTr.FindChild("finger").DOLocalMoveY(30, 0.7f).SetRelative().SetLoops(-1, LoopType.Yoyo);
                }

                var highLightRoot = idleTr.FindChild("UI_kuang01");
                if (highLightRoot != null) {
                    idleTr.FindChild("finger").gameObject.SetActive(isShowFinger);
                    highLightRoot.position = trans.position;
                    highLightRoot.gameObject.SetActive(!isShowFinger);
                    // The first call stores the frame's original scale in a DataComponent under
                    // SrcScale. Each call then divides that stored value by the root's x scale, so
                    // a stored 1 with root scale 0.5 gives 2, and repeated calls do not compound.
                    if (Util.AddComponent<DataComponent>(highLightRoot.gameObject).GetObject("SrcScale") == null) {
                        Util.AddComponent<DataComponent>(highLightRoot.gameObject).AddObject("SrcScale", idleTr.FindChild("UI_kuang01").localScale);
                    }
                    var srcScale = (Vector3)Util.AddComponent<DataComponent>(highLightRoot.gameObject).GetObject("SrcScale");
                    idleTr.FindChild("UI_kuang01").localScale = (srcScale) / idleTr.root.localScale.x;
                }
            }
        }
        /// <summary>
        /// Hides the whole IdleGuide overlay, finger and frame together. Every highlight path calls
        /// it before showing its own pointer.
        /// </summary>
        public void HidenIdleGuideFinger() {
            GuideMgr.s_GuideCanvas.GetObject().transform.FindChild("IdleGuide").gameObject.SetActive(false);
        }
    }

}
