/*
 * Builds and drives the table view for one match. Create makes the instance with its scene, and
 * Init (through ActiveGameScene) looks up the table's child nodes, binds each fighter to the upper
 * or lower zone root, wires the buttons and registers the instance on the current scene. After
 * that, the static helpers such as Get, GetTableRoot, ShowOperateTip and ShowPreviewCard reach it
 * through Scene.Get(). The match logic writes counters into Text components on demand: library
 * size, mana, turn timers and the watcher reward timer. OnUpdate keeps several zone nodes pinned
 * to animated corner decorations through offsets stored in DataComponent. Two static fields hold
 * the hover preview clone and the stack preview clone, and each new one replaces the old.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;
using DG.Tweening;
namespace GameDll
{
    //游戏单局界面类.处理某局游戏界面的创建和更新
    public class GameScene : UiBase
    {
        /// <summary>
        /// Init renames the instantiated root to this value, so name lookups find the table under
        /// one fixed name whatever table prefab id was loaded.
        /// </summary>
        public static string S_TABLENAME = "gameTabel(Clone)";
        /// <summary>
        /// Set by Create and again by ActiveGameScene. Most methods dereference it without a null
        /// check, so it must be assigned before Init runs.
        /// </summary>
        public Scene m_Scene = null;
        public GameObject m_Turn = null;
        /// <summary>
        /// Starts true, so the first SetTurnBtn(false) plays "TurnBtn_Off", while SetTurnBtn(true)
        /// plays no animation until the state has actually changed.
        /// </summary>
        private bool m_isTurnOn = true;
        public Transform m_TableRoot = null;             //该局游戏挂载用的游戏桌根
        public Camera m_TableCamera = null;              //该局游戏的摄像机
        private Transform m_OptionTip = null;            //界面提示文字的节点
        private Transform m_Text_TurnCount = null;
        /// <summary>
        /// As filled in ActiveGameScene, the first index is 0 for the lower (local) side and 1 for
        /// the upper side. The second index is 0 for the Text_TotalTime text under TabelCanvas and
        /// 1 for the Text_TurnTime countdown under TabelCanvasTop.
        /// </summary>
        private Transform[][] m_TimeCountingNodes = new Transform[2][];    //0数组 [0] 显示在下面的计时器节点 [1] 显现在上面的计时器节点；1数组用于区分 自己和对手
        /// <summary>
        /// Index 0 tracks the local fighter's applied card back and index 1 the opponent's. Both
        /// start at 0, and SetCardBack ignores id 0, so a back is only loaded for a non-zero id
        /// that differs from the last one applied.
        /// </summary>
        private int[] m_CurrentCardBack = new int[2];
        public GameObject m_StackPreviewTrans = null;    //结算区最上面的牌的位置，用于显示
        /// <summary>
        /// Static, so the stack preview survives across instances until ShowStackPreViewCard
        /// replaces it or CloseStackPreViewCard destroys it.
        /// </summary>
        static Card m_StackPreviewCard = null;

        // 公用节点
        public Transform p_BattleField;
        public Transform p_BattleFieldTop;
        public ChooseTable m_ChooseTable;   //从卡堆中选牌
        public Transform m_Confirm2CardTrans; // 手牌确认区
        public Transform m_PendingSetSkillCardTrans;
        public Transform m_AwardTrans;        //新卡奖励
        /// <summary>
        /// Static hover preview clone. ShowPreviewCard destroys the previous clone before making a
        /// new one, and ClosePreviewCard destroys it and sets it back to null.
        /// </summary>
        public static Card p_PreViewCard;
        public SkillSelectPanel m_SkillSelectPanel; // 技能选择面板
        /// <summary>
        /// ShowTimeCounting fills this only for the local fighter, after turn 4, while the normal
        /// countdown is still showing.
        /// </summary>
        Transform m_ReserveTimeNode = null; //备用时间；如果是玩家自己，那备用时间就是自己的最大计时时间，对手则没有该数字
        public Transform m_TipDialog;
        public bool m_HasClickEndTurn;
        private GameObject m_SkillObj; //英雄技能
        public GameObject m_SkillGrayObj; //英雄技能
        public Transform m_UpSkillParent; //英雄技能
        public Transform m_DownSkillParent; //英雄技能
        public Transform m_Canvas;
        public Transform m_CanvasTop;
        public Transform m_OperateTipTransform = null;

        // 释放操作管理器
        public OperatorMgr m_OptMgr = null;

        // 缓存对战结果信息
        public ResultUI.ResultData m_ResultData = null;

        //标记对战后显示升级界面
        public bool m_IsLevelupInScene = false;


        //活页相关
        private Transform m_HyBig_TL;//——左上角黑边炫光
        private Transform m_HyBig_BL;//——左下角黑边炫光
        private Transform m_HyBig_TR;//——右上角白边炫光
        private Transform m_HyBig_BR;//——右下角白边炫光

        /// <summary>
        /// OnUpdate pairs these with the corner nodes: TL with the opponent graveyard, TR with the
        /// opponent library number and library, BL with the local graveyard, and BR with the local
        /// library number and library.
        /// </summary>
        private Transform m_OpponentGraveyardTrans;//对方墓碑区
        private Transform m_OpponentLibNumTrans;//对方牌库数字底座
        private Transform m_OpponentLibTrans;//对方牌库

        private Transform m_LocalGraveyardTrans;//己方墓碑区
        private Transform m_LocalLibNumTrans;//己方牌库数字底座
        private Transform m_LocalLibTrans;//己方牌库

        //转地图
        Transform m_TouchBlock;                     //输入阻塞
        public void EnableTouchBlock(bool enable)   //输入阻塞。外部不要使用这个函数，应使用SceneBehaviour的AddTouchLock函数
        {
            // m_TouchBlock is assigned in ActiveGameScene, so calls made before activation do
            // nothing instead of failing.
            if (m_TouchBlock != null)
                m_TouchBlock.gameObject.SetActive(enable);
        }

        //获取场景及场景相关属性
        //游戏公共场景节点(gameTabel(Clone))
        public static GameObject GetTableRoot()
        {
            // Each link in the chain (scene, game scene, root) is checked, so callers get null
            // rather than an exception when no match table is up.
            if (Scene.Get() == null)
                return null;
            GameScene gScene = Scene.Get().m_GameScene;
            if (gScene == null || gScene.m_TableRoot == null )
                return null;
            return gScene.m_TableRoot.gameObject;
        }
        //游戏公共摄像机
        public static Camera GetTableCamera()
        {
            if (Scene.Get() == null)
                return null;
            GameScene gScene = Scene.Get().m_GameScene;
            if (gScene == null || gScene.m_TableCamera == null)
                return null;
            return gScene.m_TableCamera;
        }
        /// <summary>
        /// Returns the current scene's m_GameScene, which Init assigns only after ActiveGameScene
        /// has finished. Until then this returns null.
        /// </summary>
        public static GameScene Get()
        {
            if (Scene.Get() == null)
                return null;
            if (Scene.Get().m_GameScene == null)
                return null;
            return Scene.Get().m_GameScene;
        }

        //创建
        static public GameScene Create(Scene scene)
        {
            // The prefab path and object name come from the scene's table id. For example, id 3
            // gives "scene/gametabel3" and "gametabel3". m_Scene is set here so that Init can read
            // it.
            GameScene ui = new GameScene("scene/gametabel" + scene.m_GameSceneId, "gametabel" + scene.m_GameSceneId);
            ui.m_Scene = scene;
            return ui;
        }
        public GameScene(string path, string name)
            : base(path, name)
        {

        }

        //界面更新
        public override void Init()
        {
            //屏蔽通用待机动画
            GameObject hidenObj = GetObject().transform.Find("HidenObject").gameObject;
            // HidenObject also holds templates such as ManaTip, which ShowManaTips clones into
            // TabelCanvas. Turning the parent off keeps those templates off screen.
            if (hidenObj != null)
            {
                hidenObj.SetActive(false);
            }

            //改名称
            GetObject().name = GameScene.S_TABLENAME;

            //挂载包含自身指针的脚本
            DataComponent dataCom = GetObject().GetComponent<DataComponent>();
            // Stores a back-pointer to this GameScene on the root. An existing DataComponent on
            // the prefab is reused rather than duplicated.
            if (dataCom == null)
            {
                dataCom = GetObject().AddComponent<DataComponent>();
            }
            dataCom.SetObject(this);

            GetObject().SetActive(true);
            // A new panel is created on every Init. Close(true) drops it, and Close(false) hides
            // it, which relies on it still existing.
            m_SkillSelectPanel = new SkillSelectPanel();

            // 激活界面时设置相关对战信息
            ActiveGameScene(m_Scene);
            // Registers this instance on the scene held by SceneMgr. This runs after
            // ActiveGameScene, so the code inside that method uses the instance fields directly
            // rather than the static Get() lookups.
            SceneMgr.GetInstance().m_Scene.m_GameScene = this;
            //关闭主摄像机
            MainMonoBehaviour.SetMainCameraEnable(false);

            // Runs after the fighters have been bound to their FighterUp or FighterDown roots and
            // the zone transforms have been assigned, so the scene can rely on those nodes.
            m_Scene.OnInitGameScene();

            // 关闭结果界面
            ShowGameResultUI(false);

            // 操作管理器
            m_OptMgr = GetObject().GetComponent<OperatorMgr>();
            // Any OperatorMgr already on the root is destroyed and a fresh one is added, so each
            // Init starts with new operator state. m_OptMgr ends up pointing at the new component.
            if (m_OptMgr != null)
                UnityEngine.Object.Destroy(m_OptMgr);
            m_OptMgr = GetObject().AddComponent<OperatorMgr>();

            //活页动画
            InitHeYeAnimtion();
            // Needs m_TableRoot, which ActiveGameScene has assigned above. The first call starts a
            // chain in which each first fish, when it finishes, schedules the next round.
            RandomShowFish();

            TpSdk.TDM.ReportEvent("OpenUi", "GameScene");


            // Only table prefabs that contain a BattleCardLoopMove node get the idle drift on
            // their battle zone slots.
            if (GetObject().transform.Find("BattleCardLoopMove"))
            {
                InitBattleCardLoopMove();
            }
            UiUtil.SafeActiveObject(GetObject().transform.Find("FighterUp/CZGraveyard/mask"), false);
            UiUtil.SafeActiveObject(GetObject().transform.Find("FighterDown/CZGraveyard/mask"), false);
        }

        /// <summary>
        /// Gives battle zones Zone0 to Zone6 on both sides an endless yoyo drift. Each zone moves
        /// by 0.03 on X and Z with independently random signs, over 1.5 to 2.5 seconds. For
        /// example, signX = -1 and signZ = 1 moves a zone to localPosition + (-0.03, 0, 0.03) and
        /// back forever. Zone7 is not touched, and missing zones are skipped.
        /// </summary>
        private void InitBattleCardLoopMove()
        {
            float offset = 0.03f;
            for (int i = 0; i < 7; i++)
            {
                Transform cardTransform = GetObject().transform.Find("FighterUp/CZBattle/Zone" + i);
                if (cardTransform != null)
                {
                    int signX = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
                    int signZ = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
                    cardTransform.DOLocalMove(cardTransform.localPosition + new Vector3(signX, 0, signZ) * offset, UnityEngine.Random.Range(1.5f, 2.5f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                }
                Transform cardTransformD = GetObject().transform.Find("FighterDown/CZBattle/Zone" + i);
                if (cardTransformD != null)
                {
                    int signX = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
                    int signZ = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
                    cardTransformD.DOLocalMove(cardTransformD.localPosition + new Vector3(signX, 0, signZ) * offset, UnityEngine.Random.Range(1.5f, 2.5f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
                }
            }
        }

        /// <summary>
        /// Wraps every animated child whose name contains "Object" in a new parent that holds its
        /// original local placement, so the Animation plays relative to that wrapper. Children
        /// without "_big" in the name get a random clip speed. The four "_big" corner pieces are
        /// remembered and get follower offsets recorded for the graveyard and library nodes.
        /// </summary>
        private void InitHeYeAnimtion()
        {
            Transform heyeNode = GetObject().transform.Find("GameTabel/di/new/shadowCanvas/table/GroupHY");
            if (heyeNode == null)
            {
                return;
            }

            // Children are collected first because reparenting them while looping over heyeNode's
            // child indices would shift the indices and skip or repeat nodes.
            List<Transform> heyeObjects = new List<Transform>();
            for (int i = 0; i < heyeNode.childCount; i++)
            {
                Transform child = heyeNode.GetChild(i);
                if (child.name.Contains("Object"))
                {
                    heyeObjects.Add(child);
                }
            }

            for (int i = 0; i < heyeObjects.Count; ++ i)
            {
                Transform trans = heyeObjects[i];
                Animation ani = trans.GetComponent<Animation>();
                if (ani != null)
                {
                    //为了防止动画播放后其世界坐标发生变化，为每个资源新建一个父节点再把资源挂入
                    GameObject go = new GameObject();
                    // The wrapper is named by the child's position in the collected list and
                    // placed with worldPositionStays false, so it copies the child's local
                    // transform exactly.
                    go.name = i.ToString();
                    go.transform.SetParent(heyeNode, false);
                    go.transform.localPosition = trans.localPosition;
                    go.transform.localScale = trans.localScale;
                    go.transform.localRotation = trans.localRotation;

                    // The child moves under the wrapper and is reset to identity, so its on-screen
                    // placement now comes entirely from the wrapper and the animation's own keys.
                    trans.SetParent(go.transform, false);
                    trans.localPosition = Vector3.zero;
                    trans.localEulerAngles = Vector3.zero;
                    trans.localScale = Vector3.one;
                    //开始动
                    ani.enabled = true;
                    //设置动画速度-------------------
                    if (!trans.name.Contains("_big"))
                    {
                        // The clip is looked up by the name "GroupHY". The speed is drawn from
                        // [0.35, 0.75), so neighbouring pieces drift out of step.
                        ani["GroupHY"].speed = UnityEngine.Random.Range(0.35f, 0.75f);
                    }
                    //_TL_左上角----------------------
                    else if (trans.name.Contains("_TL_"))
                    {
                        // Only the first "_big" name that matches TL, TR, BL or BR in this order
                        // is used. A name without any of these markers gets no speed change and no
                        // offsets.
                        m_HyBig_TL = trans;

                        Transform ParentNode = GetObject().transform.Find("FighterUp/CZGraveyard");
                        AddHYOffsetCom(trans, ParentNode);
                    }
                    //_TR_右上角----------------------
                    else if (trans.name.Contains("_TR_"))
                    {
                        m_HyBig_TR = trans;
                        
                        // 对方牌库上面的数字
                        Transform ParentNode = GetObject().transform.Find("TabelCanvas/up/LibraryNum");
                        AddHYOffsetCom(trans, ParentNode);

                        // 对方牌库
                        Transform ParentNode1 = GetObject().transform.Find("FighterUp/CZLibrary");
                        AddHYOffsetCom(trans, ParentNode1);
                    }
                    //_BL_左下角----------------------
                    else if (trans.name.Contains("_BL_"))
                    {
                        m_HyBig_BL = trans;
                        Transform ParentNode = GetObject().transform.Find("FighterDown/CZGraveyard");
                        AddHYOffsetCom(trans, ParentNode);
                    }
                    //_BR_右下角----------------------
                    else if (trans.name.Contains("_BR_"))
                    {
                        m_HyBig_BR = trans;

                        // 我方牌库上面的数字
                        Transform ParentNode = GetObject().transform.Find("TabelCanvas/down/LibraryNum");
                        AddHYOffsetCom(trans, ParentNode);

                        // 我方牌库
                        Transform ParentNode1 = GetObject().transform.Find("FighterDown/CZLibrary");
                        AddHYOffsetCom(trans, ParentNode1);
                        
                    }
                }
            }
        }
        /// <summary>
        /// Records the world offset from the corner (here called parent) to the follower node,
        /// once. A node that already carries a DataComponent keeps its earlier offset. For example,
        /// a graveyard at (2,0,5) and a corner at (1.5,0,4) store (0.5,0,1).
        /// </summary>
        private void AddHYOffsetCom(Transform parent, Transform node)
        {
            if (node != null && parent != null && node.GetComponent<DataComponent>() == null)
            {
                Vector3 ohsetPos = node.position - parent.position;
                node.gameObject.AddComponent<DataComponent>().AddObject("offset", ohsetPos);
            }
        }
      
        /// <summary>
        /// Called every frame from OnUpdate. It puts the node back at the corner's current world
        /// position plus the stored offset, so the node follows the corner's animation. Nothing
        /// happens if the corner was never found or the node has no DataComponent.
        /// </summary>
        private void setPositionByHYOffset(Transform parent, Transform node)
        {
            if (node != null && parent != null)
            {
                var com = node.GetComponent<DataComponent>();
                if (com != null)
                {
                    Vector3 ohsetPos = (Vector3)com.GetObject("offset");
                    node.position = parent.position + ohsetPos;
                }
            }
        }


        //激活游戏
        public void ActiveGameScene(Scene scene)
        {
            // 打开对战场景，激活游戏界面
            GetObject().SetActive(true);
            // The scene is reassigned here, so this method can also be called on its own to
            // re-bind the table to a scene.
            m_Scene = scene;

            //播放音乐
            string soundName = "taixubattle";
            // Scene types not listed here keep the default track.
            if (m_Scene.m_SceneType == ESceneType.LadderMatch)
                soundName = "tongtianbattle";
            else if (m_Scene.m_SceneType == ESceneType.NowMatch)
                soundName = "xianmobattle";
            else if (m_Scene.m_SceneType == ESceneType.UnFinishScene)
                soundName = "fengshenbattle";
            else if (m_Scene.m_SceneType == ESceneType.Now8Match)
                soundName = "xiankaibattle";

            SoundPlayMgr.GetInstance().PlayBgMusic(soundName);

            Transform rootTransform = GetObject().transform;
            m_TableRoot = rootTransform;
            // TabelCamera is read directly, so the prefab must contain it. GetTableCamera hands
            // this camera to other code.
            m_TableCamera = rootTransform.FindChild("TabelCamera").GetComponent<Camera>();

            m_Confirm2CardTrans = rootTransform.FindChild("HandConfirm");
            m_PendingSetSkillCardTrans = rootTransform.FindChild("PendingSetSkillArgCard");
            
            Transform fighterT = rootTransform.FindChild("FighterUp");
            Transform fighterL = rootTransform.FindChild("FighterDown");

            m_Text_TurnCount = rootTransform.FindChild("TabelCanvas/Text_TurnCount");
            m_TouchBlock = rootTransform.FindChild("TouchBlock");
                        
            EnableTouchBlock(false);

            // The local fighter is bound to FighterDown and every other fighter to FighterUp. The
            // local player therefore always sits at the bottom, including when watching.
            foreach (Fighter fighter in m_Scene.m_Fighters)
            {
                Transform fighterTrans = fighterT;
                if (fighter.m_FighterIndex == m_Scene.m_LocalFighterIndex)
                    fighterTrans = fighterL;

                fighter.SetCardZoneTransform(fighterTrans);

                // 设置界面上名字信息
                SetFighterName(fighter);
            }

            //结算区节点
            m_Scene.m_StackZone.m_Transform = rootTransform.FindChild("CZStack");
            //脱离游戏的卡牌
            m_Scene.m_OutGameZone.m_Transform = rootTransform.FindChild("CZOutGame");
            //废卡堆
            m_Scene.m_TokenGraveyardZone.m_Transform = rootTransform.FindChild("CZTokenGraveyard");

            // 回合按钮
            m_Turn = rootTransform.Find("GameTabel/turn").gameObject;
            // The turn button starts hidden. SetTurnBtn shows it later, and ShowOperateTip hides
            // it again.
            m_Turn.SetActive(false);
            Util.AddComponent<btn>(m_Turn.gameObject);

            // 结算区预览卡牌位置 存在隐藏物件
            m_StackPreviewTrans = GetObject().transform.Find("ShowCardPos").gameObject;

            // 在界面上显示长文字提示
            m_OptionTip = rootTransform.FindChild("TabelCanvas/OptionTips");
            // The long text tip node starts hidden.
            m_OptionTip.gameObject.SetActive(false);

            //战场区节点
            p_BattleField = rootTransform.FindChild("BattleZone");
            //触屏用控件脚本
            Util.AddComponent<SceneObjTouchEvent>(p_BattleField.gameObject); //结算区和战场区加一个鼠标点击区域
            p_BattleFieldTop = rootTransform.FindChild("BattleZoneTop");
            // The top battle zone starts inactive, and only the lower one receives touch handling
            // here.
            p_BattleFieldTop.gameObject.SetActive(false);

            Util.AddComponent<SceneObjTouchEvent>(rootTransform.FindChild("FighterDown/CZLibrary").gameObject);     //牌库区加一个鼠标点击区域

            // A new ChooseTable is made on every activation. OpenGraveyardZone and the other
            // selections go through this instance.
            m_ChooseTable = new ChooseTable();
            m_ChooseTable.SetTransRoot(rootTransform.FindChild("ChooseTable"));


            // 进入场景 计入场景初始化引导类的行为数
            SceneBehaviour beh = m_Scene.m_BehaviourHandler.GetBehaviourByType(BhvArgType.InitScene);
            // The scene-init behaviour is completed after a 1 second delay, not at once, so
            // anything waiting on it runs after the table has had a moment on screen.
            if (beh != null)
            {
                Util.DelayCall(1.0f, null, () => { beh.OnCompleted(); });
            }
            ChatBox.GetInstance().EnterBattleView();


            // 计时器节点
            for (int i = 0; i < 2; i++)
            {
                // The loop runs i = 0 for "down" (local) and i = 1 for "up". ShowTimeCounting
                // relies on that order when it maps fighters to seq 0 or 1.
                m_TimeCountingNodes[i] = new Transform[2];
                string direc = i == 0 ? "down" : "up";
                m_TimeCountingNodes[i][0] = m_TableRoot.FindChild("TabelCanvas/" + direc + "/Text_TotalTime");
                m_TimeCountingNodes[i][1] = m_TableRoot.FindChild("TabelCanvasTop/" + direc + "/Text_TurnTime");
            }
            // Only the lower side has a reserve time text, so ShowTimeCounting shows it only for
            // the local fighter.
            m_ReserveTimeNode = m_TableRoot.FindChild("TabelCanvas/down/Text_ReserveTime");

            m_Canvas = m_TableRoot.FindChild("TabelCanvas");
            m_CanvasTop = m_TableRoot.FindChild("TabelCanvasTop");
            m_TipDialog = m_Canvas.FindChild("TipDialog");


            m_OperateTipTransform = m_TableRoot.FindChild("TabelCanvas/Panel_OperateTip");

            //显示奖励卡牌的面板
            m_AwardTrans = m_CanvasTop.FindChild("AwardCard");
            UiUtil.BtnAddOnClickListener(m_AwardTrans, "Continue", this.OnClickAwardCardContinue, true, true);


            // 右上角UI控件
            UiUtil.BtnAddOnClickListener(m_CanvasTop, "Button_WatcherList", OnClick_WatcherList, true, true);
            UiUtil.BtnAddOnClickListener(m_CanvasTop, "Button_WatcherAward", OnClick_WatcherAward, true, true);
            UiUtil.BtnAddOnClickListener(m_CanvasTop, "Button_Option", OnClick_Option, true, true);
          
            SetButtonOptionVisible(true);

            //自动物理阴影；编辑关闭
            if (m_TableRoot.Find("Shadow").gameObject.activeInHierarchy)
            {
                // ShadowMgr is attached only when the Shadow node is active in the hierarchy and
                // none is present yet, so reactivating the table does not stack components.
                if (m_TableRoot.GetComponent<ShadowMgr>() == null)
                {
                    m_TableRoot.gameObject.AddComponent<ShadowMgr>();
                }
            }

            //活页部件用
            m_OpponentGraveyardTrans  = GetObject().transform.Find("FighterUp/CZGraveyard");
            m_OpponentLibNumTrans     = GetObject().transform.Find("TabelCanvas/up/LibraryNum");
            m_OpponentLibTrans        = GetObject().transform.Find("FighterUp/CZLibrary");
            m_LocalGraveyardTrans     = GetObject().transform.Find("FighterDown/CZGraveyard");
            m_LocalLibNumTrans        = GetObject().transform.Find("TabelCanvas/down/LibraryNum");
            m_LocalLibTrans           = GetObject().transform.Find("FighterDown/CZLibrary");

            // This has to come after m_CanvasTop is assigned above, because ActiveBattleBtns and
            // SetButtonOptionVisible look up buttons under it.
            ActiveBattleBtns(true);
            
            // On mobile platforms both divider lines are turned off.
            if (Util.IsMobilePlatform())
            {
                UiUtil.SafeActiveObject(GetObject().transform.Find("TabelCanvas/up/Line/Line_up"), false);
                UiUtil.SafeActiveObject(GetObject().transform.Find("TabelCanvas/down/Line/Line_down"), false);
            }
        }

        /// <summary>
        /// 根据战斗数据设置场景卡背
        /// </summary>
        public void SetCardBack()
        {
            // The cached id is updated before the load callback runs, so a second call with the
            // same id does not start a second load.
            ushort cardBackId = m_Scene.GetLocalFighter().m_UseCardBackId;
            if (cardBackId != 0 && cardBackId != m_CurrentCardBack[0])
            {
                m_CurrentCardBack[0] = cardBackId;

                // The callback swaps the library stack models first and then the backing mesh.
                // Slot lib1 reuses the loaded object, and slots lib2 to lib5 get copies. Each new
                // object takes over the old "Bg" node's parent, position, name and active state,
                // and the old node is then destroyed.
                CardRenderCreator.LoadCardBackObj(cardBackId, delegate(GameObject obj) 
                { 
                    //换整个手牌卡背
                    MeshRenderer renderer = obj.transform.FindChild("Bg").GetComponent<MeshRenderer>();
                    // The local back id is read again inside the callback, so the texture follows
                    // whatever id the fighter holds when the load finishes.
                    UiUtil.SetCardBgTex(m_Scene.GetLocalFighter().m_UseCardBackId, renderer, false);

                    //牌库上面的卡牌模型统一使用该卡背
                    for (int i = 1; i <= 5; ++i)
                    {
                        Transform trans = m_LocalLibTrans.Find("lib/lib" + i + "/bg/Bg");
                        if (trans != null)
                        {
                            // The first found slot takes the loaded object itself. Every later
                            // slot instantiates a copy of it, so each of the five slots ends up
                            // with its own object.
                            GameObject newObj = obj;
                            if (i != 1)
                            {
                                newObj = GameObject.Instantiate(obj) as GameObject;
                            }

                            newObj.transform.SetParent(trans.parent, false);
                            newObj.transform.localPosition = trans.localPosition;
                            // Each replacement is rotated 180 degrees about X, whatever rotation
                            // the replaced node had.
                            newObj.transform.localEulerAngles = new Vector3(180, 0, 0);
                            newObj.name = trans.name;
                            newObj.SetActive(trans.gameObject.activeSelf);
                            
                            // 隐藏闪光
                            UiUtil.SafeActiveObject(newObj.transform.Find("saoguang01"), false);

                            // The old mesh is destroyed only after its place has been copied,
                            // because its transform supplies the parent, position, name and active
                            // flag.
                            Util.SafeDestroyObject(trans.gameObject);
                        }
                    }
                });
            }

            // The same swap for the opponent. Here the id captured before the load is used for the
            // texture.
            ushort cardBackId_oppo = m_Scene.GetOpponentFighter().m_UseCardBackId;
            if (cardBackId_oppo != 0 && cardBackId_oppo != m_CurrentCardBack[1])
            {
                m_CurrentCardBack[1] = cardBackId_oppo;

                CardRenderCreator.LoadCardBackObj(cardBackId_oppo, delegate(GameObject obj)
                {
                    //对手的的手牌卡背
                    MeshRenderer renderer_oppo = obj.transform.FindChild("Bg").GetComponent<MeshRenderer>();
                    UiUtil.SetCardBgTex(cardBackId_oppo, renderer_oppo, false);
                    
                    //牌库上面的卡牌模型统一使用该卡背
                    for (int i = 1; i <= 5; ++i)
                    {
                        Transform trans = m_OpponentLibTrans.Find("lib/lib" + i + "/bg/Bg");
                        if (trans != null)
                        {
                            GameObject newObj = obj;
                            if (i != 1)
                            {
                                newObj = GameObject.Instantiate(obj) as GameObject;
                            }

                            newObj.transform.SetParent(trans.parent, false);
                            newObj.transform.localPosition = trans.localPosition;
                            newObj.transform.localEulerAngles = new Vector3(180, 0, 0);
                            newObj.name = trans.name;
                            newObj.SetActive(trans.gameObject.activeSelf);
                            
                            // 隐藏闪光
                            UiUtil.SafeActiveObject(newObj.transform.Find("saoguang01"), false);

                            Util.SafeDestroyObject(trans.gameObject);
                        }
                    }
                });
            }
        }


        /// <summary>
        /// 根据对战状态激活右上角的按钮
        /// </summary>
        /// <param name="isActive"></param>
        public void ActiveBattleBtns(bool isActive)
        {
            ChatBox.ActiveChatUi(isActive);

            // The watcher list button shows only when the two watcher lists together are
            // non-empty. For example, 0 + 2 shows it and 0 + 0 hides it.
            m_CanvasTop.FindChild("Button_WatcherList").gameObject.SetActive(m_Scene != null && (m_Scene.m_Watchers[0].Count + m_Scene.m_Watchers[1].Count) > 0);
            SetButtonOptionVisible(isActive);
        }

        //设置右上角选项按钮的激活
        public void SetButtonOptionVisible(bool isActive)
        {
            // 欢迎场景（非编辑器下）隐藏选项按钮
            if (m_Scene.m_SceneType == ESceneType.WelecomeScene && !UnityEngine.Application.isEditor)
            {
                // Outside the editor, the welcome scene always hides the option button, whatever
                // isActive says.
                m_CanvasTop.FindChild("Button_Option").gameObject.SetActive(false);
            }
            else
            {
                m_CanvasTop.FindChild("Button_Option").gameObject.SetActive(isActive);
            }
        }

        public void OnClickAwardCardContinue()
        {
            GuideMgr.GetInstance().OnClickAwardCard();
        }

        //执行显示某方玩家的名子信息
        public void SetFighterName(Fighter ft)
        {
            if ((GetObject() == null))
                return;
            Transform rootTransform = GetObject().transform;
            Transform fighterT = rootTransform.FindChild("FighterUp");
            Transform fighterL = rootTransform.FindChild("FighterDown");
            // A null or empty name is written as an empty string.
            string playerName = string.IsNullOrEmpty(ft.m_PlayerName) ? "" : ft.m_PlayerName;

            // Both players and watchers see the local fighter's name on the lower line, which
            // matches the FighterDown binding in ActiveGameScene.
            if (ft.m_FighterIndex == m_Scene.m_LocalFighterIndex)
            {
                // 对战双方和观战者视角都是一致
                rootTransform.FindChild("TabelCanvas/down/PlayerName").GetComponent<Text>().text = playerName;
            }
            else
            {
                rootTransform.FindChild("TabelCanvas/up/PlayerName").GetComponent<Text>().text = playerName;
            }
        }
       

        /// <summary>
        /// Shows the male or female head frame for each side and then fills both hero heads.
        /// Returns quietly if the shadow table node is missing.
        /// </summary>
        public void InitSexIcon()
        {
            Transform shadowTable = GetObject().transform.Find("GameTabel/di/new/shadowCanvas/table");
            if(shadowTable == null)
            {
                return;
            }

            Fighter fighterM = Scene.Get().GetLocalFighter();
            Fighter fighterO = Scene.Get().GetOpponentFighter();

            //男女性头框的显示
            shadowTable.Find("tabel_head_down_man").gameObject.SetActive(fighterM.m_Sex == 0);
            // Sex 0 selects the man frame, and any other value selects the woman frame. The two
            // frames on a side are never shown together.
            shadowTable.Find("tabel_head_down_woman").gameObject.SetActive(fighterM.m_Sex != 0);

            shadowTable.Find("tabel_head_up_man").gameObject.SetActive(fighterO.m_Sex == 0);
            shadowTable.Find("tabel_head_up_woman").gameObject.SetActive(fighterO.m_Sex != 0);

            //对方英雄头像
            SetHeroHead(shadowTable.Find("up_head"), fighterO);

            //我方英雄头像
            SetHeroHead(shadowTable.Find("down_head"), fighterM);
        }
        /// <summary>
        /// The first call stores the renderer's original material under "Material", so a later
        /// non-gold head can switch back after a gold texture load has replaced it. The icon id is
        /// taken from the head data's resource id when data exists, otherwise from m_HeadIcon
        /// itself.
        /// </summary>
        private void SetHeroHead(Transform trans, Fighter fighter)
        {
            if (trans != null)
            {
                var renderer = trans.GetComponent<MeshRenderer>();

                DataComponent dc = Util.AddComponent<DataComponent>(trans.gameObject);
                if (dc.GetObject("Material") == null)
                {
                    dc.AddObject("Material", renderer.material);
                }

                uint imageId = fighter.m_HeadIcon;
                bool bGold = false;
                var data = HeadImageMgr.Instance().GetHeadData(fighter.m_HeadIcon);
                if (data != null)
                {
                    imageId = data.m_ResId;
                    if (data.m_IsGold)
                    {
                        bGold = true;
                        uint cardId = data.m_ResId;
                        // For example, card 205 loads "205_Cold" from "card/gold/205", and the
                        // callback then requests "205" from "cardtexture/205".
                        string folder = "card/gold/" + cardId;
                        string iconName = cardId + "_Cold";
                        TextureMgs.GetInstance().LoadTexture(folder, iconName, renderer, renderer.gameObject, () =>
                        {
                            TextureMgs.GetInstance().LoadTexture("cardtexture/" + cardId, cardId + "", renderer, renderer.gameObject, null);
                        });
                    }
                }

                if (!bGold)
                {
                    if (renderer.material != null)
                    {
                        var mat = (Material)dc.GetObject("Material");
                        // Materials are compared by name, and the cached one is put back only when
                        // the current one differs.
                        if(renderer.material.name != mat.name)
                        {
                            renderer.material = mat;
                        }
                    }

                    HeadImageMgr.Instance().SetHead(trans.GetComponent<MeshRenderer>(), imageId, trans.gameObject);
                }

                // The head gets a CardAvatorEvent that carries the fighter's hero card.
                Util.AddComponent<CardAvatorEvent>(trans.gameObject).m_Card = fighter.m_HeroCard;
            }
        }

        /// <summary>
        /// Prefers the head node on the shadow table. Table prefabs without one fall back to the
        /// hero card's own transform.
        /// </summary>
        public Transform GetHeroHeadTrans(bool isLocal)
        {
            string name = "up_head";
            if (isLocal)
            {
                name = "down_head";
            }

            Transform head = GetObject().transform.Find("GameTabel/di/new/shadowCanvas/table/" + name);
            if (head != null)
            {
                return head;
            }

            if (isLocal)
            {
                return Scene.Get().GetLocalFighter().GetHeroCard().GetTransform();
            }
            else
            {
                return Scene.Get().GetOpponentFighter().GetHeroCard().GetTransform();
            }
        }

        public void InitHeroSkill()
        {
            // The lower button belongs to the local fighter. Its skill and skillgray children
            // become m_SkillObj and m_SkillGrayObj, which UpdateSkillIcon switches later. An
            // existing CardBtnEvent is reused and only its card is replaced.
            Transform trans = GetObject().transform.Find("TabelCanvas/down/Line/HeroSkillBtn");
            CardBtnEvent ce = trans.gameObject.GetComponent<CardBtnEvent>();
            if (ce == null)
            {
                Util.AddComponent<CardBtnEvent>(trans.gameObject).m_Card = Scene.Get().GetLocalFighter().m_HeroCard;
            }
            else
            {
                ce.m_Card = Scene.Get().GetLocalFighter().m_HeroCard;
            }

            m_DownSkillParent = trans;
            m_SkillObj = trans.Find("skill").gameObject;
            if (m_SkillObj != null)
            {
                ushort iconId = SkillIconDataMgr.GetInstance().GetIconId(Scene.Get().GetLocalFighter().m_HeroCard.GetCardData().GetId());
                if (iconId >= 0)
                {
                    // The icon name is "skill" followed by the id, e.g. 12 gives "skill12", loaded
                    // from "ui/skillicon". The grey variant below loads the same icon.
                    string iconName = "skill" + iconId;
                    TextureMgs.GetInstance().LoadTexture("ui/skillicon", iconName, m_SkillObj.GetComponent<MeshRenderer>(), null, null);
                }
            }

            m_SkillGrayObj = trans.Find("skillgray").gameObject;
            if (m_SkillGrayObj != null)
            {
                ushort iconId = SkillIconDataMgr.GetInstance().GetIconId(Scene.Get().GetLocalFighter().m_HeroCard.GetCardData().GetId());
                if (iconId >= 0)
                {
                    string iconName = "skill" + iconId;
                    TextureMgs.GetInstance().LoadTexture("ui/skillicon", iconName, m_SkillGrayObj.GetComponent<MeshRenderer>(), null, null);
                }
            }


            // The upper button belongs to the opponent. Only its colored icon is loaded, and no
            // grey variant is kept for it.
            trans = GetObject().transform.Find("TabelCanvas/up/Line/HeroSkillBtn");
            CardBtnEvent ce1 = trans.GetComponent<CardBtnEvent>();
            if (ce1 == null)
            {
                Util.AddComponent<CardBtnEvent>(trans.gameObject).m_Card = Scene.Get().GetOpponentFighter().m_HeroCard;
            }
            else
            {
                ce1.m_Card = Scene.Get().GetOpponentFighter().m_HeroCard;
            }

            GameObject skillObj2 = trans.Find("skill").gameObject;
            if (skillObj2 != null)
            {
                ushort iconId2 = SkillIconDataMgr.GetInstance().GetIconId(Scene.Get().GetLocalFighter().GetOpponent().m_HeroCard.GetCardData().GetId());
                if (iconId2 >= 0)
                {
                    string iconName = "skill" + iconId2;
                    TextureMgs.GetInstance().LoadTexture("ui/skillicon", iconName, skillObj2.GetComponent<MeshRenderer>(), null, null);
                }
            }
            m_UpSkillParent = trans;
        }

        // 根据是己方英雄是否可以使用技能，设置英雄技能图标显示
        public void UpdateSkillIcon(bool flag)
        {
            // Exactly one of the two icons is visible after each call. Before InitHeroSkill has
            // run, both are null and nothing changes.
            if (m_SkillObj != null && m_SkillGrayObj != null)
            {
                if (flag)
                {
                    m_SkillObj.SetActive(true);
                    m_SkillGrayObj.SetActive(false);
                }
                else
                {
                    m_SkillObj.SetActive(false);
                    m_SkillGrayObj.SetActive(true);
                }
            }
        }


        public static void SetOptionTipString(string text)
        {
        }

        //关闭游戏场景
        /// <param name="destroyGameSceneObject">反之为隐藏(false)</param>
        public void Close(bool destroyGameSceneObject = true)
        {
            // Logs the flag and the scene id before closing.
            LogUtil.Log("gamescene close destroyGameSceneObject=" + destroyGameSceneObject);
            if (m_Scene != null)
            {
                LogUtil.Log(" m_Scene id = " + m_Scene.m_EntityId);
            }
            if (destroyGameSceneObject)
            {
                // This branch undoes Init: chat leaves battle view, the object is destroyed, the
                // panel is dropped and the main camera that Init turned off is turned back on.
                ChatBox.GetInstance().ExitBattleView();
                this.DestroyObject();
                m_SkillSelectPanel = null;
                MainMonoBehaviour.SetMainCameraEnable(true);
            }
            else
            {
                // Hiding keeps the table object and the skill panel instance, so a later
                // activation can reuse them.
                m_SkillSelectPanel.Hiden(false);
            }
        }

        /// <summary>
        /// Returns the mana Text node for the upper or lower side, or null when that side's canvas
        /// is missing.
        /// </summary>
        public Transform GetUI_ManaNumTrans(bool isUp)
        {
            Transform moveNumParentTrans = null;
            if (isUp)
            {
                moveNumParentTrans = GetObject().transform.FindChild("TabelCanvas/up");
            }
            else
            {
                moveNumParentTrans = GetObject().transform.FindChild("TabelCanvas/down");
            }
            if (moveNumParentTrans == null)
                return null;

            return moveNumParentTrans.Find("Line/MoveNum");
        }


        /// <summary>
        /// Writes "current/max", e.g. 3 and 7 give "3/7". A negative max clears the text.
        /// </summary>
        public void SetUI_ManaNum(bool isUp, int current, int max, bool showChangeAction = false, float actionTime = -1, bool isXiuWei = false)
        {
            Transform moveNumParentTrans2 = null;
            if (isUp)
            {
                moveNumParentTrans2 = GetObject().transform.FindChild("TabelCanvas/up");
            }
            else
            {
                moveNumParentTrans2 = GetObject().transform.FindChild("TabelCanvas/down");
            }
            if (moveNumParentTrans2 == null)
            {
                return;
            }

            Transform moveNumTrans = moveNumParentTrans2.Find("Line/MoveNum");
            if (moveNumTrans != null)
            {
                if (max >= 0)
                {
                    moveNumTrans.GetComponent<Text>().text = current + "/" + max;
                }
                else
                {
                    moveNumTrans.GetComponent<Text>().text = "";
                }

                if (showChangeAction == true)
                {
                    if (actionTime < 0)
                    {
                        actionTime = 0.4f;
                    }

                    // The punch size is 1.5 times the current scale and the default duration is
                    // 0.4 s. DOComplete first finishes any running punch, so repeated calls do not
                    // compound the scale.
                    Vector3 value = moveNumTrans.localScale * 1.5f;
                    moveNumTrans.DOComplete();
                    moveNumTrans.DOPunchScale(value, actionTime, 10, 0);
                }
            }
        }

        /// <summary>
        /// Shared timing for ShowManaTips. Tips start 0.8 s apart: the counter holds when the
        /// current slot started, and the wait count says how many tips are still queued.
        /// </summary>
        const float m_manaTipDelayTime = 0.8f;
        static float m_manaTipDelayCounter = 0;
        static float m_manaWaitCount = 0;
        public void ShowManaTips(int value, bool isXiuwei, bool isLocalPlayer)
        {
            // Clones the ManaTip template into TabelCanvas above the side's Zone7. The child
            // chosen is "mana" or "xiuwei", followed by "/add" for positive values or "/del"
            // otherwise.
            Transform manaTip_parent = GetObject().transform.Find("HidenObject/ManaTip");
            if (manaTip_parent != null)
            {
                GameObject copyObj = GameObject.Instantiate(manaTip_parent.gameObject, GetObject().transform.Find("TabelCanvas")) as GameObject;

                Transform manatransform;
                if (isLocalPlayer == false)
                {
                    manatransform = GetObject().transform.Find("FighterUp/CZBattle/Zone7");
                }
                else
                {
                    manatransform = GetObject().transform.Find("FighterDown/CZBattle/Zone7");
                }

                copyObj.transform.position = manatransform.position + new Vector3(0, 1f, 0);

                string type = "mana";
                if (isXiuwei)
                {
                    type = "xiuwei";
                }

                if (value > 0)
                    type += "/add";
                else
                    type += "/del";
                Transform manaTip = copyObj.transform.Find(type);
                if (manaTip != null)
                {
                    manaTip.gameObject.SetActive(true);
                    // Positive values get a plus sign, e.g. 3 shows "+3". Negative values keep
                    // their own minus, and 0 shows "0" under "del".
                    manaTip.Find("AddText").GetComponent<Text>().text = (value > 0 ? "+" : "") + value;
                }

                //增加定时计时器
                float t = Time.realtimeSinceStartup - m_manaTipDelayCounter;
                // With tips still queued, the delay runs to the next free 0.8 s slot. For example,
                // one tip pending that started 0.3 s ago gives t = 0.8 - 0.3 = 0.5, so the new tip
                // starts 0.8 s after the first. With none pending, the tip starts at once and a
                // new slot begins now.
                if (m_manaWaitCount > 0)
                {
                    t = m_manaWaitCount * m_manaTipDelayTime - t % m_manaTipDelayTime;
                }
                else
                {
                    t = 0;
                    m_manaTipDelayCounter = Time.realtimeSinceStartup;
                }

                m_manaWaitCount += 1;
                // When the slot ends, the counter moves to now and the queue count drops by one,
                // so the next tip waits relative to this one.
                Util.DelayCall(t + m_manaTipDelayTime, GetObject(), () => 
                { 
                    m_manaTipDelayCounter = Time.realtimeSinceStartup;
                    m_manaWaitCount -= 1;
                });

                //位置偏移
                if (isLocalPlayer == false)
                {
                    // The opponent's tip is shifted 0.3 towards -Z and the local one towards +Z.
                    // Adds then float 0.5 towards +Z and removals 0.5 towards -Z.
                    copyObj.transform.position = copyObj.transform.position + new Vector3(0, 0, -0.3f);
                }
                else
                {
                    copyObj.transform.position = copyObj.transform.position + new Vector3(0, 0, 0.3f);
                }

                float targetz = copyObj.transform.position.z - 0.5f;
                if (value > 0)
                {
                    targetz = copyObj.transform.position.z + 0.5f;
                }


                // The clone stays hidden during its delay, appears when the move starts, and is
                // destroyed after the 1.2 s move.
                copyObj.SetActive(false);
                //原有代码中存在同时出现数值增加和减少的情况,故在这里修正一下动画
                copyObj.transform.DOMoveZ(targetz, 1.2f).OnComplete(() =>
                {
                    Util.SafeDestroyObject(copyObj);
                }).SetDelay(t).OnStart(() =>
                {
                    copyObj.SetActive(true);
                });
            }
        }

        public Transform GetLibraryNumTrans(bool isUp)
        {
            Transform libNumTrans = null;
            if (isUp)
            {
                libNumTrans = GetObject().transform.FindChild("TabelCanvas/up");
            }
            else
            {
                libNumTrans = GetObject().transform.FindChild("TabelCanvas/down");
            }
            if (libNumTrans == null)
                return null;

            return libNumTrans.Find("LibraryNum");
        }


        /// <summary>
        /// The same punch as the mana number, but with elasticity 1. A negative time falls back to
        /// 0.4 s.
        /// </summary>
        public void ShowLibraryNumChangeAction(Transform obj, float actionTime)
        {
            if (actionTime < 0)
            {
                actionTime = 0.4f;
            }

            Vector3 value = obj.localScale * 1.5f;
            obj.DOComplete();
            obj.DOPunchScale(value, actionTime, 10, 1);
        }
        /// <summary>
        /// Adds del to the number already shown, so the Text must hold an integer. Int32.Parse
        /// throws on empty or non-numeric text. For example, "12" with del -1 becomes "11", and the
        /// stack models are then set for 11 cards.
        /// </summary>
        public void AddUI_LibraryNum(bool isUp, int del, bool showChangeAction = false, float actionTime = -1)
        {
            // 计数器
            Transform libNumTrans = GetLibraryNumTrans(isUp);
            if (libNumTrans != null)
            {
                int cur = Int32.Parse(libNumTrans.GetComponent<Text>().text) + del;
                libNumTrans.GetComponent<Text>().text = "" + cur;

                if (showChangeAction == true)
                {
                    ShowLibraryNumChangeAction(libNumTrans, actionTime);
                }

                // The visible library models follow the new count.
                SetLibCardModels(isUp, cur);
            }
        }
        /// <summary>
        /// Overwrites the shown count and the model stack directly, with no parse, so this is what
        /// gives the Text its first number.
        /// </summary>
        public void SetUI_LibraryNum(bool isUp, int current, bool showChangeAction = false, float actionTime = -1)
        {
            // 计数器
            Transform libNumTrans = GetLibraryNumTrans(isUp);
            if (libNumTrans != null)
            {
                libNumTrans.GetComponent<Text>().text = "" + current;

                if (showChangeAction == true)
                {
                    ShowLibraryNumChangeAction(libNumTrans, actionTime);
                }

                SetLibCardModels(isUp, current);
            }
        }
        /// <summary>
        /// Shows model libN only while num &gt;= N and marks the highest visible one (sl). The edge
        /// mesh then shows on that one and on every slot above it. For example, with 5 slots and
        /// num 3: lib5 and lib4 hide, lib3 is the top with its edge on, and lib2 and lib1 have
        /// edges off. With num 0, sl stays 0, so every edge flag is on but every slot is hidden.
        /// </summary>
        public void SetLibCardModels(bool isUp, int num)
        {
            Transform librariesTrans = null;
            if (isUp)
            {
                librariesTrans = GetObject().transform.FindChild("FighterUp/CZLibrary/lib");
            }
            else
            {
                librariesTrans = GetObject().transform.FindChild("FighterDown/CZLibrary/lib");
            }
            if (librariesTrans == null)
            {
                return;
            }

            int sl = 0;
            // The loop walks down from childCount and looks children up by the names "lib1" to
            // "libN", so the children must follow that naming for every slot to be found.
            for (int i = librariesTrans.childCount; i >= 1; i--)
            {
                Transform trans = librariesTrans.FindChild("lib" + i);
                if (trans != null)
                {
                    trans.gameObject.SetActive(num >= i);
                    if (sl == 0 && num >= i)
                    {
                        sl = i;
                    }
                    //显示重边
                    UiUtil.SafeActiveObject(trans.Find("bg/Bg/Bg"), i >= sl);
                }
            }
        }

        //回合按钮的显示
        public void SetTurnBtn(bool visible)
        {
            // The button's active state always follows visible, but the animation only plays when
            // the value differs from the last call.
            m_Turn.SetActive(visible);

            if (m_isTurnOn != visible)
            {
                m_isTurnOn = visible;
                if (visible)
                {
                    m_Turn.GetComponent<Animation>().Play("TurnBtn_On");
                }
                else
                {
                    m_Turn.GetComponent<Animation>().Play("TurnBtn_Off");
                }
            }
        }
        public void SetTurnBtnString(bool isFront, string text)
        {
        }
        public void ShowTurnBtnTips(bool show)
        {
            // Turns the highlight child of the turn button on or off.
            m_Turn.transform.FindChild("bailight").gameObject.SetActive(show);
        }

        //获得装备节点
        public GameObject GetHeroWeaponNode(bool isUp, int index)
        {
            // Looks under the side's CZBattle/Zone7 for Equips, where index 0 maps to "Equip1".
            // Returns null if any level is missing.
            Transform heroCardTrans = null;
            if (isUp)
            {
                heroCardTrans = GetObject().transform.FindChild("FighterUp");
            }
            else
            {
                heroCardTrans = GetObject().transform.FindChild("FighterDown");
            }
            if (heroCardTrans == null)
                return null;

            Transform zoneBattleT = heroCardTrans.Find("CZBattle");
            if (zoneBattleT == null)
                return null;

            Transform heroT = zoneBattleT.Find("Zone7");
            if (heroT != null)
            {
                Transform equips = heroT.transform.Find("Equips");
                if(equips != null)
                {
                    Transform equip = equips.Find("Equip" + (index + 1));
                    if (equip != null)
                    {
                        return equip.gameObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Called when the zero-length move finishes. It shows the preview clone, which
        /// ClonePreViewCard left hidden, and places its buff and keyword tips.
        /// </summary>
        public static void RefreshPreviewCard()
        {
            if(p_PreViewCard != null)
            {
                p_PreViewCard.GetGameObject().SetActive(true);
                p_PreViewCard.GetCardRender().SetBuffAndKeyWordTipsPos();
            }
        }
        public static bool CheckPreviewCard()
        {
            //查看卡牌已经存在就不再执行
            if (p_PreViewCard != null && p_PreViewCard.GetGameObject().activeInHierarchy == true)
            {
                // True only while a preview clone exists and is active in the hierarchy.
                return true;
            }
            return false;
        }
        public static Card ClonePreViewCard(Card cd)
        {
            // The clone keeps the source serial id, so ShowPreviewCard can tell that a hovered
            // card is already previewed. It starts hidden, has no touch type, has its collider box
            // off and shows buff tips.
            Card newCard = cd.CloneCard();
            newCard.GetActionHandler().ClearAction(true);
            newCard.GetCardRender().SetPreviewCard(true, true);
            newCard.m_SerialId = cd.m_SerialId;
            newCard.GetGameObject().SetActive(false);
            newCard.GetCardRender().SetTouchEventType(ECardTouchType.None);
            newCard.GetCardRender().SetAllCardInfo();
            newCard.GetCardRender().ActiveCollBox(false);
            newCard.GetCardRender().ShowBuffTips(true);
            return newCard;
        }

        //显示查看卡牌节点
        public static void ShowPreviewCard(Card cd)
        {
            // During the deal phase, previews are blocked until the local fighter has redealt.
            if (Scene.Get().m_SceneState == ESceneState.Deal)
            {
                if (Scene.Get().GetLocalFighter().m_HasRedeal == false)
                {
                    return;
                }
            }
            // Cards without a serial id or card data are never previewed. The same goes for cards
            // in the hand confirm list and for cards in zones the local fighter cannot see.
            if (cd.m_SerialId <= 0)
                return;
            if (cd.m_CardData == null)
                return;

            if (CardTouchEvent2.s_Confirm2Cards.Contains(cd))
            {
                return;
            }
            if (cd.GetLocationCardZone() != null && !cd.GetLocationCardZone().m_IsLocalFighterCanSee)
            {
                return;
            }

            if (cd.m_isHero)
            {
                // For heroes, the card icon id is overwritten with the owner's head image when one
                // exists (non-zero), so the preview shows the chosen head.
                uint headResId = HeadImageMgr.Instance().GetCardImage(cd.GetOwner().m_HeadIcon);
                if (headResId > 0)
                {
                    cd.m_CardData.m_IconCardId = (UInt16)headResId;
                }
            }
            if (cd.IsInChooseTable())
                return;
            if (cd == null || cd.GetActionHandler() == null)   //防止卡牌被删除
                return;
            if (cd.GetActionHandler().IsInAction())
                return;
            if (cd == p_PreViewCard)
                return;
            // Hovering the same card again, or another object with the same serial, keeps the
            // current preview instead of rebuilding it.
            if (p_PreViewCard != null && cd.m_SerialId == p_PreViewCard.m_SerialId)
                return;

            if (p_PreViewCard != null)
            {
                // The old clone's render is destroyed and its cached head texture is dropped, so
                // previews do not pile up textures.
                p_PreViewCard.GetCardRender().DestroyObject();

                //删除缓存图片
                TextureMgs.GetInstance().RemoveCache(CardRender.GetUI_HeadTexturePath(p_PreViewCard.m_CardData, false, true), p_PreViewCard.m_CardData.m_IconCardId + "");

                p_PreViewCard = null;
            }

            //悬停时clone一个新卡出来
            if (p_PreViewCard == null)
            {
                p_PreViewCard = ClonePreViewCard(cd);
            }

            //引导提示信息
            if (Player.m_LocalPlayer.m_Guide.HasGuide(EGuideType.ShowPropTips))
            {
                p_PreViewCard.GetCardRender().ShowGuideTips(EGuideType.ShowPropTips, true);
            }
            if (Player.m_LocalPlayer.m_Guide.HasGuide(EGuideType.ShowUtilTips))
            {
                p_PreViewCard.GetCardRender().ShowGuideTips(EGuideType.ShowUtilTips, true);
            }

            //设置坐标方式
            Transform transform = p_PreViewCard.GetTransform();
            // Touch builds show the preview at 1.5 times scale.
            transform.localScale = new Vector3(1, 1, 1);
            if (Util.IS_TOUCH_OPERATION)
            {
                transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f);
            }
            
            // DOComplete ends any move still running on this transform, so the card is placed from
            // its final state.
            transform.DOComplete();
            // 使用 lookat 会导致相机远的时候UP（y轴）会变到牌后面
            transform.up = -Camera.main.transform.forward;
            transform.right = Camera.main.transform.right;
            transform.forward = Camera.main.transform.up;

            // 设置偏移向量方向
            Vector3 offset = new Vector3(0, 0, 0);
            // Cards outside the hand are offset sideways by 2.5 world units, or 4.5 (1.2 × 3.75)
            // on touch, towards the centre of the screen. For example, a card at viewport x 0.7
            // gets -2.5, so its preview appears on its left.
            if (cd.GetLocationCardZone() == null || cd.GetLocationCardZone().m_CardZoneType != ECardZone.Hand)
            {
                Vector3 vec = Camera.main.WorldToViewportPoint(cd.GetTransform().position);
                offset.x = 2.5f;
                if (Util.IS_TOUCH_OPERATION)
                {

                    offset.x = 1.2f * 3.75f;
                }
                if (vec.x > 0.5)
                    offset.x *= -1;
            }

            // 设置视角范围[0 - 1]，限制在可见范围内
            Vector3 vettarget = Camera.main.WorldToViewportPoint(cd.GetTransform().position + offset);
            // The viewport z is the distance from the camera used by ViewportToWorldPoint. The
            // clamps keep x in [0.175, 0.835] and y in [0.43, 0.53]. For example, x 0.9 becomes
            // 0.835.
            vettarget.z = 10.5f;
            float edgeMinX = 0.175f;
            float edgeMaxX = 0.835f;
            float edgeMinY = 0.43f;
            float edgeMaxY = 0.53f;
            if (vettarget.x < edgeMinX)
                vettarget.x = edgeMinX;
            if (vettarget.x > edgeMaxX)
                vettarget.x = edgeMaxX;
            if (vettarget.y < edgeMinY)
                vettarget.y = edgeMinY;
            if (vettarget.y > edgeMaxY)
                vettarget.y = edgeMaxY;

            // 将悬浮牌 展示整张牌表视角范围内
            if (cd.GetLocationCardZone() != null && cd.GetLocationCardZone().m_CardZoneType == ECardZone.Hand)
            {
                // Hand cards are always shown at viewport height 0.45, and heroes always at x
                // 0.32, whatever the clamp gave.
                vettarget.y = 0.45f;
                if (Util.IS_TOUCH_OPERATION)
                {
                    vettarget.y = 0.45f;
                }
            }
            if (cd.m_isHero)
            {
                vettarget.x = 0.32f;
            }

            Vector3 target = Camera.main.ViewportToWorldPoint(vettarget);

            // The move has zero duration. Its completion callback makes the hidden clone visible
            // and lays out its tips.
            if (Util.IS_TOUCH_OPERATION)
            {
                transform.DOMove(target, 0.0f).OnComplete(() =>
                {
                    RefreshPreviewCard();
                });
            }
            else
            {
                transform.DOMove(target, 0.0f).OnComplete(() =>
                {
                    RefreshPreviewCard();
                });
            }

            // 引导中悬浮牌逻辑
            if (!cd.m_isHero)
            {
                // While a guide runs, any hover of a non-hero card sets m_PreCardFlag. m_SeeCard
                // is set when the card matches the guide's card id or serial id, or a fixed card
                // name for that guide type.
                if (GuideMgr.GetInstance().m_CurGuide != null)
                {
                    GuideMgr.GetInstance().m_CurGuide.m_Data.m_PreCardFlag = true;
                    if ((cd.GetCardData().GetId() == GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardId) &&
                        (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeCard))
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard = true;
                    }
                    else if ((cd.GetCardData().GetName() == "值年太岁") &&
                            (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeNpcCard))
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard = true;
                    }
                    else if ((cd.GetCardData().GetName() == "天山折梅") &&
                            GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeMagicCard)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard = true;
                    }
                    else if ((cd.GetCardData().GetName() == "飞将军") &&
                            (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.FirstAttack))
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard = true;
                    }
                    else if ((GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeNpcEquip) &&
                             (cd.m_SerialId == GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardSid))
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard = true;
                    }
                    else if ((GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.TrigerUseStackMagicCard) &&
                             (cd.m_SerialId == GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardSid))
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard = true;
                    }
                }
            }
            else
            {
                // For the two fixed hero card ids, a running NpcSkill guide is marked as seen.
                if (cd.GetCardData().GetId() == 1093 || cd.GetCardData().GetId() == 1081)
                {
                    if (GuideMgr.GetInstance().m_CurGuide != null &&
                        GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.NpcSkill)
                        GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard = true;
                }
            }

            // 重置无操作时间
            Scene.Get().m_NoActionTime = 0.0f;

            //战场上的生物牌显示高亮；手牌显示是否可用的特效
            if (cd.GetCardZone().GetCardZoneType() == ECardZone.Battle)
            {
                // Battlefield creatures get the small highlight at their own position.
                if (cd.GetCardData().m_Type == ECardType.Creature)
                {
                    Scene.Get().m_GameScene.ShowMiniCardHighLight(true, cd.GetTransform().position);
                }
            }
            else if (cd.GetCardZone().GetCardZoneType() == ECardZone.Hand)
            {
                // 检查是否是合法的出牌阶段和出牌时机
                bool canUse = FightUtil.CanUseHandCard(Scene.Get(), Scene.Get().GetLocalFighter(), cd, true);
                
                // 欢迎场景中对话引导时，手牌不显示可用特效
                if (Scene.Get().m_SceneType == ESceneType.WelecomeScene && GuideMgr.GetInstance().m_CurGuide != null)
                {
                     // Even a playable hand card shows no usable effect while the welcome scene is
                     // running a talk guide.
                     if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.ShowTalks
                        || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.ShowBeginTalk)
                        canUse = false;
                }
                // The usable effect goes on the preview clone, not on the hand card itself.
                ParticleSystemMgr.ShowEffect(p_PreViewCard.GetTransform(), ParticleConfig.ParticleType_HandCardCanUse, canUse, 0, 0);
            }
        }


        //是否显示查看卡牌详细信息
        public static bool IsShowPreviewCard()
        {
            // True when any child of the shared temp card parent is active. The stack preview card
            // is also moved there, so it counts too.
            bool isShowPreviewCard = false;
            for (int i = 0; i < MainMonoBehaviour.s_TempSaveCardParent.childCount; ++i)
            {
                Transform child = MainMonoBehaviour.s_TempSaveCardParent.GetChild(i);
                if (child != null && child.gameObject.activeInHierarchy == true)
                {
                    isShowPreviewCard = true;
                    break;
                }
            }
            return isShowPreviewCard;
        }


        /// <summary>
        /// 关闭查看卡牌细节
        /// </summary>
        /// <param name="cd">关闭的牌</param>
        public static void ClosePreviewCard(Card cd = null)
        {
            // Nothing happens without a current preview, not even turning off the highlight.
            if (p_PreViewCard == null)
                return;
            //npc卡牌相关的引导
            if (GuideMgr.GetInstance().m_CurGuide != null)
            {
                // Closing a preview after the NPC card guide's card has been seen completes the
                // guide: its behaviour completes, the guide finishes, guide 47 is removed and a
                // priority change is sent.
                if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeNpcCard)
                {
                    if (GuideMgr.GetInstance().m_CurGuide.m_Data != null && GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard == true)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_SceneBhv.OnCompleted();
                        GuideMgr.GetInstance().FinishGuide();
                        Player.GetLocalPlayer().m_Guide.RemoveGuide(47);
                        Scene.Get().SendPriorityChangeMsg();
                    }
                }
            }
            
            // With no card given, the preview always closes. With a card given, it closes only
            // when the serial ids match, so a stale close from another card leaves the current
            // preview alone.
            bool canClose = false;
            if (cd == null)
                canClose = true;
            else if (p_PreViewCard.m_SerialId == cd.m_SerialId)
                canClose = true;
            if (canClose)
            {
                if (p_PreViewCard.GetGameObject() != null)
                {
                    p_PreViewCard.GetGameObject().SetActive(false);
                    p_PreViewCard.GetCardRender().DestroyObject();

                    //删除缓存图片
                    TextureMgs.GetInstance().RemoveCache(CardRender.GetUI_HeadTexturePath(p_PreViewCard.m_CardData, false, true), p_PreViewCard.m_CardData.m_IconCardId + "");
                }
                // Reaching here with the highlight call below means the highlight is turned off
                // even when the preview stays open.
                p_PreViewCard = null;
            }

            //关闭高亮显示
            Scene.Get().m_GameScene.ShowMiniCardHighLight(false, Vector3.zero);
        }


        /// <summary>
        /// 显示操作提示面板,最多同时显示两个按钮
        /// </summary>
        /// <param name="text">提示文字</param>
        /// <param name="btnStr">第一个按钮的文字</param>
        /// <param name="uactoin">第一个按钮的回调</param>
        /// <param name="btnStr2">第二个按钮的文字</param>
        /// <param name="uactoin2">第二个按钮的回调</param>
        public static void ShowOperateTip(string text = "", string btnStr = "", UnityEngine.Events.UnityAction uactoin = null, string btnStr2 = "", UnityEngine.Events.UnityAction uactoin2 = null)
        {
            // Does nothing when no match table is registered.
            if (GameScene.Get() == null)
                return;

            Transform panelTrans = GameScene.Get().m_OperateTipTransform;
            panelTrans.gameObject.SetActive(true);

            panelTrans.Find("Text").GetComponent<Text>().text = text;

            Transform btn = panelTrans.FindChild("Button");
            Transform btn2 = panelTrans.FindChild("Button2");
            // A button appears only when both its text is non-empty and its callback is non-null.
            // Otherwise it is hidden and its listeners removed, so an old callback cannot fire.
            if (btnStr != "" && uactoin != null)
            {
                btn.gameObject.SetActive(true);
                btn.FindChild("Text").GetComponent<Text>().text = btnStr;


                // Text equal to "Cancel", or to the localized "Cancel" string, gets the cancel
                // sprite and glow. Any other text gets the skip look.
                if ("Cancel" == btnStr || Util.GetString("Cancel") == btnStr)
                {
                    if (btn.FindChild("btn_cancel").GetComponent<Image>())
                    {
                        btn.GetComponent<Image>().sprite = btn.FindChild("btn_cancel").GetComponent<Image>().sprite;
                    }

                    UiUtil.SafeActiveObject(btn.FindChild("btn_cancel/huiheBtn_cancel"), true);
                    UiUtil.SafeActiveObject(btn.FindChild("btn_skip/huiheBtn_skip"), false);
                }
                else
                {
                    if (btn.FindChild("btn_skip").GetComponent<Image>())
                    {
                        btn.GetComponent<Image>().sprite = btn.FindChild("btn_skip").GetComponent<Image>().sprite;
                    }
                    UiUtil.SafeActiveObject(btn.FindChild("btn_cancel/huiheBtn_cancel"), false);
                    UiUtil.SafeActiveObject(btn.FindChild("btn_skip/huiheBtn_skip"), true);
                }

                UiUtil.BtnAddOnClickListener(btn.gameObject, () =>
                {
                    // Clicks do nothing in watch mode. Otherwise the panel closes before the
                    // callback runs, so a callback that opens a new tip is not closed right after.
                    if (Scene.Get().m_IsWatchMode == true)
                    {
                        return;
                    }
                    CloseOperateTip();
                    if (uactoin != null)
                        uactoin();
                }, true, true);
            }
            else
            {
                btn.gameObject.SetActive(false);
                btn.GetComponent<Button>().onClick.RemoveAllListeners();
            }



            if (btnStr2 != "" && uactoin2 != null)
            {
                btn2.gameObject.SetActive(true);
                btn2.FindChild("Text").GetComponent<Text>().text = btnStr2;
                UiUtil.BtnAddOnClickListener(btn2.gameObject, () =>
                {
                    if (Scene.Get().m_IsWatchMode == true)
                    {
                        return;
                    }
                    CloseOperateTip();
                    if (uactoin2 != null)
                        uactoin2();
                }, true, true);
            }
            else
            {
                btn2.gameObject.SetActive(false);
                btn2.GetComponent<Button>().onClick.RemoveAllListeners();
            }

            // Showing the tip hides the turn button and sets the scene's refresh countdown to 3.
            // CloseOperateTip sets it to 0.3.
            GameScene.Get().SetTurnBtn(false);

            // 强制刷新，否则出现问题时，依然不能出卡
            Scene.Get().m_UpdateTurnButtonCountTime = 3;
        }

        /// <summary>
        /// 关闭操作提示面板
        /// </summary>
        public static void CloseOperateTip()
        {
            if (GameScene.Get() == null)
                return;
            GameScene.Get().m_OperateTipTransform.gameObject.SetActive(false);

            Scene.Get().m_UpdateTurnButtonCountTime = 0.3f;

        }

        /// <summary>
        /// Runs the per-frame work: arrows, the choose table countdown and help tips, then moves
        /// the followers to the current corner positions.
        /// </summary>
        public void OnUpdate()
        {
            foreach (ArrowMark arrow in ArrowMark.s_Arrows)
            {
                arrow.updateArrow();
            }

            if (m_ChooseTable != null)
                m_ChooseTable.UpdateCounting();

            HelpTip.GetInstance().Update();

            // A follower stays put when its corner node was not found in InitHeYeAnimtion, because
            // setPositionByHYOffset skips null corners.
            setPositionByHYOffset(m_HyBig_TL, m_OpponentGraveyardTrans);
            setPositionByHYOffset(m_HyBig_TR, m_OpponentLibNumTrans);
            setPositionByHYOffset(m_HyBig_TR, m_OpponentLibTrans);
            setPositionByHYOffset(m_HyBig_BL, m_LocalGraveyardTrans);
            setPositionByHYOffset(m_HyBig_BR, m_LocalLibNumTrans);
            setPositionByHYOffset(m_HyBig_BR, m_LocalLibTrans);
        }

        public void ShowSkillSelectPanel(bool show, Card card = null, bool isPreView = false, bool isUp = false)
        {
            // 玩家技能引导中，标记已查看
            if (isUp == false)
            {
                // For the local side, a running PlayerSkill guide is marked as seen on every call,
                // including calls that hide the panel.
                if (GuideMgr.GetInstance().m_CurGuide != null &&
                    GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.PlayerSkill)
                {
                    GuideMgr.GetInstance().m_CurGuide.m_Data.m_SeeCard = true;
                }
            }

            // Only creature cards open the panel. Any other request, including show with a null or
            // non-creature card, hides it.
            if (show == true && card != null && card.ToCreatureCard() != null)
            {
                m_SkillSelectPanel.Show(card.ToCreatureCard(), isPreView, isUp);
            }
            else
            {
                m_SkillSelectPanel.Hiden(isPreView, isUp);
            }
        }


        /// <summary>
        /// 查看墓碑区卡牌结束
        /// </summary>
        public static void OnSeeGraveyardZoneEnd(List<Card> cards)
        {
            LogUtil.Log("查看废卡堆 ======Finish ");

            // The table is closed only if it is still in graveyard viewing mode, so a callback
            // arriving after another selection has taken over leaves it alone.
            ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
            if (ctable.m_BhvType == BhvArgType.SeeGraveyardCards)
            {
                ctable.CloseTable(true);
            }
        }

        public static void OpenGraveyardZone(CardZone zone)
        {
            ChooseTable ctable = Scene.Get().m_GameScene.m_ChooseTable;
            // An already open table blocks a second graveyard view.
            if (ctable.IsActived())
                return;

            // 设置可视化界面
            ctable.ActiveTable(delegate
            {
                ctable.Init(BhvArgType.SeeGraveyardCards);
                ctable.m_GravyZone = zone;

                // 墓碑牌按进入顺序倒序排列
                for (int i = 0; i < zone.m_EnteredCardModels.Count; ++i)
                {
                    // Cards are pushed newest first. For example, A, B and C entered in that order
                    // are pushed as C, B, A.
                    Card c = zone.m_EnteredCardModels[zone.m_EnteredCardModels.Count - 1 - i];
                    c.GetGameObject().SetActive(true);
                    ctable.PushCard(c);
                }
                ctable.PushCardEnded();

                // The close handler is added with += on the table's callback.
                ctable.m_CallBackFun += new ChooseTable.ChooseFinishedCallBack(OnSeeGraveyardZoneEnd);
            });
        }

        //根据当前场景是否有战局返回
        public static Transform GetRootTransform()
        {
            // Without a game scene, the main camera's transform serves as the root.
            GameScene gameScene = SceneMgr.GetInstance().m_GameScene;
            if (gameScene == null)
            {
                return Camera.main.transform;
            }
            else
            {
                return gameScene.m_TableRoot;
            }
        }

        //显示回合数
        public void SetTurnCount(int turnCount)
        {
            if (m_Text_TurnCount == null)
            {
                return;
            }
            // For example, turn 5 gives "第5回合".
            m_Text_TurnCount.GetComponent<Text>().text = "第" + turnCount + "回合";
        }

        //显示倒计时文字
        public void ShowTimeCounting(int fighterIndex, ETimeType timeType)
        {
            // A negative fighter index or a PVE scene hides both total timers, both countdowns and
            // the reserve time.
            if (fighterIndex < 0 || Scene.IsPVE(m_Scene.m_SceneType))
            {
                for (int i = 0; i < 2; i++)
                {
                    m_TimeCountingNodes[i][0].gameObject.SetActive(false);
                    m_TimeCountingNodes[i][1].gameObject.SetActive(false);
                }
                m_ReserveTimeNode.gameObject.SetActive(false);
                return;
            }

            int occupyTime = 0;
            int seq = 0;
            string occupyString = "";
            for (int i = 0; i < 2; i++)
            {
                // Each fighter's total time is clamped at 0 and shown as mm:ss, e.g. 125 gives
                // "02:05". A total of 0 shows a fixed message instead.
                occupyTime = (int)m_Scene.m_Fighters[i].m_CountingTime[0]; //m_CountingTime[0]已经是经过计算之后的值了，所以这里不需要计算
                if (occupyTime < 0)
                    occupyTime = 0;

                occupyString = string.Format("{0:D2}:{1:D2}", occupyTime / 60, occupyTime % 60);
                if (occupyTime > 0)
                {
                    occupyString = string.Format("{0:D2}:{1:D2}", occupyTime / 60, occupyTime % 60);
                }
                else
                {
                    occupyString = "思考时间减少";
                }

                // Fighter indices map to the node pairs: the local fighter uses 0 (lower) and the
                // other uses 1 (upper).
                seq = i == m_Scene.m_LocalFighterIndex ? 0 : 1;
                m_TimeCountingNodes[seq][0].gameObject.SetActive(true);
                m_TimeCountingNodes[seq][0].gameObject.GetComponent<Text>().text = occupyString;
            }

            int leftTime = 0;
            seq = 0;
            string newText = "";

            seq = fighterIndex == m_Scene.m_LocalFighterIndex ? 0 : 1;
            leftTime = 0;
            bool isShow = false;
            bool isReserve = false;

            int reserveTime = (int)m_Scene.m_Fighters[fighterIndex].m_CountingTime[4];
            if (reserveTime < 0)
                reserveTime = 0;

            // The turn countdown ([1]) appears at 20 s or less, and the operation countdown ([2])
            // at 5 s or less. Any other time type leaves leftTime 0 and hides the countdown.
            if (timeType == ETimeType.TurnTime)
            {
                leftTime = (int)m_Scene.m_Fighters[fighterIndex].m_CountingTime[1];
                isShow = leftTime <= 20;
            }
            else if (timeType == ETimeType.OpTime)
            {
                leftTime = (int)m_Scene.m_Fighters[fighterIndex].m_CountingTime[2];
                isShow = leftTime <= 5;
            }

            if (leftTime < 0)
                leftTime = 0;

            m_TimeCountingNodes[seq][1].gameObject.SetActive(isShow);
            // The countdown on the other side is always hidden, so only the active fighter shows
            // one.
            m_TimeCountingNodes[(seq + 1) % 2][1].gameObject.SetActive(false);
            if (isShow)
            {
                Text title = m_TimeCountingNodes[seq][1].gameObject.GetComponent<Text>();
                // While time is left, or through turn 4, the countdown is white. After turn 4,
                // when time has run out, it switches to the reserve time ([4]) in yellow. For
                // example, leftTime 0 on turn 6 with reserve 30 shows a yellow "30".
                if (leftTime > 0 || m_Scene.m_TurnCount <= 4)
                {
                    newText = string.Format("{0}", leftTime);
                    title.color = Color.white;
                }
                else
                {
                    newText = string.Format("{0}", reserveTime);
                    title.color = Color.yellow;
                    isReserve = true;
                }

                // The tick sound plays only when the text changes, so repeated calls within one
                // second stay silent. The last second and below uses "ding", and the rest use
                // "di".
                if (title.text != newText)
                {
                    title.text = newText;

                    // 读秒音效
                    if (leftTime <= 1)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ding", ESoundPlayChannel.None);
                    }
                    else
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("di", ESoundPlayChannel.None);
                    }
                }
            }

            // The reserve label shows only for the local fighter after turn 4, while a white
            // countdown is shown.
            if ((isShow == true) && (isReserve == false) && (fighterIndex == m_Scene.m_LocalFighterIndex)
                && (m_Scene.m_TurnCount > 4))
            {
                m_ReserveTimeNode.GetComponent<Text>().text = string.Format("备用时间:{0}", reserveTime);
                m_ReserveTimeNode.gameObject.SetActive(true);
            }
            else
            {
                m_ReserveTimeNode.gameObject.SetActive(false);
            }
        }

        //显示弹出式提示
        public void ShowTipDialog(bool isShow, string tip = null)
        {
            // The tip text is only written when the dialog is shown. Hiding leaves the old text in
            // place.
            m_TipDialog.gameObject.SetActive(isShow);
            if (isShow)
            {
                m_TipDialog.FindChild("Text").GetComponent<Text>().text = tip;
            }
        }


        /// <summary>
        /// 显示修炼牌额外触发的卡牌
        /// </summary>
        public void ShowManaTrigerCard(ushort cardid)
        {
            // Unknown card ids do nothing. Otherwise the previous card under ShowManaCardPos is
            // cleared and a fresh render is created with its collider off.
            CardData data = CardDataMgr.GetInstance().GetCardData(cardid);
            if (data == null)
                return;

            Util.SafeDestroyObjectChildren(m_TableRoot.Find("ShowManaCardPos"));

            Card card = new Card();
            card.m_CardData = data;
            card.m_CardId = cardid;
            card.m_RenderType = CardRenderCreator.GetCardRenderType(card);
            card.CreateRender();

            Transform trans = card.GetCardRender().GetObject().transform;
            trans.gameObject.SetActive(true);
            trans.GetComponent<Collider>().enabled = false;

            trans.SetParent(m_TableRoot.Find("ShowManaCardPos"), false);
            // The card starts at the local mana zone at scale 0.1, moves to the slot and grows to
            // full size in 0.4 s, stays for 3 s, shrinks in 0.1 s and is deleted, about 3.5 s in
            // all.
            trans.position = m_TableRoot.Find("FighterDown/CZMana").position;
            trans.localScale = new Vector3(0.1f, 0.1f, 0.1f);

            Sequence s = DOTween.Sequence();
            s.Append(trans.DOLocalMove(Vector3.zero, 0.4f));
            s.Join(trans.DOScale(Vector3.one, 0.4f));
            s.AppendInterval(3.0f);
            s.Append(trans.DOScale(Vector3.zero, 0.1f));
            s.AppendCallback(() =>
            {
                UiUtil.SafeDeleteObject(trans);
            });
        }

        /// <summary>
        /// 显示结算区Top的卡牌
        /// </summary>
        public void ShowStackPreViewCard(Card cd)
        {
            // Only magic and instant magic cards with a serial id and data are shown. The same
            // card twice keeps the current clone.
            if (cd.m_SerialId <= 0)
                return;
            if (cd.m_CardData == null)
                return;
            if (cd.GetCardData().m_Type != ECardType.Magic && cd.GetCardData().m_Type != ECardType.InstantMagic)
                return;

            if (m_StackPreviewTrans == null)
                return;

            if (cd == m_StackPreviewCard)
                return;
            if (m_StackPreviewCard != null)
            {
                m_StackPreviewCard.GetCardRender().DestroyObject();
                m_StackPreviewCard = null;
            }

            m_StackPreviewCard = cd.CloneCard();
            //清除卡牌动作
            m_StackPreviewCard.GetActionHandler().ClearAction(true);

            m_StackPreviewCard.GetGameObject().SetActive(true);
            m_StackPreviewCard.GetCardRender().SetTouchEventType(ECardTouchType.None);
            m_StackPreviewCard.GetCardRender().SetAllCardInfo();
            m_StackPreviewCard.GetCardRender().ActiveCollBox(false);

            Transform transform = m_StackPreviewCard.GetTransform();

            transform.SetParent(m_StackPreviewTrans.transform, false);
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;

            // The clone is placed at ShowCardPos first and then moved to the temp parent with its
            // world position kept, so it stays where the slot is but is no longer owned by the
            // table.
            transform.SetParent(MainMonoBehaviour.s_TempSaveCardParent, true);

            // After 3 s it shrinks over 0.1 s and is only hidden. The next call or
            // CloseStackPreViewCard destroys it.
            transform.DOScale(0.0f, 0.1f).SetDelay(3.0f).OnComplete(() =>
            {
                m_StackPreviewCard.GetGameObject().SetActive(false);
            });
        }

        /// <summary>
        /// 关闭中间结算区的牌
        /// </summary>
        public static void CloseStackPreViewCard()
        {
            // Does nothing when no stack preview exists. It destroys the render only if the object
            // is still there, but always clears the reference.
            if (m_StackPreviewCard == null)
                return;
            if (m_StackPreviewCard.GetGameObject() != null)
            {
                m_StackPreviewCard.GetGameObject().SetActive(false);
                m_StackPreviewCard.GetCardRender().DestroyObject();
            }

            m_StackPreviewCard = null;
        }

        //显示行动开始提示
        public void ShowActionStartTips(bool isSelf, float showTime)
        {
            GameObject actionTipsPanel = m_TableRoot.Find("TabelCanvasTop/ActionTipsPanel").gameObject;
            if (actionTipsPanel != null)
            {
                actionTipsPanel.SetActive(true);

                // The lower panel is for the local fighter and the upper one for the opponent. It
                // hides after a fixed 1.5 s.
                actionTipsPanel.transform.Find("up").gameObject.SetActive(!isSelf);
                actionTipsPanel.transform.Find("down").gameObject.SetActive(isSelf);

                Util.DelayCall(1.5f, GetObject(), () =>
                {
                    actionTipsPanel.SetActive(false);
                });
            }
        }

        /// <summary>
        /// 设置结算UI的显示
        /// </summary>
        /// <param name="show"></param>
        /// <param name="title"></param>
        /// <param name="text"></param>
        public void ShowGameResultUI(bool show, string title = "", string text = "")
        {
            // Init calls this with false to start with the panel hidden. When shown, the button
            // gets OnCloseGameScene as its handler.
            UnityEngine.GameObject gameResultPanel = m_TableRoot.Find("TabelCanvasTop/GameResult").gameObject;
            if (gameResultPanel != null)
            {
                gameResultPanel.SetActive(show);
                if (show)
                {
                    gameResultPanel.transform.Find("title").GetComponent<Text>().text = title;
                    gameResultPanel.transform.Find("text").GetComponent<Text>().text = text;
                    UiUtil.BtnAddOnClickListener(gameResultPanel.transform, "Button", this.OnCloseGameScene, true, true);
                }
            }
        }

        //关闭“对战场景”
        public void OnCloseGameScene()
        {
            LogUtil.Log(">>> OnCloseGameScene");
            ShowGameResultUI(false);

            //播放升级界面
            if(m_IsLevelupInScene)
            {
                // With the level-up flag set, the level-up popup for the player's current level is
                // queued before the result popup.
                LevelUpUI.CreateArg arg = new LevelUpUI.CreateArg();
                arg.m_level = Player.GetLocalPlayer().m_Level;

                UiOpenOptionAndStyle levelUpUIArg = UiOpenOptionAndStyle.NewPopupScene();
                levelUpUIArg.m_CreateArg = (object)arg;
                PopUIMgr.GetInstance().InsertPopUI(new PopUIArg(EUiTag.LevelUp, levelUpUIArg));
            }

            UiOpenOptionAndStyle resultUIArg = UiOpenOptionAndStyle.NewPopupScene();
            // The cached m_ResultData is passed to the result popup as it stands.
            resultUIArg.m_CreateArg = (object)m_ResultData;
            PopUIMgr.GetInstance().InsertPopUI(new PopUIArg(EUiTag.Result, resultUIArg));
        }

        //执行对战开始提示
        public void PlayerGameStartTips()
        {
            //回合开始提示
            UnityEngine.GameObject gameStartPanel = m_TableRoot.Find("GameTabel/GameStartTips").gameObject;
            if (gameStartPanel != null)
            {
                // Each call clones the start tips template in place and shows the clone. The
                // template itself stays as it is.
                UnityEngine.GameObject newTips = UnityEngine.GameObject.Instantiate(gameStartPanel) as UnityEngine.GameObject;
                newTips.transform.SetParent(gameStartPanel.transform.parent, false);
                newTips.transform.localPosition = gameStartPanel.transform.localPosition;
                newTips.SetActive(true);
            }
        }

        /// <summary>
        /// 显示提示面板
        /// </summary>
        public static void PushHelpTipsUI()
        {
            // Needs a registered table and m_CanvasTop. Each opening rebuilds the list from
            // scratch and rewires the buy and close buttons.
            GameScene gameScene = Get();
            if (gameScene == null || gameScene.m_CanvasTop == null)
                return;
            Transform tipsForm = gameScene.m_CanvasTop.FindChild("HelpTips");
            if (tipsForm != null)
            {
                tipsForm.gameObject.SetActive(true);
                Transform tipListNode = tipsForm.FindChild("Content");
                Transform tempTplNode = tipsForm.FindChild("TempText");

                if (tipListNode != null)
                {
                    Util.SafeDestroyObjectChildren(tipListNode);
                }

                // 购买提示
                UiUtil.BtnAddOnClickListener(tipsForm.FindChild("Button2").gameObject, () =>
                {
                    Player.m_LocalPlayer.m_DupScene.BuyTips(Player.m_LocalPlayer.m_DupScene.m_CurLevelId);
                }, true, true);

                // 关闭按钮
                UiUtil.BtnAddOnClickListener(tipsForm.FindChild("Button").gameObject, () =>
                {
                    tipsForm.gameObject.SetActive(false);
                }, true, true);

                // 读取提示信息
                DupInfo dupInfo = Player.GetLocalPlayer().m_DupScene.m_DupSceneRecord[Player.GetLocalPlayer().m_DupScene.m_CurLevelId] as DupInfo;
                // Tips for the current level come from the level record. Empty or null entries are
                // skipped. When the bought tips reach maxTipsCount, e.g. 3 of 3, the buy button
                // hides.
                if (dupInfo != null)
                {
                    for (int i = 0; i < dupInfo.tipsVec.Count; ++i)
                    {
                        if (dupInfo.tipsVec[i] != null && dupInfo.tipsVec[i] != "")
                        {
                            Transform newTip = UnityEngine.Object.Instantiate(tempTplNode);
                            newTip.gameObject.SetActive(true);
                            newTip.GetComponent<Text>().text = dupInfo.tipsVec[i];
                            newTip.SetParent(tipListNode, false);
                        }
                    }

                    if (dupInfo.tipsVec.Count >= dupInfo.maxTipsCount)
                    {
                        tipsForm.FindChild("Button2").gameObject.SetActive(false);
                    }
                }

                // With no record or no tips, FirstTip shows the buy note, formatted with the max
                // count (0 if there is no record) and 100.
                if (dupInfo == null || dupInfo.tipsVec.Count == 0)
                {
                    tipsForm.FindChild("FirstTip").GetComponent<Text>().text = Util.GetString("NoteBuyTip", dupInfo == null ? 0 : dupInfo.maxTipsCount, 100);
                }
                else
                {
                    tipsForm.FindChild("FirstTip").GetComponent<Text>().text = (""); ;
                }
            }
        }

        public void OnGiveup()
        {
            // The static flag is set before any branch, so it is set however the give-up ends.
            HallScene.m_OnTest_DontShowGuide = true;

            Scene scene = SceneMgr.GetInstance().m_Scene;
            if (scene.m_IsWatchMode == true)
            {
                // A watcher only sends WatchExit and goes straight back to the hall.
                scene.m_GameConn.BeginWritePacket((int)EScenePacket.WatchExit);
                scene.m_GameConn.EndPacket();
                Scene.Get().BackToHall(scene.m_EntityId);
                return;
            }

            // Giving up sends a surrender request only while the security session is set up and
            // the state is no later than Attack. Otherwise the player goes straight back to the
            // hall.
            if (scene.m_GameConn.IsSecurityInited()
                && scene.m_SceneState <= ESceneState.Attack)
            {
                // The scene entity id is passed as an object, so OnGiveUp can drop a request that
                // belongs to an earlier scene.
                OnGiveUp(scene.m_EntityId);
            }
            else
            {
                Scene.Get().BackToHall(scene.m_EntityId);
            }
        }
        private void OnGiveUp(object sceneIdArg)
        {
            // The request is ignored when no scene exists or when the id is a ulong that differs
            // from the current scene's id. A null or non-ulong id is not checked.
            Scene scene = SceneMgr.GetInstance().m_Scene;
            if (scene == null)
                return;
            //这个场景不是当前的场景了
            if (sceneIdArg != null && sceneIdArg is ulong && (ulong)sceneIdArg != scene.m_EntityId)
            {
                return;
            }

            // 观战者的投降则为请求返回大厅
            if (scene.m_IsWatchMode == true)
            {
                Scene.Get().BackToHall(sceneIdArg);
                return;
            }

            // The surrender packet is only sent between Deal and Attack. Outside that
            // window, giving up just leaves to the hall.
            if (scene.m_GameConn.IsSecurityInited()
                 && (scene.m_SceneState >= ESceneState.Deal && scene.m_SceneState <= ESceneState.Attack))
            {
                // The Giveup packet carries one ushort, which is 0 here.
                ClientConnection connection = scene.m_GameConn;
                connection.BeginWritePacket((int)EScenePacket.Giveup).Write((ushort)0);
                connection.EndPacket();
            }
            else
            {
                Scene.Get().BackToHall(sceneIdArg);
            }
        }

        //显示对手手牌数量
        public void ShowOpponentHandNumText(int num)
        {
            Transform handNumTrans = m_TableRoot.Find("TabelCanvas/up/HandNum");
            if (handNumTrans != null)
            {
                // The count shows only when it is above 0 and the opponent's hand cannot be seen.
                handNumTrans.gameObject.SetActive(num > 0 && !m_Scene.GetOpponentFighter().m_HandZone.m_IsLocalFighterCanSee);
                Text numText = handNumTrans.Find("Text").GetComponent<Text>();
                if (numText != null)
                {
                    numText.text = "" + num;
                }
            }
        }

        /// <summary>
        /// 点击了右上角的观战者列表按钮
        /// </summary>
        public void OnClick_WatcherList()
        {
            // In watch mode, the local fighter's setting value goes to the watcher list as its
            // argument. Otherwise 0 is passed.
            uint isWatching = m_Scene.m_IsWatchMode ? m_Scene.GetLocalFighter().m_SettingValue : 0;
            UiOpenOptionAndStyle opt1 = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_POPUP_SCENE, isWatching);

            UiMgr.GetInstance().OpenUi(EUiTag.WatcherList, opt1);
        }

        public void OnClick_Option()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.SceneOption, UiOpenOptionAndStyle.OPEN_POPUP_SCENE);
        }

        /// <summary>
        /// 在指定位置显示高亮
        /// </summary>
        public void ShowMiniCardHighLight(bool show, Vector3 pos)
        {
            //设置发光位置
            GameObject MiniHighLight = m_TableRoot.Find("MiniHighLight").gameObject;
            if (MiniHighLight != null)
            {
                // The highlight moves to pos even when it is being hidden. ClosePreviewCard passes
                // Vector3.zero.
                MiniHighLight.transform.position = pos;
                MiniHighLight.SetActive(show);
            }
        }

        /// <summary>
        /// 显示无目标法术提示
        /// </summary>
        public void ShowWumubiaofashuTeXiao(bool show)
        {
            Transform wumubiaofashuTeXiao = m_TableRoot.Find("GameTabel/wumubiaofashutishi");
            if (wumubiaofashuTeXiao != null)
            {
                // Turns the no-target spell hint on or off, if the prefab has it.
                wumubiaofashuTeXiao.gameObject.SetActive(show);
            }
        }

        //随机显示鱼动画
        int m_fishIndex = 1;
        /// <summary>
        /// Only tables that contain fish_node get fish. Integer Random.Range excludes its upper
        /// bound, so Range(2, 6) gives 2 to 5.
        /// </summary>
        public void RandomShowFish()
        {
            if (m_TableRoot == null)
                return;
            if (m_TableRoot.FindChild("GameTabel/di/new/fish_node") != null)
            {
                //思路：页面刷新的时候随机生成游动节点：
                //1）必定生成第一条鱼
                //2）是否生成第二条鱼，随机
                //上一次是第一种游动方式时，这一次不能再是第一种
                
                if (m_fishIndex == 1)
                {
                    // Pattern 1 is never picked twice in a row. In other cases, a repeat gets one
                    // reroll.
                    m_fishIndex = UnityEngine.Random.Range(2, 6);
                }
                else
                {
                    int rand = UnityEngine.Random.Range(1, 6);
                    if (m_fishIndex == rand)
                    {
                        rand = UnityEngine.Random.Range(1, 6);
                    }

                    m_fishIndex = rand;
                }

                float secondTimed;
                //出现第一条鱼的时间
                if (m_fishIndex == 1)
                {
                    // Pattern 1 shows a single fish after 15 to 24 s. When it finishes, the next
                    // round is chosen.
                    secondTimed = UnityEngine.Random.Range(15, 25);
                    ShowFish(secondTimed, m_fishIndex, true);
                }
                else
                {
                    // For other patterns the index is drawn again from 2 to 5. The first fish
                    // comes after 5 to 14 s and chains the next round. Half the time a second fish
                    // with a different pattern also appears, without chaining.
                    m_fishIndex = UnityEngine.Random.Range(2, 6);
                    //随机决定是否出现第二条鱼
                    int randShowFish = UnityEngine.Random.Range(0, 2);
                    //出现第一条鱼的时间
                    secondTimed = UnityEngine.Random.Range(5, 15);
                    ShowFish(secondTimed, m_fishIndex, true);
                    //第二条鱼，游动方式与第一条不同
                    if (randShowFish != 0)
                    {
                        int secondIndex = UnityEngine.Random.Range(2, 6);
                        if (m_fishIndex != secondIndex)
                        {
                            secondTimed = UnityEngine.Random.Range(5, 15);
                            ShowFish(secondTimed, secondIndex);
                        }
                    }
                }
            }
        }
        private void ShowFish(float delayTime, int showAnimIndex, bool playNext = false)
        {
            Transform nodeTemplate = m_TableRoot.FindChild("GameTabel/di/new/fish_node");
            if (nodeTemplate == null)
            {
                return;
            }
            // The timers hang off m_TableRoot's object. Each fish is a clone of the template that
            // plays "fishMove" plus the index, e.g. "fishMove3", and is destroyed after that
            // clip's length.
            Util.DelayCall(delayTime, m_TableRoot.gameObject, () =>
            {
                //显示鱼copy物件
                Transform node = GameObject.Instantiate(nodeTemplate, nodeTemplate.parent) as Transform;     //根据模板生成新节点
                node.gameObject.SetActive(true);
                node.name = "fish_copy";
                Animation ani = node.GetComponent<Animation>();
                ani.Play("fishMove" + showAnimIndex);

                //物件替换
                int randomQianNum = UnityEngine.Random.Range(0, 2);
                // The mesh choice and scale are set on the template after cloning, so they show on
                // the next fish, not on this one.
                nodeTemplate.Find("fish/mesh1").gameObject.SetActive(randomQianNum == 0);
                nodeTemplate.Find("fish/mesh2").gameObject.SetActive(randomQianNum != 0);

                nodeTemplate.localScale = Vector3.one * UnityEngine.Random.Range(0.6f, 0.8f);

                Util.DelayCall(ani["fishMove" + showAnimIndex].length, m_TableRoot.gameObject, () =>
                {
                    Util.SafeDestroyObject(node.gameObject);
                    //是否进行再次获取运动路径；转换出现的鱼和变换出现的时间
                    if (playNext)
                    {
                        RandomShowFish();
                    }
                });
            });
        }


        /// <summary>
        /// Opening plays the clip forward from the start. Closing plays it backwards at speed 1.5,
        /// or 1 when mana is added, jumping to the end when the clip was at its start.
        /// </summary>
        public void ShowXLT_Anim(bool isOpen, bool addMana = false, bool isSelf = true)
        {
            Transform GroupXLTObj = GetObject().transform.Find("GameTabel/di/new/shadowCanvas/table/GroupXLT");
            if (GroupXLTObj != null)
            {
                Animation ani = GroupXLTObj.GetComponent<Animation>();
                ani.Stop();
                AnimationState state = ani["GroupXLT_open"];
                if (isOpen)
                {
                    state.speed = 1;
                    if (state.normalizedTime < 0.01f)
                    {
                        state.normalizedTime = 0;
                    }
                }
                else
                {
                    state.speed = -1.5f;
                    if (addMana)
                        state.speed = -1;

                    if (state.normalizedTime < 0.01f)
                    {
                        state.normalizedTime = 1;
                    }
                }

                // The real play time is the clip length divided by the speed. For example, a 0.9 s
                // clip at speed -1.5 runs 0.6 s.
                float animationTime = state.length / Mathf.Abs(state.speed);
                Transform circleNode = GroupXLTObj.Find("Circle");
                if (circleNode != null)
                {
                    if (isOpen == true)
                    {
                        circleNode.DOKill();
                        // While open, the circle and the cylinder spin -3600 degrees every 15 s
                        // forever, the mana slot tip is hidden, and the loop effect shows only on
                        // the local side.
                        Vector3 rotate = circleNode.localEulerAngles + new Vector3(0, 0, -3600);
                        circleNode.DOLocalRotate(rotate, 15, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear).SetDelay(0);

                        GroupXLTObj.Find("Cylinder07").DOKill();
                        GroupXLTObj.Find("Cylinder07").DOLocalRotate(rotate, 15, RotateMode.FastBeyond360).SetLoops(-1).SetEase(Ease.Linear).SetDelay(0);

                        SlotOperationTip.SetZoneSlotTip(false, Scene.Get().GetLocalFighter().m_ManaZone, 0);

                        if (isSelf)
                        {
                            GroupXLTObj.Find("loop01_1").gameObject.SetActive(true);
                        }

                        ani.Play("GroupXLT_open");
                    }
                    else
                    {
                        GroupXLTObj.Find("loop01_1").gameObject.SetActive(false);
                        Vector3 rotate = circleNode.localEulerAngles;
                        // value comes out as minus the Z angle in both branches, so the close spin
                        // ends at 0 degrees. For example, z 250 turns by -250, and z 100 turns by
                        // -180 + 80 = -100.
                        float value = rotate.z % 360;
                        if (value < 180) { value = -180 + (180 - value); }
                        else { value = -value; }
                        rotate = circleNode.localEulerAngles + new Vector3(0, 0, value);
                        float timeOffset = 0;
                        //修炼时额外播放牌阵资源动画
                        if (addMana)
                        {
                            // Adding mana delays the close by 0.4 s and plays the extra table loop
                            // and the base animation. The pillars shown depend on the side.
                            timeOffset = 0.4f;
                            Transform ani02 = GroupXLTObj.Find("Table_Loop02");
                            ani02.gameObject.SetActive(true);

                            Transform dizuotrans = GroupXLTObj.parent.Find("xlt_dizuo");
                            if (dizuotrans != null)
                            {
                                Animation dizuoani = dizuotrans.GetComponent<Animation>();
                                if (dizuoani != null)
                                {
                                    dizuoani.Play("Scene01_xlt_dragon");
                                }
                            }

                            ani02.Find("Table_Loop02/zhuzi").gameObject.SetActive(isSelf);
                            ani02.Find("Table_Loop02/zhuzi_1").gameObject.SetActive(isSelf);
                            ani02.Find("Table_Loop02/zhuzi1").gameObject.SetActive(!isSelf);
                            ani02.Find("Table_Loop02/zhuzi1_1").gameObject.SetActive(!isSelf);
                            // After the close animation, the finish effect shows for 1 s. Then the
                            // cannot-add-mana effect comes on if the active fighter has already
                            // put a card to mana and its hero lacks the no-limit ability.
                            Util.DelayCall(animationTime + timeOffset, ani02.gameObject, () =>
                            {
                                Transform jiesuTransform = GroupXLTObj.Find("jiesu01");
                                jiesuTransform.gameObject.SetActive(true);

                                // 停留一段时间后关闭
                                Util.DelayCall(1.0f, jiesuTransform.gameObject, delegate
                                {
                                    jiesuTransform.gameObject.SetActive(false);

                                    if (Scene.Get().GetActiveFighter().m_HasPutToMana == true && !Scene.Get().GetActiveFighter().GetHeroCard().HasSpecialAbility(ESpecialAbilityType.XiuLianNoLimit))
                                    {
                                        ShowCantToManaEffect(true);
                                    }
                                   
                                });
                            });

                            Util.DelayCall(1.8f, ani02.gameObject, () =>
                            {
                                ani02.gameObject.SetActive(false);
                            });
                        }

                        Util.DelayCall(timeOffset, GroupXLTObj.gameObject, () =>
                        {
                            // After the offset, the reverse clip plays and both rings turn back to
                            // 0 degrees with OutQuad. The mana slot tip comes back only if a
                            // dragged hand card still allows the mana use.
                            ani.Play("GroupXLT_open");

                            GroupXLTObj.Find("Cylinder07").DOKill();
                            GroupXLTObj.Find("Cylinder07").DOLocalRotate(rotate, animationTime, RotateMode.FastBeyond360).SetEase(Ease.OutQuad);

                            circleNode.DOKill();
                            circleNode.DOLocalRotate(rotate, animationTime, RotateMode.FastBeyond360).SetEase(Ease.OutQuad).OnComplete(() =>
                            {
                                Card dragCard = OperatorMgr.Get().GetDragCard();
                                if (dragCard != null && (OperatorMgr.GetHandCardUseStatus(dragCard, false) & (int)E_HandCardUseStatus.Xiulian) != 0)
                                {
                                    SlotOperationTip.SetZoneSlotTip(true, Scene.Get().GetLocalFighter().m_ManaZone, 0);
                                }
                            });
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Returns quietly when the mana group or its effect node is missing.
        /// </summary>
        public void ShowCantToManaEffect(bool show)
        {
            Transform GroupXLTObj = m_TableRoot.FindChild("GameTabel/di/new/shadowCanvas/table/GroupXLT");
            if (GroupXLTObj == null) { return; }

            Transform bukexiulian01 = GroupXLTObj.FindChild("bukexiulian01");
            if (bukexiulian01 == null) { return; }

            bukexiulian01.gameObject.SetActive(true);
            if (show == false)
            {
                // The effect node is turned on either way, and only its particles are stopped or
                // started. The idle effect shows only when the block is off.
                ParticleSystemMgr.StopParticl(bukexiulian01);
            }
            else
            {
                ParticleSystemMgr.StartParticl(bukexiulian01);
            }

            Transform daiji01 = GroupXLTObj.FindChild("daiji01");
            if (daiji01 != null)
            {
                daiji01.gameObject.SetActive(!show);
            }

            Transform Cylinder07 = GroupXLTObj.Find("Cylinder07");
            Transform ff_f1 = GroupXLTObj.Find("Circle/ff/f1");

            // _Lerp moves to 1 or 0 over 0.3 s on the shared materials, so every renderer that
            // uses those materials changes too.
            float endValue = show ? 1 : 0;
            Cylinder07.GetComponent<MeshRenderer>().sharedMaterial.DOFloat(endValue, "_Lerp", 0.3f);
            ff_f1.GetComponent<MeshRenderer>().sharedMaterial.DOFloat(endValue, "_Lerp", 0.3f);
        }
        public bool IsShowHeroCard()
        {
            // A HeroCardUseAvator child on the table means the hero card is not shown.
            if (m_TableRoot.FindChild("HeroCardUseAvator") != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 点击观战奖励按钮
        /// </summary>
        public void OnClick_WatcherAward()
        {
            // The request is sent only once the timer is strictly above the configured watch time.
            if (Player.m_LocalPlayer.m_WatchRewardTimer > ValueConfigs.GetInstance().m_WatchRewardTime)
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                conn.BeginWritePacket((int)EDataSyncPacket.C2W_GetWatchReward);
                conn.EndPacket();
            }
        }

        public void UpdateWatcherAwrd()
        {
            // The button shows only for a watcher who is not the local fighter's player, cannot
            // see the opponent's hand, is not in PVE and is under the daily reward count.
            if (Scene.Get() == null)
                return;

            // 不满足观战，返回屏蔽
            bool awardShow = Scene.Get().m_IsWatchMode && !(Scene.Get().GetLocalFighter().m_PlayerId == Player.m_LocalPlayer.m_EntityId);

            // 能看到对手手牌时屏蔽掉领取按钮
            if (awardShow && Scene.Get().GetOpponentFighter().m_HandZone.m_IsLocalFighterCanSee)
            {
                awardShow = false;
            }

            // PVE场景屏蔽掉领取按钮
            if (Scene.IsPVE(Scene.Get().m_SceneType))
            {
                awardShow = false;
            }

            if (awardShow)
            {
                awardShow = Player.m_LocalPlayer.m_WatchRewardCount < ValueConfigs.GetInstance().m_DayWatchRewardCount;
            }

            Transform awardObj = m_CanvasTop.FindChild("Button_WatcherAward");
            if (awardObj != null)
            {
                awardObj.gameObject.SetActive(awardShow);

                // 显示计时逻辑刷新
                if (awardShow)
                {
                    // Old repeat timers on the button are stopped before starting one, so each
                    // call keeps a single 1 s ticker running with no end count.
                    Util.StopAllCoroutines(awardObj.gameObject);
                    Util.RepeatDelayCall(1.0f, -1, awardObj.gameObject, delegate 
                    {
                        if (Player.m_LocalPlayer.m_WatchRewardTimer > ValueConfigs.GetInstance().m_WatchRewardTime)
                        {
                            awardObj.FindChild("CanGet").gameObject.SetActive(true);
                            awardObj.FindChild("Text").GetComponent<Text>().text = Util.GetString("CanGet");
                        }
                        else
                        {
                            // The timer is raised by one per tick, on this client, until it passes
                            // the configured time. For example, with 300 configured, 295 becomes
                            // 296 and shows "00:04".
                            Player.m_LocalPlayer.m_WatchRewardTimer += 1;

                            uint leftTime = ValueConfigs.GetInstance().m_WatchRewardTime - Player.m_LocalPlayer.m_WatchRewardTimer;
                            // The uint subtraction would wrap once the timer passes the configured
                            // value, so leftTime is forced to 0 in that case.
                            if (Player.m_LocalPlayer.m_WatchRewardTimer > ValueConfigs.GetInstance().m_WatchRewardTime)
                            {
                                leftTime = 0;
                            }

                            awardObj.FindChild("Text").GetComponent<Text>().text = (leftTime / 60).ToString("D2") + ":" + (leftTime % 60).ToString("D2");
                        }

                        // 对局结束不需要这个计时了
                        if (Scene.Get().m_BattleResultType != EResultType.None)
                        {
                            // Once a battle result is set, each tick hides the button.
                            awardObj.gameObject.SetActive(false);
                        }
                    });

                    // The label is also filled at once, so it is correct before the first tick.
                    if (Player.m_LocalPlayer.m_WatchRewardTimer > ValueConfigs.GetInstance().m_WatchRewardTime)
                    {
                        awardObj.FindChild("CanGet").gameObject.SetActive(true);
                        awardObj.FindChild("Text").GetComponent<Text>().text = Util.GetString("CanGet");
                    }
                    else
                    {
                        awardObj.FindChild("CanGet").gameObject.SetActive(false);

                        uint leftTime = ValueConfigs.GetInstance().m_WatchRewardTime - Player.m_LocalPlayer.m_WatchRewardTimer;
                        awardObj.FindChild("Text").GetComponent<Text>().text = (leftTime / 60).ToString("D2") + ":" + (leftTime % 60).ToString("D2");
                    }
                }
            }
        }
    }
}
