/*
 * Keeps a single registry and stack for the game's screen UIs: each UI tag maps to a creator and
 * asset path, and each live instance is tracked by tag. Opening a UI looks it up or creates it,
 * applies the chosen option preset, and pushes it onto an ordered full-screen list, trimming
 * entries above or at its layer. Closing a UI pops it and reactivates what lies beneath. Each
 * scene change (hall, game, login, create role, auto login) clears the list and opens a Loading
 * screen with a target tag. The Lua side is notified after registration, on each close and on
 * going to login; the main camera object receives these messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GamePlugin;
using UnityEngine;
using LitJson;

namespace GameDll {

    /// <summary>
    /// Option preset passed to OpenUi; the static instances are shared objects, so changing a field
    /// on one changes it for every later caller that uses the same preset.
    /// </summary>
    public class UiOpenOptionAndStyle {
        /// <summary>
        /// When true, OpenUi destroys every full-screen UI before placing this one.
        /// </summary>
        public bool m_DestoryUnderFull;
        public static UiOpenOptionAndStyle NewPopupScene() {
            return new UiOpenOptionAndStyle()
            {
                m_DestoryUnderFull = false,
                m_LayerTag = ELayerTag.UnTaged,
                m_IsFullsceneUI = false,
                m_CreateArg = null
            };
        }
        /// <summary>
        /// Full-scene preset that clears all existing full-screen UIs first; used by every
        /// scene-change method and by SwitchToGameScene.
        /// </summary>
        public static UiOpenOptionAndStyle NEW_FULL_SCENE = new UiOpenOptionAndStyle() { m_DestoryUnderFull = true, m_LayerTag = ELayerTag.SceneBg, m_IsFullsceneUI = true, m_CreateArg = null };


        public static UiOpenOptionAndStyle OPEN_FULL_SCENE_HIDDEN = new UiOpenOptionAndStyle() { m_DestoryUnderFull = false, m_LayerTag = ELayerTag.UnTaged, m_IsFullsceneUI = true, m_CreateArg = null };

        /// <summary>
        /// Returns a new full-scene option carrying createArg, which the creator receives through
        /// the option object.
        /// </summary>
        public static UiOpenOptionAndStyle OPEN_FULL_SCENE_WITH_ARG(object createArg, ELayerTag tag = ELayerTag.UnTaged) {
            return new UiOpenOptionAndStyle() { m_DestoryUnderFull = false, m_LayerTag = tag, m_IsFullsceneUI = true, m_CreateArg = createArg };
        }


        public static UiOpenOptionAndStyle OPEN_POPUP_SCENE = new UiOpenOptionAndStyle() { m_DestoryUnderFull = false, m_LayerTag = ELayerTag.UnTaged, m_IsFullsceneUI = false, m_CreateArg = null };

        public static UiOpenOptionAndStyle OPEN_POPUP_SCENE_L1 = new UiOpenOptionAndStyle() { m_DestoryUnderFull = false, m_LayerTag = ELayerTag.Layer1, m_IsFullsceneUI = false, m_CreateArg = null };
        public static UiOpenOptionAndStyle OPEN_FULL_SCENE_L1 = new UiOpenOptionAndStyle() { m_DestoryUnderFull = false, m_LayerTag = ELayerTag.Layer1, m_IsFullsceneUI = true, m_CreateArg = null };

        /// <summary>
        /// Returns a new option with the given tag and arg whose m_IsFullsceneUI is false, so lower
        /// screens stay active when it opens.
        /// </summary>
        public static UiOpenOptionAndStyle OPEN_FULL_SCENE_WITH_ARGL1(object createArg, ELayerTag tag = ELayerTag.UnTaged) {
            return new UiOpenOptionAndStyle() { m_DestoryUnderFull = false, m_LayerTag = tag, m_IsFullsceneUI = false, m_CreateArg = createArg };
        }

        /// <summary>
        /// Copies the three flags of an existing preset into a new object with a different create
        /// argument, leaving the shared preset untouched.
        /// </summary>
        public static UiOpenOptionAndStyle CreateStyleWithArg(UiOpenOptionAndStyle style, object arg) {
            return new UiOpenOptionAndStyle()
            {
                m_DestoryUnderFull = style.m_DestoryUnderFull,
                m_LayerTag = style.m_LayerTag,
                m_IsFullsceneUI = style.m_IsFullsceneUI,
                m_CreateArg = arg
            };
        }
        /// <summary>
        /// Not read anywhere in UiMgr; camera depth is set per list position by
        /// UpdateMainCameraDistance instead.
        /// </summary>
        public float m_MainCamDistance = MainCameraDistance.FarEst;
        /// <summary>
        /// Compared by enum order in OpenFullScreenUi to decide which stacked screens a new one
        /// replaces.
        /// </summary>
        public ELayerTag m_LayerTag;
        /// <summary>
        /// True makes OpenFullScreenUi deactivate all lower screens and stops
        /// ActiveNextFullScreenUi from reactivating past it.
        /// </summary>
        public bool m_IsFullsceneUI;
        public object m_CreateArg;
        public Transform m_ParentNode;
    }

    /// <summary>
    /// Plane distances for screen UIs; larger values sit farther from the camera.
    /// </summary>
    public struct MainCameraDistance {
        public static float NearEst = 300;
        public static float Top = 500;
        public static float Top1 = 1000;
        public static float Top2 = 1500;
        public static float Top3 = 2000;
        public static float Top4 = 2500;
        public static float Top5 = 3000;
        public static float Top6 = 3500;
        public static float Top7 = 4000;
        public static float Top8 = 4500;
        public static float FarEst = 10000;

        //layer 0-7
        public static float[] DisQueue = new float[] {
            Top8, Top7,Top6,Top5,Top4,Top3,Top2, Top1
        };
    }

    public class UiMgr {
        /// <summary>
        /// Lazy singleton; the first call runs the constructor, which requires objects named
        /// MainCanvas and Main Camera to exist in the scene.
        /// </summary>
        public static UiMgr GetInstance() {
            if (s_Instance == null) {
                s_Instance = new UiMgr();
            }
            return s_Instance;
        }
        #region property
        public Transform m_MainCanvas;

        /// <summary>
        /// Every chat and friends toggle in this class checks this flag first; false skips them
        /// all.
        /// </summary>
        public static bool s_SpecialProcessChat = true;//是否特殊对待聊天ui打开的逻辑， 已应用到所有临时调用逻辑的地方，需要时置true

        #endregion

        #region singleton and prop define

        /// <summary>
        /// Registration record for one UI tag: how to create it and which asset it loads.
        /// </summary>
        public class UiProp {
            public CreateUiHandler m_Creater;
            public string m_AstPath;
            public string m_AstName;
            public EAssetCacheType m_AstCacheType;
            public EUiTag m_Tag;
        }

        private static UiMgr s_Instance = null;

        #endregion

        #region data

        /// <summary>
        /// Full-screen stack in open order; the last element is the top screen.
        /// </summary>
        private List<UiBase> m_FullUiList = new List<UiBase>();
        /// <summary>
        /// Tag to UiProp, filled by RegisterUi.
        /// </summary>
        private Hashtable m_UiPropMap = new Hashtable();
        /// <summary>
        /// Tag to live UiBase instance; at most one instance per tag.
        /// </summary>
        private Hashtable m_UiMap = new Hashtable();
        //观战模式专用
        public OpenSubUIArg m_WatchModeBackArg = new OpenSubUIArg();
        #endregion

        #region public method

        private UiMgr() {
            // Adapts the main canvas to the screen before any UI is parented under it.
            m_MainCanvas = GameObject.Find("MainCanvas").transform;
            Util.ScreenAdapter(m_MainCanvas.gameObject);
            TpSdk.Share.Init();
            Canvas _canvas = m_MainCanvas.GetComponent<Canvas>();
            if (_canvas != null) {
                // Renders the canvas through the main camera at distance 500 so screen UIs placed
                // at other distances appear in depth order.
                _canvas.renderMode = RenderMode.ScreenSpaceCamera;                
                _canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
                _canvas.planeDistance = MainCameraDistance.Top;
            }
            #region register
            RegisterUi(EUiTag.Hall, HallScene.Create, "scene/hall", "hall");
            RegisterUi(EUiTag.Login, LoginSceneUI.Create, "ui/logincanvas", "logincanvas");
            RegisterUi(EUiTag.CreateRole, CreateRoleScene.Create, "ui/createrole", "createrole");
            RegisterUi(EUiTag.NowMatch, NowMatchUI.Create, "ui/nowmatchui", "nowmatchui");
            RegisterUi(EUiTag.Now8MatchEntry, Now8MatchEntryUI.Create, "ui/sealeddeck", "sealeddeck");
            RegisterUi(EUiTag.MatchRoom, MatchRoomUI.Create, "ui/matchinglist", "matchinglist");
            RegisterUi(EUiTag.LadderMatch, LadderMatchUI.Create, "ui/laddermatchui", "laddermatchui");
            RegisterUi(EUiTag.Welcome, WelcomeDupUI.Create, "ui/welcomedup", "welcomedup");
            RegisterUi(EUiTag.Pve, PveUI.Create, "ui/pve", "pve");
            RegisterUi(EUiTag.UnFinishDup, UnFinishPveUI.Create, "ui/unfinishpve", "unfinishpve");
            RegisterUi(EUiTag.RankList, RankList.Create, "ui/ranklist", "ranklist");
            RegisterUi(EUiTag.PlayerInfo, PlayerInfoUI.Create, "ui/personage", "personage");
            RegisterUi(EUiTag.Shop, ShopUI.Create, "ui/mall", "mall");
            RegisterUi(EUiTag.WatchList, WatchList.Create, "ui/watchlist", "watchlist");
            RegisterUi(EUiTag.TeccherUi, TeacherUI.Create, "ui/teacherui", "teacherui");
            RegisterUi(EUiTag.Loading, LoadingScene.Create, "scene/loading", "loading");
            RegisterUi(EUiTag.Quest, QuestUI.Create, "ui/quest", "quest");
            RegisterUi(EUiTag.Deck, DeckUI.Create, "ui/deckui", "deckui");
            RegisterUi(EUiTag.OpenDeck, OpenDeckUI.Create, "ui/opendeckui2", "opendeckui2");
            RegisterUi(EUiTag.ExchangeReserve, ExchangeReserveUI.Create, "ui/exchangereserve", "exchangereserve");
            RegisterUi(EUiTag.Result, ResultUI.Create, "ui/result", "result");
            RegisterUi(EUiTag.LevelUp, LevelUpUI.Create, "ui/levelup", "levelup");
            RegisterUi(EUiTag.DupAward, DupAwardUI.Create, "ui/dupaward", "dupaward");
            RegisterUi(EUiTag.QuestAward, QuestAwardUI.Create, "ui/questaward", "questaward");
            RegisterUi(EUiTag.UnlockDeck, UnlockDeckUI.Create, "ui/unlockdeck", "unlockdeck");
            RegisterUi(EUiTag.WatcherList, WatcherListUI.Create, "ui/watcherlist", "watcherlist");
            RegisterUi(EUiTag.SceneOption, SceneOptionUI.Create, "ui/sceneoption", "sceneoption");
            RegisterUi(EUiTag.WeekLadder, WeekLadderUI.Create, "ui/weekladder", "weekladder");
            RegisterUi(EUiTag.MultiDeckSelect, MultiDeckSelectUI.Create, "ui/multideckselect", "multideckselect");
            RegisterUi(EUiTag.BanPick, BanPickUI.Create, "ui/banpick", "banpick");
            RegisterUi(EUiTag.PlayerDetail, PlayerDetailUi.Create, "ui/playerdetail", "playerdetail");
            RegisterUi(EUiTag.BuyMoney, BuyMoneyUI.Create, "ui/buymoney", "buymoney");
            RegisterUi(EUiTag.LadderChange, LadderChangeUI.Create, "ui/upgrade", "upgrade");
            RegisterUi(EUiTag.Help, HelpUI.Create, "ui/help", "help");
            RegisterUi(EUiTag.DeckAssistSelectDeck, DeckAssistSelectDeckUI.Create, "ui/deckassistselectdeck", "deckassistselectdeck");
            RegisterUi(EUiTag.Setting, SettingUI.Create, "ui/setting", "settingui");
            RegisterUi(EUiTag.HeroSelectUi, HeroSelectUi.Create, "ui/heroselectui", "HeroSelectUi");
            RegisterUi(EUiTag.MaxLadderLevel, MaxLadderLevelUI.Create, "ui/maxladderlevel", "maxladderlevel");
            RegisterUi(EUiTag.SeasonRewardView, SeasonRewardViewUI.Create, "ui/seasonrewardview", "seasonrewardview");
            RegisterUi(EUiTag.CommonRewardUI, CommonRewardUI.Create, "ui/commonrewards", "commonrewards");
            RegisterUi(EUiTag.Share, ShareUI.Create, "ui/share", "share");
            RegisterUi(EUiTag.NowMatchWin12, NowMatchWin12UI.Create, "ui/twelvehonor", "twelvehonor");
            RegisterUi(EUiTag.DeckAdvise, DeckAdviseUI.Create, "ui/deckadvise", "deckadvise");
            RegisterUi(EUiTag.DeckRecommendType, DeckRecommendTypeUI.Create, "ui/deckrecommendtype", "deckrecommendtype");
            RegisterUi(EUiTag.RecommendDecks, RecommendDecksUI.Create, "ui/recommenddecks", "recommenddecks");
            RegisterUi(EUiTag.PKInvite, PKInviteUI.Create, "ui/pkinvite", "pkinvite");
            RegisterUi(EUiTag.AccountSafeInput, AccountSafeInputUI.Create, "ui/accountsafeinput", "accountsafeinput");
            RegisterUi(EUiTag.AutoDeckSelectColor, AutoDeckSelectColorUI.Create, "ui/autodeckselectcolor", "autodeckselectcolor");
            RegisterUi(EUiTag.NewPlayerLadderMatch, NewPlayerLadderMatchEntryUI.Create, "ui/newplayerladdermatch", "newplayerladdermatch");
            RegisterUi(EUiTag.DeckSelect, DeckSelectUI.Create, "ui/deckselect", "deckselect");
            RegisterUi(EUiTag.ReplayList, ReplayListUI.Create, "ui/replaylist", "replaylist");
            RegisterUi(EUiTag.DeckInfor, DeckInforUI.Create, "ui/deckinfor", "deckinfor");
            RegisterUi(EUiTag.BaoxiangOpening, BaoxiangOpening.Create, "ui/baoxiangopening", "BaoxiangOpening");
            // Sent after the built-in registrations so the Lua side can register more tags; since
            // RegisterUi replaces entries, later registrations win.
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "OnRegisterUi");
            #endregion
        }
        /// <summary>
        /// Replaces any existing registration for tag; the default cache type is None.
        /// </summary>
        public void RegisterUi(EUiTag tag, CreateUiHandler creator, string path, string name, EAssetCacheType cacheType = EAssetCacheType.None) {
            if (m_UiPropMap.ContainsKey(tag)) {
                m_UiPropMap.Remove(tag);
            }
            UiProp prop = new UiProp();
            prop.m_Tag = tag;
            prop.m_Creater = creator;
            prop.m_AstPath = path;
            prop.m_AstName = name;
            prop.m_AstCacheType = cacheType;
            m_UiPropMap.Add(tag, prop);
        }

        /// <summary>
        /// Returns null for an unregistered tag.
        /// </summary>
        public UiProp GetProp(EUiTag tag) {
            if (m_UiPropMap.ContainsKey(tag)) {
                return m_UiPropMap[tag] as UiProp;
            }
            return null;
        }

        /// <summary>
        /// Creates a fresh instance: an existing mapping for tag is dropped without destroying it
        /// and a warning is logged. A registered creator takes precedence; otherwise a non-null
        /// path builds a plain UiBase. Returns null when neither exists.
        /// </summary>
        public UiBase CreateUiByTag(EUiTag tag, UiOpenOptionAndStyle optAndStyle, string path, string file) {
            if (m_UiMap.Contains(tag)) {
                m_UiMap.Remove(tag);
                LogUtil.LogWarning("创建已存在的UI " + tag);
            }
            UiBase ui = null;

            if (m_UiPropMap.ContainsKey(tag)) {
                var prop = m_UiPropMap[tag] as UiProp;
                if (prop != null && prop.m_Creater != null) {
                    // The creator receives the tag and options; InitInner then binds the
                    // registration record to the instance.
                    ui = prop.m_Creater(tag, optAndStyle);
                    ui.InitInner(prop, optAndStyle);
                    if (ui != null) {
                        m_UiMap.Add(tag, ui);
                    }
                }
            } else if (path != null) {
                // Fallback for unregistered tags: the temporary record has no creator and the
                // default cache type.
                ui           = new UiBase();
                var tempProp = new UiProp { m_Tag = tag, m_AstPath = path, m_AstName = file };
                ui.InitInner(tempProp, optAndStyle);
                if (ui != null) {
                    m_UiMap.Add(tag, ui);
                }
            } else {
                LogUtil.LogWarning("Creator Function Not Define For Tag " + tag);
            }

            return ui;
        }

        /// <summary>
        /// Reverse lookup by reference, linear in the number of live UIs; returns EUiTag.None when
        /// ui is not mapped.
        /// </summary>
        public EUiTag GetTagByUi(UiBase ui) {
            foreach (EUiTag tag in m_UiMap.Keys) {
                if (m_UiMap[tag] == ui) {
                    return tag;
                }
            }
            return EUiTag.None;
        }

        public UiBase GetUiByTag(EUiTag tag) {
            if (m_UiMap.Contains(tag)) {
                return m_UiMap[tag] as UiBase;
            }
            return null;
        }
        //只能获取完成初始化的场景，alpha为0是无法访问，只能close
        public UiBase GetInitedUiByTag(EUiTag tag) {
            UiBase ui = GetUiByTag(tag);
            if (ui != null && ui.IsInited()) {
                return ui;
            }
            return null;
        }

        /// <summary>
        /// Reuses a live instance when present, else creates one from the registry or from
        /// path/file; the options are always reassigned, even on reuse.
        /// </summary>
        public void OpenUi(EUiTag tag, UiOpenOptionAndStyle OptAndStyle, string path = null, string file = null) {
            UiBase ui = GetUiByTag(tag);
            if (ui == null) {
                ui = CreateUiByTag(tag, OptAndStyle, path, file);
            }
            ui.m_OptionAndStyle = OptAndStyle;
            if (OptAndStyle.m_DestoryUnderFull) {
                // Destroying the full list may destroy this very UI and remove its mapping, so it
                // is looked up again and recreated if gone.
                DestroyFullUi();
                ui = GetUiByTag(tag);
                if (ui == null) {
                    ui = CreateUiByTag(tag, OptAndStyle, path, file);
                }
                ui.m_OptionAndStyle = OptAndStyle;
            }
            // A full-scene option hides every lower screen; a popup leaves them visible.
            OpenFullScreenUi(ui, OptAndStyle.m_IsFullsceneUI);
            if (tag == EUiTag.Deck || tag == EUiTag.OpenDeck)//进入反卡,聊天框展示不能跟反卡结合紧密 会出一些问题
            {
                if (ChatBox.m_instance != null) {
                    if (s_SpecialProcessChat) {
                        ChatBox.ActiveChatUi(false);
                    }
                }
            }
            if (tag != EUiTag.Hall) {
                // Opening anything other than Hall or PlayerDetail closes the friends panel when
                // it exists.
                if (FriendsScene.m_instance != null && tag != EUiTag.PlayerDetail) {
                    if (s_SpecialProcessChat) {
                        FriendsScene.GetInstance().OnClose();
                    }
                }
            }
            // Recomputes every screen's depth, since the stack may have shrunk or grown.
            UpdateMainCameraDistance(ui);
        }

        #endregion

        #region 屏幕UI队列管理


        /// <summary>
        /// Two cases. If ui is already stacked, every entry above it is force-destroyed so it
        /// becomes the top again. Otherwise, for a layered ui, entries at or above its layer are
        /// force-destroyed before it is appended. Example: stack [Hall, A, B] and reopening A
        /// destroys B, leaving [Hall, A].
        /// </summary>
        private void OpenFullScreenUi(UiBase ui, bool hiddenLow) {
            if (hiddenLow) {
                foreach (var fullUiBase in m_FullUiList) {
                    fullUiBase.SetActive(false);
                }
            }

            bool                 find  = false;
            List<UiBase> canDestorys = new List<UiBase>();
            foreach (var fullUiBase in m_FullUiList) {
                if (fullUiBase == ui) {
                    find = true;
                    continue;
                }
                if (find) {
                    canDestorys.Add(fullUiBase);
                }
            }

            if (find) {
                foreach (var uiBase in canDestorys) {
                    m_FullUiList.Remove(uiBase);
                    DestroyUi(uiBase, true);
                }
                ActiveFullUi(ui);
                // After the removals ui is the last element, so the walk starts at ui itself.
                ActiveNextFullScreenUi(ui, m_FullUiList.Count - 1);
            } else {
                // Only tags whose integer value is above zero and which are not UnTaged replace
                // stacked screens; other tags are just appended.
                if ((int)ui.m_OptionAndStyle.m_LayerTag > 0 && ui.m_OptionAndStyle.m_LayerTag != ELayerTag.UnTaged)//一级界面 排除最低和未标记的外来界面
                {
                    foreach (var uiBase in m_FullUiList) {
                        if (uiBase.m_OptionAndStyle.m_LayerTag >= ui.m_OptionAndStyle.m_LayerTag) {
                            canDestorys.Add(uiBase);
                        }
                    }
                    foreach (var uiBase in canDestorys) {
                        m_FullUiList.Remove(uiBase);
                        DestroyUi(uiBase, true);
                    }
                    // Reveals the screens below the new one before it is appended, so the walk
                    // starts at the current top.
                    ActiveNextFullScreenUi(ui, m_FullUiList.Count - 1);
                }
                m_FullUiList.Add(ui);
            }


        }

        /// <summary>
        /// Reactivates screens below ui, removes and destroys it without forcing, then activates
        /// the new top. For a ui not in the list, IndexOf gives -1, the walk index is -2 and no
        /// reactivation happens there.
        /// </summary>
        private void CloseFullScreenUi(UiBase ui) {
            if (ui == null) return;
            ActiveNextFullScreenUi(ui, m_FullUiList.IndexOf(ui) - 1);
            m_FullUiList.Remove(ui);
            DestroyUi(ui);
            if (m_FullUiList.Count > 0) {
                ActiveFullUi(m_FullUiList[m_FullUiList.Count - 1]);
            }
        }

        /// <summary>
        /// Activating Hall also shows the chat UI.
        /// </summary>
        private void ActiveFullUi(UiBase ui) {
            if (GetTagByUi(ui) == EUiTag.Hall) {
                if (s_SpecialProcessChat) {
                    ChatBox.ActiveChatUi(true);
                }
            }
            ui.SetActive(true);
        }

        /// <summary>
        /// Walks down from nextId, deciding which lower screens show under ui. A popup ui
        /// reactivates only a Hall directly beneath it and returns false. A full-scene ui activates
        /// the entry and stops there if it is full-scene, else recurses with it. Example:
        /// [Hall(full), P(popup)] under a full ui at nextId 1 activates P, then recursion with P
        /// activates Hall and returns false. Out-of-range index or null entries return true.
        /// </summary>
        private bool ActiveNextFullScreenUi(UiBase ui, int nextId) {
            if (nextId < 0 || nextId >= m_FullUiList.Count) return true;
            var uiBase = m_FullUiList[nextId];
            if (uiBase == null || ui == null) return true;
            if (!ui.m_OptionAndStyle.m_IsFullsceneUI) {
                if (GetTagByUi(uiBase) == EUiTag.Hall) {
                    ActiveFullUi(uiBase);
                }
                return false;
            }
            ActiveFullUi(uiBase);

            return uiBase.m_OptionAndStyle.m_IsFullsceneUI || ActiveNextFullScreenUi(uiBase, nextId - 1);
        }
        #endregion

        #region release

        /// <summary>
        /// Removes the mapping found by reverse lookup, then tears the object down; force closing
        /// runs first when requested.
        /// </summary>
        public void DestroyUi(UiBase ui, bool isforce = false) {
            var uiTag = GetTagByUi(ui);
            m_UiMap.Remove(uiTag);
            if (isforce) {
                ui.ForceClosed();
            }
            ui.DestroyObject();
        }

        //force
        public void DestroyFullUi() {
            foreach (var ui in m_FullUiList) {
                DestroyUi(ui, true);
            }
            m_FullUiList.Clear();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            PopUIMgr.GetInstance().CloseCurrentPopUi();//关闭正在打开的界面，不然会出现相应的Len为0，报错
        }

        #endregion
        /// <summary>
        /// Scans from the top and returns the tag of the first screen marked active, or None if
        /// none is.
        /// </summary>
        public EUiTag GetCurActiveFullUI() {
            for (int i = m_FullUiList.Count - 1; i >= 0; i--) {
                var ui = m_FullUiList[i];
                if (ui != null && ui.m_Actived) {
                    return GetTagByUi(ui);
                }
            }

            return EUiTag.None;
        }
        #region public method
        /// <summary>
        /// Initialises the shared utility tables in a fixed order.
        /// </summary>
        public void LoadCommonData() {
            ConditionUtil.GetInstance().Init();
            NumberUtil.GetInstance().Init();
            CardFlagUtil.GetInstance().Init();
            CardUtil.GetInstance().Init();
            SlotUtil.GetInstance().Init();
            FighterUtil.GetInstance().Init();
        }

        /// <summary>
        /// Installs an already built game scene as the only stacked screen under EUiTag.Game,
        /// bypassing OpenUi; Hashtable.Add throws if Game is still mapped.
        /// </summary>
        public void SwitchToGameScene(GameScene scene) {
            DestroyFullUi();
            scene.m_OptionAndStyle = UiOpenOptionAndStyle.NEW_FULL_SCENE;
            m_UiMap.Add(EUiTag.Game, scene);
            m_FullUiList.Add(scene);
        }

        /// <summary>
        /// Order matters: chat is restored, the open-finished flag cleared, the screen popped, Hall
        /// refreshed, and the Lua side told last. A tag with no live UI still refreshes Hall and
        /// notifies Lua.
        /// </summary>
        public void CloseUi(EUiTag tag) {
            UiBase ui = GetUiByTag(tag);

            if (tag == EUiTag.Deck || tag == EUiTag.OpenDeck)//退出反卡 聊天框展示不能跟反卡结合紧密 会出一些问题
            {
                if (ChatBox.m_instance != null) {
                    if (s_SpecialProcessChat) {
                        ChatBox.ActiveChatUi(true);
                    }
                }
            }

            if (ui != null) {
                ui.m_IsOpenFinished = false;
            }
            CloseFullScreenUi(ui);

            if (tag == EUiTag.Quest || tag == EUiTag.Shop
                || tag == EUiTag.OpenDeck) {
                HallScene hallscene = GetInstance().GetUiByTag(EUiTag.Hall) as HallScene;
                if (hallscene != null) {
                    // Quest, Shop and OpenDeck can change what Hall's player panel shows, so it is
                    // refreshed on closing them.
                    hallscene.UpdatePlayerMainUI();
                }
            }

            // Sends {"fun":"OnUiMgrCloseUI","arg":"<tag as int>"}; a tag with value 12 gives arg
            // "12".
            var json = new JsonData();
            json["fun"] = "OnUiMgrCloseUI";
            json["arg"] = (int)tag + "";
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(json));
        }

        /// <summary>
        /// The parameter is unused; depth depends only on list position. With nine screens, index 8
        /// exceeds the eight-entry queue, an error is logged and that screen reuses 4500 from index
        /// 0.
        /// </summary>
        public void UpdateMainCameraDistance(UiBase ui) {
            int iCount = 0;
            foreach (var uiBase in m_FullUiList) {
                if (iCount >= MainCameraDistance.DisQueue.Length) {
                    LogUtil.LogError("同时打开的屏幕UI太多,透视效果出错XXXXXXXXXXXXXXXXXXXXXXX");
                    iCount = 0;
                }
                uiBase.SetDistanceFromCam(MainCameraDistance.DisQueue[iCount], iCount);
                iCount += 1;
            }
        }


        /// <summary>
        /// Saves the current top screen, its options and the chat/friend panel states into
        /// m_WatchModeBackArg so the hall can be restored afterwards, then hides chat and goes
        /// through Loading to the game.
        /// </summary>
        public void GotoGameScene(Scene scene) {
            EUiTag tag = GetCurActiveFullUI();
            var    ui  = GetUiByTag(tag);
            if (ui != null) {
                m_WatchModeBackArg.m_OpenSubTag = tag;
                m_WatchModeBackArg.m_OptionAndStyle = ui.m_OptionAndStyle;
            }

            if (ChatBox.GetInstance().m_Actived) {
                if (m_WatchModeBackArg.m_SocialUiStatus == null) {
                    m_WatchModeBackArg.m_SocialUiStatus = new SocialUiOpenStatus();
                }
                m_WatchModeBackArg.m_SocialUiStatus.m_ChatOpend = ChatBox.GetInstance().m_ActiveBox;
                m_WatchModeBackArg.m_SocialUiStatus.m_FriendOpend = FriendsScene.GetInstance().m_FriendMain.gameObject.activeInHierarchy;
            }
            ChatBox.ActiveChatUi(false);

            GetInstance().DestroyFullUi();
            // NEW_FULL_SCENE has m_DestoryUnderFull set, so OpenUi clears the list again before
            // placing Loading.
            GetInstance().OpenUi(EUiTag.Loading, UiOpenOptionAndStyle.NEW_FULL_SCENE);
            LoadingScene loading = GetInstance().GetUiByTag(EUiTag.Loading) as LoadingScene;
            // The target is set after Loading is opened; Loading reads m_OpenTag and m_Scene to
            // decide what follows.
            loading.m_OpenTag = EUiTag.Game;
            loading.m_Scene = scene;
        }

        /// <summary>
        /// Clears any running match scene, hides chat if a player is logged in, and loads Hall
        /// through Loading; subTag, when given, is handed on as the open argument.
        /// </summary>
        public void GotoHallScene(OpenSubUIArg subTag = null, bool checkWelcome = true) {
            Debug.Log("UiMgr.GotoHallScene subTag=" + (subTag == null ? "null" : subTag.ToString()) + " checkWelcome=" + checkWelcome);

            if (Scene.Get() != null) {
                Scene.Get().Clear(true);
            }

            if (Player.GetLocalPlayer() != null) {
                ChatBox.ActiveChatUi(false);
            }

            GetInstance().DestroyFullUi();
            GetInstance().OpenUi(EUiTag.Loading, UiOpenOptionAndStyle.NEW_FULL_SCENE);
            LoadingScene loading = GetInstance().GetUiByTag(EUiTag.Loading) as LoadingScene;
            loading.m_OpenTag = EUiTag.Hall;
            if (subTag != null) {
                loading.m_OpenArg = subTag;
            }
        }

        /// <summary>
        /// Same teardown as GotoHallScene, but Loading targets AutoLogin.
        /// </summary>
        public void GotoAutoLogin() {
            Debug.Log("UiMgr.GotoAutoLogin");
            if (Scene.Get() != null) {
                Scene.Get().Clear(true);
            }

            if (Player.GetLocalPlayer() != null) {
                ChatBox.ActiveChatUi(false);
            }

            GetInstance().DestroyFullUi();
            GetInstance().OpenUi(EUiTag.Loading, UiOpenOptionAndStyle.NEW_FULL_SCENE);
            LoadingScene loading = GetInstance().GetUiByTag(EUiTag.Loading) as LoadingScene;
            loading.m_OpenTag = EUiTag.AutoLogin;
        }

        /// <summary>
        /// The argument is ignored; behaves exactly like GotoLoginScene.
        /// </summary>
        public void GotoLoginSceneWithArg(object arg) {
            GotoLoginScene();

        }
        /// <summary>
        /// Besides loading Login, resets auto-login and two Hall static flags so a later login
        /// starts fresh, then notifies Lua with arg "0".
        /// </summary>
        public void GotoLoginScene() {
            Debug.Log("UiMgr.GotoLoginScene>>>>");
            if (Scene.Get() != null) {
                Scene.Get().Clear(true);
            }
            if (Player.GetLocalPlayer() != null) {
                ChatBox.ActiveChatUi(false);
            }
            GetInstance().DestroyFullUi();
            GetInstance().OpenUi(EUiTag.Loading, UiOpenOptionAndStyle.NEW_FULL_SCENE);
            LoadingScene loading = GetInstance().GetUiByTag(EUiTag.Loading) as LoadingScene;
            loading.m_OpenTag = EUiTag.Login;
            LoginConnection.GetInstance().m_IsAutoLogin = false;
            HallScene.m_HallTalksIndex = null;
            HallScene.m_OnTest_DontShowGuide = false;



            var json = new JsonData();
            json["fun"] = "OnUi_GotoLoginScene";
            json["arg"] = "" + 0;
            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(json));
        }

        /// <summary>
        /// Unlike the other Goto methods, does not clear the match scene or hide chat before
        /// loading CreateRole.
        /// </summary>
        public void GotoCreateRoleScene() {
            GetInstance().DestroyFullUi();
            GetInstance().OpenUi(EUiTag.Loading, UiOpenOptionAndStyle.NEW_FULL_SCENE);
            LoadingScene loading = GetInstance().GetUiByTag(EUiTag.Loading) as LoadingScene;
            loading.m_OpenTag = EUiTag.CreateRole;
        }
        #endregion

        #region canvas child

        /// <summary>
        /// Passing false keeps obj's local position, rotation and scale relative to the canvas
        /// instead of its world placement.
        /// </summary>
        public void AddToMainCanvas(GameObject obj) {
            obj.transform.SetParent(m_MainCanvas, false);
        }

        /// <summary>
        /// Looks only among the canvas's direct children by name; a missing child does nothing.
        /// </summary>
        public void RemoveFromMainCanvas(string tagname) {
            Transform node = m_MainCanvas.FindChild(tagname);
            if (node != null) {
                GameObject.Destroy(node.gameObject);
                Resources.UnloadUnusedAssets();
            }
        }

        #endregion

        #region 特殊业务需求 

        /// <summary>
        /// Probes every integer tag value from NowMatch up to, but not including, Max; true as soon
        /// as any has a live instance. Tags ordered before NowMatch never count.
        /// </summary>
        public bool IsOpenFuncionUI() {
            bool isOpen = false;
            for (EUiTag i = EUiTag.NowMatch; i < EUiTag.Max; i++) {
                var ui = GetUiByTag(i);
                if (ui != null) {
                    isOpen = true;
                    break;
                }
            }
            return isOpen;
        }

        /// <summary>
        /// Only the topmost screen whose object is both active itself and active in the hierarchy
        /// decides; a match on a lower screen returns false. An empty list returns false.
        /// </summary>
        public bool IsTheTopUI(EUiTag uiTag) {
            if (m_FullUiList.Count > 0) {
                for (int i = m_FullUiList.Count - 1; i >= 0; --i) {
                    if (m_FullUiList[i].GetObject().activeInHierarchy == true
                        && m_FullUiList[i].GetObject().activeSelf == true) {
                        return m_FullUiList[i].m_UiTag == uiTag;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// 展示游戏右上角version信息
        /// </summary>
        /// <param name="show"></param>
        public void ShowVersionOnMainCanvas(bool show) {
            // Does nothing when the canvas has no direct child named Version.
            Transform node = m_MainCanvas.FindChild("Version");
            if (node != null) {
                node.gameObject.SetActive(show);
            }
        }


        //1.处理牌组编辑时 退出游戏问题,2.处理游戏界面option窗口退出问题
        public void CloseTopUI() {
            // Runs only on the Windows player and only when no functional UI from IsOpenFuncionUI
            // is open.
            if (Application.platform == RuntimePlatform.WindowsPlayer) {
                if (!IsOpenFuncionUI()) {
                    if (Scene.Get() == null) {
                        if (MainMonoBehaviour.NeedUseTpQuitCmd()) {
                            MainMonoBehaviour.OnQuitGame(null);
                        } else {
                            if (TipsCanvas.Instance() != null) {
                                // The same fixed name both finds and removes the confirm box, so a
                                // second call dismisses an open prompt instead of stacking
                                // another.
                                string fixHashName = "退出游戏？";
                                var    fixTips     = TipsCanvas.Instance().GetUiByFixName(fixHashName);
                                if (fixTips == null) {
                                    MessageBox.Show(new MessageBoxArg(fixHashName, "警告","想要关闭游戏？","确定"
                                        , new UnityActionParameter((object a) => { MainMonoBehaviour.OnQuitGame(null);})
                                        , "取消", null));
                                } else {
                                    TipsCanvas.Instance().RemoveUiByFixName(fixHashName);
                                }
                            }
                        }
                    } else {
                        // In a match, the option window opens only while its button is visible in
                        // the hierarchy.
                        if (Scene.Get().m_GameScene.m_CanvasTop.Find("Button_Option").gameObject.activeInHierarchy) {
                            Scene.Get().m_GameScene.OnClick_Option();
                        }
                    }
                }
            }
        }
        #endregion
    }
}
