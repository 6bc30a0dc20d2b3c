/*
 * Keeps the client-side state of one two-fighter card match and turns server packets into that
 * state plus queued presentation steps. The constructor builds the shared zones and calls
 * Register, which binds every scene packet id to an OnPacket_ handler. Each handler reads its
 * fields in the exact order the server wrote them, updates fighters, the cards in m_Cards and the
 * zones found through GetCardZone, and then pushes behaviour args onto m_BehaviourHandler. The
 * data is therefore current at once, while animations run later. A few methods write packets back
 * (LoadSceneOK, ReconnectRequest, EndResponse, EndActionOpponent, StartCounting) in answer to
 * loading, priority changes and skip buttons, and OnUpdate runs every frame to drive guide
 * visibility, the idle timer, wait dialogs, the per-fighter clocks and the turn-button refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using GamePlugin;
using DG.Tweening;

namespace GameDll
{

/// <summary>
    /// Scene 表示一个玩家之间的对局状态
    /// </summary> 
public class Scene
{
    public static bool TEST_RECONNECT = false;

    //场景的唯一ID
    public ulong m_EntityId;
    public string m_EntityName;
    //客户端网络连接
    public ClientConnection m_GameConn;

    //场景播放实体
    public GameScene m_GameScene;
    //当前挂载的场景ID(地图ID)
    public ushort m_GameSceneId;
    //是否是观战模式
    public bool m_IsWatchMode;
    //场景类型
    public ESceneType m_SceneType;
    //场景对局状态
    public ESceneState m_SceneState;
    /// <summary>
    /// Holds the EResultType read by OnPacket_Result, stored just before the scene state moves to
    /// WaitRestart or ShowResult.
    /// </summary>
    public EResultType m_BattleResultType;
    //场景标记
    public uint m_SceneFlag;
    //与SceneFlag 对应的 MatchId
    public uint m_MatchId;
    public MatchRoom m_MatchRoom;
    //对局的2个FighterID
    public ulong[] m_FighterIds = new ulong[2];
    //本地玩家Index
    public ushort m_LocalFighterIndex;
    //第一个回合的玩家
    public ushort m_FirstFighterIndex;
    //当前行动玩家
    public ushort m_ActiveFighterIndex;
    //当前拥有优先权的玩家
    public short m_PriorityFighterIndex;
    //对局的2个FighterEntity
    public Fighter[] m_Fighters = new Fighter[2];
    //观战者
    public List<Watcher>[] m_Watchers = new List<Watcher>[2];
    //掉线状态
    public bool[] m_IsFighterConnected = new bool[2];
    //进场状态
    public bool[] m_IsFighterLoaded = new bool[2];
    //掉线状态
    public bool[] m_IsFighterDisconnected = new bool[2];

    //计时中的玩家(-1表示无玩家计时)
    public short m_CountingFighterIndex = -1;

    //回合数
    public uint m_TurnCount;
    //删除手牌展示的卡牌类型 0=都不展示 1=生物 2=法术 3=生物和法术
    public ushort m_ShowCardType = 0;
    //连锁区
    public StackZone m_StackZone;
    
    //游戏外区
    public CardZone m_OutGameZone;
    //衍生废牌区
    public CardZone m_TokenGraveyardZone;
    /// <summary>
    /// Starts at -1 and is overwritten from the result packet. Any negative value means there is no
    /// winner, which OnPacket_Result reports as an abnormal end and also uses to leave both player
    /// names empty.
    /// </summary>
    public int m_WinnerIndex = -1;

    //操作记录
    public OperateRecord m_OperateRecord;
    //卡牌实体
    public Hashtable m_Cards = new Hashtable();
    //技能设置
    public SetSkillArgs m_SetSkillArgs;
    //场景专用行为调度
    public SceneBehaviourHandler m_BehaviourHandler;
    //正在计算的时间类型
    public ETimeType m_TimeCountingType = ETimeType.TurnTime;
    //开始没动作时间
    public float m_NoActionTime = 0f;
    //每隔3秒按钮计算是否应该展示
    public float m_UpdateTurnButtonCountTime = 0f;
    /// <summary>
    /// Cleared at the start of each local turn in OnPacket_ActionStep.
    /// </summary>
    public bool m_HasMoveCard = false;
    //忽略过的回合
    public uint m_SkipTurnCount = 0;
    /// <summary>
    /// Zero means no follow-up scene. When nonzero and equal to the scene id in WorldScene's start
    /// data, OnPacket_Result clears the board data instead of building the result screen, and then
    /// sends a scene verify request.
    /// </summary>
    public ulong m_NextSceneId = 0;

    //是否延时展示结束回合按钮( 当前用于判断 SkillBlockEntry 时是否展示结束回合按钮 )
    public bool m_DelayShowTurnBtn = false;

    //是否关闭场景下方的相关通知信息
    public bool m_CloseOppoentMsg = false;

    //三角臻触发展示卡牌标记
    public uint m_TrigerUseCreatureEquipFlag = 0;
    public uint m_TrigerUseStackMagicCard = 0;

    /// <summary>
    /// Builds the three zones shared by both fighters, links each back to this scene, then
    /// registers the packet handlers and the guide. Fighters, m_GameConn, m_GameScene and
    /// m_BehaviourHandler are not created here. The handlers assume they are assigned before
    /// packets arrive, and Init needs the fighters in place.
    /// </summary>
    public Scene()
    {
        // The stack zone is a StackZone so that Move and OnPacket_CardZoneInitData can cast it and
        // pass stack arguments when adding cards.
        m_StackZone = new StackZone( );
        m_StackZone.m_CardZoneType = ECardZone.Stack;
        m_StackZone.m_Scene = this;
        m_OutGameZone = new CardZone( );
        m_OutGameZone.m_CardZoneType = ECardZone.OutGame;
        m_OutGameZone.m_Scene = this;
        //游戏外区一直可见
        m_OutGameZone.m_IsLocalFighterCanSee = true;
        // Like the out-of-game zone, the token graveyard is marked visible to the local fighter,
        // so Move adds and removes real Card objects here rather than only adjusting a count.
        m_TokenGraveyardZone = new CardZone();
        m_TokenGraveyardZone.m_CardZoneType = ECardZone.TokenGraveyard;
        m_TokenGraveyardZone.m_Scene = this;
        m_TokenGraveyardZone.m_IsLocalFighterCanSee = true;
        m_SetSkillArgs = new SetSkillArgs( );
        m_SetSkillArgs.m_Scene = this;
        m_OperateRecord = new OperateRecord( );
        // Both watcher lists exist from the start, so the watcher handlers and OnInitGameScene can
        // index either slot and read Count without null checks.
        for (int i = 0; i < 2; ++i)
            m_Watchers[i] = new List<Watcher>();

        // Each Scene instance registers its own instance methods with the NetFramework singleton,
        // so packets arriving after this point are routed to this object.
        Register();
        Player.m_LocalPlayer.m_Guide.RegisterGame();
        m_CloseOppoentMsg = false;
    }

    /// <summary>
    /// Maps each EScenePacket id, cast to the ushort key the framework uses, to the handler that
    /// parses it. Adding a packet type means adding a line here and a handler whose reads match the
    /// server's write order field by field.
    /// </summary>
    public void Register()
    {
        NetFramework framework = NetFramework.GetInstance( );
        framework.RegisterPacket( (ushort)EScenePacket.InitLibraryAndHero, OnPacket_InitLibraryAndHero);
        framework.RegisterPacket((ushort)EScenePacket.InitLibraryAndHeroFinish, OnPacket_InitLibraryAndHeroFinish);
        framework.RegisterPacket( (ushort)EScenePacket.MoveCard, OnPacket_MoveCard);
        framework.RegisterPacket((ushort)EScenePacket.DealHandCardFinish, OnPacket_DealHandCardFinish);
        framework.RegisterPacket((ushort)EScenePacket.ActionStep, OnPacket_ActionStep);
        framework.RegisterPacket((ushort)EScenePacket.AttackStep, OnPacket_AttackStep);
        framework.RegisterPacket((ushort)EScenePacket.PriorityChange, OnPacket_PriorityChange);
        framework.RegisterPacket((ushort)EScenePacket.ManaAdd, OnPacket_ManaAdd);
        framework.RegisterPacket((ushort)EScenePacket.ManaUpdate, OnPacket_ManaUpdate);
        framework.RegisterPacket((ushort)EScenePacket.ManaDec, OnPacket_ManaDec);
        framework.RegisterPacket((ushort)EScenePacket.XiuweiAdd, OnPacket_XiuweiAdd);
        framework.RegisterPacket((ushort)EScenePacket.XiuweiUpdate, OnPacket_XiuweiUpdate);
        framework.RegisterPacket((ushort)EScenePacket.XiuweiDec, OnPacket_XiuweiDec);
        framework.RegisterPacket((ushort)EScenePacket.CreatureAttackCreature, OnPacket_CreatureAttackCreature);
        framework.RegisterPacket((ushort)EScenePacket.CreatureAttackHero, OnPacket_CreatureAttackHero);
        framework.RegisterPacket((ushort)EScenePacket.CreatureAttackEnd, OnPacket_CreatureAttackEnd);
        framework.RegisterPacket((ushort)EScenePacket.Result, OnPacket_Result);
        framework.RegisterPacket((ushort)EScenePacket.PowerAdd, OnPacket_PowerAdd);
        framework.RegisterPacket((ushort)EScenePacket.PowerUpdate, OnPacket_PowerUpdate);
        framework.RegisterPacket((ushort)EScenePacket.PowerDec, OnPacket_PowerDec);
        framework.RegisterPacket((ushort)EScenePacket.SetPendingSkillArgs, OnPacket_SetPendingSkillArgs);
        framework.RegisterPacket((ushort)EScenePacket.SetPendingSkillArgsOK, OnPacket_SetPendingSkillArgsOK);
        framework.RegisterPacket((ushort)EScenePacket.FightTip, OnPacket_FightTip);
        framework.RegisterPacket((ushort)EScenePacket.AddGetValue, OnPacket_AddGetValue);
        framework.RegisterPacket((ushort)EScenePacket.UpdateGetValue, OnPacket_UpdateGetValue);
        framework.RegisterPacket((ushort)EScenePacket.RemoveGetValue, OnPacket_RemoveGetValue);
        framework.RegisterPacket((ushort)EScenePacket.AddSpecialAbility, OnPacket_AddSpecialAbility);
        framework.RegisterPacket((ushort)EScenePacket.UpdateSpecialAbility, OnPacket_UpdateSpecialAbility);
        framework.RegisterPacket((ushort)EScenePacket.RemoveSpecialAbility, OnPacket_RemoveSpecialAbility);
        framework.RegisterPacket((ushort)EScenePacket.AddGetSkill, OnPacket_AddGetSkill);
        framework.RegisterPacket((ushort)EScenePacket.UpdateGetSkill, OnPacket_UpdateGetSkill);
        framework.RegisterPacket((ushort)EScenePacket.RemoveGetSkill, OnPacket_RemoveGetSkill);
        framework.RegisterPacket((ushort)EScenePacket.PutHandCardToManaResult, OnPacket_PutHandCardToManaResult);
        framework.RegisterPacket((ushort)EScenePacket.EndActionSelfResult, OnPacket_EndActionSelfResult);
        framework.RegisterPacket((ushort)EScenePacket.UseHandCardResult, OnPacket_UseHandCardResult);
        framework.RegisterPacket((ushort)EScenePacket.UseActiveSkillResult, OnPacket_UseActiveSkillResult);
        framework.RegisterPacket((ushort)EScenePacket.CreatureDecLife, OnPacket_CreatureDecLife);
        framework.RegisterPacket((ushort)EScenePacket.CreatureAddLife, OnPacket_CreatureAddLife);
        framework.RegisterPacket((ushort)EScenePacket.CreatureSetLife, OnPacket_CreatureSetLife);
        framework.RegisterPacket((ushort)EScenePacket.SearchCard, OnPacket_SearchCard);
        framework.RegisterPacket((ushort)EScenePacket.SearchCardResult, OnPacket_SearchCardResult);
        framework.RegisterPacket((ushort)EScenePacket.BeginResolve, OnPacket_BeginResolve);
        framework.RegisterPacket((ushort)EScenePacket.EndResolve, OnPacket_EndResolve);
        framework.RegisterPacket((ushort)EScenePacket.SortCard, OnPacket_SortCard);
        framework.RegisterPacket((ushort)EScenePacket.SortCardResult, OnPacket_SortCardResult);
        framework.RegisterPacket((ushort)EScenePacket.SeeCard, OnPacket_SeeCard);
        framework.RegisterPacket((ushort)EScenePacket.SeeCardResult, OnPacket_SeeCardResult);
        framework.RegisterPacket((ushort)EScenePacket.SwapSlot, OnPacket_SwapSlot);
        framework.RegisterPacket((ushort)EScenePacket.AllCreatureMoveRight, OnPacket_AllCreatureMoveRight);
        framework.RegisterPacket((ushort)EScenePacket.DiscardMoreHand, OnPacket_DiscardMoreHand);
        framework.RegisterPacket((ushort)EScenePacket.ConfirmTriggerMagic, OnPacket_ConfirmTriggerMagic);
        framework.RegisterPacket((ushort)EScenePacket.UpdateSndType, OnPacket_UpdateSndType);
        framework.RegisterPacket((ushort)EScenePacket.UpdateCardFlag, OnPacket_UpdateCardFlag);
        framework.RegisterPacket((ushort)EScenePacket.FighterInfo, OnPacket_FighterInfo);
        framework.RegisterPacket((ushort)EScenePacket.HeroEquipData, OnPacket_HeroEquipData);
        framework.RegisterPacket((ushort)EScenePacket.ReconnectResult, OnPacket_ReconnectResult);
        framework.RegisterPacket((ushort)EScenePacket.DataSyncSceneInitData, OnPacket_DataSyncSceneInitData);
        framework.RegisterPacket((ushort)EScenePacket.DataSyncEnd, OnPacket_DataSyncEnd);
        framework.RegisterPacket((ushort)EScenePacket.CardZoneInitData, OnPacket_CardZoneInitData);
        framework.RegisterPacket((ushort)EScenePacket.CountingChange, OnPacket_CountingChange);
        framework.RegisterPacket((ushort)EScenePacket.RedealResult, OnPacket_RedealResult);
        framework.RegisterPacket((ushort)EScenePacket.DiscardMoreHandResult, OnPacket_DiscardMoreHandResult);
        framework.RegisterPacket((ushort)EScenePacket.ConfirmTriggerMagicResult, OnPacket_ConfirmTriggerMagicResult);
        framework.RegisterPacket((ushort)EScenePacket.LibraryDealInfo, OnPacket_LibraryDealInfo);
        framework.RegisterPacket((ushort)EScenePacket.LoadStatus, OnPacket_LoadStatus);
        framework.RegisterPacket((ushort)EScenePacket.FighterDisconnectInfo, OnPacket_FighterDisconnectInfo);
        framework.RegisterPacket((ushort)EScenePacket.WatcherList, OnPacket_WatcherList);
        framework.RegisterPacket((ushort)EScenePacket.AddWatcher, OnPacket_AddWatcher);
        framework.RegisterPacket((ushort)EScenePacket.RemoveWatcher, OnPacket_RemoveWatcher);
        // The OpenHandToWatcher id is routed to OnPacket_OpenHandToWatcherResult, which expects a
        // result code as its first field.
        framework.RegisterPacket((ushort)EScenePacket.OpenHandToWatcher, OnPacket_OpenHandToWatcherResult);
        framework.RegisterPacket((ushort)EScenePacket.WatcherOpenHandResult, OnPacket_WatcherOpenHandResult);
        framework.RegisterPacket((ushort)EScenePacket.UpdateSetting, OnPacket_UpdateSetting);
        framework.RegisterPacket((ushort)EScenePacket.SelectMode, OnPacket_SelectMode);
        framework.RegisterPacket((ushort)EScenePacket.OnTestShowCardResult, OnPacket_OnTestShowCardResult);
        framework.RegisterPacket((ushort)EScenePacket.OpenNpcHand, OnPacket_OpenNpcHand);
    }

    //-----------------------------------------------------------------------------------------
    public static bool IsSelfActionStep()
    {
        // Reads the current scene from SceneMgr rather than an instance, so it assumes a scene is
        // loaded. It is true only when the local fighter holds priority and the scene is in the
        // Action state; holding priority during Attack or Deal returns false.
        Scene scene = Scene.Get();
        if (scene.m_PriorityFighterIndex == scene.m_LocalFighterIndex)
        {
            if (scene.m_SceneState == ESceneState.Action)
                return true;
        }
        return false;
    }

    public static SetSkillArgs GetSetSkillArgs()
    {
        // Unlike Get, this tolerates a missing scene and returns null, so callers that may run
        // outside a match can use it.
        Scene scene = SceneMgr.GetInstance().m_Scene;
        if (scene == null)
            return null;
        return scene.m_SetSkillArgs;
    }

    public static Scene Get()
    {
        return SceneMgr.GetInstance().m_Scene;
    }

	/// <summary>
	/// Gates the idle timer in OnUpdate by the local player's level: level 5 returns true and level
	/// 6 returns false.
	/// </summary>
	public bool ShowTip()
	{
		int nlevel = (int)Player.GetLocalPlayer().m_Level;
		if (nlevel <= 5)
		{
			return true;
		}
		return false;
	}
       
    /// <summary>
    /// Compares by reference against both slots. A null argument, or a fighter not in this scene,
    /// gives -1.
    /// </summary>
    public int GetFighterIndex(Fighter fighter)
    {
        if (fighter == null)
            return -1;
        for (int i = 0; i < 2; ++i)
        {
            if (m_Fighters[i] == fighter)
                return i;
        }
        return -1;
    }

    public Fighter GetFighterByIndex(int fighterIndex)
    {
        // Only 0 and 1 are valid fighter slots. Any other value, including the -1 used by counting
        // and priority indices, yields null instead of throwing.
        if (fighterIndex >= 0 && fighterIndex <= 1)
            return m_Fighters[fighterIndex];
        return null;
    }

    public Fighter GetActiveFighter()
    {
        // Indexes without a range check. m_ActiveFighterIndex is unsigned and only set from
        // packets, so it is expected to be 0 or 1.
        return m_Fighters[m_ActiveFighterIndex];
    }

    public Fighter GetPriorityFighter()
    {
        // Priority may hold a value other than 0 or 1 when nobody has it, so the index is checked
        // before use.
        if (m_PriorityFighterIndex == 0 || m_PriorityFighterIndex == 1)
            return m_Fighters[m_PriorityFighterIndex];
        return null;
    }

    public Fighter GetLocalFighter()
    {
        return m_Fighters[m_LocalFighterIndex];
    }

    public Fighter GetOpponentFighter()
    {
        // With two fighters, (index + 1) % 2 maps 0 to 1 and 1 to 0. OnPacket_RedealResult,
        // OnPacket_Result and the load-status code use the same formula.
        return m_Fighters[(m_LocalFighterIndex + 1) % 2];
    }

    /// <summary>
    /// Must run after the fighters are assigned, because it copies the local fighter into the
    /// shared skill arguments.
    /// </summary>
    public void Init()
    {
        // Destroys the children of the temporary card container kept on MainMonoBehaviour before
        // the match starts.
        Util.SafeDestroyObjectChildren(MainMonoBehaviour.s_TempSaveCardParent);//容器存放

        m_SetSkillArgs.m_LocalFighter = GetLocalFighter();
    }

    /// <summary>
    /// Runs once the battle scene resources are loaded, as its log states, and decides what to tell
    /// the server. Watchers, and players whose match is still at or before Loading, send
    /// LoadSceneOK. A player whose scene is already past Loading sends a ReconnectRequest instead.
    /// Afterwards the watcher button is refreshed and the ban-pick UI and any current popup are
    /// closed.
    /// </summary>
    public void OnInitGameScene()
    {
        LogUtil.Log("场景资源加载完成 m_IsWatchMode=" + m_IsWatchMode);
        if (m_IsWatchMode)
        {
            m_GameConn.BeginWritePacket((ushort)EScenePacket.LoadSceneOK);
            m_GameConn.EndPacket( );
            GameScene.SetOptionTipString( "等待同步数据" );
        }
        else
        {
            // Relies on the ESceneState order: any state up to and including Loading counts as a
            // fresh start, and later states count as rejoining a match in progress.
            if ( m_SceneState <= ESceneState.Loading )
            {
                m_GameConn.BeginWritePacket( (ushort)EScenePacket.LoadSceneOK );
                m_GameConn.EndPacket( );
                GameScene.SetOptionTipString( "Loading" );
            }
            else
            {
                // Field order is the wire format: scene entity id, local fighter id, local fighter
                // index, the framework verify code, the world-scene verify code, then the system
                // info block written by Util.WriteSystemInfo.
                Packet pkt = m_GameConn.BeginWritePacket( (ushort)EScenePacket.ReconnectRequest );
                pkt.Write( m_EntityId );
                pkt.Write( m_FighterIds[m_LocalFighterIndex] );
                pkt.Write( m_LocalFighterIndex );
                pkt.Write( NetFramework.GetInstance().m_VerifyCode );
                pkt.Write( WorldScene.m_SceneVerifyCode );
                Util.WriteSystemInfo( pkt );
                m_GameConn.EndPacket( );
                GameScene.SetOptionTipString( "Reconnecting" );
                LogUtil.Log( "登录重连请求 SceneState=" + m_SceneState);
            
            }
            // Only in the player branch; in watch mode this award refresh happens through the
            // watcher-list packets instead.
            if ( m_GameScene != null )
                m_GameScene.UpdateWatcherAwrd( );
        }
        if (m_GameScene != null)
        {
            // The watcher button is shown only when someone is watching. With one watcher on
            // fighter 0 and two on fighter 1, it is shown with the label 3. The same block is
            // repeated in the watcher handlers.
            int num = m_Watchers[0].Count + m_Watchers[1].Count;
            m_GameScene.m_CanvasTop.FindChild("Button_WatcherList").gameObject.SetActive(num > 0);
            m_GameScene.m_CanvasTop.FindChild("Button_WatcherList/Text").GetComponent<Text>().text = num.ToString();
        }
        UiMgr.GetInstance( ).CloseUi( EUiTag.BanPick );
        PopUIMgr.GetInstance( ).CloseCurrentPopUi( );
    }

    /// <summary>
    /// Handles one fighter's hero and library per packet, so it runs once for each fighter. All
    /// scalar fields are read in wire order first, then the hero card is created and filled from
    /// the rest of the stream. The hero-entry presentation is queued only when the second hero has
    /// arrived.
    /// </summary>
    private void OnPacket_InitLibraryAndHero(Packet packet)
	{
		// Stores 1 under the saved key UseGuideFlag each time a hero is initialised.
		Util.SetSaveIndex("UseGuideFlag", 1);
		
        ushort controlerFighterIndex = packet.ReadUInt16( );
        ushort libraryDealCount = packet.ReadUInt16( );
        // The value read here is later passed to CreateNewCard as the hero card's serial id.
        uint heroIconId = packet.ReadUint();
        // The value read here is later passed to CreateNewCard as the hero's card id. The second
        // ushort below is the one stored as the fighter's sex.
        ushort playerSex = packet.ReadUInt16( );
        string playerName = packet.ReadString( );
        uint playerHeadIcon = packet.ReadUint( );
        ushort playerSex2 = packet.ReadUInt16( );
        uint settingValue = packet.ReadUint();
        ushort playerCardBackId = packet.ReadUInt16();
        int cardInitLife = packet.ReadInt( );
        string jobName = packet.ReadString( );
        LogUtil.Log( "jobName=" + jobName );

        Fighter fighter = m_Fighters[controlerFighterIndex];
        if (fighter != null)
        {
            fighter.m_PlayerName = playerName;
            fighter.m_JobName = jobName;
            fighter.m_HeadIcon = playerHeadIcon;
            fighter.m_Sex = playerSex2;
            fighter.m_SettingValue = settingValue;
            fighter.m_UseCardBackId = playerCardBackId;
        }
        
        // The cast holds because CreateNewCard builds a CreatureCard for hero and creature card
        // data. The card is also registered in m_Cards under its serial id.
        CreatureCard heroCard = (CreatureCard)CreateNewCard(heroIconId, playerSex, m_Fighters[controlerFighterIndex]);
        // Replaces the life CreateNewCard copied from static card data with the value sent for
        // this match.
        heroCard.m_InitLife = cardInitLife;
        // Must come after every scalar field above, since ParseStream continues reading the same
        // packet where they stopped.
        heroCard.ParseStream(packet);
        m_Fighters[controlerFighterIndex].InitLibraryAndHero(libraryDealCount, heroCard);
        LogUtil.LogFormat( "初始化牌库和英雄卡:{0}", controlerFighterIndex == m_LocalFighterIndex ? "自己的" : "对手的" );
        // Both heroes must exist, so whichever fighter's packet arrives second triggers the
        // hero-entry resolve; the first call skips this block.
        if (m_Fighters[0] != null && m_Fighters[0].m_HeroCard != null && m_Fighters[1] != null && m_Fighters[1].m_HeroCard != null)
        {
            // 10200 is a fixed local id. The two InitHeroBhvArg entries below are pushed under the
            // same id so they attach to this resolve.
            SceneBehaviourResolve behaviour = SceneBehaviourResolve.Create(10200, 0, EResolveType.HeroEntry);
            m_BehaviourHandler.PushBehaviour(behaviour);
            InitHeroBhvArg arg0 = new InitHeroBhvArg(m_Fighters[0].m_HeroCard, m_Fighters[0], m_Fighters[0].m_LibraryCardCount);
            m_BehaviourHandler.PushBehaviourArg(arg0, 10200);
            InitHeroBhvArg arg1 = new InitHeroBhvArg(m_Fighters[1].m_HeroCard, m_Fighters[1], m_Fighters[1].m_LibraryCardCount);
            m_BehaviourHandler.PushBehaviourArg(arg1, 10200);
            // OnPacket_EndResolve only finishes ids that the server sends, so this client-created
            // resolve is flagged finished here once its args are queued.
            behaviour.SetForceFinish(true);

            m_GameScene.InitHeroSkill();
            m_GameScene.InitSexIcon();
            m_GameScene.SetCardBack();

            LogUtil.Log("XXXXXXXXXXXXXXXXXXXXXXXXXXX push GameStartArg XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX");
        }
        
        // Runs for every hero packet, not only the second one, so each hero's number display is
        // set as soon as its card exists.
        heroCard.GetCardRender().SetCardNumInfo();

        // The local/opponent flag chooses which side's hero and hero-skill tip panels are filled.
        bool isLocalHero = (controlerFighterIndex == m_LocalFighterIndex);
        HeroTipPlane.SetHeroTipPanel(isLocalHero, heroCard);
        HeroTipPlane.SetHeroSkillTipPanel(isLocalHero, heroCard);

        CreatureCardTalk.GetInstance().EnterDup(); // 开始进入关卡
	
	}//end of OnPacket_InitLibraryAndHero

    /// <summary>
    /// Queues the game-start presentation, following the hero-entry resolve pushed by the second
    /// OnPacket_InitLibraryAndHero call.
    /// </summary>
    private void OnPacket_InitLibraryAndHeroFinish(Packet packet)
    {
        GameStartArg gameStartArg = new GameStartArg();
        m_BehaviourHandler.PushBehaviour(SceneBehaviourCommon.Create(gameStartArg, 0));
    }

    /// <summary>
    /// Builds a readable zone name for logs. Shared zones are checked first because they have no
    /// owning fighter. Fighter zones get a self or opponent prefix, and unknown types fall back to
    /// a numeric form such as CardZone(9).
    /// </summary>
    public string GetCardZoneName(CardZone zone)
    {
        if (zone.GetCardZoneType() == ECardZone.Stack)
            return "连锁区";
        else if (zone.GetCardZoneType() == ECardZone.OutGame)
            return "游戏外";
        else if (zone.GetCardZoneType() == ECardZone.TokenGraveyard)
            return "衍生废牌区";
        
        // Compares the zone's fighter by reference with the local fighter. Any other fighter,
        // including null, is labelled as the opponent's.
        string fighterName = (zone.m_Fighter == GetLocalFighter()) ? "自己的" : "对手的";
        if (zone.GetCardZoneType() == ECardZone.Library)
            return fighterName + "牌库";
        else if (zone.GetCardZoneType() == ECardZone.Hand)
            return fighterName + "手牌区";
        else if (zone.GetCardZoneType() == ECardZone.Mana)
            return fighterName + "炼化区";
        else if (zone.GetCardZoneType() == ECardZone.Battle)
            return fighterName + "战场区";
        else if (zone.GetCardZoneType() == ECardZone.Graveyard)
            return fighterName + "废牌区";
        return ("CardZone(" + (int)zone.GetCardZoneType() + ")");
    }
    
    /// <summary>
    /// Resolves a zone from a fighter index and a zone type. Stack, out-of-game and token graveyard
    /// ignore the index. The five fighter zones index m_Fighters without a range check, so the
    /// index must be 0 or 1. Any other type returns null.
    /// </summary>
    public CardZone GetCardZone(ushort fighterIndex, ECardZone zoneType)
    {
        //公共区
        if (zoneType == ECardZone.Stack)
            return m_StackZone;
        else if (zoneType == ECardZone.OutGame)
            return m_OutGameZone;
        else if (zoneType == ECardZone.TokenGraveyard)
            return m_TokenGraveyardZone;
        //玩家区
        if (zoneType == ECardZone.Library)
            return m_Fighters[fighterIndex].m_LibraryZone;
        else if (zoneType == ECardZone.Hand)
            return m_Fighters[fighterIndex].m_HandZone;
        else if (zoneType == ECardZone.Mana)
            return m_Fighters[fighterIndex].m_ManaZone;
        else if (zoneType == ECardZone.Battle)
            return m_Fighters[fighterIndex].m_BattleZone;
        else if (zoneType == ECardZone.Graveyard)
            return m_Fighters[fighterIndex].m_GraveyardZone;
        return null;
    }

    /// <summary>
    /// Creates the Card subclass that matches the card data, fills in identity, owner and
    /// controller, and builds its render hidden. It registers the card in m_Cards unless keepCard
    /// is false; the temporary copies shown in search, sort and see tables pass false so they never
    /// replace the real entries. Returns null when the card id has no data.
    /// </summary>
    public Card CreateNewCard(uint serialId, ushort cardId, Fighter controler = null, bool keepCard=true)
    { 
        Card card = null;
        CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
        if (cardData == null)
        {
            // The message reads controler.m_FighterIndex, so this path expects a controller to be
            // passed.
            LogUtil.LogError("CreateNewCard Error cardId=" + cardId + " serialId=" + serialId + " ControlerIndex=" + controler.m_FighterIndex);
            return null;
        }
        // Heroes share the CreatureCard class with creatures and start from the life in their card
        // data. Weapons of either kind become WeaponCard, and every other type is a plain Card.
        if (cardData.GetType() == ECardType.Creature || cardData.GetType() == ECardType.Hero)
        {
            card = new CreatureCard();
            (card as CreatureCard).m_InitLife = cardData.GetLife().m_Value;
        }
        else if (cardData.GetType() == ECardType.CreatureWeapon || cardData.GetType() == ECardType.HeroWeapon)
            card = new WeaponCard();
        else
            card = new Card();
        // The owner comes from the serial id divided by 100000000: serial 100000123 gives fighter
        // 1 and serial 123 gives fighter 0. Serial ids at or above 200000000 would index past the
        // two fighters.
        uint ownerIndex = serialId / 100000000;

        card.m_SerialId = serialId;
        card.m_CardData = cardData;
        card.m_CardId = cardId;
        card.m_Owner = m_Fighters[ownerIndex];
        // The owner comes from the serial id and is not changed by this class. The controller is
        // whatever the caller passes, and moves and slot swaps may later reassign it.
        card.m_Controler = controler;
        card.CreateRender();
        // The render is created inactive; the behaviours and zone code decide when it becomes
        // visible.
        card.GetGameObject().SetActive(false);
        if(keepCard)
            m_Cards[card.m_SerialId] = card;
        return card;
    }

    public Card GetCardBySerialId(uint serialId)
    {
        // Serial id 0 is never a card, and the unsigned comparison only matches 0. Unknown ids
        // return null because Hashtable's indexer yields null for a missing key.
        if (serialId <= 0)
            return null;
        return (Card)m_Cards[serialId];
    }

    public CreatureCard GetCreatureCardBySerialId(uint serialId)
    {
        // Goes through GetCardBySerialId, so 0 and unknown ids both give null. Otherwise the
        // result is whatever ToCreatureCard returns for that card.
        Card card = GetCardBySerialId(serialId);
        if (card == null)
            return null;
        return card.ToCreatureCard();
    }


    //========================================================================================
    public void StartDealHandCardsBhv(Fighter fighter, int libNum, List<Card> list, int InitedNum)
    {
        // Every fighter's deal-hand animation hangs under one resolve with the fixed
        // DEAL_HANDS_RESOLVEID. It is created on first use and reused for the second fighter.
        SceneBehaviour behaviour = m_BehaviourHandler.GetBehaviourById(SceneBehaviourHandler.DEAL_HANDS_RESOLVEID);
        if (behaviour == null)
        {
            behaviour = SceneBehaviourResolve.Create(SceneBehaviourHandler.DEAL_HANDS_RESOLVEID, 0, EResolveType.dealHand);
            m_BehaviourHandler.PushBehaviour(behaviour);
        }

        SceneBehaviourResolve dealHandResolve = behaviour as SceneBehaviourResolve;
        // The sub-resolve's id is the fighter index (0 or 1). OnPacket_RedealResult and
        // OnPacket_ActionStep later find it under that id with GetResolveBehaviourById.
        SceneBehaviourResolve fighterBehaviour = SceneBehaviourResolve.Create(fighter.GetFighterIndex(), fighter.GetFighterIndex(), EResolveType.SingleDealHand);
        dealHandResolve.PushBehaviour(fighterBehaviour, false);

        // Carries the fighter, the library count after dealing, the dealt cards (empty when card
        // data is hidden) and the number of cards in hand.
        DealHandCardsBhvArg arg = new DealHandCardsBhvArg();
        arg.m_Fighter = fighter;
        arg.m_LibNum = libNum;
        arg.m_Cards = list;
        arg.m_InitedNum = InitedNum;

        fighterBehaviour.PushSubBhvArgs(arg, true);
    }

    /// <summary>
    /// Receives one fighter's opening hand. With card data, each card is created, added to the hand
    /// and collected for the animation. Without it only the hand count is set, as for a hidden
    /// hand. The redeal timer is then read, the scene enters Deal, and the deal animation is
    /// queued.
    /// </summary>
    public void OnPacket_DealHandCardFinish(Packet packet)
    {
        // The first field is the fighter who takes the first turn, stored before the hand itself
        // is parsed.
        m_FirstFighterIndex = packet.ReadUInt16( );
        uint controlerFighterIndex = packet.ReadUInt16( );
        m_ShowCardType = packet.ReadUInt16( );
        int libCount = (int)packet.ReadUInt16();
        int initCardNum = (int)packet.ReadUInt16( );
        ushort hasCardData = packet.ReadUInt16();
        Fighter controler = GetFighterByIndex((int)controlerFighterIndex);
        CardZone handZone = controler.m_HandZone;
        List<Card> list = new List<Card>( );
        // Only the value 1 means card entries follow; any other value means the packet holds just
        // the count.
        if(hasCardData == 1)
        {
            for (int i = 0; i < initCardNum; i++)
            {
                uint cardSerialId = (uint)packet.ReadUint();
                ushort cardId = (ushort)packet.ReadUInt16();
                ushort cardControlFighterIndex = packet.ReadUInt16();
                Card card = CreateNewCard(cardSerialId, cardId, m_Fighters[cardControlFighterIndex]);
                handZone.AddCard(card);
                card.SetCardZone(handZone);

                DebugCard("初始化卡牌",card);
                list.Add(card);
            }
        }
        else
        {
            //处理未选择加载详细卡牌数据风格
            handZone.SetCardCount(initCardNum);
        }
        // Read after the card list, so the list must be fully consumed first. The division happens
        // in integers before the float conversion, so 29999 milliseconds becomes 29 seconds. Slot
        // 2 is the timer that UpdateTimeCounting runs down during Deal.
        controler.m_CountingTime[2] = (float)(packet.ReadUint() / 1000);
        m_SceneState = ESceneState.Deal;
        // The list is passed even when empty; m_InitedNum still tells the animation how many cards
        // are in hand.
        StartDealHandCardsBhv(controler, libCount, list, initCardNum);

        GameScene.SetOptionTipString( "换手牌" );

        LogUtil.Log("已发初始手卡,先手=" + ( m_FirstFighterIndex == m_LocalFighterIndex ? "自己回合" : "对手回合" ) );
    }

    public void DebugCard( string title, Card card)
    {
        // GetDebugString is guarded against null, but the id fields are then read from the same
        // card, so a non-null card is expected.
        LogUtil.LogFormat("{0}:{1} CardId={2}  SerialId {3}", title, card != null ? card.GetDebugString() : "",card.m_CardId, card.m_SerialId);
    }

    /// <summary>
    /// Applies one fighter's mulligan. It marks the fighter as having redealt, removes the returned
    /// cards, adds the replacements, and hands the change to that fighter's deal sub-resolve so the
    /// swap animates. Counts are always present in the packet, but serial ids only appear when
    /// hasCardData is 1.
    /// </summary>
    public void OnPacket_RedealResult(Packet packet)
    {
        int fighterIndex = packet.ReadUInt16();
        ushort hasCardData = packet.ReadUInt16();

        m_Fighters[fighterIndex].m_HasRedeal = true;
        LogUtil.Log("OnPacket_RedealResult fighterIndex=" + fighterIndex);
        Fighter fighter = GetFighterByIndex(fighterIndex);
        CardZone handZone = fighter.m_HandZone;

        // Read whatever the value of hasCardData, because the count field is present either way
        // and the new-card count follows the discard list.
        int deleteCount = packet.ReadUInt16();
        int swapCount = deleteCount;
        // Captured before any removal, so the animation receives the hand size as it was when the
        // redeal started.
        int cardCount = handZone.GetCardCount();

        List<Card> listDelCards = new List<Card>();
        List<Card> listNewCards = new List<Card>();

        //丢掉卡牌
        if (hasCardData == 1)
        {
            for (int i = 0; i < deleteCount; i++)
            {
                uint delRedealCardSerialId = packet.ReadUint();
                Card lastCard = GetCardBySerialId(delRedealCardSerialId);
                if (lastCard == null)
                {
                    LogUtil.LogError("丢掉的卡牌ID在客户端没有找到 " + delRedealCardSerialId);
                    // A discarded card the client never created is logged and skipped. The loop
                    // has already read its id, so the next entry is still read in place.
                    continue;
                }
                
                DebugCard("丢掉卡牌", lastCard);
                listDelCards.Add(lastCard);

                handZone.RemoveCard(lastCard);
                // Detaching the zone reference keeps the removed card from still reporting the
                // hand as its location.
                lastCard.SetCardZone(null);
            }
        }
        
        int newCardCount = (int)packet.ReadUInt16();
        if (hasCardData == 1)
        {
            for (int i = 0; i < newCardCount; i++)
            {
                uint redealCardSerialId = packet.ReadUint();
                ushort redealCardId = packet.ReadUInt16();
                ushort redealCardControlFighterIndex = packet.ReadUInt16();
                Card card = GetCardBySerialId(redealCardSerialId);//服务器已经加进来了
                if (card == null)
                {
                    // A replacement that is not registered yet is created with the controller from
                    // the packet, which also registers it.
                    card = CreateNewCard(redealCardSerialId, redealCardId, m_Fighters[redealCardControlFighterIndex]);
                }


                listNewCards.Add(card);
                card.SetCardZone(handZone);
                handZone.AddCard(card);

                DebugCard("更换的卡牌",card);
            }
        }

        // The per-fighter sub-resolve created by StartDealHandCardsBhv must already exist. If the
        // deal resolve or that sub-resolve is missing, the method logs a warning and returns
        // before the prompt text below is updated.
        SceneBehaviourResolve dealHand =  m_BehaviourHandler.GetBehaviourById(SceneBehaviourHandler.DEAL_HANDS_RESOLVEID) as SceneBehaviourResolve;
        if (dealHand != null)
        {
            SceneBehaviourResolve behaviour = dealHand.GetResolveBehaviourById(fighterIndex, false);
            if (behaviour == null)
            {
                LogUtil.LogWarning("客户端没有启动换牌行为1");
                return;
            }

            // Ends the initial deal animation so the redeal result can play in its place.
            SceneBehaviourCommon common = behaviour.GetCommonBehaviourByType(BhvArgType.DealHandCards, true);
            if (common != null)
            {
                common.SetForceFinish(true);
            }

            DealHandCardsResultBhvArg arg = new DealHandCardsResultBhvArg();
            arg.m_Fighter = fighter;
            // The number of swapped cards equals the number discarded. For example, discarding 2
            // from a hand of 5 gives m_NumChanged 2 and m_InitedNum 5.
            arg.m_NumChanged = swapCount;
            arg.m_InitedNum = cardCount;
            arg.m_NewCards = listNewCards;
            arg.m_DelCards = listDelCards;

            //同步手牌
            foreach (Card card in handZone.m_Cards)
            {
                // Copies the hand after the removals and additions, so the animation ends on the
                // current hand order.
                arg.m_Cards.Add(card);
            }

            behaviour.PushSubBhvArgs(arg, true);
        }
        else
        {
            LogUtil.LogWarning("客户端没有启动换牌行为2");
            return;
        }

        // Only the local fighter's state drives the prompt. After the local redeal, the text waits
        // for the opponent if needed; before it, the text asks the local player to redeal. When
        // both are done the text is left as it is.
        bool localHasRedeal = m_Fighters[m_LocalFighterIndex].m_HasRedeal;
        bool oppoHasRedeal = m_Fighters[(m_LocalFighterIndex + 1) % 2].m_HasRedeal;
        if (localHasRedeal)
        {
            if (!oppoHasRedeal)
            {
				GameScene.SetOptionTipString("等对方换手牌");
			}
        }
        else
        {
            GameScene.SetOptionTipString("换手牌");
        }
    }

    /// <summary>
    /// Starts a fighter's action step. It resets the guide click counters, stores the turn, the
    /// active and priority fighters and the timers, and starts the active fighter's turn clock. On
    /// turn 1 it ends the mulligan behaviours. It then queues the skill-panel animation and the
    /// action-step presentation and opens a new round in the operation record.
    /// </summary>
    public void OnPacket_ActionStep(Packet packet)
    {
        GuideMgr.m_HasClickManaCount = 0;
        GuideMgr.m_HasClickSkillCount = 0;
        m_TurnCount = packet.ReadUInt16( );
        m_ActiveFighterIndex = packet.ReadUInt16( );
        m_PriorityFighterIndex = packet.ReadInt16( );
        // Times arrive in milliseconds and are truncated to whole seconds, so 59999 becomes 59.
        int totalTime = (int)packet.ReadInt() / 1000;
        int opTime = (int)packet.ReadInt() / 1000;
        int backupTime = (int)packet.ReadInt() / 1000;
        // Passed to the action-step presentation as the number of extra cards to draw.
        ushort extraDrawCardCount = packet.ReadUInt16();

        // The active fighter's clock runs during the action step and is measured against turn time
        // in slot 1.
        m_CountingFighterIndex = (short)m_ActiveFighterIndex;
        m_TimeCountingType = ETimeType.TurnTime;
        m_SceneState = ESceneState.Action;
        // Clears both fighters' last priority-change type, so RefreshOperateTip does not replay a
        // prompt left over from the previous step.
        for (int i = 0; i < 2; ++i)
            m_Fighters[i].m_LastPriorityChangeType = EPriorityChangeType.None;
        GameScene.CloseOperateTip();

        // Slots of m_CountingTime as this class uses them: 0 total time, 1 turn time, 2 operation
        // or redeal time, 3 reconnect countdown, 4 backup time.
        m_Fighters[m_CountingFighterIndex].m_CountingTime[0] = totalTime;
        m_Fighters[m_CountingFighterIndex].m_CountingTime[1] = opTime;
        // Slot 2 is set to a fixed 30 seconds here rather than to a packet value. Later
        // priority-change and counting-change packets overwrite it.
        m_Fighters[m_CountingFighterIndex].m_CountingTime[2] = 30;
        m_Fighters[m_CountingFighterIndex].m_CountingTime[4] = backupTime;

        // The local fighter's multi-response flag is cleared at every action step, whichever
        // fighter is active.
        GetLocalFighter().m_IsMultiResponse = false;

        // Resets the once-per-turn put-to-mana flag for the fighter whose turn it is.
        GetActiveFighter().m_HasPutToMana = false;
        // Both fighters get OnTurnBegin with the active fighter as the argument, so each can tell
        // whether the new turn is its own.
        GetActiveFighter().OnTurnBegin(GetActiveFighter());
        GetActiveFighter().GetOpponent().OnTurnBegin(GetActiveFighter());

        // The first action step ends the mulligan phase. The deal resolve and both per-fighter
        // sub-resolves (ids 0 and 1) are force-finished, even if their animations have not
        // completed.
        if (m_TurnCount == 1)
        {
            LogUtil.Log("============ >  OnPacket_ActionStep  Finish dealHand");
            SceneBehaviour behaviour = m_BehaviourHandler.GetBehaviourById(SceneBehaviourHandler.DEAL_HANDS_RESOLVEID);
            if (behaviour != null)
            {
                SceneBehaviourResolve resolve = behaviour as SceneBehaviourResolve;
                SceneBehaviourResolve resolve0 = resolve.GetResolveBehaviourById(0, false);
                SceneBehaviourResolve resolve1 = resolve.GetResolveBehaviourById(1, false);

                behaviour.SetForceFinish(true);
                if (resolve0 != null)
                    resolve0.SetForceFinish(true);
                if (resolve1 != null)
                    resolve1.SetForceFinish(true);
            }
        }

        //主动技 面板初始化
        if (!m_GameScene.m_UpSkillParent.parent.gameObject.activeInHierarchy)
        {
            // Queued only while the skill panel's parent is inactive in the hierarchy, so later
            // action steps do not replay it while the panel is shown.
            SkillEnterAnimArg arg = new SkillEnterAnimArg();
            m_BehaviourHandler.PushBehaviour(SceneBehaviourCommon.Create(arg, 0));
        }

        ActionStepBhvArg argAction = new ActionStepBhvArg(m_TurnCount, m_ActiveFighterIndex, (uint)m_PriorityFighterIndex);
        argAction.m_ExtraDrawCardCount = extraDrawCardCount;
        m_BehaviourHandler.PushBehaviour(SceneBehaviourCommon.Create(argAction, 0));

        // Opens a new round in the operation record with the turn number and whether it is the
        // local fighter's turn.
        m_OperateRecord.StartRound((int)m_TurnCount, m_ActiveFighterIndex == m_LocalFighterIndex);
        //本地行动时
        if (m_ActiveFighterIndex == m_LocalFighterIndex)
        {
            // On the local turn, the end-turn click, moved-card and guide end-click flags start
            // cleared. The turn button is held back for as long as m_DelayShowTurnBtn stays set.
            Get().m_GameScene.m_HasClickEndTurn = false;
            Get().m_HasMoveCard = false;
            GuideMgr.m_ClickEndFlag = false;
            m_DelayShowTurnBtn = true;
        }
    }

    /// <summary>
    /// Enters the attack step for the active fighter. No fighter is counting (-1), so
    /// UpdateTimeCounting ticks nothing until a later priority or counting packet names one; the
    /// times are still stored on the active fighter. Both fighters' last priority-change types are
    /// cleared and the attack-step presentation is queued.
    /// </summary>
    public void OnPacket_AttackStep(Packet packet)
    {
        m_ActiveFighterIndex = packet.ReadUInt16( );
        m_PriorityFighterIndex = packet.ReadInt16( );
        int totalTime = packet.ReadInt() / 1000;
        int opTime = packet.ReadInt() / 1000;
        int backupTime = packet.ReadInt() / 1000;
        m_SceneState = ESceneState.Attack;
        m_CountingFighterIndex = -1;
        m_TimeCountingType = ETimeType.TotalTime;

        m_Fighters[m_ActiveFighterIndex].m_CountingTime[0] = totalTime;
        m_Fighters[m_ActiveFighterIndex].m_CountingTime[1] = opTime;
        m_Fighters[m_ActiveFighterIndex].m_CountingTime[4] = backupTime;
        for ( int i = 0; i < 2; ++i )
			m_Fighters[i].m_LastPriorityChangeType = EPriorityChangeType.None;

		LogUtil.LogFormat("攻击阶段:{0}", m_ActiveFighterIndex == m_LocalFighterIndex ? "自己" : "对手" );
        AttackStepBhvArg arg = new AttackStepBhvArg(m_ActiveFighterIndex, (uint)m_PriorityFighterIndex);
        m_BehaviourHandler.PushBehaviour(SceneBehaviourCommon.Create(arg, 0));
    }

    

    /// <summary>
    /// Sends EndActionOpponent with no body, passing on the chance to respond, and clears the local
    /// multi-response flag.
    /// </summary>
    public void SendPriorityChangeMsg()
    {
        m_GameConn.BeginWritePacket((ushort)EScenePacket.EndActionOpponent);
        m_GameConn.EndPacket();
        GetLocalFighter().m_IsMultiResponse = false;
    }

    /// <summary>
    /// Moves priority to a fighter and resets the guide and tip state. The times are stored on the
    /// new holder, whose clock becomes the counting one. When the flag field is 1, the client
    /// answers automatically and returns without queuing a presentation. Otherwise a
    /// PriorityChangeBhvArg is queued.
    /// </summary>
    public void OnPacket_PriorityChange(Packet packet)
    {
        GameScene.CloseOperateTip();
        HelpTip.GetInstance().Reset();
        GuideMgr.m_ClickEndFlag = false;
        GuideMgr.m_HasClickManaCount = 0;
        GuideMgr.m_HasClickSkillCount = 0;
        // Used directly as an index below, so this packet is expected to carry 0 or 1.
        m_PriorityFighterIndex = packet.ReadInt16( );
        ushort priorityChangeType = packet.ReadUInt16( );
		ushort priorityChangeFlag = packet.ReadUInt16();
        int totalTime = packet.ReadInt()/1000;
        int opTime = packet.ReadInt()/1000;
        int backupTime = packet.ReadInt()/1000;
        int dealTime = packet.ReadInt()/1000;

        m_CountingFighterIndex = m_PriorityFighterIndex;
        // Only the new holder keeps a change type. The other fighter's is reset to None, and
        // RefreshOperateTip reads this value back later.
        m_Fighters[m_PriorityFighterIndex].m_LastPriorityChangeType = (EPriorityChangeType)priorityChangeType;
        m_Fighters[(m_PriorityFighterIndex + 1) % 2].m_LastPriorityChangeType = EPriorityChangeType.None;

        m_Fighters[m_PriorityFighterIndex].m_CountingTime[0] = totalTime;
        m_Fighters[m_PriorityFighterIndex].m_CountingTime[1] = opTime;
        m_Fighters[m_PriorityFighterIndex].m_CountingTime[4] = backupTime;
        // Slot 2 takes the operation time sent with each priority change.
        m_Fighters[m_PriorityFighterIndex].m_CountingTime[2] = dealTime;

        // An end-of-action priority change keeps measuring turn time; every other kind switches to
        // operation time.
        if ( priorityChangeType == (int)EPriorityChangeType.EndAction )
            m_TimeCountingType = ETimeType.TurnTime;
        else
            m_TimeCountingType = ETimeType.OpTime;


        // Flag 1 asks for an automatic answer. For EndAction or UseCard with the opponent's card
        // on top of the stack, UseCard goes through SendEndOppent, which may wait for a guide tip,
        // and EndAction sends EndResponse naming that card. For StackAndPendingResolveFinish,
        // priority is passed on through SendPriorityChangeMsg. If the top card is the local
        // fighter's, or the stack is empty, nothing is sent.
        if (priorityChangeFlag == 1)
        {
            if (priorityChangeType == (int)EPriorityChangeType.EndAction || priorityChangeType == (int)EPriorityChangeType.UseCard)
            {
                Card topCard = m_StackZone.GetTopCard();
                if (topCard != null && topCard.m_Controler.m_FighterIndex != m_LocalFighterIndex )
                {
                    if (priorityChangeType == (int)EPriorityChangeType.UseCard)
                        SendEndOppent( );
                    else
                    {
                        Packet pkt1 = m_GameConn.BeginWritePacket((ushort)EScenePacket.EndResponse);
                        pkt1.Write(topCard.m_SerialId);
                        m_GameConn.EndPacket();
                    }
                }
            }
            else if ( priorityChangeType == (int)EPriorityChangeType.StackAndPendingResolveFinish )
            {
                // Automatic pass once the stack has resolved, except while the see-card guide is active,
                // which needs the player to act.
                if (!Player.GetLocalPlayer().m_Guide.HasGuide(EGuideType.SeeNpcCard ))
                { 
                    SendPriorityChangeMsg();
                }
            }
            // Every flag-1 case returns here, so no PriorityChangeBhvArg is queued for automatic
            // answers.
            return;
        }

        // The presentation carries the priority holder, the change type, and the total, operation
        // and redeal times.
        PriorityChangeBhvArg priortyBehaviour = new PriorityChangeBhvArg(m_PriorityFighterIndex, (EPriorityChangeType)priorityChangeType, totalTime, opTime, dealTime);
        m_BehaviourHandler.PushBehaviourArg(priortyBehaviour, 0);

        if (m_TimeCountingType == ETimeType.TurnTime)
        {
		   // The logged seconds match the slot the clock will use: turn time comes from opTime and
		   // operation time from dealTime.
		   LogUtil.LogFormat( "优先权更新:{0} priorityChangeType={1} TurnTime:{2}s",
			   m_PriorityFighterIndex == m_LocalFighterIndex ? "自己" : "对手",
			   priorityChangeType, opTime);
	    }
		else
	    {
		   LogUtil.LogFormat( "优先权更新:{0} priorityChangeType={1} OpTime:{2}s",
			   m_PriorityFighterIndex == m_LocalFighterIndex ? "自己" : "对手",
			   priorityChangeType, dealTime);
	    }
    }

    /// <summary>
    /// Closes any open prompt. Unless a forced skill-argument operation is in progress, it then
    /// shows a new response prompt with auto-skip enabled.
    /// </summary>
    public void OnPriorityChangeCallback(EPriorityChangeType priorityChangeType)
    {
        GameScene.CloseOperateTip();
        if (m_SetSkillArgs.IsForceOperate())
            return;
        ShowResponseTip(priorityChangeType, true);
    }

    //autoSkip表示应答方式 自动跳过
    public bool ShowResponseTip(EPriorityChangeType priorityChangeType, bool autoSkip)
    {
        // Decides whether the local player is prompted to respond or is answered for
        // automatically. It returns true only when it opened a response prompt and sent
        // StartCounting; automatic answers, waiting tips and no-op cases return false. In watch
        // mode this method never answers automatically.
        if (m_IsWatchMode)
            autoSkip = false;

        bool skipThisTurn = false;
        if (!m_IsWatchMode)
        {
            // After the 回合跳过 button is used, m_SkipTurnCount equals the turn number. Every
            // remaining response opportunity in that turn is then answered automatically without a
            // prompt.
            skipThisTurn = m_SkipTurnCount == m_TurnCount;
            if (skipThisTurn)
            {
                autoSkip = true;
            }
        }

        // Defaults to true and is read from the NoFlashCardSkip setting only when the local
        // fighter has both hand cards and mana. A prompt is shown when this value is false or an
        // instant card can be used. For example, 3 cards and 2 mana with the setting off prompts
        // even if nothing is playable.
        bool noFlashCardSkip = true;
        if (!m_IsWatchMode && GetLocalFighter().m_HandZone.GetCardCount() > 0 && GetLocalFighter().m_Mana > 0)
            noFlashCardSkip = Player.m_LocalPlayer.GetSettingValAsBool(ESettingType.NoFlashCardSkip);

        //对手优先权不应该处理本地的优先权
        if (m_PriorityFighterIndex != m_LocalFighterIndex)
        {
            // The opponent holds priority, so at most a waiting tip is shown and the method
            // returns false without sending anything.
            if (priorityChangeType == EPriorityChangeType.EndAction)
            {
                // The tip after an end-of-action change appears only on the local fighter's own
                // turn with an empty stack.
                if (m_ActiveFighterIndex != m_LocalFighterIndex)
                    return false;
                if (m_StackZone.GetCardCount() > 0)
                    return false;
                GameScene.ShowOperateTip("等待对方连锁", "", null, "", null);
            }
            else if (priorityChangeType == EPriorityChangeType.UseCard)
            {
                if (m_StackZone.GetCardCount() == 0)
                    return false;
                if (m_SetSkillArgs.IsForceOperate())
                    return false;
                // Shown only when the card on top is the local fighter's, that is, when the
                // opponent is deciding how to respond to it.
                if (m_StackZone.GetTopCard().m_Controler.m_FighterIndex == m_LocalFighterIndex)
                    GameScene.ShowOperateTip("等待对方连锁", "", null, "", null);
            }
            return false;
        }

        // None and StackAndPendingResolveFinish need no response. When the stack is empty during
        // the local action step, the action prompt text is restored.
        if (priorityChangeType == EPriorityChangeType.None || priorityChangeType == EPriorityChangeType.StackAndPendingResolveFinish)
        {
           // 说明连锁区没有卡牌
           if (m_StackZone.GetTopCard() == null &&
               m_SceneState == ESceneState.Action &&
               m_ActiveFighterIndex == m_LocalFighterIndex)
           {
               GameScene.CloseOperateTip();
               GameScene.SetOptionTipString("我方行动");
           }
        }
        else if (priorityChangeType == EPriorityChangeType.EndAction)
        {
            // The local fighter ending its own action needs no response from the local side.
            if (m_ActiveFighterIndex == m_LocalFighterIndex)
            {
                return false;
            }
            else
            {
                // While cards remain on the stack, there is no end of action to answer yet.
                if (m_StackZone.GetCardCount() > 0)
                    return false;

                if (!skipThisTurn)
                {
                    if (!noFlashCardSkip || FightUtil.CanUseInstantCard(GetLocalFighter()))
                    {
                        // Asks the server to start the response clock before the prompt with its
                        // skip button opens.
                        BeginCounting();
						GameScene.ShowOperateTip( "对方将结束回合,你可以使用连锁法术", "跳过", OnClickSkipButton, "", null);
						return true;
					}

                }
                // Auto-answers the opponent's end of action by passing, then logs the hand for
                // diagnosis.
                if (autoSkip)
                {
                    m_GameConn.BeginWritePacket((ushort)EScenePacket.EndActionOpponent);
                    m_GameConn.EndPacket();
                    
                    GetLocalFighter().m_IsMultiResponse = false;
                    LogUtil.Log( "autoSkip EndActionOpponent" );

                    DebugShowHandCardInfo();
                }
                return false;
            }
        }
        else if (priorityChangeType == EPriorityChangeType.UseCard)
        {
            // A UseCard change with an empty stack has nothing to respond to.
            if (m_StackZone.GetCardCount() == 0)
                return false;
            Card topCard = m_StackZone.GetTopCard();

            //不用回应方使用了牌，直接回应
            if (topCard.m_Controler.m_FighterIndex != m_LocalFighterIndex)
            {
                // Only a player who has not skipped this turn is prompted. Watchers fall through
                // to the autoSkip check, which was forced to false for them above.
                if (m_IsWatchMode == false && skipThisTurn == false)
                {
                    if (!noFlashCardSkip || FightUtil.CanUseInstantCard(GetLocalFighter()))
                    {
                        BeginCounting();
                        // Players at level 15 or higher also get the 回合跳过 button, which skips the
                        // rest of the turn.
                        if (Player.GetLocalPlayer().m_Level >= 15)
                        {
                            GameScene.ShowOperateTip("对方出牌,你可以使用连锁法术", "跳过", OnClickSkipButton, "回合跳过", OnClickSkipThisTurnButton);
                        }
                        else
                        {
                            GameScene.ShowOperateTip("对方出牌,你可以使用连锁法术", "跳过", OnClickSkipButton, "", null);
                        }

                        return true;
                    }
                }
                // Auto-answers the opponent's card. SendEndOppent may instead show a guide tip and
                // send the answer when its button is clicked.
                if (autoSkip)
                {
                    SendEndOppent();
                    LogUtil.Log("autoSkip EndStackOpponent topCard=" + topCard.GetCardData().GetName() + "(" + topCard.m_SerialId + ")");
                }
                
                return false;
            }
        }
        // Reached when the top card is the local fighter's own, and for any other change type.
        return false;
    }

    /// <summary>
    /// Answers the opponent's top stack card with an EndResponse carrying its serial id. Nothing is
    /// sent when the stack is empty or the top card is the local fighter's. While the SeeCardsTips
    /// guide lists that card's id, a tip showing the card opens instead, and EndResponse is sent
    /// only when its button is clicked.
    /// </summary>
    public void SendEndOppent()
    {
        Card topCard = m_StackZone.GetTopCard();
        if (topCard != null && topCard.m_Controler.m_FighterIndex != m_LocalFighterIndex)
        {
            int waitingGuide = 0;
            // Scans the guide's list of card ids for the top card's id; one match is enough.
            if (Player.m_LocalPlayer.m_Guide != null && Player.m_LocalPlayer.m_Guide.HasGuide(EGuideType.SeeCardsTips))
            {
                for (int i = 0; i < Player.m_LocalPlayer.m_Guide.m_SeeCards.Count; i++)
                    if (Player.m_LocalPlayer.m_Guide.m_SeeCards[i] == topCard.GetCardData().GetId())
                    {
                        waitingGuide = 1;
                        break;
                    }
            }
            if (waitingGuide == 1)
            {
				GameObject shuxingObj = GuideMgr.GetInstance().ShowMsgTip("GuideSeeCardTip", new Vector3(0f, 0f, 0f), "", -1f);
				// The preview uses a fresh Card that carries only the card data, not the stack
				// card itself, so the real card's render and registration are untouched.
				Transform temp = shuxingObj.transform.FindChild("temp/card");
				CardData data = CardDataMgr.GetInstance().GetCardData(topCard.GetCardData().GetId());
				// The preview card is built only when the id has card data; the button below is
				// wired either way.
				if (data != null)
				{
					Card card = new Card();
					card.m_CardData = data;
					GameObject mesh = CardRenderCreator.GetRenderInstance(card, temp, false, true);
					mesh.transform.localPosition = new Vector3(0f, 0f, 0f);
					mesh.SetActive(true);
					CardRender rd = new CardRender(card, mesh);
					rd.SetAllCardInfo();
				}
                // Parented under MainCanvas while keeping its local transform values.
                shuxingObj.transform.SetParent(GameObject.Find("MainCanvas").transform, false);
				Transform shuxingChild = shuxingObj.transform.Find("Button");
				if (shuxingChild != null)
				{
					GameObject shuxingBtn = shuxingChild.gameObject;
					Button offerBtn = shuxingBtn.GetComponent<Button>();

					UiUtil.BtnAddOnClickListener(shuxingBtn, delegate () {

						// Uses the top card captured when the tip opened, even if the stack has
						// changed by the time of the click. The tip object is destroyed 0.1
						// seconds after sending.
						Packet packet = m_GameConn.BeginWritePacket((ushort)EScenePacket.EndResponse);
						packet.Write(topCard.m_SerialId);
						m_GameConn.EndPacket();
						Util.DelayCall(0.1f, GameScene.GetTableRoot(), delegate () {
								UnityEngine.Object.DestroyObject(shuxingObj);

						});
					}, true, true);

				}
            }
            else
			{
				Packet packet = m_GameConn.BeginWritePacket((ushort)EScenePacket.EndResponse);
                packet.Write(topCard.m_SerialId);
                m_GameConn.EndPacket();
            }
        }
    }

    /// <summary>
    /// Logs mana and the hand's card names after an automatic pass, but only when the local fighter
    /// has both cards and mana.
    /// </summary>
    private void DebugShowHandCardInfo()
    {
        if (GetLocalFighter().m_HandZone.GetCardCount() > 0 && GetLocalFighter().m_Mana > 0)
        {
            string str = "Mana=" + GetLocalFighter().m_Mana;
            for (int i = 0; i < GetLocalFighter().m_HandZone.GetCardCount(); i++)
            {
                str += " " + GetLocalFighter().m_HandZone.GetCardByIndex(i).GetCardData().GetName();
            }
            LogUtil.Log(str);
        }
    }

    /// <summary>
    /// Handles the skip button. It refuses while a guide is running, while skill arguments are
    /// being forced, or when the local fighter lacks priority. Otherwise it clears the skill
    /// arguments and sends EndResponse if the opponent's card tops the stack, or EndActionOpponent
    /// if the stack is empty during the opponent's action step. Returns true only when one of those
    /// packets was sent.
    /// </summary>
    public bool SkipUseInstantCard( )
    {
        if (GuideMgr.GetInstance().m_CurGuide != null)
        {
            // The guide forbids skipping, so the operate tip is shown again and the player is
            // warned.
            GameScene.Get().m_OperateTipTransform.gameObject.SetActive(true);
            MessageBox.ShowUpTipString(Util.GetString("Guide_OpperateError"), true);
            return false;
        }
		// Closed before the remaining checks, so a refusal below leaves the prompt hidden.
		GameScene.CloseOperateTip( );
        Scene scene = this;
        if (scene.m_SetSkillArgs.IsForceOperate())
        {
            LogUtil.LogError("正在强制设置参数,无法跳过");
            return false;
        }

        if (m_PriorityFighterIndex != m_LocalFighterIndex)
        {
            LogUtil.LogError("m_PriorityFighterIndex != m_LocalFighterIndex");
            return false;
        }
            

    // Clearing the skill arguments drops any partly chosen targets before passing.
    scene.m_SetSkillArgs.Clear( );

    	// 对战处理
    	if (scene.m_StackZone.GetCardCount( ) > 0)
        {
    		Card topCard = scene.m_StackZone.GetTopCard( );
    		// A non-empty stack whose top card is the local fighter's own leads to the final
    		// return false; the Action-state branch below is not tried in that case.
    		if (topCard.m_Controler.m_FighterIndex != scene.m_LocalFighterIndex)
            {
                Packet pktResposeMsg = scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.EndResponse);
                pktResposeMsg.Write(topCard.m_SerialId);
                scene.m_GameConn.EndPacket( );
                GetLocalFighter().m_IsMultiResponse = false;
                LogUtil.Log( "EndStackOpponent");
                return true;
            }
        }
    	else if (scene.m_SceneState == ESceneState.Action)
        {
            // Passing on the end of action is possible only during the opponent's action step.
            if (scene.m_ActiveFighterIndex != scene.m_LocalFighterIndex)
            {
                scene.m_GameConn.BeginWritePacket((ushort)EScenePacket.EndActionOpponent);
                scene.m_GameConn.EndPacket( );
                GetLocalFighter().m_IsMultiResponse = false;
                LogUtil.Log( "EndActionOpponent" );
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A plain skip passes once and leaves later responses this turn to prompt again.
    /// </summary>
    public void OnClickSkipButton()
    {
        LogUtil.Log( "OnClickSkipButton" );
        SkipUseInstantCard();
    }

    /// <summary>
    /// Records the current turn only when the skip actually sent a packet, so a refused skip does
    /// not silence the rest of the turn.
    /// </summary>
    public void OnClickSkipThisTurnButton()
    {
        LogUtil.Log( "OnClickSkipThisTurnButton" );
        if (SkipUseInstantCard( ))
        {
            m_SkipTurnCount = m_TurnCount;
        }
    }

    /// <summary>
    /// Clears the multi-response flag, then reuses the skip-button path.
    /// </summary>
    public void OnEndResponse()
    {
        LogUtil.Log("OnEndResponse");
        GetLocalFighter().m_IsMultiResponse = false;
        OnClickSkipButton();
    }

    /// <summary>
    /// Replaces both fighters' clocks and the counting fighter. A value of 0 or 1 switches the
    /// clock type to operation time; any other value means nobody counts and leaves the type
    /// unchanged. For each fighter the four times arrive as total, turn, backup and operation,
    /// which fill slots 0, 1, 4 and 2.
    /// </summary>
    public void OnPacket_CountingChange( Packet packet )
    {
        m_CountingFighterIndex = packet.ReadInt16( );
        if (m_CountingFighterIndex >= 0 && m_CountingFighterIndex <= 1)
            m_TimeCountingType = ETimeType.OpTime;
        for (int i = 0; i < 2; i++)
        {
            m_Fighters[i].m_CountingTime[0] = packet.ReadInt() / 1000;
            m_Fighters[i].m_CountingTime[1] = packet.ReadInt() / 1000;
            m_Fighters[i].m_CountingTime[4] = packet.ReadInt() / 1000;
            m_Fighters[i].m_CountingTime[2] = packet.ReadInt() / 1000;
        }

        if (m_CountingFighterIndex >= 0 && m_CountingFighterIndex <= 1)
        {
            LogUtil.LogFormat("OnPacket_CountingChange:{0} OpTime:{1}s", m_CountingFighterIndex == m_LocalFighterIndex ? "自己" : "对手", m_Fighters[m_CountingFighterIndex].m_CountingTime[2]);
        }
    }

    /// <summary>
    /// Diagnostic handler: for each card id in the packet that has card data, it logs the index, id
    /// and name.
    /// </summary>
    public void OnPacket_OnTestShowCardResult(Packet packet)
    {
        ushort cardCount = packet.ReadUInt16();
        for (int i = 0; i < cardCount; ++i)
        {
            ushort roll_cardId = packet.ReadUInt16();
            CardData roll_cardData = CardDataMgr.GetInstance().GetCardData(roll_cardId);
            if (roll_cardData != null)
            {
                LogUtil.Log("cardIndex:" + i + " cardId:" + roll_cardId + " cardName:" + roll_cardData.GetName());
            }
        }
    }

    /// <summary>
    /// Adds to a fighter's mana and queues the hero's mana display. SkillPacketInfo is built first
    /// because it reads the leading skill fields, and its resolve serial groups the display with
    /// the resolve that caused it. The amount is an unsigned 16-bit value, so this packet only adds
    /// between 0 and 65535.
    /// </summary>
    public void OnPacket_ManaAdd(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        ushort controlerFighterIndex = packet.ReadUInt16( );
        int addValue = (int)packet.ReadUInt16();//int 改成2字节 
        m_Fighters[controlerFighterIndex].m_Mana += addValue;
		LogUtil.LogFormat("法力增加:{0} Mana+{1}", controlerFighterIndex == m_LocalFighterIndex ? "自己" : "对手", addValue);
        // The display gets the change and the resulting total. The trailing true is used by the
        // add and subtract packets, while OnPacket_ManaUpdate passes false.
        ProptUpdateArg arg0 = new ProptUpdateArg(m_Fighters[controlerFighterIndex].GetHeroCard(), CardProptType.Mana, addValue, m_Fighters[(int)controlerFighterIndex].m_Mana, true);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
    }

    /// <summary>
    /// Sets mana to an absolute value and derives the change for display: current 3 and new 5 give
    /// addValue 2, and new 1 gives -2.
    /// </summary>
    public void OnPacket_ManaUpdate(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        ushort controlerFighterIndex = packet.ReadUInt16( );
        int Value = (int)packet.ReadUInt16();
        int addValue = Value - m_Fighters[controlerFighterIndex].m_Mana;
        m_Fighters[controlerFighterIndex].m_Mana = Value;
		LogUtil.LogFormat("法力更新:{0} Mana={1}", controlerFighterIndex == m_LocalFighterIndex ? "自己" : "对手", Value);
        ProptUpdateArg arg0 = new ProptUpdateArg(m_Fighters[controlerFighterIndex].GetHeroCard(), CardProptType.Mana, addValue, Value, false);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
    }

    /// <summary>
    /// Subtracts mana. The display receives the negative amount together with the new total.
    /// </summary>
    public void OnPacket_ManaDec(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        ushort controlerFighterIndex = packet.ReadUInt16( );
        int decValue = (int)packet.ReadUInt16();
        m_Fighters[controlerFighterIndex].m_Mana -= decValue;
		LogUtil.LogFormat("法力减少:{0} Mana-{1}", controlerFighterIndex == m_LocalFighterIndex ? "自己" : "对手", decValue);
        ProptUpdateArg arg0 = new ProptUpdateArg(m_Fighters[controlerFighterIndex].GetHeroCard(), CardProptType.Mana, -decValue, m_Fighters[(int)controlerFighterIndex].m_Mana, true);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
    }

    /// <summary>
    /// Same pattern as OnPacket_ManaAdd, applied to the Xiuwei value: leading skill fields, fighter
    /// index, unsigned 16-bit amount, then a change display on the hero card.
    /// </summary>
    public void OnPacket_XiuweiAdd(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        ushort controlerFighterIndex = packet.ReadUInt16( );
        int addValue = (int)packet.ReadUInt16();
        m_Fighters[controlerFighterIndex].m_Xiuwei += addValue;
		LogUtil.LogFormat("修为增加:{0} Value+{1}", controlerFighterIndex == m_LocalFighterIndex ? "自己" : "对手", addValue);
        ProptUpdateArg arg0 = new ProptUpdateArg(m_Fighters[controlerFighterIndex].GetHeroCard(), CardProptType.Xiuwei, addValue, m_Fighters[(int)controlerFighterIndex].m_Xiuwei, true);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
    }

    /// <summary>
    /// Absolute Xiuwei update. The change shown is the new value minus the old one, so going from 7
    /// to 4 gives -3.
    /// </summary>
    public void OnPacket_XiuweiUpdate(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        ushort controlerFighterIndex = packet.ReadUInt16( );
        int Value = (int)packet.ReadUInt16();
        int addValue = Value - m_Fighters[controlerFighterIndex].m_Xiuwei;
        m_Fighters[controlerFighterIndex].m_Xiuwei = Value;
		LogUtil.LogFormat("修为更新:{0} Value={1}", controlerFighterIndex == m_LocalFighterIndex ? "自己" : "对手", Value);
        ProptUpdateArg arg0 = new ProptUpdateArg(m_Fighters[controlerFighterIndex].GetHeroCard(), CardProptType.Xiuwei, addValue, Value, false);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
    }

    /// <summary>
    /// Subtracts Xiuwei and queues a negative change display with the new total.
    /// </summary>
    public void OnPacket_XiuweiDec(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        ushort controlerFighterIndex = packet.ReadUInt16( );
        int decValue = (int)packet.ReadUInt16();
        m_Fighters[controlerFighterIndex].m_Xiuwei -= decValue;
		LogUtil.LogFormat("修为减少:{0} Value-{1}", controlerFighterIndex == m_LocalFighterIndex ? "自己" : "对手", decValue);
        ProptUpdateArg arg0 = new ProptUpdateArg(m_Fighters[controlerFighterIndex].GetHeroCard(), CardProptType.Xiuwei, -decValue, m_Fighters[(int)controlerFighterIndex].m_Xiuwei, true);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
    }

    /// <summary>
    /// Moves one card between zones. The packet names the source and target by fighter and zone
    /// type. When both a serial id and a card id are present, the controller, special flag,
    /// optional stream data and stack arguments follow. For a hidden card the card can stay null,
    /// and Move then only adjusts zone counts.
    /// </summary>
    private void OnPacket_MoveCard(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        ushort fromFighterIndex = packet.ReadUInt16( );
        ushort fromZoneType = packet.ReadUInt16( );
        short fromIndex = packet.ReadInt16( );

        ushort toFighterIndex = packet.ReadUInt16( );
        ushort toZoneType = packet.ReadUInt16( );
        // Insert position. Move reads it by target and card type: for creatures in Battle its last
        // digit is the slot, and for weapons it is the serial id of the creature to equip.
        int insertIndex = packet.ReadInt( );

        CardZone fromZone = GetCardZone( fromFighterIndex, (ECardZone)fromZoneType );
        CardZone toZone = GetCardZone( toFighterIndex, ( ECardZone )toZoneType );
        MoveCardArg arg = new MoveCardArg();
        arg.m_FromIndex = fromIndex;
        arg.m_Index = insertIndex;
		uint movecard_rawdata = packet.ReadUint();
        uint cardSerialId = packet.ReadUint();
        ushort cardId = packet.ReadUInt16();

        // Looks in the source zone first. A card moving from a hidden zone is not found there, so
        // it is taken from m_Cards or created below.
        Card card = fromZone.GetCardBySerialId(cardSerialId);

        //只有卡牌数据包才会有以下信息
        if (cardSerialId > 0 && cardId > 0)
        {
            packet.ReadUInt16(); //卡牌是否有控制权变化ControlerFlag

            // The controller and special flag follow the control-change field, which is skipped.
            ushort controlerFighterIndex = packet.ReadUInt16( );
            uint  cardSpecialFlag = packet.ReadUint();
            if (card == null)
            {
                card = m_Cards[cardSerialId] as Card;
                if (card == null)
                {
                    if (controlerFighterIndex != 0 && controlerFighterIndex != 1)
                  		LogUtil.LogErrorFormat("MoveCardError {0}:{1}->{2} CardId={3} SerialId={4} controlFighterIndex={5}",
                        card != null ? card.GetCardData().GetName() : "",GetCardZoneName(fromZone), GetCardZoneName(toZone), cardId, cardSerialId, controlerFighterIndex);

                    // A card the client has never seen, for example one drawn from a hidden
                    // library, is created and registered here.
                    card = CreateNewCard(cardSerialId, cardId, m_Fighters[controlerFighterIndex]);
                }
            }
            // The controller from the packet is applied on every move with card data, so changes
            // of control travel with the move.
            card.m_Controler = m_Fighters[controlerFighterIndex];
            card.m_CardSpecialFlag = cardSpecialFlag;
            ushort hasStreamData = packet.ReadUInt16();
            // Stream data is present only when this flag is nonzero. ParseStream must run before
            // the stack fields, which follow it in the packet.
            if (hasStreamData > 0)
            {
                card.ParseStream(packet);
            }

            // Moves onto the stack carry the skill index and the stack arguments that belong to
            // the stack entry.
            if (toZoneType == (ushort)ECardZone.Stack)
            {
                arg.m_SkillIndex = packet.ReadUInt16();
                arg.m_StackArg = new StackArg();
                arg.m_StackArg.ParseStream(packet, this);
            }
        }

        // Move updates the model immediately and queues the animation; the log line after it
        // describes the card after the move.
        Move(card, fromZone, toZone, arg, skillPacket);
        LogUtil.LogFormat( "MoveCard {0}:{1}({2})->{3}({4}) CardId={5}",
            card != null ? card.GetDebugString() : "", GetCardZoneName(fromZone), fromIndex, GetCardZoneName(toZone), insertIndex, cardId);
    }

    /// <summary>
    /// Applies a move to the model and queues its presentation. A visible source zone removes the
    /// card object, while a hidden one only decrements its count. The target then receives the card
    /// according to its type, the card's zone reference is updated, and leaving Battle fires the
    /// creature or weapon leave hooks. Entering Battle also queues power and HP displays. Always
    /// returns true.
    /// </summary>
    public bool Move(Card card, CardZone fromZone, CardZone toZone, MoveCardArg moveCardArg, SkillPacketInfo skillPacketInfo)
    {
        //从源区域剔除
        if(fromZone.m_IsLocalFighterCanSee )
            fromZone.RemoveCard(card);
        else
            fromZone.SetCardCount(fromZone.GetCardCount() - 1);


        //插入目标区域
        if (toZone.GetCardZoneType() == ECardZone.Battle)
        {
            // Creatures take a battle slot, and weapons equip onto an existing creature instead of
            // occupying a slot. Other card types moved to Battle are not added to the zone.
            if (card.GetCardData().GetType() == ECardType.Creature)
            {
                // The slot is the last decimal digit of the index, so an index of 13 gives slot 3.
                int slot = moveCardArg.m_Index % 10;
                toZone.AddCard(card, slot);
            }
            else if (card.GetCardData().GetType() == ECardType.CreatureWeapon || card.GetCardData().GetType() == ECardType.HeroWeapon)
            {
                // For weapons, the index is the serial id of the creature that equips the card.
                int sid = (int)moveCardArg.m_Index;
                CreatureCard creatureCard = GetCreatureCardBySerialId((uint)sid);
                if (creatureCard == null)
                LogUtil.LogError("装备对象出错!!! " + card.GetCardData().GetName() + " Sid " + sid);
                else
                    creatureCard.EquipWeapon(card);
            }
        }
        else if (toZone.GetCardZoneType() == ECardZone.Stack) 
        {
            (toZone as StackZone).AddCard(card, moveCardArg.m_StackArg);
        }
        else if ( toZone.m_IsLocalFighterCanSee )
        {
            // Visible zones receive the Card object itself.
            toZone.AddCard(card);
        }
        else
        {
            // Hidden zones only track a count, so the card object is not placed in them.
            toZone.SetCardCount(toZone.GetCardCount() + 1);
        }

        //所有区域都有可能为null，因为我的手牌我才知道，对手的手牌我不知道
        if (card != null)
        {
            // Updated even for hidden targets, so the card still records where it went.
            card.SetCardZone(toZone);
        
			// The leave hooks run only when a card moves from Battle to another zone, not for
			// moves within Battle.
			if ( fromZone.m_CardZoneType == ECardZone.Battle && toZone.m_CardZoneType != ECardZone.Battle)
			{
				if ( card.GetCardData().GetType( ) == ECardType.Creature )
				{
					card.ToCreatureCard( ).OnLeaveBattle( );
				}
				else if ( card.GetCardData( ).IsWeapon( ) )
				{
					( card as WeaponCard ).OnLeaveBattle( );
				}
			}
        }
        // The presentation is queued under resolve id 0 with the source and target zones, the move
        // arguments and the skill packet info.
        MoveCardBhvArg arg = new MoveCardBhvArg(card, fromZone, toZone, moveCardArg, skillPacketInfo);
        m_BehaviourHandler.PushBehaviourArg(arg, 0 );
        // Entering Battle from another zone queues displays of the current power and life with
        // zero change, so the creature shows its values on arrival.
        if (toZone.m_CardZoneType == ECardZone.Battle && fromZone.m_CardZoneType != ECardZone.Battle)
        {
            CreatureCard creatureCard = card.ToCreatureCard();
            if (creatureCard != null)
            {
                ProptUpdateArg arg0 = new ProptUpdateArg(card, CardProptType.AtkPower, 0, creatureCard.m_Power, false);
                m_BehaviourHandler.PushProptUpdateEfct(arg0, 0);

                ProptUpdateArg arg1 = new ProptUpdateArg(card, CardProptType.Hp, 0, creatureCard.m_Life, false);
                m_BehaviourHandler.PushProptUpdateEfct(arg1, 0);
            }
        }
        return true;
    }

    /// <summary>
    /// Swaps two creatures between their slots and zones, exchanging their controllers as well,
    /// then queues the swap animation. The fighter index fields are read only to advance past them.
    /// If either serial id is unknown, nothing changes.
    /// </summary>
    public void OnPacket_SwapSlot(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        packet.ReadUInt16( );  //fromFighterIndex
        uint slotIndex1 = (uint)packet.ReadUInt16( );
        uint serial1 = packet.ReadUint( );
        packet.ReadUInt16( );//toFighterIndex
        uint slotIndex2 = (uint)packet.ReadUInt16( );
        uint serial2 = packet.ReadUint( );
        CreatureCard creatureCard1 =  GetCreatureCardBySerialId(serial1);
        CreatureCard creatureCard2 = GetCreatureCardBySerialId(serial2);
        if (creatureCard1 == null || creatureCard2 == null)
        {
            LogUtil.LogError("OnPacket_SwapSlot creatureCard1 == null || creatureCard2 == null" );
            return;
        }
        CardZone zone1 = creatureCard1.GetCardZone();
        CardZone zone2 = creatureCard2.GetCardZone();
        // Card 2's controller is saved before it is overwritten, so card 1 can take it afterwards.
        Fighter fighter1 = creatureCard2.m_Controler;
        
        //卡1被卡2替代，先放入卡2
        zone1.AddCard(creatureCard2, (int)slotIndex1);
        // Card 2 takes card 1's slot and controller; UpdateWeaponCardZone then moves its equipped
        // weapons along with it.
        creatureCard2.m_Controler = creatureCard1.m_Controler;
        creatureCard2.SetCardZone(zone1);
        creatureCard2.UpdateWeaponCardZone( );
        //卡2被卡1替代，再放入卡1
        zone2.AddCard(creatureCard1, (int)slotIndex2);
        // Card 1 takes card 2's former slot and the saved controller.
        creatureCard1.m_Controler = fighter1;
        creatureCard1.SetCardZone(zone2);
        creatureCard1.UpdateWeaponCardZone( );

        SwapSlotBhvArg arg = new SwapSlotBhvArg(skillPacket, creatureCard1, creatureCard2, zone1, zone2, (int)slotIndex1, (int)slotIndex2);
        m_BehaviourHandler.PushBehaviourArg(arg, 0 );
        LogUtil.LogFormat( "生物互换卡槽 {0}<->{1}", creatureCard1.GetCardData().GetName(), creatureCard2.GetCardData().GetName());
    }

    /// <summary>
    /// Rotates one fighter's battle slots one place to the right. Slot i takes the card from slot
    /// i-1, and the card in the last slot wraps to slot 0; creatures in slots 0 and 2 end in slots
    /// 1 and 3. The slot array is changed directly, and an animation is queued only when at least
    /// one creature moved.
    /// </summary>
    public void OnPacket_AllCreatureMoveRight(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        ushort fighterIndex = packet.ReadUInt16();
        List<Card> cardList = new List<Card>();
        List<int> sids = new List<int>();
        // The last slot's card is saved before the shift overwrites it.
        Card lastCard = m_Fighters[fighterIndex].m_BattleZone.m_Cards[(int)CardZone.MAX_SLOT_COUNT - 1];
        for (int i = (int)CardZone.MAX_SLOT_COUNT - 1; i >= 1; i--)
        {
            m_Fighters[fighterIndex].m_BattleZone.m_Cards[i] = m_Fighters[fighterIndex].m_BattleZone.m_Cards[i-1];
            if (m_Fighters[fighterIndex].m_BattleZone.m_Cards[i] != null)
            {
                cardList.Add(m_Fighters[fighterIndex].m_BattleZone.m_Cards[i]);
                // Records the new slot of each moved creature, in the same order as cardList.
                sids.Add(i);
            }
        }

        m_Fighters[fighterIndex].m_BattleZone.m_Cards[0] = lastCard;
        if (m_Fighters[fighterIndex].m_BattleZone.m_Cards[0] != null)
        {
            cardList.Add(m_Fighters[fighterIndex].m_BattleZone.m_Cards[0]);
            sids.Add(0);
        }

        if(cardList.Count > 0)
        {
            AllCreatureMoveRightBhvArg arg = new AllCreatureMoveRightBhvArg(skillPacket, cardList, sids);
            m_BehaviourHandler.PushBehaviourArg(arg, 0);
        }            
        LogUtil.LogFormat("生物右移一格 {0}", fighterIndex == m_LocalFighterIndex ? "自己" : "对手");
    }

    /// <summary>
    /// Applies creature-versus-creature damage. The blocker's life is lowered at once, and an
    /// AttackArg with the negative damage is queued under the skill serial id. If the blocker is
    /// unknown, the packet is logged and dropped.
    /// </summary>
    public void OnPacket_CreatureAttackCreature( Packet packet )
    {
        uint skillSerialId = packet.ReadUint( );
        uint attackSerial = packet.ReadUint( );
        uint blockSerial = packet.ReadUint( );
		
        int hurt = packet.ReadInt();
        LogUtil.LogFormat( "生物攻击生物:{0}->{1} Damage={2}", attackSerial, blockSerial, hurt );
        // The as casts give null both for unknown serial ids and for cards that are not creatures;
        // only the blocker is checked.
        CreatureCard attackCard = GetCardBySerialId(attackSerial) as CreatureCard;
        CreatureCard blockCard = GetCardBySerialId(blockSerial) as CreatureCard;
		if ( blockCard == null )
		{
			LogUtil.LogFormat( "OnPacket_CreatureAttackCreature blockCreature == null" );
			return;
		}
        // Life is set before the animation plays, so the model already holds the result while the
        // attack is still being shown.
        blockCard.SetLife(blockCard.m_Life - hurt);
        AttackArg arg = new AttackArg(attackCard, blockCard, -hurt);
        m_BehaviourHandler.PushBehaviourArg(arg, skillSerialId);
    }

	/// <summary>
	/// Same as OnPacket_CreatureAttackCreature for damage to a hero card; the defender serial is
	/// expected to name a known creature card.
	/// </summary>
	public void OnPacket_CreatureAttackHero( Packet packet )
	{
		uint skillSerialId = packet.ReadUint( );
		uint attackSerial = packet.ReadUint( );
		uint defendSerial = packet.ReadUint( );
		
		int hurt = packet.ReadInt();
		CreatureCard attackCard = GetCardBySerialId(attackSerial) as CreatureCard;
		CreatureCard defendCard = GetCardBySerialId(defendSerial) as CreatureCard;

		defendCard.SetLife(defendCard.m_Life - hurt);
		LogUtil.LogFormat( "生物攻击英雄:{0}->{1} Damage={2}", attackSerial, defendSerial, hurt );
		AttackArg arg = new AttackArg(attackCard, defendCard, -hurt);
		m_BehaviourHandler.PushBehaviourArg(arg, skillSerialId );
	}

	/// <summary>
	/// Queues the end of an attack: the second uint is passed to AttackEnd, and the arg is pushed
	/// under the skill serial id.
	/// </summary>
	public void OnPacket_CreatureAttackEnd(Packet packet)
	{
		uint skillSerialId = packet.ReadUint();
		AttackEnd arg = new AttackEnd(packet.ReadUint());
		m_BehaviourHandler.PushBehaviourArg(arg, skillSerialId);
	}

    /// <summary>
    /// Ends the match. It stores the winner and result type, moves the scene to WaitRestart or
    /// ShowResult, and force-finishes the behaviour that is not yet ready. A restart or a pending
    /// next scene clears the board data directly; otherwise the end-of-game presentation and result
    /// data are prepared. A local win in an unfinished dungeon may reset saved deck progress, and a
    /// pending next scene triggers a verify request.
    /// </summary>
    public void OnPacket_Result(Packet packet)
    {
        m_WinnerIndex = packet.ReadInt16();
        EResultType resultType = (EResultType)packet.ReadInt();
        uint effectCardSerialId = packet.ReadUint();
        ushort bRestart = packet.ReadUInt16();
        m_BattleResultType = resultType;

        string winnerName = m_WinnerIndex >= 0 ? m_Fighters[m_WinnerIndex].m_PlayerName : "";
        string loserName = m_WinnerIndex >= 0 ? m_Fighters[(m_WinnerIndex + 1) % 2].m_PlayerName : "";
        // bRestart equal to 1 selects WaitRestart; any other value selects ShowResult.
        int resultState = (bRestart == 1 ) ? (int)ESceneState.WaitRestart : (int)ESceneState.ShowResult;
        m_SceneState = (ESceneState)resultState;

        // Only the single behaviour returned by GetUnReadyBehaviour is force-finished, so the
        // result does not wait for it.
        SceneBehaviour forceBehaviour = m_BehaviourHandler.GetUnReadyBehaviour( );
        if ( forceBehaviour != null )
        {
            forceBehaviour.SetForceFinish(true);
            LogUtil.LogWarning("OnPacket_Result ForceFinish Behaviour!");
            
        }

        //Restart可以快速清理数据
        if (bRestart == 1 || m_NextSceneId > 0 && m_NextSceneId != m_EntityId && 
            WorldScene.GetInstance().m_SceneStartData != null && m_NextSceneId == WorldScene.GetInstance().m_SceneStartData.m_SceneId)
            ClearGameData();
        else
        {
            // Reached when neither a restart nor a pending next scene applies. Because && binds
            // tighter than ||, the condition above reads: restart, or (next scene set, different
            // from this scene, start data present, and its id equal to the next scene).
            TipsCanvas.Instance( ).RemoveUiByFixName( "GameNet" );
            string mainDesc = "";
            string subDesc = "";
            if (m_WinnerIndex >= 0)
            {
                if (m_WinnerIndex == m_LocalFighterIndex)
                    mainDesc = "你战胜了对手";
                else
                    mainDesc = "你输给了对手";

                // The sub-description gives the reason the match ended; each result type picks a
                // text depending on whether the local fighter won.
                if (resultType == EResultType.Life)
                {
                    subDesc = "" ;
                }
                else if (resultType == EResultType.Skill)
                {
                    // For a skill win, the card that caused it is looked up; if that card is
                    // unknown, the sub-description stays empty.
                    Card card = GetCardBySerialId(effectCardSerialId);
                    if (card != null)
                        subDesc = "(" + card.GetCardData().GetName() + "的效果)";
                }
                else if (resultType == EResultType.Library)
                {
                    subDesc = (m_WinnerIndex == m_LocalFighterIndex) ? "(对手牌库空了)" : "(你的牌库空了)";
                }
                else if (resultType == EResultType.Giveup)
                {
                    subDesc = (m_WinnerIndex == m_LocalFighterIndex) ? "(对手认输)" : "(我认输)";
                }
                else if (resultType == EResultType.Timeout)
                {
                    subDesc = (m_WinnerIndex == m_LocalFighterIndex) ? "(对手超时)" : "(我超时)";
                }
                else if (resultType == EResultType.Disconnect)
                {
                    subDesc = (m_WinnerIndex == m_LocalFighterIndex) ? "(对手掉线)" : "(我掉线)";
                }
                else if (resultType == EResultType.Test)
                {
                    subDesc = (m_WinnerIndex == m_LocalFighterIndex) ? "(调试命令直接获胜)" : "(对手调试命令直接获胜)";
                }
            }
            else
                mainDesc = "非正常结束";
            // A forced close overrides any earlier sub-description, with or without a winner.
            if (resultType == EResultType.ForceClose)
            {
                subDesc = "(强制结束)";
            }
            GameEndBhvArg arg = new GameEndBhvArg(resultType, mainDesc, subDesc);
            arg.m_SceneId = m_EntityId;
            m_BehaviourHandler.PushBehaviour(SceneBehaviourCommon.Create(arg, 0));
            // The result data object is created once and reused. Its fields record the win state,
            // watch mode and the local fighter's identity for the result screen.
            if (m_GameScene.m_ResultData == null)
                m_GameScene.m_ResultData = new ResultUI.ResultData();
            m_GameScene.m_ResultData.m_SceneId = m_EntityId;
            m_GameScene.m_ResultData.m_IsWin = (m_WinnerIndex == m_LocalFighterIndex);
            m_GameScene.m_ResultData.m_IsWatchMode = m_IsWatchMode;
            m_GameScene.m_ResultData.m_WatchHeadIcon = this.GetLocalFighter().m_HeadIcon;
            m_GameScene.m_ResultData.m_WatcherSex = this.GetLocalFighter().m_Sex;
            m_GameScene.m_ResultData.m_WatcherName = this.GetLocalFighter().m_PlayerName;
        }
        if (m_WinnerIndex >=0 )
            LogUtil.LogFormat("对战结果:Winner={0} resultType={1} isRestart={2}", m_WinnerIndex == m_LocalFighterIndex ? "自己" : "对手", resultType.ToString(), bRestart);
        else
            LogUtil.LogFormat("对战结果:m_WinnerIndex={0} resultType={1} isRestart={2}",  m_WinnerIndex, resultType.ToString(), bRestart);
        
        if (m_WinnerIndex == m_LocalFighterIndex )
        {
            // Only for unfinished-dungeon scenes: the saved slot index chooses which dungeon's
            // progress to check.
            if (m_SceneType == ESceneType.UnFinishScene)
            {
                // Clamped to 0..2, so a saved 5 becomes 2 and -1 becomes 0, matching the three
                // saved deck keys below.
                int iInDupUnFinish1 = Util.GetSaveIndex("UnFinishIndex");
                if (iInDupUnFinish1 < 0) iInDupUnFinish1 = 0;
                if (iInDupUnFinish1 > 2) iInDupUnFinish1 = 2;
	
                // Stays true unless some level in the dungeon with a hard id above 0 has no
                // recorded star. The first such level stops the scan and clears the saved value
                // for this slot.
                bool bGiveDiPassedState = true;
                ushort cur_DupID = DupDataMgr.GetInstance().m_UnFinishSceneVec[iInDupUnFinish1];
                DupData data = DupDataMgr.GetInstance().GetDupData(cur_DupID);
                List<ushort> checkDupList = new List<ushort>();
                for (int i = 0; i < data.m_DupList.Count; ++i)
                {
                    ushort levelID = data.m_DupList[i].m_LevelId;
                    if (data.m_DupList[i].m_HardId > 0 && Player.GetLocalPlayer().m_DupScene.GetRecordStar(levelID) <= 0)
                    {
                        bGiveDiPassedState = false;
                        break;
                    }
                }
                if (!bGiveDiPassedState)
                {
                    //胜利失败了失败把地牢通过状态给取消
                    if( iInDupUnFinish1 == 0 )
                        Util.SetSaveIndex("PreDeckUnFinish1", -1);
                    else if( iInDupUnFinish1 == 1 )
                        Util.SetSaveIndex("PreDeckUnFinish2", -1);
                    else if( iInDupUnFinish1 == 2 )
                        Util.SetSaveIndex("PreDeckUnFinish3", -1);
                }
            }
            // Marks the running guide as won.
            if ( GuideMgr.GetInstance().m_CurGuide != null && GuideMgr.GetInstance().m_CurGuide.m_Data != null)
            {
				GuideMgr.GetInstance().m_CurGuide.m_Data.m_WinFlag = true;
            }
        }

        // When there is a winner, posts the localized BattleRes message with the winner and loser
        // names to the chat box.
        if (m_WinnerIndex >= 0)
        {
            string str = Util.GetString("BattleRes");
            str = string.Format(str, winnerName, loserName);
            ChatBox.GetInstance().AddSystemMsg(4, 1, str);
        }

        // When WorldScene's start data already points to the next scene, a verify request for it
        // is sent right after the result.
        if (m_NextSceneId > 0 && WorldScene.GetInstance().m_SceneStartData != null && 
            WorldScene.GetInstance().m_SceneStartData.m_SceneId == m_NextSceneId)
        {
            Debug.LogWarning("SendSceneVerifyRequest After Result OldSceneId=" + m_EntityId + " NextSceneId=" + m_NextSceneId);
            WorldScene.GetInstance().SendSceneVerifyRequest();
        }
    }

    /// <summary>
    /// Tears down the match. It closes the match UIs, clears board, guide and operation state, the
    /// operation record, the game scene object and the behaviour queue. Finally it drops both
    /// SceneMgr references, so Scene.Get returns null afterwards. destroyGameSceneObject is passed
    /// on to GameScene.Close.
    /// </summary>
    public void Clear(bool destroyGameSceneObject = true)
    {
        LogUtil.Log("Scene Clear id = " + m_EntityId);
        TipsCanvas.Instance( ).RemoveUiByFixName( "GameNet" );
        UiMgr.GetInstance( ).CloseUi( EUiTag.SceneOption );
        UiMgr.GetInstance( ).CloseUi( EUiTag.WatcherList );

        ClearGameData();
        GuideMgr.GetInstance().ClearBattleZoneGuide();

        PlayerOperation.ClearStatus();

        foreach (uint id in m_Cards.Keys)
        {
            Card card = (Card)m_Cards[id];
            if (card != null)
            {
                if (card.GetCardRender() != null)
                    card.GetCardRender().DestroyObject();
            }
        }

        m_OperateRecord.Clear();
        m_Cards.Clear();
        if (SceneMgr.GetInstance().m_GameScene != null)
        {
            SceneMgr.GetInstance().m_GameScene.Close(destroyGameSceneObject);
        }
        m_BehaviourHandler.Clear();

        // Nulling these last means the static accessors stop returning this scene only after the
        // cleanup above has finished.
        SceneMgr.GetInstance().m_GameScene = null;
        SceneMgr.GetInstance().m_Scene = null;
    }

    /// <summary>
    /// Leaves the match for the hall. The argument comes from a dialog callback; when it is a scene
    /// id different from this scene's, the call is ignored. Otherwise the scene is cleared, and the
    /// hall sub-UI to reopen is chosen from watch mode and scene type. Unlisted types pass null.
    /// </summary>
    public void BackToHall(object sceneIdArg)
    {
        if (sceneIdArg != null && sceneIdArg is ulong && (ulong)sceneIdArg != m_EntityId)
        {
            UnityEngine.Debug.LogError("Scene.BackToHall 场景标示不匹配");
            return;
        }

        UnityEngine.Debug.Log("Scene.BackToHall sceneIdArg=" + (sceneIdArg != null ? sceneIdArg.ToString() : "null"));
        Clear();

        OpenSubUIArg arg = new OpenSubUIArg();
        if ( m_IsWatchMode )
        {
            arg = UiMgr.GetInstance().m_WatchModeBackArg;
        }
        else if (m_SceneType == ESceneType.LadderMatch)
        {
            arg.m_OpenSubTag = EUiTag.LadderMatch;
            // Saves which ladder tab to show: 1 when the LastLaddaModeRank bit is set in the scene
            // flags, otherwise 0.
            Util.SetSaveIndex("LadderMatchUIDefaultTab", (m_SceneFlag & (uint)ESceneFlag.LastLaddaModeRank) == 0 ? 0 : 1 );
        }
        else if (m_SceneType == ESceneType.NowMatch)
        {
            arg.m_OpenSubTag = EUiTag.NowMatch;
        }
        else if (IsDupScene(m_SceneType))
        {
            if (m_SceneType == ESceneType.UnFinishScene)
            {
                arg.m_OpenSubTag = EUiTag.UnFinishDup;
            }
            else if (m_SceneType == ESceneType.WelecomeScene)
            {
                // A welcome scene returns to the ladder tab only for level id 1601; for other
                // levels no sub-tag is set.
                if ( Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1601 )
                {
                    arg.m_OpenSubTag = EUiTag.LadderMatch;
                }
            }
            else if (m_SceneType == ESceneType.ShuijinGongScene)
            {
                // Opens the deck UI. With a recommended deck, it opens LuaUi2 if the deck is
                // bought and shows the deck otherwise; without one, it shows the deck list.
                arg.m_OpenSubTag = EUiTag.Deck;
                DeckUI.CreateArg createArg = new DeckUI.CreateArg(ESceneType.LadderMatch, null);
                if (Player.GetLocalPlayer().m_RecommendDeck != null)
                {
                    if (Player.GetLocalPlayer().m_RecommendDecksInfo.m_IsBuy == 1)
                    {
                        arg.m_OpenSubTag = EUiTag.LuaUi2;
                    }
                    else
                    {
                        createArg.m_SubUIType = DeckUI.ESubUIType.ViewRecommendDeck;
                        createArg.m_Deck = Player.GetLocalPlayer().m_RecommendDeck;
                        createArg.m_DeckInfo = Player.GetLocalPlayer().m_RecommendDecksInfo;
                    }
                }
                else
                {
                    createArg.m_SubUIType = DeckUI.ESubUIType.DeckList;
                }
                arg.m_OptionAndStyle = UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(createArg, ELayerTag.UnTaged);
            }
            else
            {
                arg.m_OpenSubTag = EUiTag.Pve;
                Dictionary<string, int> dict = new Dictionary<string, int>();
                dict.Add("IsFormResult", 1);
                arg.m_Datas = dict;
            }

            // Every dungeon scene type passes its scene type as the argument.
            arg.m_Arg = (int)m_SceneType;
        }
        else if (m_SceneType == ESceneType.Now8Match )
        {
            arg.m_OpenSubTag = EUiTag.MatchRoom;
        }
        else if (m_SceneType == ESceneType.NewPlayerLadder)
        {
            arg.m_OpenSubTag = EUiTag.MatchRoom;
        }
        else if (m_SceneType >= ESceneType.WeekQualifier && m_SceneType <= ESceneType.WeekMonthend)
        {
            // Covers every scene type from WeekQualifier to WeekMonthend, relying on their order
            // in the enum.
            arg.m_OpenSubTag = EUiTag.WeekLadder;
            arg.m_OptionAndStyle = UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1;
        }
        else if (m_SceneType == ESceneType.TrainingScene)
        {
            arg.m_OpenSubTag = EUiTag.Pve;
            Dictionary<string, int> dict = new Dictionary<string, int>();
            dict.Add("IsFormResult", 1);
            arg.m_Datas = dict;
        }
        else
        {
            arg = null;
        }
        // On Android the hall is entered with the extra true argument.
        if (Application.platform == RuntimePlatform.Android)
        {
            UiMgr.GetInstance().GotoHallScene(arg, true);
        }
        else
            UiMgr.GetInstance().GotoHallScene(arg);
    }
    
    /// <summary>
    /// Queues a pending skill-argument step for a fighter. As written, the card found by the source
    /// serial id is stored as m_SourceCard, and the card found by the target serial id is stored as
    /// m_CasterCard. If either card is unknown, the packet is logged and dropped. A UseHandCard
    /// guide waiting on target selection then advances to its action step.
    /// </summary>
    public void OnPacket_SetPendingSkillArgs(Packet packet)
    {
        ushort fighterIndex = packet.ReadUInt16( );
        uint operateId = packet.ReadUint( );//对应不同的操作， 例如可能是开始选择效果，也可能是继续选择对象等等
        uint targetCardSerialId = packet.ReadUint( );
        ushort targetCardId = packet.ReadUInt16( );
        uint sourceCardSerialId = packet.ReadUint( );
        ushort sourceCardId = packet.ReadUInt16( );
        ushort skillType = packet.ReadUInt16( );
        ushort skillIndex = packet.ReadUInt16( );

        // Looked up by the source serial id, whatever the variable's name says; it becomes
        // m_SourceCard below.
        Card targetCard = GetCardBySerialId(sourceCardSerialId);
        if (targetCard == null)
        {
		    LogUtil.LogFormat("设置待处理技能的参数 sourceCard == null" );
			// Both names are logged through CardDataMgr, which assumes both card ids have data.
			LogUtil.LogFormat("casterCardName=" + CardDataMgr.GetInstance( ).GetCardData(targetCardId).GetName( ));
            LogUtil.LogFormat("sourceCardName=" + CardDataMgr.GetInstance( ).GetCardData(sourceCardId).GetName( ));
            return;
        }
        Card casterCard = GetCardBySerialId(targetCardSerialId);
        if (casterCard == null)
        {
            LogUtil.LogFormat("设置待处理技能的参数 casterCard == null" );
            return;
        }

        LogUtil.LogFormat( "{0}设置参数:{1}", fighterIndex == m_LocalFighterIndex ? "自己" : "对手", casterCard.GetCardData().GetName() );
        PendingSkillBhvArg arg = new PendingSkillBhvArg(operateId, fighterIndex);
        arg.m_CasterCard = casterCard;
        arg.m_SourceCard = targetCard;
        arg.m_SkillType = (ESkillType)skillType;
        arg.m_SkillIndex = skillIndex;
        // Queued under resolve 0 with the extra true argument. OnPacket_SetPendingSkillArgsOK
        // later finishes the SetPendingSkill scene behaviour.
        m_BehaviourHandler.PushBehaviourArg(arg, 0, true);

        //针对引导的特殊处理
        if (GuideMgr.GetInstance().m_CurGuide != null
            && GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard
            && GuideMgr.GetInstance().m_CurGuide.m_Data.m_Slot > 0)
        {
            if (GuideMgr.GetInstance().m_CurGuide.m_Data.m_SelfCardSid > 0 || GuideMgr.GetInstance().m_CurGuide.m_Data.m_OppCardSid > 0)
            {
                if (GuideMgr.GetInstance().m_CurGuide.m_CurStep == (int)GuideMgr.GuideStep.SelectTarget)
                {
                    GuideMgr.GetInstance().m_CurGuide.m_Step = (int)GuideMgr.GuideStep.ActionOpperate;
                }
            }
        }
    }

    /// <summary>
    /// Confirms the pending skill arguments. Two ushorts are skipped and the SetPendingSkill scene
    /// behaviour is finished; a UseHandCard guide with target card ids then completes its scene
    /// behaviour and finishes.
    /// </summary>
    public void OnPacket_SetPendingSkillArgsOK(Packet packet)
    {
        LogUtil.LogFormat("设置待处理技能的参数 OnPacket_SetPendingSkillArgsOK" );
        packet.ReadUInt16( );
        packet.ReadUInt16( );
        m_BehaviourHandler.SetFinishSceneBhv(BhvArgType.SetPendingSkill);

        //针对引导的特殊处理
        if (GuideMgr.GetInstance().m_CurGuide != null
            && GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard
            && GuideMgr.GetInstance().m_CurGuide.m_Data.m_Slot > 0)
        {
            if (GuideMgr.GetInstance().m_CurGuide.m_Data.m_SelfCardSid > 0 || GuideMgr.GetInstance().m_CurGuide.m_Data.m_OppCardSid > 0)
            {
                if (GuideMgr.GetInstance().m_CurGuide.m_SceneBhv != null)
                {
                    GuideMgr.GetInstance().m_CurGuide.m_SceneBhv.OnCompleted();
                }
                GuideMgr.GetInstance().FinishGuide();
            }
        }
    }

    /// <summary>
    /// Adds power to a creature and queues the power display; unknown creatures are logged and
    /// ignored.
    /// </summary>
    public void OnPacket_PowerAdd( Packet packet )
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        int addPower = packet.ReadInt( );
        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
            LogUtil.LogFormat( "生物战斗力增加 creatureCard == null" );
			return;
		}
        card.m_Power += addPower;
        LogUtil.LogFormat( "生物战斗力增加 {0} Power+{1}", card.GetCardData().GetName(), addPower );
        ProptUpdateArg arg0 = new ProptUpdateArg(card, CardProptType.AtkPower, addPower, card.m_Power, true);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
    }

    /// <summary>
    /// Subtracts power and clamps the stored value at 0. The display still gets the full change:
    /// power 2 reduced by 5 stores 0 but reports -5.
    /// </summary>
    public void OnPacket_PowerDec( Packet packet )
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        int decPower = packet.ReadInt( );
        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
        	LogUtil.LogFormat( "生物战斗力降低 creatureCard == null" );
			return;
        }
        card.m_Power -= decPower;
        // Clamping keeps stored power from going below zero.
        if (card.m_Power < 0) card.m_Power = 0;
        LogUtil.LogFormat( "生物战斗力降低 {0} Power-{1}", card.GetCardData().GetName(), decPower );
        ProptUpdateArg arg0 = new ProptUpdateArg(card, CardProptType.AtkPower, -decPower, card.m_Power, true);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
    }

    /// <summary>
    /// Sets power to an absolute value and reports the difference, so 4 to 6 gives +2. Unlike the
    /// mana and Xiuwei updates, the trailing flag here is true.
    /// </summary>
    public void OnPacket_PowerUpdate(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        int power = packet.ReadInt();
        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
        	LogUtil.LogFormat( "生物战斗力更新 creatureCard == null" );
			return;
		}
        int addPower = power - card.m_Power;
        card.m_Power = power;
        LogUtil.LogFormat( "生物战斗力更新 {0} Power={1}", card.GetCardData().GetName(), power );
        ProptUpdateArg arg0 = new ProptUpdateArg(card, CardProptType.AtkPower, addPower, card.m_Power, true);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
    }

    /// <summary>
    /// The tip text is only written to the log.
    /// </summary>
    public void OnPacket_FightTip(Packet packet)
    {
        string tip = packet.ReadString();
        LogUtil.LogFormat( "战斗提示:{0}", tip );
    }

    /// <summary>
    /// Adds a GetValue entry of the given type to a creature. The SkillPacketInfo is built only to
    /// consume the leading skill fields. The entry is parsed from the rest of the packet after the
    /// creature has been found.
    /// </summary>
    public void OnPacket_AddGetValue(Packet packet)
    {
        new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        ushort valueType = packet.ReadUInt16();

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
			LogUtil.LogFormat( "OnPacket_AddGetValue creatureCard == null" );
			return;
		}
        GetValue getValue = new GetValue();
        getValue.ParseStream(packet);
        card.AddGetValue((EGetValueType)valueType, getValue);
        LogUtil.LogFormat( "{0}新增GetValue:{1} Value={2}, Time={3}", card.GetCardData().GetName(), valueType, getValue.m_Value, getValue.m_Time );
    }

    /// <summary>
    /// Re-parses, in place, the first entry whose serial id matches. If none matches, nothing
    /// changes.
    /// </summary>
    public void OnPacket_UpdateGetValue(Packet packet)
    {
        new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        ushort valueType = packet.ReadUInt16();
        uint getValueSerialId = packet.ReadUint();

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
			LogUtil.LogFormat( "OnPacket_UpdateGetValue creatureCard == null" );
			return;
		}
        List<GetValue> getValueList = card.GetGetValueList((EGetValueType)valueType);
        if (getValueList == null)
        {
			LogUtil.LogFormat( "OnPacket_UpdateGetValue getValueList == null" );
			return;
		}
        for (int i = 0; i < getValueList.Count; i++)
        {
            if (getValueList[i].m_SerialId == getValueSerialId)
            {
                getValueList[i].ParseStream(packet);
                LogUtil.LogFormat("{0}更新GetValue:{1} Value={2}, Time={3}", card.GetCardData().GetName(), valueType, getValueList[i].m_Value, getValueList[i].m_Time);
                return;
            }
        }
    }

    /// <summary>
    /// Removes the first entry with a matching serial id. Returning right after RemoveAt means the
    /// shifted indices are never visited.
    /// </summary>
    public void OnPacket_RemoveGetValue(Packet packet)
    {
        new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        ushort valueType = packet.ReadUInt16();
        uint getValueSerialId = packet.ReadUint();

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
			LogUtil.LogFormat( "OnPacket_RemoveGetValue creatureCard == null" );
			return;
		}
        List<GetValue> getValueList = card.GetGetValueList((EGetValueType)valueType);
        if (getValueList == null)
        {
            LogUtil.LogFormat( "OnPacket_RemoveGetValue getValueList == null" );
			return;
		}
        for (int i = 0; i < getValueList.Count; i++)
        {
            if (getValueList[i].m_SerialId == getValueSerialId)
            {
                getValueList.RemoveAt(i);
                LogUtil.LogFormat("{0}删除GetValue:{1} m_SerialId={2}", card.GetCardData().GetName(), valueType, getValueSerialId);
                return;
            }
        }
    }

    /// <summary>
    /// Adds a special ability parsed from the packet to a creature.
    /// </summary>
    public void OnPacket_AddSpecialAbility(Packet packet)
    {
        new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
            LogUtil.LogError("OnPacket_AddSpecialAbility creatureCard == null");
            return;
        }
        SpecialAbilityValue specialAbilityValue = new SpecialAbilityValue();
        specialAbilityValue.ParseStream(packet);
        card.AddSpecialAbility(specialAbilityValue);
        LogUtil.LogFormat("{0}新增SpecialAbility:{1} FromType={2}", card.GetCardData().GetName(), (int)specialAbilityValue.m_SpecialAbility.m_SpecialAbilityType, specialAbilityValue.m_ValueFromType.ToString());
    }

    /// <summary>
    /// Re-parses, in place, the special ability with the matching serial id.
    /// </summary>
    public void OnPacket_UpdateSpecialAbility(Packet packet)
    {
        new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        uint getValueSerialId = packet.ReadUint();

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
            LogUtil.LogError("OnPacket_UpdateSpecialAbility creatureCard == null");
            return;
        }
        if (card.m_GetSpecialAbilitys == null)
        {
            LogUtil.LogError("OnPacket_UpdateSpecialAbility creatureCard.m_GetSpecialAbilitys == null");
            return;
        }
        for (int i = 0; i < card.m_GetSpecialAbilitys.Count; i++)
        {
            if (card.m_GetSpecialAbilitys[i].m_SerialId == getValueSerialId)
            {
                card.m_GetSpecialAbilitys[i].ParseStream(packet);
                LogUtil.LogFormat("{0}更新SpecialAbility:{1}", card.GetCardData().GetName(), (int)card.m_GetSpecialAbilitys[i].m_SpecialAbility.m_SpecialAbilityType);
                return;
            }
        }
    }

    /// <summary>
    /// Deletes a special ability through DelSpecialAbility, by index. If no entry matches, an error
    /// names the card and serial id.
    /// </summary>
    public void OnPacket_RemoveSpecialAbility(Packet packet)
    {
        new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        uint getValueSerialId = packet.ReadUint();

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null )
        {
            LogUtil.LogError("OnPacket_RemoveSpecialAbility creatureCard == null");
            return;
        }
        if (card.m_GetSpecialAbilitys == null)
        {
            LogUtil.LogError("OnPacket_RemoveSpecialAbility creatureCard.m_GetSpecialAbilitys == null");
            return;
        }
        for (int i = 0; i < card.m_GetSpecialAbilitys.Count; i++)
        {
            if (card.m_GetSpecialAbilitys[i].m_SerialId == getValueSerialId)
            {
                // The type is captured before deletion so it can still be logged.
                int type = (int)card.m_GetSpecialAbilitys[i].m_SpecialAbility.m_SpecialAbilityType;
                card.DelSpecialAbility(i);
                LogUtil.LogFormat("{0}删除特殊能力:{1} m_SerialId={2}", card.GetCardData().GetName(), type, getValueSerialId);
                return;
            }
        }
        LogUtil.LogError("OnPacket_RemoveSpecialAbility not find SpecialAbility Card=" + card.GetCardData().GetName() + "(" + serialId + ")");
    }

    /// <summary>
    /// Adds a granted skill to a creature's active or trigger list, creating the list on first use.
    /// Skills of other types are parsed and logged but stored in neither list. A parse result
    /// without skill data is dropped with an error.
    /// </summary>
    public void OnPacket_AddGetSkill(Packet packet)
    {
        new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
            LogUtil.LogError("OnPacket_AddGetSkill creatureCard == null");
            return;
        }
        GetSkillData getValue = new GetSkillData();
        getValue.ParseStream(packet);
        if ( getValue.m_SkillData == null )
        {
            LogUtil.LogError("OnPacket_AddGetSkill getValue.m_SkillData == null");
            return;
        }
        if (getValue.m_SkillData.m_SkillType == ESkillType.Active)
        {
            if (card.m_GetActiveSkills == null)
                card.m_GetActiveSkills = new List<GetSkillData>();
            card.m_GetActiveSkills.Add(getValue);
        }
        else if (getValue.m_SkillData.m_SkillType == ESkillType.Trigger)
        {
            if (card.m_GetTriggerSkills == null)
                card.m_GetTriggerSkills = new List<GetSkillData>();
            card.m_GetTriggerSkills.Add(getValue);
        }
        LogUtil.LogFormat( "{0}新增技能:{1} FromType={2}", card.GetCardData().GetName(), getValue.m_SkillData.m_SkillType.ToString(), getValue.m_ValueFromType.ToString() );
    }

    /// <summary>
    /// Updates only the use count of the granted skill with the matching serial id, in the list
    /// chosen by the skill type.
    /// </summary>
    public void OnPacket_UpdateGetSkill(Packet packet)
    {
        new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        uint getValueSerialId = packet.ReadUint();
        int useCount = packet.ReadInt();
        ESkillType skillType = (ESkillType)packet.ReadUInt16();

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
            LogUtil.LogError("OnPacket_UpdateGetSkill creatureCard == null");
            return;
        }
        List<GetSkillData> getValueList = null;
        if (skillType == ESkillType.Active)
            getValueList = card.m_GetActiveSkills;
        else if (skillType == ESkillType.Trigger)
            getValueList = card.m_GetTriggerSkills;
        if (getValueList == null)
        {
            LogUtil.LogError("OnPacket_UpdateGetSkill getValueList == null");
            return;
        }
        for (int i = 0; i < getValueList.Count; i++)
        {
            if (getValueList[i].m_SerialId == getValueSerialId)
            {
                getValueList[i].m_UseCount = useCount;
                LogUtil.LogFormat( "{0}更新技能:{1} m_SerialId={2}", card.GetCardData().GetName(), getValueList[i].m_SkillData.m_SkillType.ToString(), getValueList[i].m_SerialId);
                return;
            }
        }
    }

    /// <summary>
    /// Removes the granted skill with the matching serial id from the list chosen by the skill
    /// type. The log comes before RemoveAt, while the entry is still there.
    /// </summary>
    public void OnPacket_RemoveGetSkill(Packet packet)
    {
        new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        uint getValueSerialId = packet.ReadUint();
        ESkillType skillType = (ESkillType)packet.ReadUInt16();

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
            LogUtil.LogError("OnPacket_RemoveGetSkill creatureCard == null");
            return;
        }
        List<GetSkillData> getValueList = null;
        if (skillType == ESkillType.Active)
            getValueList = card.m_GetActiveSkills;
        else if (skillType == ESkillType.Trigger)
            getValueList = card.m_GetTriggerSkills;
        if (getValueList == null)
        {
            LogUtil.LogError("OnPacket_RemoveGetSkill getValueList == null");
            return;
        }
        for (int i = 0; i < getValueList.Count; i++)
        {
            if (getValueList[i].m_SerialId == getValueSerialId)
            {
                LogUtil.LogFormat("{0}更删除技能:{1} m_SerialId={2}", card.GetCardData().GetName(), getValueList[i].m_SkillData.m_SkillType.ToString(), getValueList[i].m_SerialId);
                getValueList.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Reports the outcome of putting a hand card into the mana zone. Result 1 records the action
    /// and sets the once-per-turn flag. 101 shows a guide error and returns. For the local fighter,
    /// 2 and 3 show specific messages and any other failure a generic tip; a failed card is
    /// highlighted green and passed to PlayerOperation.OnUseCardResultError, and the guide and
    /// operate tip are refreshed.
    /// </summary>
    public void OnPacket_PutHandCardToManaResult(Packet packet)
    {
        ushort fighterIndex = packet.ReadUInt16( );
        ushort result = packet.ReadUInt16( );
        uint useCardSerialId = packet.ReadUint( );
        ushort putHandCardId = packet.ReadUInt16();

        // Runs before the result is checked, so the trigger display for the card is considered for
        // every result code.
        ShowManaTrigerCard(putHandCardId);
        if (result == 1)
        {
            m_OperateRecord.OnPutToManaResult(fighterIndex, useCardSerialId);
            m_Fighters[fighterIndex].m_HasPutToMana = true;
        }
        // 引导错误
        else if (result == 101)
        {
            MessageBox.ShowUpTipString( Util.GetString("Guide_OpperateError"), true);
            if (fighterIndex == m_LocalFighterIndex)
                m_GameScene.ShowXLT_Anim(false, false, true);
            
            return;
        }
            
        if (fighterIndex == m_LocalFighterIndex)
        {
            if (result != 1)
            {
                if (result == 2)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("Guide_CantXiulian"), "__MessageBoxNormalTip__");
                }
                else if (result == 3)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("Guide_CantOneXiulian"), "__MessageBoxNormalTip__");
                }
                else
                    ShowTipsText("Tips_XiuxianFaild");
                Card card = GetCardBySerialId(useCardSerialId);
                card.GetCardRender().SetHighLightColor(Color.green);
                PlayerOperation.OnUseCardResultError(card);
                m_GameScene.ShowXLT_Anim(false, false, true);
            }
            // The guide receives the card and whether the put succeeded, for every local result
            // other than 101.
            GuideMgr.GetInstance().OnPutHandCardToManaResult(GetCardBySerialId(useCardSerialId), result == 1);
            RefreshOperateTip();
        }
        else
        {
            LogUtil.LogFormat("对手炼化了一张卡"  );
        }
    }

    //炼化时触发牌的表现
    private void ShowManaTrigerCard( ushort useCardId )
    {
        // Queues one display of the card when any of its trigger skills has a condition of type
        // OtherCardUpManaEffect. The first match ends the scan, so the display appears at most
        // once. Cards without data or trigger skills show nothing.
        CardData cardData = CardDataMgr.GetInstance().GetCardData(useCardId);
        if (cardData == null || cardData.m_TriggerSkills == null)
            return;

        foreach (var triger in cardData.m_TriggerSkills)
        {
            // Skills without conditions are skipped.
            if ( triger.m_TriggerConditionCount > 0 )
            {
                foreach (var trigerCondition in triger.m_TriggerConditions)
                {
                    int type = trigerCondition.m_ConditionType;
                    if (type == (int)ECondition.OtherCardUpManaEffect)
                    {
                        ShowManaTrigerCardBhvArg managArg = new ShowManaTrigerCardBhvArg(useCardId);
                        m_BehaviourHandler.PushBehaviourArg(managArg, 0, false);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Answers an end-of-action request. 101 is a guide error and returns at once. Any other result
    /// except 1 shows the tip keyed EndActionSelfResult_ plus the code, for example
    /// EndActionSelfResult_2. Any nonzero result, 1 included, clears the end-turn click flags when
    /// the fighter is active and refreshes the turn button.
    /// </summary>
    public void OnPacket_EndActionSelfResult(Packet packet)
    {
        ushort fighterIndex = packet.ReadUInt16();
        ushort result = packet.ReadUInt16();
        if (result == 101)
        {
            MessageBox.ShowUpTipString(Util.GetString("Guide_OpperateError"), true);
            return;
        }
        if (result != 1)
            ShowTipsText("EndActionSelfResult_" + result);
        if (result != 0)
        {
            if (m_ActiveFighterIndex == fighterIndex)
            {
                Get().m_GameScene.m_HasClickEndTurn = false;
                GuideMgr.m_ClickEndFlag = false;
                UpdateTurnButtonState();
            }
        }
        LogUtil.Log( "OnPacket_EndActionSelfResult " + (fighterIndex == m_LocalFighterIndex ? "自己" : "对手") + " result=" + result);
    }

    /// <summary>
    /// Reports a hand-card play. On success (1), the stack index and stack arguments are read, the
    /// fighter's last used colour is set and the play is recorded. For the local fighter, success
    /// closes the prompt and plays a magic or equip sound. Failure passes the card to
    /// PlayerOperation.OnUseCardResultError, shows the tip for the result type and rolls back guide
    /// steps.
    /// </summary>
    public void OnPacket_UseHandCardResult(Packet packet)
    {
        ushort fighterIndex = packet.ReadUInt16( );
        ushort result = packet.ReadUInt16( );
        uint useCardSerialId = packet.ReadUint( );

        Card useCard = GetCardBySerialId(useCardSerialId);
        if (result == 1)
        {
            //只作为使用回合战斗逻辑记录，改变数值的在下面
            ushort stackIndex = packet.ReadUInt16();
            StackArg stackArg = new StackArg();
            stackArg.ParseStream(packet, this);
            // Records the colour of the card played this turn; OnPacket_DataSyncSceneInitData also
            // restores this field from a snapshot.
            m_Fighters[fighterIndex].m_LastUseCardColorThisTurn = useCard.GetCardData().GetColor();
            m_OperateRecord.OnUseCardResult(fighterIndex == m_LocalFighterIndex, useCard, stackArg, this);
        }

        if (fighterIndex == m_LocalFighterIndex)
        {
            if (result == 1)
            {
				GameScene.CloseOperateTip( );
				LogUtil.LogFormat("使用手牌成功 useCardSerialId=" + useCardSerialId);
				PlayerOperation.OnUseCardResultOk(useCard);

				if (useCard.GetCardData().IsMagic())
				{
					SoundPlayMgr.GetInstance().PlayEffect("magic");
				}
				else if (useCard.GetCardData().IsWeapon())
				{
					SoundPlayMgr.GetInstance().PlayEffect("equip");
				}
            }
            else
            {
                LogUtil.LogError("使用手牌失败 useCardSerialId=" + useCardSerialId + " result=" + result);
                PlayerOperation.OnUseCardResultError(useCard);
                // Result codes without a case here only get the OnUseCardResultError call and the
                // guide rollback, with no tip.
                switch ((EUseResultType)result)
				{
					case EUseResultType.CantUseCardInOpponentTurn:
						LogUtil.LogError("不能在对方回合使用");
						ShowTipsText("Tips_CantUseCardInOpponentTurn");
						break;
					case EUseResultType.OnlyOneColor:
						LogUtil.LogError("一回合只能使用同一五行卡");
						ShowTipsText("Tips_OnlyOneColor");
						break;
					case EUseResultType.MaxCreatureCount:
						LogUtil.LogError("达到生物数量限制");
						ShowTipsText("Tips_MaxCreatureCount");
						break;
					case EUseResultType.CantEquip:
						LogUtil.LogError("所选目标不能装这个装备");
						ShowTipsText("Tips_CantEquip");
						break;
					case EUseResultType.CantTarget:
						LogUtil.LogError("所选目标不能成为目标卡");
						ShowTipsText("Tips_CantTarget");
						break;
					case EUseResultType.CantUseCardInGuide:
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("Guide_UseStakCard"), "__MessageBoxNormalTip__");
						LogUtil.LogError("引导时不能使用卡");
                        break;
                    case EUseResultType.UseNoCardOnGuide:
                        MessageBox.ShowUpTipString(Util.GetString("Guide_OpperateError"), true);
						LogUtil.LogError("引导时不能使用卡");
                        break;
                }
                // Two guide types step back so the player can retry: UseSkillSed goes to
                // SelectCard2 and UseSkillThird goes to ActionOpperate.
                if (GuideMgr.GetInstance().m_CurGuide != null)
                {
                    //回退到上一步
                    if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillSed)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Step = (int)GuideMgr.GuideStep.SelectCard2;
                    }
                    else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillThird)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Step = (int)GuideMgr.GuideStep.ActionOpperate;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports an active-skill use. On success it reads the granted-skill data and stack arguments,
    /// flags the card as having used a skill, records the use and plays effects: for heroes on the
    /// granting weapon or the hero-skill button, otherwise through a card action that lifts and
    /// drops the card. For the local fighter it then hides the skill tips and handles guide errors
    /// and failures.
    /// </summary>
    public void OnPacket_UseActiveSkillResult(Packet packet)
    {
        ushort fighterIndex = packet.ReadUInt16();
        ushort result = packet.ReadUInt16();
        uint sourceCardSerialId = packet.ReadUint( );
        uint skillSerialId = packet.ReadUint();
        Card card = GetCardBySerialId(sourceCardSerialId);
        if (result == 1)
        {
            // A success for an unknown card is logged and returns before any field after the
            // serial ids is read.
            if (card == null)
            {
                LogUtil.LogError("OnPacket_UseActiveSkillResult card == null useCardSerialId=" + sourceCardSerialId);
                return;
            }

            // 播英雄技能语音
            SoundPlayMgr.GetInstance().PlayCardVoice("useskill", card, (int)card.m_SerialId );


            GetSkillData getValue = new GetSkillData();
            getValue.ParseStream(packet);
            ushort stackIndex = packet.ReadUInt16();
            StackArg stackArg = new StackArg();
            stackArg.ParseStream(packet, this);
            // Sets HasUseSkill in the card's special flags.
            card.AddCardSpecialFlag(ECardSpecialFlag.HasUseSkill);
            m_OperateRecord.OnUseSkillResult(fighterIndex == m_LocalFighterIndex, card, getValue, stackArg, this);

            //英雄技能用特效展示 和效果发起卡牌不一样
            if (card.m_isHero == true)
            {
                // Defaults to the hero itself. If the skill used was granted to the hero, the card
                // that granted it is used instead.
                Card skillSource = card;
                if (card.ToCreatureCard() != null && card.ToCreatureCard().m_GetActiveSkills != null)
                {
                    foreach(var data in card.ToCreatureCard().m_GetActiveSkills)
                    {
                        if (data.m_SerialId == skillSerialId)
                        {
                            skillSource = data.GetSourceCard();
                            break;
                        }
                    }
                }

                // A weapon-granted skill plays its effect on the weapon. Others play it on the
                // hero-skill button of the matching side, rotated by 180 for the opponent's upper
                // button.
                if (skillSource.ToWeaponCard() != null)
                {
                    ParticleSystemMgr.ShowEffect(skillSource.GetTransform(), ParticleConfig.ParticleType_UseHeroSkill, true);
                }
                else
                {
                    if (fighterIndex == m_LocalFighterIndex)
                    {
                        ParticleSystemMgr.ShowEffect(m_GameScene.GetObject().transform.Find("TabelCanvas/down/Line/HeroSkillBtn"), ParticleConfig.ParticleType_UseHeroSkill);
                    }
                    else
                    {
                        ParticleSystemMgr.ShowEffect(m_GameScene.GetObject().transform.Find("TabelCanvas/up/Line/HeroSkillBtn"), ParticleConfig.ParticleType_UseHeroSkill,true,180);
                    }
                }
            }
            else
            {
                //-------播粒子特效-------
                CardAction action = CardAction.CreateCallBackFun();
                // Pushed through the card's action handler, so it plays in turn with the card's
                // other queued actions.
                action.m_CallBackFun = delegate ()
                {
                    ParticleSystemMgr.ShowEffect(card.GetTransform(), ParticleConfig.ParticleType_UseSkill);

                    // The card rises 4 units above its parent's position in 0.5 seconds and
                    // returns in 0.2 seconds, and then a second effect plays.
                    Sequence seq = DOTween.Sequence();
                    Vector3 pos = card.GetTransform().parent.position;
                    seq.Append(card.GetTransform().DOMoveY(pos.y + 4.0f, 0.5f)).SetEase(Ease.InSine);
                    seq.Append(card.GetTransform().DOMoveY(pos.y, 0.2f)).SetEase(Ease.OutSine);

                    seq.AppendCallback(delegate () {

                        ParticleSystemMgr.ShowEffect(card.GetTransform(), ParticleConfig.ParticleType_UseSkill_ex);
                    });

                };
                card.GetActionHandler().PushAction(action);
            }
            
        }
        // Runs for any result, so the skill tips are hidden even after a failure.
        if (fighterIndex == m_LocalFighterIndex)
        {
            if(card != null && card.GetCardRender() != null)
                card.GetCardRender().HidenUseSkillTips(true);
            
            if (result == 1)
            {
                LogUtil.LogFormat("使用技能成功");
                GuideMgr.GetInstance().OnUseSkillResult();
            }
            else if (result == 101)
            {
                MessageBox.ShowUpTipString(Util.GetString("Guide_OpperateError"), true);

                if (GuideMgr.GetInstance().m_CurGuide != null)
                {
                    //回退到上一步
                    if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillSed)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Step = (int)GuideMgr.GuideStep.SelectCard2;
                    }
                    else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillThird)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Step = (int)GuideMgr.GuideStep.ActionOpperate;
                    }
                    // Shows the response prompt again after a guide rollback.
                    Get().RefreshOperateTip();
                    
                }
            }
            else
            {
                LogUtil.LogError("使用技能失败"  );
                ShowTipsText("Tips_UseActiveSkillFaild");
                if (GuideMgr.GetInstance().m_CurGuide != null)
                {
                    //回退到上一步
                    if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillSed)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Step = (int)GuideMgr.GuideStep.SelectCard2;
                    }
                    else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseSkillThird)
                    {
                        GuideMgr.GetInstance().m_CurGuide.m_Step = (int)GuideMgr.GuideStep.ActionOpperate;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Heals a creature. The change shown is measured after SetLife, so it reflects the life
    /// actually stored, while m_DisplayValue keeps the raw amount. If life 5 plus 3 were stored as
    /// 7, the change would be 2 and the displayed number 3.
    /// </summary>
    public void OnPacket_CreatureAddLife(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        int addValue = packet.ReadInt( );

        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
            LogUtil.LogError("OnPacket_CreatureDecLife creatureCard == null");
            return;
        }
        int beforeLife = card.m_Life;
        card.SetLife(card.m_Life + addValue);
        int finalValue = card.m_Life - beforeLife;
        ProptUpdateArg arg0 = new ProptUpdateArg(card, CardProptType.Hp, finalValue, card.m_Life, true);
		arg0.m_DisplayValue = addValue;
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
        LogUtil.LogFormat( "生物加血 {0} value={1} 施法卡={2}", card.GetCardData().GetName(), addValue,
            skillPacket.m_CasterCard != null ? skillPacket.m_CasterCard.GetCardData().GetName() : "null");
    }

    /// <summary>
    /// Damages a creature; the change and the displayed value are both the negative amount.
    /// </summary>
    public void OnPacket_CreatureDecLife(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint();
        int decValue = packet.ReadInt();
        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
            LogUtil.LogError("OnPacket_CreatureDecLife creatureCard == null");
            return;
        }
        card.SetLife(card.m_Life - decValue);
        ProptUpdateArg arg0 = new ProptUpdateArg(card, CardProptType.Hp, -decValue, card.m_Life, true);
		arg0.m_DisplayValue = -decValue;
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
        LogUtil.LogFormat( "生物减血 {0} value={1} 施法卡={2}", card.GetCardData().GetName(), decValue,
            skillPacket.m_CasterCard != null ? skillPacket.m_CasterCard.GetCardData().GetName() : "null");
    }

    /// <summary>
    /// Sets life to an absolute value, with zero change and the false flag that absolute updates
    /// use.
    /// </summary>
    public void OnPacket_CreatureSetLife(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        uint serialId = packet.ReadUint( );
        int life = packet.ReadInt( );
        CreatureCard card = GetCreatureCardBySerialId(serialId);
        if (card == null)
        {
            LogUtil.LogError("OnPacket_CreatureDecLife creatureCard == null");
            return;
        }
        card.SetLife(life);
        ProptUpdateArg arg0 = new ProptUpdateArg(card, CardProptType.Hp, 0, life, false);
        arg0.SetSkillPacketInfo(skillPacket);
        m_BehaviourHandler.PushProptUpdateEfct(arg0, (uint)skillPacket.m_ResolveSerialId);
        LogUtil.LogFormat( "生物改血 {0} value={1} 施法卡={2}", card.GetCardData().GetName(), life,
            skillPacket.m_CasterCard != null ? skillPacket.m_CasterCard.GetCardData().GetName() : "null");
    }

    /// <summary>
    /// Queues a card-search interaction. With stream data, temporary unregistered cards are created
    /// for each entry at the source zone's transform, face down if that zone is hidden. Without
    /// stream data, a watcher whose fighter's hand is hidden ignores searches of the hand or
    /// library. OnPacket_SearchCardResult later finishes the SearchCard scene behaviour.
    /// </summary>
    public void OnPacket_SearchCard(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        int operatorFighterIndex = (int)packet.ReadUInt16( ); //谁在操作，对方还是主客户端
        int fromFighterIndex = (int)packet.ReadUInt16( );
        uint fromCardZoneType = packet.ReadUint( ); //CardZone类型
        int listCount = packet.ReadInt( );
        int maxCount = packet.ReadInt( );
        ushort hasStreamData = packet.ReadUInt16();

        SearchCardBhvArg behaviour = new SearchCardBhvArg(skillPacket, listCount);
        behaviour.m_FromFighterIndex = fromFighterIndex;
        behaviour.m_FromCardZoneType = fromCardZoneType;
        behaviour.m_OperatorId = operatorFighterIndex;


        if (hasStreamData == 1)
        {
            CardZone fromZone = GetCardZone((ushort)fromFighterIndex, (ECardZone)fromCardZoneType);
            // maxCount entries follow in the stream, while listCount is the value the interaction
            // was constructed with.
            for (int i = 0; i < maxCount; i++)
            {

                uint serialId = packet.ReadUint();
                ushort cardId = packet.ReadUInt16();
                // Passing false for keepCard keeps these display copies out of m_Cards, so the
                // real cards with the same serial ids stay registered.
                Card card = CreateNewCard(serialId, cardId, GetFighterByIndex(fromFighterIndex), false);
                if (card != null)
                {
                    card.PushAction(CardAction.CreateInitPos(fromZone.m_Transform, Vector3.zero, !fromZone.m_IsLocalFighterCanSee ) );
                    behaviour.PushCard(card);
                }
            }
        }
        else if (fromCardZoneType == (uint)(ECardZone.Hand) ||
                  fromCardZoneType == (uint)(ECardZone.Library))
        {
            if (m_IsWatchMode && fromFighterIndex == GetLocalFighter().m_FighterIndex &&
                !GetLocalFighter().m_HandZone.m_IsLocalFighterCanSee)
            {

                //观战玩家观察对象手牌不可见的情况，不记录关键卡牌的搜索行为
                return;
            }

        }

        m_BehaviourHandler.PushBehaviourArg(behaviour, skillPacket.m_ResolveSerialId, true);

        LogUtil.Log("SearchCard : " + (skillPacket.m_CasterCard != null ? skillPacket.m_CasterCard.GetCardData().GetName() : "null")
            + " fromCount=" + maxCount + " operateFighterIndex=" + operatorFighterIndex);
    }

    /// <summary>
    /// Skips the fighter index, reads the result for the log, and finishes the SearchCard scene
    /// behaviour.
    /// </summary>
    public void OnPacket_SearchCardResult(Packet packet)
    {
        packet.ReadUInt16( );
        ushort result = packet.ReadUInt16( );
        m_BehaviourHandler.SetFinishSceneBhv(BhvArgType.SearchCard);
        LogUtil.Log("OnPacket_SearchCardResult result=" + result);
    }

    /// <summary>
    /// Opens a resolve. If the caster is a card in a zone and has a big-skill effect entry, a local
    /// resolve with id 105000 shows that effect and is flagged finished at once. The main resolve
    /// gets the caster fighter and, for attacks, whether the caster has a multi-attack ability.
    /// Trigger and TriggerMagic resolves read extra skill fields, attach the skill data and record
    /// the trigger.
    /// </summary>
    public void OnPacket_BeginResolve(Packet packet)
    {
        uint resolveId = packet.ReadUint();
        EResolveType resolveType = (EResolveType)packet.ReadUInt16();
        ushort casterFighterIndex = packet.ReadUInt16( );
        uint casterCardSerialId = packet.ReadUint( );

        Card caster = GetCardBySerialId(casterCardSerialId);
        

        if (caster != null && caster.m_CardZone != null && ParticleSystemMgr.m_BigSkillEffects.ContainsKey(caster.GetCardData().GetId()))
        {
            // 105000 is a fixed local id. The effect arg below is pushed under the same id so it
            // attaches to this resolve.
            SceneBehaviourResolve showEffect = SceneBehaviourResolve.Create(105000, casterCardSerialId, EResolveType.ShowBigSkillEffect);
            showEffect.m_Caster = m_Fighters[casterFighterIndex];
            m_BehaviourHandler.PushBehaviour(showEffect);

            ShowBigSkillEffectBhvArg tmpBhvArg = new ShowBigSkillEffectBhvArg(casterCardSerialId, casterFighterIndex);
            m_BehaviourHandler.PushBehaviourArg(tmpBhvArg, 105000 , true);

            showEffect.SetForceFinish(true);
        }

        // Pushed after the effect resolve above, under the resolve id sent by the server.
        SceneBehaviourResolve behaviour = SceneBehaviourResolve.Create(resolveId, casterCardSerialId, resolveType);
        behaviour.m_Caster = m_Fighters[casterFighterIndex];
        m_BehaviourHandler.PushBehaviour(behaviour);
        if (caster != null)
        {
            if (resolveType == EResolveType.Attack)
            {
                // Any of AoeAttack, MoreAttack or DoubleAttack sets the flag, and the chained
                // ternaries keep the first true value. The caster of an attack resolve is expected
                // to be a creature.
                bool tmpHasMulitAttackBuff = caster.ToCreatureCard().HasSpecialAbility(ESpecialAbilityType.AoeAttack);
                tmpHasMulitAttackBuff = tmpHasMulitAttackBuff == true ? tmpHasMulitAttackBuff : caster.ToCreatureCard().HasSpecialAbility(ESpecialAbilityType.MoreAttack);
                tmpHasMulitAttackBuff = tmpHasMulitAttackBuff == true ? tmpHasMulitAttackBuff : caster.ToCreatureCard().HasSpecialAbility(ESpecialAbilityType.DoubleAttack);
                behaviour.m_HasMulitAttackBuff = tmpHasMulitAttackBuff;
            }
            else
            {
                // Non-attack resolves with a known caster always get the flag set.
                behaviour.m_HasMulitAttackBuff = true;
            }
        }
            

        if (caster == null)
        {
			LogUtil.LogFormat("开始结算 Id={0} Type={1}" , resolveId, resolveType.ToString());
        }
        else
        {
            LogUtil.LogFormat("开始结算 Id={0} Type={1} casterCard={2}", resolveId, resolveType.ToString(), caster.GetCardData().GetName());
        }

        // These extra fields are read after the resolve has been queued. If the source card data
        // or skill data is missing, the method returns and the resolve is left without
        // m_SkillData.
        if (resolveType == EResolveType.Trigger || resolveType == EResolveType.TriggerMagic)
        {
            ushort casterCardFighterIndex = packet.ReadUInt16();
            uint casterCardSerialId1 = packet.ReadUint();

            ushort sourceCardId = packet.ReadUInt16();//发动技能的卡牌ID
            ushort skillType = packet.ReadUInt16();//技能类型
            int skillIndex = (int)(packet.ReadInt());
            StackArg stackArg = null;
            
            // Only Trigger carries a stack-data flag and a StackArg; TriggerMagic goes straight to
            // the card data lookup.
            if (resolveType == EResolveType.Trigger)
            {
                packet.ReadUInt16();//是否有StackData
                stackArg = new StackArg();
                stackArg.ParseStream(packet, this);
            }
            CardData sourceCard = CardDataMgr.GetInstance().GetCardData(sourceCardId);
            if (sourceCard == null)
            {
                LogUtil.LogError("OnPacket_BeginResolve sourceCardData == null sourceCardId=" + sourceCardId);
                return;
            }
            SkillData skillData = sourceCard.GetSkillData((ESkillType)skillType, skillIndex);
            if (skillData == null)
            {
                LogUtil.LogError("OnPacket_BeginResolve skillData == null sourceCardId=" + sourceCardId + " skillType=" + skillType + " skillIndex=" + skillIndex);
                return;
            }
            behaviour.m_SkillData = skillData;
            m_OperateRecord.OnTriggerResolve(casterFighterIndex == m_LocalFighterIndex, caster,
				sourceCard, skillData, stackArg, this);
        }
    }

    /// <summary>
    /// Force-finishes the resolve with the given id, and logs an error for an unknown id. The
    /// resolve type and caster index are read only for the log.
    /// </summary>
    public void OnPacket_EndResolve(Packet packet)
    {
        uint resolveId = packet.ReadUint( );
        EResolveType resolveType = (EResolveType)packet.ReadUInt16( );
        ushort casterFinalgterIndex = packet.ReadUInt16( );//获取结算CasterIndx
        SceneBehaviour behaviour = m_BehaviourHandler.GetBehaviourById(resolveId);
        if (behaviour != null)
        {
            behaviour.SetForceFinish(true);
        }
        else
        {
            LogUtil.LogError("OnPacket_EndResolve bhv=null id=" + resolveId );
        }
        LogUtil.LogFormat("结束结算 Id={0} Type={1}  CastFighterId ==" + casterFinalgterIndex , resolveId, resolveType.ToString() );
    }

    /// <summary>
    /// Queues a card-sort interaction on a fighter's library. With stream data, temporary
    /// unregistered copies are created at the library's transform. Without it, a watcher whose
    /// fighter's hand is hidden ignores the packet. OnPacket_SortCardResult later finishes the
    /// SortCard scene behaviour.
    /// </summary>
    public void OnPacket_SortCard(Packet packet)
    {
        SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
        int operatorIndex = (int)packet.ReadUInt16( );
        int toFighterIndex = (int)packet.ReadUInt16( );
        int sortCount = (int)packet.ReadInt( );
        ushort hasStreamData = packet.ReadUInt16();

        LogUtil.LogFormat( "排序操作:{0}", operatorIndex == m_LocalFighterIndex ? "自己" : "对手");
        SortCardBhvArg behaviour = new SortCardBhvArg(skillPacket, (uint)sortCount);
        behaviour.m_OperatorId = operatorIndex;
        
        
        if (hasStreamData == 1)
        {
            CardZone fromZone = GetCardZone((ushort)toFighterIndex, ECardZone.Library);
            for (int i = 0; i < sortCount; i++)
            {
                uint serialId = packet.ReadUint();
                ushort cardId = packet.ReadUInt16();
                Card card;
                //双方排序不需要知道单张牌，结算完了就收到了
				card = CreateNewCard(serialId, cardId, GetFighterByIndex(toFighterIndex ), false);
                if (card != null)
                {
                    card.PushAction( CardAction.CreateInitPos( fromZone.m_Transform, Vector3.zero, !fromZone.m_IsLocalFighterCanSee ) );
                    behaviour.PushCard(card);
                }
            }
        }
        else if (m_IsWatchMode && toFighterIndex == GetLocalFighter().m_FighterIndex &&
                    !GetLocalFighter().m_HandZone.m_IsLocalFighterCanSee)
        {
            //观战玩家观察对象手牌不可见的情况，不记录关键卡牌的排序行为
            return;
        }

        m_BehaviourHandler.PushBehaviourArg(behaviour, skillPacket.m_ResolveSerialId, true);
    }

    /// <summary>
    /// Skips two fields and finishes the SortCard scene behaviour.
    /// </summary>
    public void OnPacket_SortCardResult(Packet packet)
    {
        packet.ReadUInt16( );
        packet.ReadUInt16( );
        m_BehaviourHandler.SetFinishSceneBhv(BhvArgType.SortCard);
    }

    // 查看单张或者查看牌库，操作者只能是操作魔法卡的玩家本人
	public void OnPacket_SeeCard( Packet packet )
	{
		// Queues a see-cards interaction. With stream data, the viewed zone is resolved from the
		// fighter and zone type, and temporary copies are created there. Without it, a library
		// view is ignored by a watcher whose fighter's hand is hidden. OnPacket_SeeCardResult
		// later finishes the SeeCard scene behaviour.
		SkillPacketInfo skillPacket = new SkillPacketInfo(this, packet);
		int operatorIndex = (int)packet.ReadUInt16( );
		int toFighterIndex = (int)packet.ReadUInt16( );
        uint toZoneType = packet.ReadUint();
		int seeCount = (int)packet.ReadInt( );
        ushort hasStreamData = packet.ReadUInt16();


        SeeCardBhvArg behaviour = new SeeCardBhvArg(skillPacket, (uint)seeCount);
        behaviour.m_OperatorId = operatorIndex;
        if (hasStreamData == 1)
        {
			CardZone fromZone;
			fromZone = GetCardZone((ushort)toFighterIndex, (ECardZone)toZoneType);
            behaviour.m_FromZone = fromZone;
            for (int i = 0; i < seeCount; ++i)
            {
                uint serialId = packet.ReadUint( );
                ushort cardId = packet.ReadUInt16( );

                Card card =   CreateNewCard( serialId, cardId, GetFighterByIndex( toFighterIndex ), false );
                if (card != null)
				{
                    card.PushAction(CardAction.CreateInitPos(fromZone.m_Transform, Vector3.zero, !fromZone.m_IsLocalFighterCanSee));
					behaviour.PushCard( card );
				}
            }
        }
        else if (toZoneType == (uint)ECardZone.Library)
        {
            if (m_IsWatchMode && toFighterIndex == GetLocalFighter().m_FighterIndex &&
                        !GetLocalFighter().m_HandZone.m_IsLocalFighterCanSee)
            {
                
                //观战玩家观察对象手牌不可见的情况，不记录关键卡牌的查看行为
                return;
            }
            
        }

        m_BehaviourHandler.PushBehaviourArg(behaviour, skillPacket.m_ResolveSerialId, true);
	}

	/// <summary>
	/// Skips two fields and finishes the SeeCard scene behaviour.
	/// </summary>
	public void OnPacket_SeeCardResult(Packet packet)
	{
		packet.ReadUInt16( );
		packet.ReadUInt16( );
		m_BehaviourHandler.SetFinishSceneBhv(BhvArgType.SeeCard);
	}

    /// <summary>
    /// Asks a fighter to discard surplus hand cards. A watcher whose fighter's hand is hidden
    /// ignores it; otherwise a discard interaction for the count is queued, which
    /// OnPacket_DiscardMoreHandResult later finishes.
    /// </summary>
    public void OnPacket_DiscardMoreHand(Packet packet)
    {
        ushort fighterIndex = packet.ReadUInt16();
        ushort discardCount = packet.ReadUInt16();
        LogUtil.LogFormat( "需要弃掉多余的手牌:{0}", fighterIndex == m_LocalFighterIndex ? "自己" : "对手" );
        if (m_IsWatchMode && fighterIndex == m_LocalFighterIndex &&
                    !GetLocalFighter().m_HandZone.m_IsLocalFighterCanSee)
        {
            //观战玩家观察对象手牌不可见的情况，不弃牌
            return;
        }
        DiscardCardBhvArg arg = new DiscardCardBhvArg(null, discardCount);
        arg.m_OptFighterId = fighterIndex;
        m_BehaviourHandler.PushBehaviourArg(arg, 0, false);
    }

    /// <summary>
    /// Logs the fighter and result, and finishes the DiscardCard scene behaviour.
    /// </summary>
    public void OnPacket_DiscardMoreHandResult(Packet packet)
    {
        int fighterIndex = packet.ReadUInt16();
        int result = packet.ReadUInt16();
        LogUtil.Log("OnPacket_DiscardMoreHandResult fighterIndex=" + fighterIndex + " result=" + result );
        m_BehaviourHandler.SetFinishSceneBhv(BhvArgType.DiscardCard);
    }

    /// <summary>
    /// Asks a fighter to confirm a triggered spell. The interaction carries the caster and source
    /// serial ids, skill type and index, and the option text is cleared.
    /// OnPacket_ConfirmTriggerMagicResult later finishes it.
    /// </summary>
    public void OnPacket_ConfirmTriggerMagic(Packet packet)
    {
        ushort optFighterId = packet.ReadUInt16();
        packet.ReadUint();

        uint casterCardSerialId = packet.ReadUint( );
        ushort casterCardId = packet.ReadUInt16( );
        uint sourceCardSerialId = packet.ReadUint( );
        packet.ReadUInt16();//filagControlerFighterIndex
        ushort skillType = packet.ReadUInt16( );
        ushort skillIndex = packet.ReadUInt16( );

        Card casterCard = GetCardBySerialId(casterCardSerialId);
        if (casterCard == null)
        {
            // An unknown caster is created, and registered, with the opponent as controller; it is
            // placed at the opponent's hand, face down when that hand is hidden.
            casterCard = CreateNewCard(casterCardSerialId, casterCardId, m_Fighters[(m_LocalFighterIndex + 1) % 2]);
            if (casterCard == null)
                return;
            casterCard.PushAction(CardAction.CreateInitPos(GetLocalFighter().GetOpponent().m_HandZone.m_Transform, Vector3.zero, !GetLocalFighter().GetOpponent().m_HandZone.m_IsLocalFighterCanSee ) );
        }
        ConfirmTriggerMagicBhvArg arg = new ConfirmTriggerMagicBhvArg(casterCard);
        arg.m_CasterCardSerialId = casterCardSerialId;
        arg.m_SourceCardSerialId = sourceCardSerialId;
        arg.m_SkillType = skillType;
        arg.m_SkillIndex = skillIndex;
        arg.m_OptFighterId = optFighterId;
        m_BehaviourHandler.PushBehaviourArg(arg, 0, false);

        GameScene.SetOptionTipString( "");
		LogUtil.LogFormat("触发法术待确认:{0}", optFighterId == m_LocalFighterIndex ? "自己" : "对手" );
    }

	/// <summary>
	/// Sets a creature's secondary category from the packet; unknown creatures are logged and
	/// ignored.
	/// </summary>
	private void OnPacket_UpdateSndType(Packet packet)
	{
        new SkillPacketInfo(this, packet);
		uint serialId = packet.ReadUint();
		int sndType = packet.ReadInt();

		CreatureCard card = GetCreatureCardBySerialId(serialId);
		if (card == null)
		{
			LogUtil.LogFormat( "OnPacket_UpdateSndType creatureCard == null" );
			return;
		}
		card.m_SndType = sndType;

        LogUtil.LogFormat( "生物副类别改变 {0} SndType={1}", card.GetCardData().GetName(), sndType );
	}

	/// <summary>
	/// Replaces a creature's special flag word with the value sent; the added flag is only logged.
	/// </summary>
	private void OnPacket_UpdateCardFlag(Packet packet)
	{
		new SkillPacketInfo(this, packet);
		uint serialId = packet.ReadUint();
		uint cardSpecialFlag = packet.ReadUint();
		uint addFlag = packet.ReadUint();

		CreatureCard card = GetCreatureCardBySerialId(serialId);
		if (card == null)
		{
			LogUtil.LogFormat( "OnPacket_UpdateCardFlag creatureCard == null" );
			return;
		}
		card.m_CardSpecialFlag  = cardSpecialFlag;

        LogUtil.LogFormat( "生物卡牌标记 {0} CardFlag={1} AddFlag={2}", card.GetCardData().GetName(), cardSpecialFlag, addFlag );
	}
    
    /// <summary>
    /// Clears the match, goes to the login scene and logs the player out.
    /// </summary>
    public void BackToLogin(object arg)
    {
        UnityEngine.Debug.Log("Scene.BackToLogin");
        Clear();
        UiMgr.GetInstance().GotoLoginScene();
        Player.LoginOut();
    }

	/// <summary>
	/// Handles the reconnect answer. Result 1 removes the network tips and, if the battle scene is
	/// initialised, sends LoadSceneOK. Any other result shows a dialog with the EErrorId_ text for
	/// the code. Its button calls BackToHall with the scene id from this packet, so a dialog meant
	/// for another scene is ignored there.
	/// </summary>
	private void OnPacket_ReconnectResult(Packet packet)
	{
		TipsCanvas.Instance( ).RemoveUiByFixName( "GameNet" );
		ulong sceneId = packet.ReadUint64();
		ushort fighterIndex = packet.ReadUInt16();
		uint result = packet.ReadUint();
        LogUtil.Log("Scene.OnPacket_ReconnectResult result=" + result);
		if (result == 1)
		{
			TipsCanvas.Instance( ).RemoveUiByFixName( "NetTip" );
			MessageBox.ShowUpTipString("战局重连成功");
			if (m_GameScene != null && m_GameScene.IsInited())
			{
				m_GameConn.BeginWritePacket((ushort)EScenePacket.LoadSceneOK);
				m_GameConn.EndPacket();
			}

		}
		else
		{
			TipsCanvas.Instance( ).RemoveUiByFixName( "NetTip" );
			MessageBox.Show(new MessageBoxArg("NetTip", Util.GetString("Prompt"), "战斗服务器重连失败:" + Util.GetString("EErrorId_" + result), "确定", BackToHall, null) { m_CallbackArg = sceneId, m_IsClickAnywhereToClose = false });
		}
	}

    /// <summary>
    /// Creates a hero's weapon and equips it at the given index; an unknown card id is logged as an
    /// error.
    /// </summary>
    private void OnPacket_HeroEquipData(Packet packet)
    {
        ushort index = packet.ReadUInt16();
        uint serialId = packet.ReadUint();
        ushort weaponCardId = packet.ReadUInt16();
        ushort FighterIndex = packet.ReadUInt16();

        Card card = CreateNewCard(serialId, weaponCardId, m_Fighters[FighterIndex]);
        if (card == null)
            LogUtil.LogError("OnPacket_HeroEquipData weaponCard == null");
        else
            m_Fighters[FighterIndex].GetHeroCard().EquipWeaponWithIndex(card, index);
    }

    /// <summary>
    /// Refreshes one fighter's profile fields, then the name and card-back display.
    /// </summary>
    private void OnPacket_FighterInfo(Packet packet)
    {
        int fighterIndex = packet.ReadUInt16();
        string playerName = packet.ReadString();
        uint headIcon = packet.ReadUint();
        ushort playerSex = packet.ReadUInt16();
        uint settingValue = packet.ReadUint();
        ushort playerCardBackId = packet.ReadUInt16();

        LogUtil.Log("OnPacket_FighterInfo Fighter" + fighterIndex + ":" + playerName
            + " headIcon:" + headIcon);

        Fighter fighter = m_Fighters[fighterIndex];
        if (fighter != null)
        {
            fighter.m_PlayerName = playerName;
            fighter.m_HeadIcon = headIcon;
            fighter.m_Sex = playerSex;
            fighter.m_SettingValue = settingValue;
            fighter.m_UseCardBackId = playerCardBackId;
        }
        if (m_GameScene != null)
        {
            m_GameScene.SetFighterName(fighter);
            m_GameScene.SetCardBack();
        }
    }

    /// <summary>
    /// Resets the board without releasing the scene. It empties the behaviour queue, card map and
    /// skill arguments, closes the choice and preview UIs, resets every fighter and zone, and
    /// clears shadows. Hand, mana and library counts are set to zero explicitly because hidden
    /// zones track counts. Card renders are not destroyed here.
    /// </summary>
    private void ClearGameData()
    {
        m_BehaviourHandler.Clear();
        m_Cards.Clear();
        GetSetSkillArgs().Clear();
        PlayerOperation.ClearStatus();

        // Uses m_GameScene and both fighters, so the battle scene is expected to be set up.
        m_GameScene.m_ChooseTable.CloseTable();
        GameScene.ClosePreviewCard();
        GameScene.CloseStackPreViewCard();

        for (int i = 0; i < 2; ++i)
        {
            m_Fighters[i].ResetData();
            m_Fighters[i].m_HandZone.ClearDataAndMode();
			m_Fighters[i].m_HandZone.m_CardCount = 0;
            m_Fighters[i].m_BattleZone.ClearDataAndMode();
            m_Fighters[i].m_GraveyardZone.ClearDataAndMode();
            m_Fighters[i].m_ManaZone.ClearDataAndMode();
			m_Fighters[i].m_ManaZone.m_CardCount = 0;
			m_Fighters[i].m_LibraryZone.ClearDataAndMode();
			m_Fighters[i].m_LibraryZone.m_CardCount = 0;
			m_Fighters[i].m_HasPutToMana = false;
        }

        m_StackZone.ClearDataAndMode();
        m_OutGameZone.ClearDataAndMode();
        m_TokenGraveyardZone.ClearDataAndMode();

        ShadowMgr shadowMgr = m_GameScene.m_TableRoot.GetComponent<ShadowMgr>();
        if (shadowMgr != null)
        {
            shadowMgr.Clear();
        }
    }

    /// <summary>
    /// Rebuilds the match from a full state snapshot. Board data is cleared first, then the header
    /// is read. For an ended match it stops there: WaitRestart only sets text, and other ended
    /// states offer a dialog back to the hall. Otherwise the scene fields, both fighters' profiles
    /// and resources, heroes with equipment and the UI are restored, and hero entry is queued for
    /// both fighters.
    /// </summary>
    private void OnPacket_DataSyncSceneInitData(Packet packet)
    {
        LogUtil.Log("OnPacket_DataSyncSceneInitData");

        ClearGameData();

		ulong afterSceneId = packet.ReadUint64( );
        string partnerName = packet.ReadString();
        
        ushort showLevelId = packet.ReadUInt16( );
        uint sceneType = packet.ReadUint( );
		uint sceneFlag = packet.ReadUint( );
        uint sceneState = packet.ReadUint( );
        uint matchId = packet.ReadUint( );
        packet.ReadUInt16( );
        ushort activeFighterIndex = packet.ReadUInt16( );

        short priorityFighterIndex = packet.ReadInt16( );
        EPriorityChangeType priorityChangeType = (EPriorityChangeType)packet.ReadUInt16();
        short countingFighterIndex = packet.ReadInt16( );
        uint turnCount = packet.ReadUint( );
        m_ShowCardType = packet.ReadUInt16();

        // Relies on the ESceneState order: ShowResult and every later state mean the match has
        // ended. The return skips the rest of the snapshot.
        if (sceneState >= (int)ESceneState.ShowResult)
        {
            if (sceneState ==  (int)ESceneState.WaitRestart)
            {
                GameScene.SetOptionTipString("WaitRestart");
            }
            else
            {
                LogUtil.LogFormat("sceneState Error");
                MessageBox.Show(new MessageBoxArg( Util.GetString("Prompt"), "战斗已结束", "退出", BackToHall, null) { m_CallbackArg = m_EntityId });
            }
            return;
        }
        // The level id to show is written into the player's dungeon state.
        Player.GetLocalPlayer().m_DupScene.m_CurLevelId = showLevelId;
        m_SceneType = (ESceneType)(int)sceneType;
        m_SceneState = (ESceneState)(int)sceneState;
        m_SceneFlag = sceneFlag;
        m_MatchId = matchId;
        m_TurnCount = turnCount;
        m_ActiveFighterIndex = activeFighterIndex;
        m_PriorityFighterIndex = priorityFighterIndex;
        m_CountingFighterIndex = countingFighterIndex;

        // The profile block for both fighters comes before any hero data, and both loops run in
        // fighter order 0 then 1 to match the stream.
        for (int fighterIndex = 0; fighterIndex < 2; fighterIndex++)
        {
            m_Fighters[fighterIndex].m_PlayerId = packet.ReadUint64( );
            m_Fighters[fighterIndex].m_PlayerName = packet.ReadString( );
            m_Fighters[fighterIndex].m_HeadIcon = packet.ReadUint( );
            m_Fighters[fighterIndex].m_Sex = packet.ReadUInt16( );
            m_Fighters[fighterIndex].m_SettingValue = packet.ReadUint();
            m_Fighters[fighterIndex].m_UseCardBackId = packet.ReadUInt16();
            m_Fighters[fighterIndex].m_Xiuwei = packet.ReadInt( );
            m_Fighters[fighterIndex].m_Mana = packet.ReadInt( );
            // The redeal, put-to-mana and colour fields restore per-turn state that other handlers
            // normally set during play.
            m_Fighters[fighterIndex].m_HasRedeal = packet.ReadUInt16() == 1;
            m_Fighters[fighterIndex].m_HasPutToMana = packet.ReadUInt16() == 1;
            m_Fighters[fighterIndex].m_LastUseCardColorThisTurn = (ECardColor)packet.ReadUInt16();
        }

        for (int fighterIndex = 0; fighterIndex < 2; fighterIndex++)
        {
            ushort libraryDealCount = packet.ReadUInt16();
			
            uint heroSerialId = packet.ReadUint( );
            ushort heroCardId = packet.ReadUInt16();
            // The cast relies on CreateNewCard building a CreatureCard for hero data.
            CreatureCard heroCard = (CreatureCard)CreateNewCard(heroSerialId, heroCardId, m_Fighters[fighterIndex]);
            heroCard.ParseStream(packet);
            
            LogUtil.Log("Fighter" + fighterIndex + " Hero=" + heroCard.GetCardData().GetName());
            m_Fighters[fighterIndex].InitLibraryAndHero(libraryDealCount, heroCard);

            ushort heroEquipCount = packet.ReadUInt16();
            for (int iequip = 0; iequip < heroEquipCount; ++iequip)
            {
                ushort equipIndex = packet.ReadUInt16();
                uint equipSerialId = packet.ReadUint();
                ushort equipCardId = packet.ReadUInt16();
                int equipfighterIndex =packet.ReadUInt16();
                Card equipCard = CreateNewCard(equipSerialId, equipCardId, m_Fighters[equipfighterIndex]);
                // Each weapon's controller comes from the packet, and the weapon is equipped at
                // its recorded index.
                heroCard.EquipWeaponWithIndex(equipCard, equipIndex);
            }

            m_GameScene.SetFighterName(m_Fighters[fighterIndex]);


            heroCard.GetCardRender().SetCardNumInfo();

            bool isLocalHero = (fighterIndex == m_LocalFighterIndex);
            HeroTipPlane.SetHeroTipPanel(isLocalHero, heroCard);
            HeroTipPlane.SetHeroSkillTipPanel(isLocalHero, heroCard);
        }

        // Restores the last priority-change type only for a valid holder; DataSyncEnd reads it to
        // replay the prompt.
        if (m_PriorityFighterIndex >= 0 && m_PriorityFighterIndex <= 1)
            m_Fighters[m_PriorityFighterIndex].m_LastPriorityChangeType = priorityChangeType;
        // Shows the counting fighter's clock as total time.
        m_GameScene.ShowTimeCounting(m_CountingFighterIndex, ETimeType.TotalTime);


		// The local fighter's library count goes to the lower display and the opponent's to the
		// upper one.
		Scene.Get( ).m_GameScene.SetUI_LibraryNum( false, Scene.Get( ).GetLocalFighter( ).m_LibraryZone.GetCardCount( ), false, -1 );
		Scene.Get( ).m_GameScene.SetUI_LibraryNum( true, Scene.Get( ).GetLocalFighter( ).GetOpponent( ).m_LibraryZone.GetCardCount( ), false, -1 );
		

        m_GameScene.InitHeroSkill();
        m_GameScene.InitSexIcon();
        m_GameScene.SetCardBack();
        
        for (int fighterIndex = 0; fighterIndex < 2; fighterIndex++)
        {
            // Hero entry for each fighter is queued as its own common behaviour, using the library
            // zone's count.
            InitHeroBhvArg arg = new InitHeroBhvArg(m_Fighters[fighterIndex].m_HeroCard, m_Fighters[fighterIndex], (uint)m_Fighters[fighterIndex].m_LibraryZone.GetCardCount() );
            m_BehaviourHandler.PushBehaviour(SceneBehaviourCommon.Create(arg, 0));
        }

        GameScene.SetOptionTipString("同步数据ing");
    }

    /// <summary>
    /// Finishes a snapshot by resuming the phase the match is in. During Deal it restarts the deal
    /// animation for each fighter who has not redealt, opponent first. During Action it queues the
    /// skill panel and the action step; during Attack it queues the skill panel and hides the local
    /// hand's skill buttons and tips. Priority, if held, is replayed with zero times.
    /// </summary>
    public void OnPacket_DataSyncEnd(Packet packet)
    {
        LogUtil.Log("OnPacket_DataSyncEnd");
        GameScene.SetOptionTipString("");

        // Tells the creature talk system that the dungeon was re-entered with this scene.
        CreatureCardTalk.GetInstance().ReEnterDup(this); //重新进入关卡

        if (m_SceneState == ESceneState.Deal)
        {
            if (GetOpponentFighter().m_HasRedeal == false)
                StartDealHandCardsBhv(GetOpponentFighter(), GetOpponentFighter().m_LibraryZone.GetCardCount(), GetOpponentFighter().m_HandZone.m_Cards, GetOpponentFighter().m_HandZone.m_CardCount);
            if (GetLocalFighter().m_HasRedeal == false)
                StartDealHandCardsBhv(GetLocalFighter(), GetLocalFighter().m_LibraryZone.GetCardCount(), GetLocalFighter().m_HandZone.m_Cards, GetLocalFighter().m_HandZone.m_CardCount);
        }
        else if (m_SceneState == ESceneState.Action )
        {
            // Same guard as in OnPacket_ActionStep: the panel animation is queued only while its
            // parent is inactive.
            if (!m_GameScene.m_UpSkillParent.parent.gameObject.activeInHierarchy)
            {
                SkillEnterAnimArg arg = new SkillEnterAnimArg();
                m_BehaviourHandler.PushBehaviour(SceneBehaviourCommon.Create(arg, 0));
            }

            ActionStepBhvArg argAction = new ActionStepBhvArg(m_TurnCount, m_ActiveFighterIndex, (uint)m_PriorityFighterIndex);
            m_BehaviourHandler.PushBehaviour(SceneBehaviourCommon.Create(argAction, 0));
        }
        else if (m_SceneState == ESceneState.Attack)
        {
            if (!m_GameScene.m_UpSkillParent.parent.gameObject.activeInHierarchy)
            {
                SkillEnterAnimArg arg = new SkillEnterAnimArg();
                m_BehaviourHandler.PushBehaviour(SceneBehaviourCommon.Create(arg, 0));
            }
            GetLocalFighter().ShowAllCardSkillBtn(false);
            CardOperationTip.SetCardsTipInHand(GetLocalFighter().m_HandZone, false);
        }

        if (m_PriorityFighterIndex >= 0 && m_PriorityFighterIndex <= 1)
        {
            // The times are passed as zero; the change type is the one restored from the snapshot.
            PriorityChangeBhvArg priortyBehaviour = new PriorityChangeBhvArg(m_PriorityFighterIndex, m_Fighters[m_PriorityFighterIndex].m_LastPriorityChangeType, 0, 0, 0);
            m_BehaviourHandler.PushBehaviourArg(priortyBehaviour, 0, false);
        }
    }

    /// <summary>
    /// Restores one zone from a snapshot. With card data, battle creatures are created with their
    /// equipment into their slots, stack cards with their skill arguments, and other zones in order
    /// with graveyard and hand display tweaks. Without card data, the zone is filled with dummy
    /// cards and its count set. A positive last-action index queues a zone refresh.
    /// </summary>
    public void OnPacket_CardZoneInitData(Packet packet)
    {
        //上一次执行的动作
        short actionIndex = packet.ReadInt16( );

        // The fighter index is signed. Shared zones ignore it, but the final call still refreshes
        // that fighter's ability effects.
        short fighterIndex = packet.ReadInt16( );
        ushort zoneType = packet.ReadUInt16( );
        ushort setCardCount = packet.ReadUInt16( );
        ushort hasCardData =  packet.ReadUInt16();
        CardZone setZone = GetCardZone((ushort)fighterIndex, (ECardZone)zoneType);

        Hashtable oldMoveCard = new Hashtable();
        LogUtil.Log("OnPacket_CardZoneInitData : fighterIndex=" + fighterIndex + " zone=" + ((ECardZone)zoneType).ToString() + " cardCount=" + setCardCount + " hasCardData=" + hasCardData + "  actionIndex " + actionIndex );

        if (hasCardData == 1)
        {
            // For a watcher, any zone sent with card data becomes visible.
            if (m_IsWatchMode == true)
            {
                //观战者值有自己手牌可以看到
                setZone.m_IsLocalFighterCanSee = true;
            }

            if (zoneType == (int)(ECardZone.Battle))
            {
                // Battle zones carry their own creature count; setCardCount is not used for them.
                ushort battleCardCount = packet.ReadUInt16( );
                for (int i = 0; i < battleCardCount; i++)
                {
                    // Each creature entry is the slot, serial id, card id and controller, then the
                    // creature stream, then its equipment list.
                    int slot = (int)packet.ReadUInt16();
                    uint creatureSerialId = packet.ReadUint( );
                    ushort cardId = packet.ReadUInt16( );
                    ushort controlerFighterIndex = packet.ReadUInt16();
                    CreatureCard card = (CreatureCard)CreateNewCard(creatureSerialId, cardId, m_Fighters[controlerFighterIndex]);
                    card.ParseStream( packet );
                    card.SetCardZone( setZone );
                    ushort equipCount = packet.ReadUInt16();
                    for (int j = 0; j < equipCount; ++j)
                    {
                        ushort equipIndex = packet.ReadUInt16();
                        uint equipSerialId = packet.ReadUint();
                        ushort equipCardId = packet.ReadUInt16();
                        ushort equipFighterIndex = packet.ReadUInt16();
                        Card equipCard = CreateNewCard(equipSerialId, equipCardId, m_Fighters[equipFighterIndex]);
                        card.EquipWeaponWithIndex(equipCard, equipIndex);
                    }
					// The creature is placed both in the zone's slot array and in the zone's model
					// at its slot.
					card.GetCardRender().ShowBattleZoneDragState( true );
					setZone.AddCard( card, slot );
                    setZone.AddCardModel( card, slot );
                    card.GetCardRender().SetCardNumInfo();
                    if (card.GetCardRender() != null)
                        card.GetCardRender().ShowEffectOwnerUserNotSame(setZone);
                }
            }
            else if (zoneType == (int)(ECardZone.Stack))
            {
                for (int i = 0; i < setCardCount; i++)
                {
                    uint cardSerialId = packet.ReadUint();
                    ushort cardId = packet.ReadUInt16();
                    ushort controlerFighterIndex = packet.ReadUInt16();
                    Card card = CreateNewCard(cardSerialId, cardId, m_Fighters[controlerFighterIndex]);
					MoveCardArg cardEx = new MoveCardArg();
                    // Stored as the move index for the stack card; the refresh arg receives it
                    // through oldMoveCard.
                    cardEx.m_Index = packet.ReadInt();
                    StackArg StackParam = null;
                    ushort skillIndex = packet.ReadUInt16();
                    // Stack arguments arrive as groups of integers: a group count, then for each
                    // group a value count followed by the values. Counts 2, then 1 value and then
                    // 0 values, leave the second group null. The arguments are kept only when at
                    // least one group exists.
                    ushort parmCount1 = packet.ReadUInt16();
                    if (parmCount1 > 0)
                    {
						CardArgs[] Params = new CardArgs[parmCount1];
                        for (int j = 0;j< parmCount1;j++)
                        {
                            ushort parmCount2 = packet.ReadUInt16();
                            if (parmCount2 > 0)
                            {
                                Params[j] = new CardArgs();
                                Params[j].m_Args = new object[parmCount2];
                                for (int k = 0; k < parmCount2; k++)
                                {
                                int val = (int)packet.ReadInt();
                                Params[j].m_Args[k] = val;
                                }
                            }                        
                        }
                        cardEx.m_SkillIndex = skillIndex;
                        cardEx.m_StackArg = new StackArg();
                        cardEx.m_StackArg.m_Args = Params;
                    }
                
                    // Keyed by serial id so RefreshCardZoneBhvArg can match each stack card to its
                    // arguments.
                    oldMoveCard[card.m_SerialId] = cardEx;
                    (setZone as StackZone).AddCard(card, StackParam);
                    (setZone as StackZone).AddCardModel(card, -1);
                    card.SetCardZone(setZone);
                    if (card.GetCardRender() != null)
                        card.GetCardRender().ShowEffectOwnerUserNotSame(setZone);
                    // Turns the back-face object on when the zone is hidden from the local
                    // fighter, and off when it is visible.
                    if (card.GetGameObject())
                        UiUtil.SafeActiveObject(card.GetGameObject().transform.Find("otherMesh/bg/Bg"), !setZone.m_IsLocalFighterCanSee);
                }
            }
            else
            {
                for (int i = 0; i < setCardCount; i++)
                {
                    uint serialId = packet.ReadUint( );
                    ushort cardId = packet.ReadUInt16( );
                    ushort controlerFighterIndex = packet.ReadUInt16( );
                    Card card = CreateNewCard(serialId, cardId, m_Fighters[controlerFighterIndex]);
                    setZone.AddCard(card);
                    setZone.AddCardModel(card, -1);
                    card.SetCardZone(setZone);
                    if (card.GetCardRender() != null)
                        card.GetCardRender().ShowEffectOwnerUserNotSame(setZone);
                    // Graveyard cards hide their text and the zone's mask object is shown; hand
                    // cards also hide their text.
                    if (zoneType == (ushort)(ECardZone.Graveyard))
                    {
                        if (card.GetCardRender() != null)
                            card.GetCardRender().HidenTextInGraveyard(true);

                        Transform mask = setZone.m_Transform.Find("mask");
                        if (mask)
                        {
                            mask.gameObject.SetActive(true);
                        }
                    }
                    else if (zoneType == (ushort)(ECardZone.Hand))
                    {
                        if (card.GetCardRender() != null)
                            card.GetCardRender().HidenTextInHand(true);
                    }
                    if (card.GetGameObject())
                        UiUtil.SafeActiveObject(card.GetGameObject().transform.Find("otherMesh/bg/Bg"), !setZone.m_IsLocalFighterCanSee);
                }
            }
        }
        else
        {
            // A watcher receiving a hand without card data cannot see it.
            if (m_IsWatchMode && setZone.m_CardZoneType == ECardZone.Hand)
            {
                setZone.m_IsLocalFighterCanSee = false;
            }
            for (int i = 0; i < setCardCount; i++)
            {
                // Dummy cards stand in for hidden cards, so the zone shows the right number of
                // backs.
                Card card = MoveCard.CreateDummyCard(null, setZone);
                setZone.AddCard(card);
                setZone.AddCardModel(card, -1);
                card.SetCardZone(setZone);
            }
            //对手的数量
            setZone.m_CardCount = (int)setCardCount;
        }

        //需要检测上一次执行的动作，瞬间切换视图，实时更新状态
        if (actionIndex > 0)
        {
            // Queued with the stack arguments collected above; for non-stack zones the table is
            // empty.
            RefreshCardZoneBhvArg arg = new RefreshCardZoneBhvArg(setZone);
            arg.m_MoveArgs = oldMoveCard;
            m_BehaviourHandler.PushBehaviourArg(arg, 0, false);

        }
        // Refreshes the special-ability effects of the fighter named in the packet.
        GetFighterByIndex(fighterIndex).RefreshCardSpecialAbilityEffect();
    }

    /// <summary>
    /// True when the first child object under CZStack carries a CardTouchEvent whose card has id
    /// 1314. OnUpdate hides the guide objects in that case.
    /// </summary>
    public bool IsMagicAttack()
    {
        Transform parent = m_GameScene.GetObject().transform.Find("CZStack");
        if (parent != null && parent.childCount > 0)
        {
            CardTouchEvent ce = Util.GetComponentDelegate(parent.GetChild(0), "CardTouchEvent") as CardTouchEvent;
            if (ce != null)
            {
                Card card = ce.m_Card;
                if (card != null && card.GetCardData().GetId() == 1314)
                {
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Per-frame update. It first decides guide-object visibility from the guide type and drag
    /// state, then accumulates idle time, runs either the wait dialogs or the clocks, and finally
    /// counts down to the next turn-button refresh.
    /// </summary>
    public void OnUpdate(float delta)
    {

        // These four guide types keep their objects visible at all times.
        if (GuideMgr.GetInstance().m_CurGuide != null && (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.ManaOk || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.WinGame
            || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.ShowMana || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.SeeChat))
        {
            GuideMgr.GetInstance().SetGuideObjectsActive(true);
        }
        else if (GuideMgr.GetInstance().IsNoAddTime() || OperatorMgr.Get().IsInDragState())
        {
			// While dragging with no card preview open, guide objects are hidden unless the
			// dragged card is the one the guide points to. In that case they stay visible, with
			// the finger hidden, and for mana guides the card hint hidden too.
			if (OperatorMgr.Get().IsInDragState() && !GameScene.IsShowPreviewCard())
			{
				bool isDefaultMode = true;
				// 处理炼化箭头和图片，高亮额外处理
				if (OperatorMgr.Get().IsInDragState() && GuideMgr.GetInstance().m_CurGuide != null)
				{
					if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard)
					{
						// UseHandCard and the mana guides match the dragged card by card id; the
						// magic-card guides match it by serial id.
						if (OperatorMgr.Get().GetDragCard() != null && GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardId == OperatorMgr.Get().GetDragCard().GetCardData().GetId())
						{
							isDefaultMode = false;
							GuideMgr.GetInstance().SetGuideObjectsActive(true);
							if (GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm != null && GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger") != null)
								GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger").gameObject.SetActive(false);
						}
					}
					else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateManaFirst || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateMana)
					{
						if (OperatorMgr.Get().GetDragCard() != null && GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardId == OperatorMgr.Get().GetDragCard().GetCardData().GetId())
						{
							isDefaultMode = false;
							GuideMgr.GetInstance().SetGuideObjectsActive(true);
							if (GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm != null && GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger") != null)
								GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger").gameObject.SetActive(false);
							if (GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm != null && GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("card") != null)
								GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("card").gameObject.SetActive(false);
						}
					}
					else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseMagicCard || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseMagicCardSed)
					{
						if (OperatorMgr.Get().GetDragCard() != null && GuideMgr.GetInstance().m_CurGuide.m_Data.m_CardSid == OperatorMgr.Get().GetDragCard().m_SerialId)
						{
							isDefaultMode = false;
							GuideMgr.GetInstance().SetGuideObjectsActive(true);
							if (GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm != null && GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger") != null)
								GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger").gameObject.SetActive(false);
						}
					}
				}
				if (isDefaultMode)
				{
					GuideMgr.GetInstance().SetGuideObjectsActive(false);
				}
			}
			else
			{
				// No-add-time without a drag, or a drag while a card preview is open, hides the
				// guide objects.
				GuideMgr.GetInstance().SetGuideObjectsActive(false);
			}
        }
        else
        {
			        
			// Otherwise the guide objects are visible, and the finger and card hints that are
			// hidden during a drag are shown again.
			GuideMgr.GetInstance().SetGuideObjectsActive(true);
            if (GuideMgr.GetInstance().m_CurGuide != null)
            {
                    if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseHandCard)
                    {
                        if (GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm != null && GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger") != null)
                            GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger").gameObject.SetActive(true);
                    }
                    else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateManaFirst || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.OperateMana)
                    {
                        if (GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm != null && GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger") != null)
                            GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger").gameObject.SetActive(true);
                        if (GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm != null && GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("card") != null)
                            GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("card").gameObject.SetActive(true);
                    }
                    else if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseMagicCard || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.UseMagicCardSed)
                    {
                        if (GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm != null && GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger") != null)
                            GuideMgr.GetInstance().m_CurGuide.m_ShowTipForm.Find("finger").gameObject.SetActive(true);
                    }
            }
        }

        // Overrides the decisions above whenever the stack card checked by IsMagicAttack is
        // present.
        if (IsMagicAttack())
        {
            GuideMgr.GetInstance().SetGuideObjectsActive(false);
        }
        if (GuideMgr.GetInstance().m_CurGuide != null)
        {
            // Help-tip guides hide while a skill-argument operation is in progress.
            if (GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.HelpTipUse || GuideMgr.GetInstance().m_CurGuide.m_Type == EGuideType.HelpTipMana)
            {
                if (Get().m_SetSkillArgs != null && Get().m_SetSkillArgs.m_OperateType != EOperateType.None)
                {
                    GuideMgr.GetInstance().SetGuideObjectsActive(false);
                }

            }
        }
        // 状态代码块
        {
            // Idle time grows only on the local player's own action step from turn 1 onward, for
            // players ShowTip accepts, and outside watch mode, forced operations and guides.
            if (!GetSetSkillArgs().IsForceOperate() && !m_IsWatchMode && ShowTip() && m_SceneState == ESceneState.Action && m_ActiveFighterIndex == m_LocalFighterIndex && m_TurnCount >= 1 && !GuideMgr.GetInstance().IsNoAddTime() && GuideMgr.GetInstance().m_CurGuide == null)
            {
                m_NoActionTime += delta;
            }
        }

        // 等对方连接或者进场
        if (!UpdateTipDialog(delta))
        {
            // The clocks do not run on frames where UpdateTipDialog shows a disconnect, loading or
            // redeal wait dialog.
            UpdateTimeCounting(delta);
        }

        // Counts down only while the turn button is hidden. At zero the button state is rechecked
        // and the next check is scheduled 3 seconds later. RefreshOperateTip sets 0.3, so the
        // first check comes about 0.3 seconds after a prompt; a value of 0 disables the countdown.
        if (m_UpdateTurnButtonCountTime > 0.0f && !m_GameScene.m_Turn.activeInHierarchy)
        {
            m_UpdateTurnButtonCountTime -= delta;
            if (m_UpdateTurnButtonCountTime <= 0)
            {
                UpdateTurnButtonState();
                m_UpdateTurnButtonCountTime = 3.0f;
            }
        }
    }

    /// <summary>
    /// Sends StartCounting with no body; ShowResponseTip calls it before opening a response prompt.
    /// </summary>
    public void BeginCounting()
    {
		m_GameConn.BeginWritePacket((ushort)EScenePacket.StartCounting);
		m_GameConn.EndPacket();
		LogUtil.Log("BeginCounting");
    }
    
    /// <summary>
    /// Looks up the localized string for the key and shows it as a top tip.
    /// </summary>
    public static void ShowTipsText(string key)
    {
        MessageBox.ShowUpTipString(Util.GetString(key));
	}

	public static bool IsDupScene(ESceneType sceneType)
	{
		// This range check relies on dungeon scene types lying strictly between PVE_SCENE_BEGIN and
		// PVE_SCENE_END in the enum.
		if (sceneType > ESceneType.PVE_SCENE_BEGIN && sceneType < ESceneType.PVE_SCENE_END)
			return true;
		return false;
	}

	/// <summary>
	/// Training, ladder practice and now practice count as practice scenes.
	/// </summary>
	public static bool IsPracticeScene(ESceneType sceneType)
    {
        if (sceneType == ESceneType.TrainingScene || sceneType == ESceneType.LadderPractice || sceneType == ESceneType.NowPractice)
            return true;
        return false;
    }

    /// <summary>
    /// A scene counts as PVE when it is any dungeon or practice scene.
    /// </summary>
    public static bool IsPVE(ESceneType sceneType)
    { 
        if (IsDupScene(sceneType))
            return true;
        if (IsPracticeScene(sceneType))
            return true;
        return false;
    }

    /// <summary>
    /// Logs the result and finishes the ConfirmTriggerMagic scene behaviour.
    /// </summary>
    public void OnPacket_ConfirmTriggerMagicResult(Packet packet)
    {
        ushort fighterIndex = packet.ReadUInt16( );
        ushort result = packet.ReadUInt16( );
        LogUtil.Log("OnPacket_ConfirmTriggerMagicResult fighterIndex=" + fighterIndex + " result=" + result);
        m_BehaviourHandler.SetFinishSceneBhv(BhvArgType.ConfirmTriggerMagic);
    }

	/// <summary>
	/// Stores the local fighter's library draw information: the current count, the maximum dealt
	/// count and the initial library size, then one card id per dealt slot. Ids without card data
	/// leave null entries.
	/// </summary>
	public void OnPacket_LibraryDealInfo(Packet packet)
	{
		GetLocalFighter().m_LibraryCardCount = packet.ReadUInt16();
		GetLocalFighter().m_MaxLibraryDealCount = packet.ReadUInt16();
        GetLocalFighter().m_InitLibraryCardCount = packet.ReadInt();
        GetLocalFighter().m_LibraryDealInfo = new CardData[GetLocalFighter().m_MaxLibraryDealCount];
		for (int i = 0; i < GetLocalFighter().m_MaxLibraryDealCount; i++)
		{
            ushort cardId = packet.ReadUInt16();
            CardData cdata = CardDataMgr.GetInstance().GetCardData(cardId);
            GetLocalFighter().m_LibraryDealInfo[i] = cdata;
		}
        LogUtil.Log("m_LibraryDealCount=" + GetLocalFighter().m_LibraryCardCount + " m_MaxLibraryDealCount=" + GetLocalFighter().m_MaxLibraryDealCount + " m_InitLibraryCardCount=" + GetLocalFighter().m_InitLibraryCardCount);


	}

    /// <summary>
    /// Closes the choose table only if it is still showing the self-library view.
    /// </summary>
    public void OnCloseSelfLibraryZone(List<Card> cards)
    {
        ChooseTable ctable = Get().m_GameScene.m_ChooseTable;
        if(ctable.m_BhvType == BhvArgType.SeeSelfLibraryCards)
            ctable.CloseTable();
    }

	/// <summary>
	/// Shows the local library's drawn cards in unfinished-dungeon scenes. It does nothing during a
	/// forced operation, in other scene types, when no card has left the library, or when the
	/// choose table is already open. The table lists the known dealt cards followed by dummy backs
	/// for the rest.
	/// </summary>
	public void OnClickSelfLibraryZone()
	{
        if (m_SetSkillArgs.IsForceOperate())
		{
			return;
		}
		if (m_SceneType != ESceneType.UnFinishScene)
		{
			return;
        }
        // m_InitLibraryCardCount minus m_LibraryCardCount is the number of cards no longer in the
        // library; zero or less means there is nothing to show.
        if (GetLocalFighter().m_InitLibraryCardCount - GetLocalFighter().m_LibraryCardCount <= 0)
        {
            return;
        }
        ChooseTable ctable =  m_GameScene.m_ChooseTable;
        if (ctable.IsActived())
            return;
        ctable.ActiveTable(delegate() {
            ctable.Init(BhvArgType.SeeSelfLibraryCards);
            ctable.m_NeedChooseNum = 0;
            if (m_SetSkillArgs.m_SkillPacketInfo != null && m_SetSkillArgs.m_SkillPacketInfo.m_CasterCard != null)
            {
                ctable.m_ResonStr = m_SetSkillArgs.m_SkillPacketInfo.m_CasterCard.GetCardData().GetName() + " 效果";
            }
            int length = 0;
            if (GetLocalFighter().m_LibraryDealInfo != null && GetLocalFighter().m_LibraryCardCount < GetLocalFighter().m_MaxLibraryDealCount)
            {
                // Known cards are the dealt entries past the current count: with a maximum of 28
                // and a count of 25, entries 25 to 27 are shown and length is 3.
                length = GetLocalFighter().m_MaxLibraryDealCount - GetLocalFighter().m_LibraryCardCount;
                for (int i = 0; i < length; ++i)
                {
                    CardData cdata = GetLocalFighter().m_LibraryDealInfo[GetLocalFighter().m_LibraryCardCount + i];
                    
                    Card card = new Card();
                    card.m_CardData = cdata;
                    card.SetRenderType();
                    card.CreateRender();
                    card.GetGameObject().SetActive(true);
                    ctable.PushCard(card);

                }
            }

            // Fills the rest with dummies: with an initial 30, a count of 25 and a length of 3,
            // two dummy cards are added.
            for (int i = 0;i< GetLocalFighter().m_InitLibraryCardCount - GetLocalFighter().m_LibraryCardCount - length;++i)
            {
                Card card= MoveCard.CreateDummyCard(null, GetLocalFighter().m_GraveyardZone);
                card.GetGameObject().SetActive(true);
                ctable.PushCard(card);
            }
            // The close callback is registered before PushCardEnded completes the table.
            ctable.m_CallBackFun += new ChooseTable.ChooseFinishedCallBack(OnCloseSelfLibraryZone);
            ctable.PushCardEnded();
            });
	}

    /// <summary>
    /// For the priority holder, replays the response prompt from the stored last change type and
    /// schedules a turn-button check in 0.3 seconds. Otherwise it closes any prompt.
    /// </summary>
    public void RefreshOperateTip()
    {
        if (m_PriorityFighterIndex == m_LocalFighterIndex)
        {
            EPriorityChangeType oldPriorityChangeType = m_Fighters[m_PriorityFighterIndex].m_LastPriorityChangeType;
            ShowResponseTip(oldPriorityChangeType, true);
            m_UpdateTurnButtonCountTime = 0.3f;

		}
        else
        {
            GameScene.CloseOperateTip();
        }
    }

    /// <summary>
    /// Reads the connected flags for both fighters, then the loaded flags. In a battle scene the
    /// opponent's state sets the prompt text. When both are false, the loading message, set second,
    /// replaces the connection one.
    /// </summary>
    public void OnPacket_LoadStatus(Packet packet)
    {
        for (int i = 0; i < 2; i++)
        {
            m_IsFighterConnected[i] = packet.ReadUInt16() == 1;
        }
        for (int i = 0; i < 2; i++)
        {
            m_IsFighterLoaded[i] = packet.ReadUInt16() == 1;
        }
        //在战斗场景时才有用
        if (SceneMgr.GetInstance().m_GameScene == null)
            return;

        if (m_IsFighterConnected[(m_LocalFighterIndex + 1) % 2] == false)
        {
            GameScene.SetOptionTipString( "等对手连接");
        }
        if (m_IsFighterLoaded[(m_LocalFighterIndex + 1) % 2] == false)
        {
            GameScene.SetOptionTipString("等对方进场");
        }
    }

	/// <summary>
	/// For each fighter the packet holds the disconnect flag and the reconnect countdown in
	/// milliseconds, stored as whole seconds in slot 3, so 90500 gives 90.
	/// </summary>
	public void OnPacket_FighterDisconnectInfo(Packet packet)
	{
		for (int i = 0; i < 2; i++)
		{
			m_IsFighterDisconnected[i] = packet.ReadUInt16() == 1;
            m_Fighters[i].m_CountingTime[3] = packet.ReadInt()/1000;
			if (m_IsFighterDisconnected[i] == true)
			{
				LogUtil.Log((i == m_LocalFighterIndex ? "我方" : "对方") + "掉线 重连倒计时:" + m_Fighters[i].m_CountingTime[3] + "s");
			}
		}
	}
    
    /// <summary>
    /// Shows a blocking wait dialog and returns true when one applies, which stops
    /// UpdateTimeCounting for that frame. Disconnects take precedence; then loading waits; then,
    /// during Deal, waiting for the opponent's redeal.
    /// </summary>
    public bool UpdateTipDialog(float delta)
    {
        // Hidden first on every frame, so the dialog disappears as soon as no condition holds.
        m_GameScene.ShowTipDialog(false);

        //掉线优先判定，掉线的情况下，不判定其它。
        if (m_IsFighterDisconnected[0] == true || m_IsFighterDisconnected[1] == true)
        {
            for (int i = 0; i < 2; i++)
            {
                // Visits the opponent first (i = 0) and then the local fighter.
                int index = (m_LocalFighterIndex + 1 + i) % 2;
                if (m_IsFighterDisconnected[index] == true && m_Fighters[index].m_CountingTime[3] > 0)
                {
					m_Fighters[index].m_CountingTime[3] -= delta;
					m_GameScene.ShowTimeCounting( index, ETimeType.Disconnect );
					int time = (int)m_Fighters[index].m_CountingTime[3];
					string playerName = "";
					// Watchers see the name of whichever fighter dropped. A player sees only the
					// opponent's name, and an empty name for their own disconnect.
					if (m_IsWatchMode)
						playerName = m_Fighters[index].m_PlayerName;
					else
					{
						if (index != m_LocalFighterIndex)
							playerName = m_Fighters[index].m_PlayerName;
					}
					// Formats the remaining seconds as minutes and seconds, so 125 gives 02:05.
					string str = string.Format("{0}\n断线重连中{1:D2}:{2:D2}", playerName, time / 60, time % 60);
                    m_GameScene.ShowTipDialog(true, str);
                }
            }
            // Returns true while any fighter is flagged disconnected, even after its countdown has
            // reached 0, so the clocks stay paused.
            return true;
        }

        if (m_SceneState == ESceneState.Loading)
        {
            string tipString = null;

            if (m_IsFighterConnected[(m_LocalFighterIndex + 1) % 2] == false)
            {
                tipString = "等对手连接";
            }
            // The loaded check runs second, so its text wins when both the connection and the
            // loading are missing.
            if (m_IsFighterLoaded[(m_LocalFighterIndex + 1) % 2] == false)
            {
				tipString = "等对方进场";
			}

            if (tipString != null)
            {
                m_GameScene.ShowTipDialog(true, tipString);
                return true;
            }
        }
        else if (m_SceneState == ESceneState.Deal)
        {
            // Shown only when the local fighter has redealt, the opponent has not, and the choose
            // table is closed.
            if (GetLocalFighter().m_HasRedeal == true && GetOpponentFighter().m_HasRedeal == false)
            {
                if (!m_GameScene.m_ChooseTable.IsActived())
                {
                    m_GameScene.ShowTipDialog(true, "对方准备中…");
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Runs the clocks for one frame. During Deal only the local redeal timer runs. Otherwise the
    /// counting fighter's total time runs, along with turn or operation time depending on the clock
    /// type; once that is used up, backup time runs, but only after turn 4. The display is
    /// refreshed every frame.
    /// </summary>
    public void UpdateTimeCounting(float delta)
    {
        // 处理等待处理时间
        if (m_SceneState == ESceneState.Deal)
        {
            // Stops once the local fighter has redealt or slot 2 reaches zero. The opponent's
            // redeal timer is not run on this client.
            if (m_Fighters[m_LocalFighterIndex].m_HasRedeal == false && m_Fighters[m_LocalFighterIndex].m_CountingTime[2] > 0)
            {
                m_Fighters[m_LocalFighterIndex].m_CountingTime[2] -= delta;
            }
            return;
        }
        // A counting index outside 0..1, such as the -1 set in the attack step, leaves every clock
        // untouched.
        if (m_CountingFighterIndex >= 0 && m_CountingFighterIndex <= 1)
        { 
            if( m_Fighters[ m_CountingFighterIndex].m_CountingTime[ 0 ]  > 0f)
                m_Fighters[m_CountingFighterIndex].m_CountingTime[0] -= delta;

            if (m_TimeCountingType == ETimeType.TurnTime)
            {
                if (m_Fighters[m_CountingFighterIndex].m_CountingTime[1] > 0)
                {
                    m_Fighters[m_CountingFighterIndex].m_CountingTime[1] -= delta;
                    // Fires on the frame the clock crosses zero, for example 0.01 remaining minus
                    // a 0.016 frame; later frames take the backup branch instead. There is no tip
                    // before turn 5 or in dungeon scenes.
                    if ( m_Fighters[ m_CountingFighterIndex ].m_CountingTime[ 1 ] <= 0 && m_TurnCount > 4 && !IsDupScene( m_SceneType ) )
                    {
                        MessageBox.ShowUpTipString("进入备用时间");
                    }
                }
                else
                {
                    // Backup time only drains after turn 4; before that, an exhausted turn clock
                    // simply stays at or below zero.
                    if (m_Fighters[m_CountingFighterIndex].m_CountingTime[4] > 0 && m_TurnCount > 4)
						m_Fighters[m_CountingFighterIndex].m_CountingTime[4] -= delta;
				}
            }
            else if (m_TimeCountingType == ETimeType.OpTime)
            {
                if (m_Fighters[m_CountingFighterIndex].m_CountingTime[2] > 0)
                {
                    m_Fighters[m_CountingFighterIndex].m_CountingTime[2] -= delta;

                    if ( m_Fighters[ m_CountingFighterIndex ].m_CountingTime[ 2 ] <= 0 && m_TurnCount > 4 && !IsDupScene( m_SceneType ) )
                    {
                        MessageBox.ShowUpTipString("进入备用时间");
                    }
                }
                else
                {
                    if (m_Fighters[m_CountingFighterIndex].m_CountingTime[4] > 0 && m_TurnCount > 4)
						m_Fighters[m_CountingFighterIndex].m_CountingTime[4] -= delta;
				}
            }
            m_GameScene.ShowTimeCounting(m_CountingFighterIndex, m_TimeCountingType);
        }
    }

    /// <summary>
    /// Replaces both watcher lists from the packet, which holds a count and then the watcher
    /// records for each fighter. Each watcher is announced in chat, and the award display refreshes
    /// if the local player is among them.
    /// </summary>
    public void OnPacket_WatcherList(Packet packet)
    {
        for (int fighterIndex = 0; fighterIndex < 2; ++fighterIndex)
        {
            m_Watchers[fighterIndex].Clear();
            ushort numWatcher = packet.ReadUInt16();
            for (int i = 0; i < numWatcher; i++)
            {
                Watcher watcher = new Watcher();
                watcher.OnPacket_Data(packet);
                watcher.m_WatchFighterIndex = (ushort)fighterIndex;
                m_Watchers[fighterIndex].Add(watcher);
                // The chat line names the watcher and the fighter being watched.
                string msgText = "" + watcher.m_PlayerName + "观战" + GetFighterByIndex(fighterIndex).m_PlayerName;
                ChatBox.GetInstance().AddSystemMsg(4, 3, msgText);

                if (watcher.m_PlayerId == Player.GetLocalPlayer().m_EntityId)
                {
                    m_GameScene.UpdateWatcherAwrd();
                }

                LogUtil.Log("OnPacket_WatcherList " + watcher.m_PlayerName + " 观战 " + (fighterIndex == m_LocalFighterIndex ? "己方" : "对方"));
            }
        }
        if (m_GameScene != null)
        {
            int num = m_Watchers[0].Count + m_Watchers[1].Count;
            m_GameScene.m_CanvasTop.FindChild("Button_WatcherList").gameObject.SetActive(num > 0);
            m_GameScene.m_CanvasTop.FindChild("Button_WatcherList/Text").GetComponent<Text>().text = num.ToString();
        }
    }

    /// <summary>
    /// Adds or moves a watcher. Any existing entry with the same player id is first removed from
    /// either list, so a watcher who switches sides appears once; the watcher is then added under
    /// the fighter index from the packet.
    /// </summary>
    public void OnPacket_AddWatcher(Packet packet)
    {
        ushort fighterIndex = packet.ReadUInt16();
        Watcher watcher = new Watcher();
        watcher.OnPacket_Data(packet);
        for (int fighterIndex1 = 0; fighterIndex1 < 2; ++fighterIndex1)
        {
            for (int i = 0; i < m_Watchers[fighterIndex1].Count; ++i)
            {
                if (m_Watchers[fighterIndex1][i].m_PlayerId == watcher.m_PlayerId)
                {
                    m_Watchers[fighterIndex1].RemoveAt(i);
                    break;
                }
            }
        }
        watcher.m_WatchFighterIndex = fighterIndex;
        m_Watchers[fighterIndex].Add(watcher);
        if (m_GameScene != null)
        {
            int num = m_Watchers[0].Count + m_Watchers[1].Count;
            m_GameScene.m_CanvasTop.FindChild("Button_WatcherList").gameObject.SetActive(num > 0);
            m_GameScene.m_CanvasTop.FindChild("Button_WatcherList/Text").GetComponent<UnityEngine.UI.Text>().text = num.ToString();
        }
        

        WatcherListUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WatcherList) as WatcherListUI;
        if (ui != null)
            ui.OnAddWatcher(watcher);
        string msgText = "" + watcher.m_PlayerName + "观战" + GetFighterByIndex(fighterIndex).m_PlayerName;
        ChatBox.GetInstance().AddSystemMsg(4, 3, msgText);

        LogUtil.Log("OnPacket_AddWatcher " + watcher.m_PlayerName + " 观战 " + (fighterIndex == m_LocalFighterIndex ? "己方" : "对方"));
        
        if (watcher.m_PlayerId == Player.GetLocalPlayer().m_EntityId)
        {
            m_GameScene.UpdateWatcherAwrd();
        }
    }
    
    /// <summary>
    /// Compares the decimal string of each watcher's player id with the given string.
    /// </summary>
    public bool HasWatcher(string watcherId)
    {
        for (int fighterIndex = 0; fighterIndex < 2; ++fighterIndex)
        {
            for (int i = 0; i < m_Watchers[fighterIndex].Count; ++i)
            {
                if (m_Watchers[fighterIndex][i].m_PlayerId.ToString() == watcherId)
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Removes the first entry with the id from each list, notifies the open watcher list UI, then
    /// refreshes the watcher button.
    /// </summary>
    public void OnPacket_RemoveWatcher(Packet packet)
    {
        ulong watcherId = packet.ReadUint64();
        for (int fighterIndex = 0; fighterIndex < 2; ++fighterIndex)
        {
            for (int i = 0; i < m_Watchers[fighterIndex].Count; ++i)
            {
                if (m_Watchers[fighterIndex][i].m_PlayerId == watcherId)
                {
                    string msgText = "" + m_Watchers[fighterIndex][i].m_PlayerName + "退出观战";
                    ChatBox.GetInstance().AddSystemMsg(4, 3, msgText);
                    LogUtil.Log("OnPacket_RemoveWatcher " + m_Watchers[fighterIndex][i].m_PlayerName);
                    m_Watchers[fighterIndex].RemoveAt(i);
                    WatcherListUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WatcherList) as WatcherListUI;
                    if (ui != null)
                        ui.OnRemoveWatcher(watcherId);

                    break;
                }
            }
        }
        if (m_GameScene != null)
        {
            int num = m_Watchers[0].Count + m_Watchers[1].Count;
            m_GameScene.m_CanvasTop.FindChild("Button_WatcherList").gameObject.SetActive(num > 0);
            m_GameScene.m_CanvasTop.FindChild("Button_WatcherList/Text").GetComponent<UnityEngine.UI.Text>().text = num.ToString();
        }
    }

    /// <summary>
    /// Updates a watcher's open-hand flag when the result is 1; other results carry no further
    /// fields and are ignored. The local player is told when they opened or closed their hand to
    /// that watcher, and a watcher is told when the fighter they watch changed visibility for them.
    /// </summary>
    public void OnPacket_OpenHandToWatcherResult(Packet packet)
    {
        uint result = packet.ReadUint( );
        if (result == 1)
        {
            ulong watcherId = packet.ReadUint64();
            ushort openFlag = packet.ReadUInt16();
            for (int fighterIndex = 0; fighterIndex < 2; ++fighterIndex)
            {
                for (int i = 0; i < m_Watchers[fighterIndex].Count; ++i)
                {
                    if (m_Watchers[fighterIndex][i].m_PlayerId == watcherId)
                    {
                        LogUtil.Log("OnPacket_OpenHandToWatcherResult " + m_Watchers[fighterIndex][i].m_PlayerName + " openHandFlag=" + openFlag);
                        m_Watchers[fighterIndex][i].m_WatchOpenHandFlag = openFlag;
                        WatcherListUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WatcherList) as WatcherListUI;
                        if (ui != null)
                            ui.UpdateUI();

                        if (m_IsWatchMode == false && fighterIndex == m_LocalFighterIndex)
                        {
                            if (openFlag == 0)
                            {
                                ShowTipsText(string.Format("你对{0}关闭了手牌", m_Watchers[fighterIndex][i].m_PlayerName));
                            }
                            else
                            {
                                ShowTipsText(string.Format("你向{0}开放了手牌", m_Watchers[fighterIndex][i].m_PlayerName));
                            }
                        }
                        else if (m_IsWatchMode == true && fighterIndex == m_LocalFighterIndex && watcherId == Player.GetLocalPlayer().m_EntityId)
                        {
                            if (openFlag == 0)
                            {
                                ShowTipsText(string.Format("{0}藏起了他的手牌", GetLocalFighter().m_PlayerName));
                            }
                            else
                            {
                                ShowTipsText(string.Format("{0}开放了他的手牌", GetLocalFighter().m_PlayerName));
                            }
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only for watchers. isOn 1 reveals the watched hand with the listed cards, which are created
    /// and registered; isOn 0 hides it. The change is queued as a visibility refresh of the local
    /// fighter's hand zone.
    /// </summary>
    public void OnPacket_WatcherOpenHandResult(Packet packet)
    {
        if (!m_IsWatchMode)
            return;
        
        ushort isOn = packet.ReadUInt16();
        ushort count = packet.ReadUInt16();

        RefreshWatcherZoneVisibleBhvArg arg = new RefreshWatcherZoneVisibleBhvArg(GetLocalFighter().m_HandZone);
        // Values other than 0 and 1 leave m_IsOn at its default and read no cards.
        if (isOn == 0)
            arg.m_IsOn = false;
        else if (isOn == 1)
        {
            arg.m_IsOn = true;
            for (int i = 0; i < count; i++)
            {
                uint serialId = packet.ReadUint();
                ushort cardId = packet.ReadUInt16();
                ushort controlerFighterIndex = packet.ReadUInt16();
                Card card = CreateNewCard(serialId, cardId, m_Fighters[controlerFighterIndex]);
                arg.m_Cards.Add(card);
            }
        }
        m_BehaviourHandler.PushBehaviourArg(arg, 0, false);
    }

    /// <summary>
    /// Stores a fighter's setting word exactly as sent.
    /// </summary>
    public void OnPacket_UpdateSetting(Packet packet)
    {
        ushort fighterIndex = packet.ReadUInt16();
        m_Fighters[fighterIndex].m_SettingValue = packet.ReadUint();
        LogUtil.Log("OnPacket_UpdateSetting fighterIndex=" + fighterIndex + " m_SettingValue=" + m_Fighters[fighterIndex].m_SettingValue);
    }

    public void OnPacket_SelectMode(Packet packet)
    {
    }

    /// <summary>
    /// Recomputes the end-turn button. It is eligible on the local action step when the local
    /// fighter holds priority with an empty stack, or during the opponent's action step. It is then
    /// hidden during forced operations, while the choose table or operate prompt is open, or while
    /// m_DelayShowTurnBtn is set. When shown, the side-specific button object, its gray state and
    /// the usable-card hint are set.
    /// </summary>
    public void UpdateTurnButtonState()
    {
        bool turnBtnState = false;
        
        bool mineRound = true;
        // 1. 如果存在连锁卡，双方都可以使用
        if (m_ActiveFighterIndex == m_LocalFighterIndex && m_SceneState == ESceneState.Action && 
            m_PriorityFighterIndex == m_LocalFighterIndex && m_StackZone.GetCardCount() == 0)
        {
            turnBtnState = true;
        }
        else if (m_ActiveFighterIndex != m_LocalFighterIndex && m_SceneState == ESceneState.Action )
        {
            turnBtnState = true;
            // mineRound false selects the opponent-turn button object huiheBtn_1.
            mineRound = false;
        }

        // 过滤状态
        if (m_SetSkillArgs.IsForceOperate())
        {
            turnBtnState = false;
        }
        else if (m_GameScene.m_ChooseTable.IsActived())
        {
            turnBtnState = false;
        }
        else if (m_GameScene.m_OperateTipTransform.gameObject.activeInHierarchy)
        {
            turnBtnState = false;
        }
        else if( m_DelayShowTurnBtn )
        {
            turnBtnState = false;
        }

        // 操作按钮状态
        {
            m_GameScene.SetTurnBtn( turnBtnState );

            if (turnBtnState)
            {
                
                // 大轮次显示
                bool bShowWhiteLight = true;
                // The hint shows when the local fighter has nothing playable on its own turn. In
                // watch mode or on the opponent's turn there is no hint and the button is gray.
                bool useCardOrSkilltips = false;
                {
                    if (m_IsWatchMode || m_ActiveFighterIndex != m_LocalFighterIndex )
                    {
                        bShowWhiteLight = false;
                        useCardOrSkilltips = false;
                    }
                    else
                    {
                        useCardOrSkilltips = !(GetLocalFighter().HaveCanUseCardOrActiveSkill());
                    }
                }
                if (m_GameScene.m_Turn.transform.FindChild("huiheBtn_1"))
                    m_GameScene.m_Turn.transform.FindChild("huiheBtn_1").gameObject.SetActive(!mineRound);

                if (m_GameScene.m_Turn.transform.FindChild("huiheBtn"))
                    m_GameScene.m_Turn.transform.FindChild("huiheBtn").gameObject.SetActive(mineRound);

                Transform chenfaTrans = m_GameScene.m_Turn.transform.FindChild("huiheBtn");
                if (chenfaTrans != null)
                {
                    // Writes to sharedMaterial, so the IsGray value applies to every renderer that
                    // shares that material: 0 for the lit state, 1 for gray.
                    chenfaTrans.GetComponent<MeshRenderer>().sharedMaterial.SetFloat("IsGray", bShowWhiteLight ? 0f : 1f);
                }
                
                m_GameScene.ShowTurnBtnTips(useCardOrSkilltips);
            }

        }
    }

    /// <summary>
    /// True when the bailight child under the turn button exists and is active in the hierarchy;
    /// false if the scene, game scene or turn object is missing.
    /// </summary>
    public static bool ShowTurnBtn()
    {
        bool ret = false;
        if(Get( )!=null&& Get( ).m_GameScene!=null&&Get( ).m_GameScene.m_Turn!=null&& Get( ).m_GameScene.m_Turn.transform.FindChild( "bailight" ) )
            ret = Get( ).m_GameScene.m_Turn.transform.FindChild( "bailight" ).gameObject.activeInHierarchy;
        return ret;
    }

    /// <summary>
    /// Reveals the opponent's hand. The zone is cleared and made visible, then refilled with
    /// created and registered cards whose text is hidden, and a refresh of the hand zone is queued
    /// with an empty move-argument table.
    /// </summary>
    public void OnPacket_OpenNpcHand(Packet packet)
    {
        ushort cards = packet.ReadUInt16();

        CardZone handZone = GetOpponentFighter().m_HandZone;
        // Clearing first removes the dummy or previous cards, so the zone holds exactly the cards
        // listed in the packet.
        handZone.ClearDataAndMode();
			handZone.m_IsLocalFighterCanSee = true;
        for (int i = 0; i < cards; i++)
        {
            uint serialId = packet.ReadUint();
            ushort cardId = packet.ReadUInt16();
            
            Card card = CreateNewCard(serialId, cardId, GetOpponentFighter());
			if ( card != null )
			{
                    handZone.AddCard(card);
                    handZone.AddCardModel(card, -1);
					card.SetCardZone( handZone );
					if ( card.GetCardRender( ) != null )
						card.GetCardRender( ).ShowEffectOwnerUserNotSame( handZone );
					if ( card.GetCardRender( ) != null )
						card.GetCardRender( ).HidenTextInHand( true );
                }
        }

        RefreshCardZoneBhvArg arg = new RefreshCardZoneBhvArg(handZone);
        arg.m_MoveArgs = new Hashtable();

        m_BehaviourHandler.PushBehaviourArg(arg, 0, false);
    }
}
}
