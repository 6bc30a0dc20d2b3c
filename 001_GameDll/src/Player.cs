/*
 * Holds the client-side state of the logged-in player and keeps it in step with the server. The
 * constructor builds the per-feature objects and wires them to this player. Register then binds
 * server packet ids on the NetFramework singleton to most of the OnPacket_ handlers here. Each
 * handler reads its fields in a fixed order, updates this object or a sub-object, and refreshes
 * any matching screen that is already open. InitAfterDataCompleted must run after the entity id
 * and settings arrive, because it names the local record files after the id and loads saved chat
 * from them. The static m_LocalPlayer is the shared instance that many handlers reach through
 * GetLocalPlayer, and LoginOut clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace GameDll
{
	public class Player
	{
		/// <summary>
		/// Single shared instance for the local player; handlers here reach it through
		/// GetLocalPlayer, and LoginOut sets it back to null.
		/// </summary>
		public static Player m_LocalPlayer = null;

		/// <summary>
		/// Guard for InitAfterDataCompleted so the record files and SettingData are built only once
		/// per Player object.
		/// </summary>
		public bool m_HasLoadedConfig = false;

		/// <summary>
		/// Set by the AccountInfo and BindMobile handlers and emptied by a successful unbind.
		/// </summary>
		public string m_MobileNo = "";
		
		public ulong m_EntityId;
		public string m_EntityName;
		/// <summary>
		/// Level, experience and the experience needed for the next level are all replaced by
		/// OnPacket_UpdateLvl.
		/// </summary>
		public uint m_Level = 0;
		public uint m_Exp = 0;
		public uint m_UpNeedExp = 0;
		public uint m_AchPoint = 0;
		public uint m_IconID = 0;

		public Decks m_Decks = null;

		/// <summary>
		/// There are two separate current-match decks, one per scene type. The deck packet handlers
		/// pick between them by the ESceneType read from each packet and ignore other scene types.
		/// </summary>
		public NowMatchDeck m_NowMatchDeck = null;
		public NowMatchDeck m_Now8MatchDeck = null;

		/// <summary>
		/// Replaced by a new MatchRoom on each MatchRoomStart packet; GetMatchRoomByMatchId checks
		/// it before the match records.
		/// </summary>
		public MatchRoom m_MatchRoom = null;

		public FriendsMrg m_Friends = null;

		public Teacher m_Teacher = null;

		/// <summary>
		/// Indexed by the EMatchType value cast to an integer; the constructor fills slots 0 to
		/// EMatchType.Count - 1, each with its own MatchInfo.
		/// </summary>
		public MatchInfo[] m_MatchInfos;

        public ushort m_NowWinCount = 0;
        public ushort m_NowLoseCount = 0;

		/// <summary>
		/// Bit mask tested with HasStatus. The server replaces it wholesale, and SendStoodStatus
		/// sets or clears one bit locally.
		/// </summary>
		public ulong m_PlayerStatus = 0;
		
		/// <summary>
		/// Bit mask tested with HasFlag and replaced wholesale by OnPacket_UpdatePlayerFlag.
		/// </summary>
		public uint m_Flag = 0;
		public ushort m_SelectHard = 0;

		public ushort m_Sex = 1;

		/// <summary>
		/// Currency totals. OnPacket_UpdateMoney overwrites one of these with the absolute value
		/// from the server, chosen by the EMoneyType code; the card build and break handlers
		/// overwrite m_Lingshi directly.
		/// </summary>
		public uint m_Yuanbao = 0;
		public uint m_Money = 0;
		public uint m_Lingshi = 0;
		public uint m_AchievementPoint = 0;
		public uint m_Longzhu = 0;

		public uint m_WatchRewardTimer;
		public ushort m_WatchRewardCount;

		/// <summary>
		/// Per-ladder-type arrays with one slot for each value from 0 through
		/// ELadderType.NormalMode, indexed by the ladder type; the public getters read only the
		/// NormalMode slot.
		/// </summary>
		private ushort[] m_LadderLvls = new ushort[(ushort)(ELadderType.NormalMode + 1)];
		private ushort[] m_LadderStars = new ushort[(ushort)(ELadderType.NormalMode + 1)];
		private ushort[] m_MaxLadderLvls = new ushort[(ushort)(ELadderType.NormalMode + 1)];
		// 段位锦标赛达到的最高段位，-1为没有段位 (当前赛季)
		public short m_MaxLadderLevelCurSeason = -1;
		// 段位锦标赛达到的最高段位，-1为没有段位 (上赛季)
		public short m_MaxLadderLevelLastSeason = -1;
		
		public int m_BlueLevel = 0;

		public DupScene m_DupScene;

		public Guide m_Guide;

		public Bag m_Bag;

		public OwnCards m_OwnCards;

		public SettingData m_SettingData = null;

		public Quest m_Quest;

		public Shop m_Shop = null;

		public HeroOpen m_HeroOpen = null;

		public MatchRecord m_MatchRecord = null;

		public WeekLadder m_WeekLadder = null;

		public BanPickRoom m_BanPickRoom = null;

		/// <summary>
		/// Bit mask of EPlayerSetFlag values: handed to SettingData at init, tested with HasSetting
		/// and changed through ModifyOneSetting.
		/// </summary>
		public uint m_Setting = 0;
		
		// 用来存储设置标记
		public uint m_Setting2 = 0;

		/// <summary>
		/// Record file named "P" plus the entity id; created in InitAfterDataCompleted and null
		/// until then.
		/// </summary>
		public RecordFile m_LocalSaveFile = null;

		/// <summary>
		/// Index of saved chat with one key per conversation, whose value is that conversation's
		/// message count; LoadLocalMessages walks its keys to find the per-conversation files.
		/// </summary>
		public RecordFile m_MsgSaveFile = null;

        public List<uint> m_PreOpenVec = new List<uint>();
		
		public DeckAssist m_DeckAssist = null;
		
		public Deck m_RecommendDeck = null;

		public string m_InviteCode = "";

		public DeckInfo m_RecommendDecksInfo = null;

		public Mail m_Mail = null;

		public bool m_IsFirstInitHall = true;

		//按时间存储的最新消息
		public List<string> m_WorldChatList = new List<string> ();

		/// <summary>
		/// Created empty by the constructor and refilled in full by OnPacket_OnceBuyItem;
		/// HasGetedAllLingshiGift counts entries in it.
		/// </summary>
		public List<ushort> m_OnceBuyList = null;

		public uint m_shopWeekId;

        public uint m_CreateTime=0;

        public ushort m_ChangeNameCount = 0;
        public uint m_ChangeNameTime = 0;

		/// <summary>
		/// 64-bit flag set replaced by OnPacket_Award_GetFlag; HasGetShareAward tests its lowest
		/// bit.
		/// </summary>
		public long m_AwdFlag;

		//玩家游戏登出
		public static void LoginOut()
		{
			// Does nothing when there is no local player, so a second call has no effect;
			// otherwise it reports the logout, runs Quit and drops the static reference.
			if(m_LocalPlayer != null)
			{
				TpSdk.TDM.ReportLoginOut(m_LocalPlayer);
				// 最先清除任务列表，防止在销毁中需要使用到player信息
				m_LocalPlayer.Quit();
				m_LocalPlayer = null;
			}
		}

		public Player()
		{
			// Each feature object is created and has its back-reference set before it registers,
			// so its handlers can reach this player from the first packet. The constructor does
			// not set m_LocalPlayer; the caller has to assign it.
			m_Decks = new Decks();
			m_Decks.m_Player = this;
			m_Decks.Register();

			m_NowMatchDeck = new NowMatchDeck(ESceneType.NowMatch);
			m_Now8MatchDeck = new NowMatchDeck (ESceneType.Now8Match);

			// FriendsMrg is a singleton, so this player takes it over by setting its m_Player;
			// Quit later clears the data of that same instance.
			m_Friends = FriendsMrg.GetInstance ();
			m_Friends.m_Player = this;

            PlayerDetailUi.RegisterWorld();
			m_Teacher = new Teacher ();
			m_Teacher.RegisterWorld ();

			// Each entry records its own match type, so slot 0 gets (EMatchType)0, slot 1 gets
			// (EMatchType)1, and so on up to Count - 1.
			m_MatchInfos = new MatchInfo[(ushort)(EMatchType.Count)];
			for (int i = 0; i < (ushort)(EMatchType.Count); ++i)
			{
				m_MatchInfos[i] = new MatchInfo();
				m_MatchInfos[i].m_MatchType = (EMatchType)i;
			}

			// Must follow the assignment of m_Friends and m_Teacher, because Register calls
			// RegisterSocial on both; moved above those lines it would dereference null.
			Register();

			m_DupScene = new DupScene();
			m_DupScene.m_Player = this;
			m_DupScene.Register ();

			m_Guide = new Guide ();
			m_Guide.m_Player = this;
			m_Guide.RegisterWord ();

			m_Bag = new Bag ();
			m_Bag.m_Player = this;
			m_Bag.Register ();

			m_OwnCards = new OwnCards ();
			m_OwnCards.Register ();

			m_Quest = new Quest ();
			m_Quest.m_Player = this;
			m_Quest.Register ();

			m_Shop = new Shop ();
			m_Shop.m_Player = this;
			m_Shop.Register ();

			m_MatchRecord = new MatchRecord ();
			m_MatchRecord.Register ();

			m_HeroOpen = new HeroOpen();
			m_HeroOpen.m_Player = this;
			m_HeroOpen.Register ();

			m_WeekLadder = new WeekLadder ();
			m_WeekLadder.m_Player = this;
			m_WeekLadder.Register ();

			m_BanPickRoom = new BanPickRoom ();
			m_BanPickRoom.Register ();

			m_DeckAssist = new DeckAssist ();
			m_DeckAssist.Register ();

			m_Mail = new Mail ();
			m_Mail.Register ();

			m_DeckAssist.Register ();
			SystemNotice.RegisterWorld ();
			m_OnceBuyList = new List<ushort>();
		}

		// 退出
		public void Quit()
		{	
			// 清空FriendsMrg中可能存在的数据
			FriendsMrg.GetInstance ().ClearData ();				
		}
		
		//只在获取了mysql玩家的数据之后调用
		public void InitAfterDataCompleted()
		{
			// The body runs once per Player. m_EntityId and m_Setting must already hold the server
			// values, because the file names and SettingData are built from them.
			if(!m_HasLoadedConfig)
			{
				// With entity id 123 this file is named "P123".
				m_LocalSaveFile = new RecordFile("P" + this.m_EntityId);
				m_SettingData = new SettingData (this);
                m_SettingData.InitServerSetting(m_Setting);
				// The message index has to exist before LoadLocalMessages, which reads its keys;
				// with entity id 123 it is named "Msg123/List".
				m_MsgSaveFile = new RecordFile ("Msg" + this.m_EntityId + "/List");
				LoadLocalMessages ();
				// Set after the loads, so an exception thrown above leaves the flag false and a
				// later call runs the whole block again.
				m_HasLoadedConfig = true;


				CardRenderCreator.SetDefualtCardBack();

				// OpenMgr's flag is true only when the saved index "OpenFlag" is exactly 1.
				OpenMgr.m_OpenFlag = Util.GetSaveIndex("OpenFlag") == 1;
				
				// Notifies the Lua side through a Unity SendMessage on the main camera, passing a
				// JSON object whose fun field names the Lua function and whose arg is the string
				// "0".
				JsonData jsonData = new JsonData();
				jsonData["fun"] = "OnPlayerInitCompleted";
				jsonData["arg"] = 0 + "";
				MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(jsonData));

			}
		}

		public void SaveLocalPersionMsgList(Hashtable map)
		{
			//先清除再保存
			this.m_MsgSaveFile.m_Content.Clear ();
			foreach (string fri in map.Keys) 
			{
				List<ChatBox.Message> miniMsgList = (List<ChatBox.Message>)(map[fri]);
				if(miniMsgList != null)
				{
					m_MsgSaveFile.SetString(fri, miniMsgList.Count.ToString (), false);
				}
			}
			m_MsgSaveFile.Save ();
		}

		private void SaveLocalMessages(List<ChatBox.Message> list, RecordFile file)
		{
			
			// Replaces the file's contents with at most the last 20 messages, each serialized to
			// JSON under its m_Uid. With 35 messages, begin is 15 and indexes 15 to 34 are
			// written. With 5 messages, begin is clamped from -15 to 0 and all 5 are written. An
			// empty list saves an empty file.
			file.m_Content.Clear ();

			int total = list.Count;

			int begin = total - 20;// 只保存最近的20条信息
			if (begin < 0) {
				begin = 0;
			}
			
			for (int i = begin;i<total;++i)
			{
				ChatBox.Message msg = list [i];
				string jsonstr = JsonMapper.ToJson (msg);
				file.SetString (msg.m_Uid + "" , jsonstr,false);
			}

			file.Save ();
		}

		public void SaveLocalMsgs(List<ChatBox.Message> list, string id)
		{
			// Each conversation has its own file, "Msg" + entity id + "/" + id. For entity 123 and
			// id "456" that is "Msg123/456", the same path LoadLocalMessages opens.
			RecordFile file = new RecordFile ("Msg" + this.m_EntityId + "/" + id);
			SaveLocalMessages (list, file);

		}

		private void LoadMessagesByFile(RecordFile file)
		{
			// Each stored entry is deserialized back into a ChatBox.Message and added to the
			// ChatBox singleton with false as the second argument. An entry that fails to parse or
			// add is skipped without stopping the rest.
			JsonData jsonData = file.m_Content;
			foreach (string uid in jsonData.Keys) 
			{
				try
				{
					ChatBox.Message msg = (ChatBox.Message)JsonMapper.ToObject(new JsonReader (jsonData[uid].ToString()));
					ChatBox.GetInstance().AddMessage(msg, false);
				}catch(Exception e)
				{
					
				}
			}

		}

		public void LoadLocalMessages()
		{
			// Loads every conversation listed in the index, iterating a copy of its keys, then the
			// file with id 0, which is opened whether or not the index lists it. Each file load
			// has its own try, so one missing or broken file does not stop the others.
			List<string> users = new List<string>(m_MsgSaveFile.m_Content.Keys);
			foreach(string uid in users)
			{
				try{
					RecordFile file = new RecordFile ("Msg" + this.m_EntityId + "/" + uid);
					LoadMessagesByFile(file);
				}catch(Exception e)
				{
				}
			}
			try{
				RecordFile file = new RecordFile ("Msg" + this.m_EntityId + "/" + 0);
				LoadMessagesByFile (file);
			}catch(Exception e)
			{
				
			}
		}

		//获取二进制的设置值
		public bool GetSettingValAsBool(ESettingType type)
		{
			// These lookups delegate to SettingData, which exists only after
			// InitAfterDataCompleted has run.
			return m_SettingData.GetSettingValAsBool (type);
		}

		//返回数值型设置的值（比如音量 百分值）
		public float GetSettingValAsFloat(ESettingType type)
		{
			return m_SettingData.GetSettingValAsFloat(type);
		}

		//返回数值型设置的值（比如音量 百分值）
		public float GetSettingValAsInt(ESettingType type)
		{
			// The integer-valued setting comes back widened to float.
			return m_SettingData.GetSettingValAsInt(type);
		}

		//是否以滑动模式出牌出牌	
		public bool CanOperatorWithDrag()
		{
			// Reads through the static local player rather than this instance, so m_LocalPlayer
			// must be set and initialised.
			return m_LocalPlayer.GetSettingValAsBool (ESettingType.OperationWithDrag);			
		}

		public void Register()
		{
			// Binds each packet id to its handler. A handler has to read the body fields in the
			// order they were written, so changing a packet's layout means changing its handler to
			// match.
			NetFramework framework = NetFramework.GetInstance ();
			framework.RegisterPacket((int)EMatchPacket.W2C_MatchInfo, OnPacket_MatchInfo);
			framework.RegisterPacket((int)EMatchPacket.W2C_NowMatchWinLoseCount, OnPacket_NowMatchWinLoseCount);
            framework.RegisterPacket((int)EMatchPacket.NewPlayerMatchChampion, OnPacket_NewPlayerMatchChampion);
			framework.RegisterPacket((int)EMatchPacket.W2C_LadderLvlInfo, OnPacket_LadderLvlInfo);
			framework.RegisterPacket((int)EItemPacket.MoneyUpdate, OnPacket_UpdateMoney);
			framework.RegisterPacket((int)EDeckPacket.NowMatchCardMap, OnPacket_NowMatchCardMap);
			framework.RegisterPacket((int)EDeckPacket.NowMatchDeck, OnPacket_NowMatchDeck);
			framework.RegisterPacket((int)EDeckPacket.SaveNowMatchDeck, OnPacket_SaveNowMatchDeck);
			framework.RegisterPacket((int)EDeckPacket.ExchangeReserve, OnPacket_ExchangeReserveResult);
			framework.RegisterPacket((int)EDeckPacket.ExchangeReserveReset, OnPacket_ExchangeReserveReset);
			framework.RegisterPacket((int)EMatchPacket.MatchRoomStart, OnPacket_MatchRoomStart);
			framework.RegisterPacket((int)EDataSyncPacket.W2C_PlayerLvlUpdate, OnPacket_UpdateLvl);
			framework.RegisterPacket((int)EDataSyncPacket.SeasonLadderLevelReward, OnPacket_SeasonLadderLevelReward);
			framework.RegisterPacket((int)EMatchPacket.W2C_FightResult, OnPacket_FightResult);
			framework.RegisterPacket((int)EMatchPacket.QueuePlayerInfos, OnPacket_QueuePlayerInfos);
			framework.RegisterPacket((int)EMatchPacket.MatchDeckReady, OnPacket_MatchDeckReady);
			framework.RegisterPacket((int)EMatchPacket.MatchDeckCancelReady, OnPacket_MatchDeckCancelReady);
			framework.RegisterPacket((int)EMatchPacket.MatchRoomDeskData, OnPacket_MatchRoomDeskData);
			framework.RegisterPacket((int)EMatchPacket.MatchRoomToNextDesk, OnPacket_MatchRoomToNextDesk);
			framework.RegisterPacket((int)EMatchPacket.MatchRoomFinish, OnPacket_MatchRoomFinish);
			framework.RegisterPacket((int)EMatchPacket.NewPlayerMatchChangeDeck, OnPacket_NewPlayerMatchChangeDeck);

			framework.RegisterPacket((int)EDeckPacket.BuildCard, OnPacket_BuildCard);
			framework.RegisterPacket((int)EDeckPacket.BreakCard, OnPacket_BreakCard);
			framework.RegisterPacket((int)EDeckPacket.BatchBreakCard, OnPacket_BatchBreakCard);
			framework.RegisterPacket((int)EDeckPacket.BatchBuildCard, OnPacket_BatchBuildCard);


			framework.RegisterPacket((int)EDataSyncPacket.AccountInfo, OnPacket_AccountInfo);
			framework.RegisterPacket((int)EDataSyncPacket.GuestToReg, OnPacket_GuestToReg);
			framework.RegisterPacket((int)EDataSyncPacket.UpdatePlayerFlag, OnPacket_UpdatePlayerFlag);

			framework.RegisterPacket ((int)EDataSyncPacket.BindMobile, OnPacket_BindMobile);
			framework.RegisterPacket ((int)EDataSyncPacket.UnbindMobile, OnPacket_UnbindMobile);
			framework.RegisterPacket((int)EDeckPacket.W2C_AddCardPieces, OnPacket_AddCardPieces);
			framework.RegisterPacket((int)EDeckPacket.W2C_DelCardPieces, OnPacket_DelCardPieces);
			framework.RegisterPacket((int)EDeckPacket.W2C_AddCardBack, OnPacket_AddCardBack);
			framework.RegisterPacket((int)EDeckPacket.W2C_ChangeCardBack, OnPacket_ChangeCardBack);
			framework.RegisterPacket((int)EDataSyncPacket.W2C_OnceBuyItem, OnPacket_OnceBuyItem);
			framework.RegisterPacket((int)EAchievementPacket.S2C_EAchievement_Info ,OnPacket_AchievementInfo);
			framework.RegisterPacket((int)EAchievementPacket.S2C_EAchievementComplete ,OnPacket_AchievementComplete);
			framework.RegisterPacket((int)EAchievementPacket.S2C_EAchGetPointReward ,OnPacket_AchGetPointReward);
			
			framework.RegisterPacket((int)EDataSyncPacket.W2C_BuyCompleteDeck, OnPacket_BuyCompleteDeck);
			framework.RegisterPacket((int)EDataSyncPacket.W2C_BuyNewPlayerBag, OnPacket_BuyNewPlayerBag);
			framework.RegisterPacket((int)ELvAwardPacket.ELvAward_GetFlag, OnPacket_Award_GetFlag);
			framework.RegisterPacket((int)EItemPacket.W2C_LongzhuShopIndex, OnPacket_LongzhuShopIndex);
			

			// Friend and teacher packets are registered by those objects themselves, which is why
			// Register must run after they are created.
			m_Friends.RegisterSocial ();

			m_Teacher.RegisterSocial ();

			PKInviteUI.RegisterWorld ();	//registerWorld
		}
		
		// 获取本地玩家
		public static Player GetLocalPlayer()
		{
			return m_LocalPlayer;
		}

		//检测玩家状态 
		public bool HasStatus(ulong playerStatus)
		{
			// True when any bit of the mask is set, not all of them: with m_PlayerStatus 0b0101
			// and mask 0b0011 it returns true through the shared low bit.
			return (m_PlayerStatus & playerStatus) != 0;
		}

		//检测玩家状态 
		public bool HasFlag(uint playerFlag)
		{
			// Same any-bit test as HasStatus, against the 32-bit flag set.
			return (m_Flag & playerFlag) != 0;
		}

		public bool HasSetting(EPlayerSetFlag setting)
		{
			return (m_Setting & (uint)setting) != 0;
		}
		//异步的修改 手动改成异步的方式，不需要服务器及时返回内容
		public void ModifyOneSetting(EPlayerSetFlag oneset, bool has,bool needSend = true)
		{
			// Updates the local mask first, then sends the whole new mask rather than the single
			// change unless needSend is false, without waiting for a reply. With m_Setting 5 and a
			// flag of 2, has = true gives 7; with a flag of 4, has = false gives 1.
			uint setting = m_Setting;
			if(has)
			{
				setting |= (uint)oneset;
			}
			else
			{
				setting &= ~(uint)oneset;
			}
			
			m_Setting = setting;
			if(needSend)
			{
				ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
				connection.BeginWritePacket((int)EDataSyncPacket.C2W_Setting).Write(setting);
				connection.EndPacket();
			}
		}

		public uint GetLevel()
		{
			return m_Level;
		}

		public ushort GetLadderLvl()
		{
			// Only the NormalMode slot is read; other ladder types are stored but not exposed by
			// these getters.
			return m_LadderLvls[(ushort)ELadderType.NormalMode];
		}

		public ushort GetLadderStar()
		{
			return m_LadderStars[(ushort)ELadderType.NormalMode];
		}

		public ushort GetMaxLadderLvl()
		{
			return m_MaxLadderLvls[(ushort)ELadderType.NormalMode];
		}


		public ELadderType GetMaxLadderType()
		{
			// Returns NormalMode whatever the stored levels are.
			ELadderType maxType = ELadderType.NormalMode;

			return maxType;
		}

		public bool IsNewbiePlayer()
		{
			// Judged on ladder totals only. Under 20 wins is a newbie; 20 to 99 wins counts only
			// when losses exceed wins; 100 or more wins never counts. For example, 50 wins with 60
			// losses gives true, 50 with 40 gives false, and 150 with 200 gives false.
			MatchInfo matchInfo = m_MatchInfos[(ushort)EMatchType.Ladder];
			if(matchInfo.m_TotalWinCount < 20)
			{
				return true;
			}

			if(matchInfo.m_TotalWinCount < 100 
			   && matchInfo.m_TotalWinCount < matchInfo.m_TotalLoseCount)
			{
				return true;
			}

			return false;
		}

        public void OnUpdate()
        {
            m_BanPickRoom.OnUpdate();
			// Counts the random-shop refresh timer down by the frame time and clamps it at 0. The
			// Hall tip fires on the frame it reaches 0, and because the outer test needs a
			// positive value it fires once per countdown. With 0.01 left and a 0.016 delta, the
			// value becomes -0.006, is clamped to 0, and the tip shows.
			if(m_Bag.m_LeftRandShopRefreshTime > 0)
			{
				m_Bag.m_LeftRandShopRefreshTime -= Time.deltaTime;
				if(m_Bag.m_LeftRandShopRefreshTime < 0)
				{
					m_Bag.m_LeftRandShopRefreshTime = 0;
				}
				if(m_Bag.m_LeftRandShopRefreshTime == 0)
				{
					HallScene ui=UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Hall) as HallScene;
					if(ui != null)
					{
						ui.ShowRandomShopTip();
					}
				}
			}

			
        }

		private void OnPacket_MatchInfo(Packet packet)
		{
			ushort type = packet.ReadUInt16();
			// The type read from the packet is used directly as the index; it must be below
			// EMatchType.Count.
			m_MatchInfos[type].ParseStream(packet);
		}


		private void OnPacket_NowMatchWinLoseCount(Packet packet)
		{
			// The fields come in order: win count, loss count, then a message flag that is true
			// only when equal to 1. The NowMatch screen is refreshed whatever the flag.
			m_NowWinCount = packet.ReadUInt16();
			m_NowLoseCount = packet.ReadUInt16();
			bool showMessage = packet.ReadUInt16() == 1;
			
			NowMatchUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.NowMatch) as NowMatchUI;
			if(ui != null)
			{
				ui.UpdateUI(true);
			}

			if(showMessage)
			{
				// The win popup needs both the flag and a win count at or above the configured
				// maximum from ValueConfigs.
				if(m_NowWinCount >= ValueConfigs.GetInstance().m_NowMatchMaxWinCount)
				{
					UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
        			option.m_CreateArg = ESceneType.NowMatch;
					PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.NowMatchWin12, option, null));
				}
			}


		}

        private void OnPacket_NewPlayerMatchChampion(Packet packet)
        {
            // Reuses the NowMatchWin12 popup but passes NewPlayerLadder as its create argument;
            // the packet body is not read.
            UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
            option.m_CreateArg = ESceneType.NewPlayerLadder;
            PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.NowMatchWin12, option, null));
        }

		public void OnPacket_UpdatePlayerStatus(Packet packet)
		{
			ulong newValue = packet.ReadUint64();
			ushort addOrRemoveFlag = packet.ReadUInt16();
			ulong changeValue = packet.ReadUint64();

			// The whole status mask is replaced with the new value; the add-or-remove field and
			// the changed bits are only logged. Open Now8 entry and ladder match screens are then
			// redrawn from the new mask.
			m_PlayerStatus = newValue;
            Now8MatchEntryUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Now8MatchEntry) as Now8MatchEntryUI;
            if (ui != null) 
            {
				ui.UpdateUIByStatus(HasStatus(EPlayerStatus.Now8Queue), HasStatus(EPlayerStatus.Now8Matching));
            }

			LadderMatchUI ui1 = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LadderMatch) as LadderMatchUI;
			if (ui1 != null)
			{
				ui1.UpdateUI();
			}

			LogUtil.Log("OnPacket_UpdatePlayerStatus newValue=" + newValue + " addOrRemoveFlag=" + addOrRemoveFlag + " changeValue=" + changeValue);
		}

		private void OnPacket_LadderLvlInfo(Packet packet)
		{
			// Two layouts share this packet. A type below ELadderType.Count is a single update:
			// level, stars and max level for that type, plus the two season maximums only when
			// starChange is positive. Any other type value is a full sync: three values per ladder
			// type, then both season maximums.
			ELadderType ladderType = (ELadderType)packet.ReadUInt16();
			short starChange = packet.ReadInt16();
			if(ladderType < ELadderType.Count)
			{
				// The old level and stars are captured before they are overwritten, so the
				// LadderChange popup can show the change from them.
				ushort oldLvl = m_LadderLvls[(ushort)ladderType];
				ushort oldStar = m_LadderStars[(ushort)ladderType];

				m_LadderLvls[(ushort)ladderType] = packet.ReadUInt16();
				m_LadderStars[(ushort)ladderType] = packet.ReadUInt16();
				m_MaxLadderLvls[(ushort)ladderType] = packet.ReadUInt16();

                // No popup when stars fell or stayed the same, and in that case the two
                // season-maximum fields are not read.
                if (starChange > 0)
                {
                    UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
                    option.m_CreateArg = new LadderChangeUI.CreateArg(ladderType, oldLvl, oldStar);
                    PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.LadderChange, option, null));

					// 段位锦标赛最高段位
					short oldLevel = m_MaxLadderLevelCurSeason;
					m_MaxLadderLevelCurSeason = packet.ReadInt16();
					m_MaxLadderLevelLastSeason = packet.ReadInt16();
					// A new season best opens its own popup after the ladder change one. For
					// example, -1 before and 3 now opens it; 3 before and 3 now does not.
					if (m_MaxLadderLevelCurSeason > oldLevel)
					{
						// 新的赛季最高
						option = UiOpenOptionAndStyle.NewPopupScene();
						option.m_CreateArg = new MaxLadderLevelUI.CreateArg(m_MaxLadderLevelCurSeason, true);
						PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.MaxLadderLevel, option, null));
					}
                }


				LogUtil.Log("OnPacket_LadderLvlInfo starChange=" + starChange + " m_LadderLvl=" 
				            + m_LadderLvls[(ushort)ladderType] + " m_LadderStar=" + m_LadderStars[(ushort)ladderType]
				            + " ladderType=" + ladderType.ToString());
			}
			else
			{
				// The full sync opens no popups; it only overwrites state.
				for(int i = 0; i < (ushort)ELadderType.Count; ++i)
				{
					m_LadderLvls[i] = packet.ReadUInt16();
					m_LadderStars[i] = packet.ReadUInt16();
					m_MaxLadderLvls[i] = packet.ReadUInt16();
				}
				m_MaxLadderLevelCurSeason = packet.ReadInt16();
				m_MaxLadderLevelLastSeason = packet.ReadInt16();
			}

			// Both screens are refreshed only if they have been created and initialised.
			HallScene ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Hall) as HallScene;
			if(ui != null && ui.IsInited())
			{
				ui.UpdatePlayerInfo();
			}

			PlayerInfoUI ui2 = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
			if (ui2 != null && ui2.IsInited())
			{
				ui2.UpdatePersonInfor();
			}
		}

        public void OnPacket_UpdateMoney(Packet packet)
        {
            // The first field is an EMoneyType code and the second the new total, which replaces
            // the stored value rather than being added to it. A code matching none of the five
            // types changes no field, but the open screens are still refreshed and Lua is still
            // notified.
            ushort addOrRemove = packet.ReadUInt16();
            uint newValue = packet.ReadUint();
            if (addOrRemove == (ushort)EMoneyType.Money)
            {
                m_Money = newValue;
            }
            else if (addOrRemove == (ushort)EMoneyType.YuanBao)
            {
                m_Yuanbao = newValue;
            }
            else if (addOrRemove == (ushort)EMoneyType.Lingshi)
            {
                m_Lingshi = newValue;
            }
			else if (addOrRemove == (ushort)EMoneyType.AchievementPoint)
			{
				m_AchievementPoint = newValue;
			}
			else if (addOrRemove == (ushort)EMoneyType.Longzhu)
			{
				m_Longzhu = newValue;
			}

            PlayerInfoUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
            if (ui != null)
            {
                UiUtil.UpdateMoneyNumAll(ui.GetObject().transform.Find("Panel_Bag/Panel_Money"));
            }

			ShopUI ui2 = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Shop) as ShopUI;
			if(ui2 != null)
			{
				ui2.UpdateMoney();
			}
			NowMatchUI ui3 = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.NowMatch) as NowMatchUI;
			if(ui3 != null)
			{
				ui3.UpdateMoney();
			}

			BuyMoneyUI ui4 = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.BuyMoney) as BuyMoneyUI;
			if(ui4 != null)
			{
				UiUtil.UpdateMoneyNumAll(ui4.GetObject().transform.Find("Panel_Money"));
			}

            // The Now8 entry screen is refreshed, with a sound, only when the changed type is
            // plain money.
            if (addOrRemove == (ushort)EMoneyType.Money)
            {
                Now8MatchEntryUI ui5 = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Now8MatchEntry) as Now8MatchEntryUI;
                if (ui5 != null)
                {
                        UiUtil.UpdateMoneyNum(ui5.GetObject().transform, EMoneyType.Money);
						SoundPlayMgr.GetInstance().PlayEffect("GetAward");					                
                }
            }

			HallScene ui6 = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Hall) as HallScene;
			if (ui6 != null)
			{
				UiUtil.UpdateMoneyNum(ui6.m_MoneyPanel, EMoneyType.Money);
				UiUtil.UpdateMoneyNum(ui6.m_MoneyPanel, EMoneyType.YuanBao);
			}

			// Lua receives the money type code as a string, for example "1" for code 1.
			JsonData jsonData = new JsonData();
			jsonData["fun"] = "PlayerUpdateMoney";
			jsonData["arg"] = addOrRemove + "";
			MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(jsonData));
        }

		public void OnTestAddMoney(EMoneyType type, uint value)
		{
			// Only sends a request; no local total changes here.
			ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
			Packet packet = connection.BeginWritePacket((int)EItemPacket.TestAddMoney);
			packet.Write((ushort)type);
			packet.Write(value);

			connection.EndPacket();
		}

		public void OnTestAddExp(uint value)
		{
			ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
			connection.BeginWritePacket((int)EItemPacket.TestAddExp).Write(value);
			connection.EndPacket();
		}

		public void OnPacket_NowMatchCardMap(Packet packet)
		{
			// The novice flag comes before the scene type. Packets for any scene other than
			// NowMatch and Now8Match are ignored after these two reads.
			bool isNoviceMode = packet.ReadUInt16() == 1;
			ESceneType sceneType = (ESceneType)packet.ReadUint();
			if (sceneType == ESceneType.NowMatch)
			{
				m_NowMatchDeck.OnPacket_NowMatchCardMap(packet, isNoviceMode);
			}
			else if(sceneType == ESceneType.Now8Match)
			{
				m_Now8MatchDeck.OnPacket_NowMatchCardMap(packet, isNoviceMode);
			}
		}

		public void OnPacket_NowMatchDeck(Packet packet)
		{
			ESceneType sceneType = (ESceneType)packet.ReadUint();
			if (sceneType == ESceneType.NowMatch)
			{
				m_NowMatchDeck.OnPacket_NowMatchDeck(packet);
			}
			else if (sceneType == ESceneType.Now8Match)
			{
				m_Now8MatchDeck.OnPacket_NowMatchDeck(packet);
			}
		}

		public void OnPacket_SaveNowMatchDeck(Packet packet)
		{
			// Parsed exactly like NowMatchDeck; the save tip shows only if the resulting deck is
			// valid.
			ESceneType sceneType = (ESceneType)packet.ReadUint();
			if (sceneType == ESceneType.NowMatch)
			{
				m_NowMatchDeck.OnPacket_NowMatchDeck(packet);
				if(m_NowMatchDeck.m_Deck.IsValid())
				{
					MessageBox.ShowUpTipString("保存成功", true, 0);
				}
			}
			else if (sceneType == ESceneType.Now8Match)
			{
				m_Now8MatchDeck.OnPacket_NowMatchDeck(packet);
				if(m_Now8MatchDeck.m_Deck.IsValid())
				{
					MessageBox.ShowUpTipString("保存成功", true, 0);
				}
			}
		}

		public void OnPacket_ExchangeReserveResult(Packet packet)
		{
			ESceneType sceneType = (ESceneType)packet.ReadUint();
			if (sceneType == ESceneType.NowMatch)
			{
				m_NowMatchDeck.OnPacket_ExchangeReserveResult(packet);
			}
			else if (sceneType == ESceneType.Now8Match)
			{
				m_Now8MatchDeck.OnPacket_ExchangeReserveResult(packet);
			}

			// The exchange window stays open while its m_IsModify is set and closes otherwise; the
			// success tip shows for any scene type.
			ExchangeReserveUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.ExchangeReserve) as ExchangeReserveUI;
			if(ui != null && !ui.m_IsModify)
			{
				UiMgr.GetInstance().CloseUi(EUiTag.ExchangeReserve);
			}
			MessageBox.ShowUpTipString("更换备牌成功", true, 0);
		}

		public void OnPacket_ExchangeReserveReset(Packet packet)
		{
			ESceneType sceneType = (ESceneType)packet.ReadUint();
			if (sceneType == ESceneType.NowMatch)
			{
				m_NowMatchDeck.OnPacket_ExchangeReserveReset(packet);
			}
			else if (sceneType == ESceneType.Now8Match)
			{
				m_Now8MatchDeck.OnPacket_ExchangeReserveReset(packet);
			}
		}

		public void OnPacket_MatchRoomStart(Packet packet)
		{
			LogUtil.Log("OnPacket_MatchRoomStart");
			// The previous room is replaced before parsing, so GetMatchRoomByMatchId stops finding
			// the old match unless it is also in today's match records.
			m_MatchRoom = new MatchRoom ();
			bool isSilentStart = packet.ReadUInt16() == 1;
			m_MatchRoom.ParseStream(packet);

			// In watch mode the room is stored as the screen to return to and the watched game is
			// given up. The early return also skips the deck-assist close at the end.
			if(Scene.Get() != null && Scene.Get().m_IsWatchMode)
			{
				OpenSubUIArg arg = new OpenSubUIArg();
				arg.m_OpenSubTag = EUiTag.MatchRoom;
				arg.m_OptionAndStyle = UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1;
				UiMgr.GetInstance().m_WatchModeBackArg = arg;
				GameScene.Get().OnGiveup();
				MainMonoBehaviour.BeginFlashWindow();
				return;
			}

			if(m_MatchRoom.m_SceneType == ESceneType.Now8Match)
			{
				// 可能战斗没结束就收到新的战斗推送，此时不打开战斗界面
				if(HasStatus(EPlayerStatus.Now8Matching) && !HasStatus(EPlayerStatus.AllFighting))
                {
					if(!isSilentStart)
					{
						// 修复matchroom重复打开問題
						DeckUI deckUi = UiMgr.GetInstance().GetUiByTag(EUiTag.Deck) as DeckUI;
						// The room screen is not opened when the deck screen already holds a
						// Now8Match deck. The window still flashes in either case, as long as the
						// start is not silent.
						if (deckUi == null || deckUi.m_SceneType != ESceneType.Now8Match)				
						{
							MatchRoomUI.OpenUI(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, MatchRoomUI.ESubUIType.MatchRoom, m_MatchRoom.m_MatchId, m_MatchRoom);
						}
						MainMonoBehaviour.BeginFlashWindow();
					}
				}
				else
				{
                    // Without the matching status, only the entry screen is redrawn from the
                    // current status bits.
                    if (m_MatchRoom.m_SceneType == ESceneType.Now8Match)
                    {
                        Now8MatchEntryUI ui = Now8MatchEntryUI.GetInstance();
                        if (ui != null && ui.IsInited())
                        {
                            ui.UpdateUIByStatus(GetLocalPlayer().HasStatus(EPlayerStatus.Now8Queue), GetLocalPlayer().HasStatus(EPlayerStatus.Now8Matching));
                        }
                    }
				}
        
            }
            else if (m_MatchRoom.m_SceneType == ESceneType.NewPlayerLadder)
            {
				if(!isSilentStart)
				{
					MatchRoomUI.OpenUI(UiOpenOptionAndStyle.OPEN_FULL_SCENE_L1, MatchRoomUI.ESubUIType.MatchRoom, m_MatchRoom.m_MatchId, m_MatchRoom);
				}
            }

			// Any open deck-assist dialog for a challenge is closed, on every path except the
			// watch-mode return above.
			GetLocalPlayer().m_DeckAssist.CloseExistMsgBox(EDeckAssistReason.Challenge);
		}

		public void OnPacket_FightResult(Packet packet)
		{
			ushort fightResult = packet.ReadUInt16(); // //  0 平手 1自己胜 2对手胜
			ResultUI.ResultData resultData = null;

			// Experience fields go to the result screen's data if that screen exists, otherwise to
			// the game scene's data, which is created on first use. With neither present, the rest
			// of the packet is left unread.
			ResultUI resultUI = ResultUI.GetInstance();
			if(resultUI != null)
			{
				resultData = resultUI.m_ResultData;
			}
			else if(GameScene.Get() != null)
			{
				if(GameScene.Get().m_ResultData == null)
				{
					GameScene.Get().m_ResultData = new ResultUI.ResultData();
				}
				resultData = GameScene.Get().m_ResultData;
			}
			if(resultData != null)
			{
				resultData.m_AddExp = packet.ReadInt();
				resultData.m_OldLvl = packet.ReadUint();
				resultData.m_OldExp = packet.ReadUint();
				resultData.m_NeedUpExp = packet.ReadUint();
				resultData.m_IsTodayExpMax = packet.ReadUInt16();
				resultData.m_IsTodayWinMoneyMax = packet.ReadUInt16();
				resultData.m_IsTodayWinLingshiMax = packet.ReadUInt16();
				// When the result screen is initialised, its world data is shown and marked as
				// received, and the screen finishes at once if its action is already complete.
				if(resultUI != null && resultUI.IsInited())
				{
					resultUI.ShowWorldData();
					resultUI.m_ResultData.m_HasGetWorldData = true;
					if(resultUI.m_IsActionComplete)
					{
						resultUI.FinishShowUI();
					}
				}
			}

			LogUtil.Log(">>>OnPacket_FightResult : " + fightResult);
		}

		public void OnPacket_UpdateLvl(Packet packet)
		{
			// Experience and the next-level requirement are always replaced, but the level-up
			// handling runs only when the new level is higher. m_Level is written after the
			// comparison; moving that write above it would hide every level-up.
			ushort level = packet.ReadUInt16();
			uint exp = packet.ReadUint();
			uint needUpExp = packet.ReadUint();
			m_Exp = exp;
			m_UpNeedExp = needUpExp;
			if(m_Level < level)
			{
                // Inside a scene the level-up is only flagged on the game scene instead of opening
                // a popup.
                if (Scene.Get() != null)
                {
                    Scene.Get().m_GameScene.m_IsLevelupInScene = true;
                }
                else
                {
                    LevelUpUI.CreateArg createArg =  new LevelUpUI.CreateArg();
                    createArg.m_level = level;
                    UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
                    option.m_CreateArg = createArg;
                    PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.LevelUp, option, null));
                }

				// A failure in the SDK call is caught and ignored, so the new level is still
				// stored below.
				try
				{
					TpSdk.Channel.OnSetPlayerData(this, true);
				}catch(Exception e){

				}
			}
			m_Level = level;
			HallScene ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Hall) as HallScene;
			if(ui != null && ui.IsInited())
			{
				ui.UpdatePlayerInfo();
			}
		}

		public void OnPacket_QueuePlayerInfos(Packet packet)
		{
			// The first field selects the layout. Now8Match carries a queue count and a hide flag;
			// the week ladder scene types from WeekQualifier through WeekMonthend carry a list of
			// names; NewPlayerLadder carries a count and a second integer. Any other id leaves the
			// body unread.
			uint id = packet.ReadUint();
			if(id == (uint)ESceneType.Now8Match)//daily
			{
				Now8MatchEntryUI.s_QueuePlayerNum = packet.ReadInt();
				bool needHide = (packet.ReadInt() == 1);
				Now8MatchEntryUI ui = Now8MatchEntryUI.GetInstance();
				if(ui != null && ui.IsInited())
				{
					ui.UpdateQueuePlayerInfos(needHide);
				}
			}
			else if(id >= (uint)ESceneType.WeekQualifier && id <= (uint)ESceneType.WeekMonthend)//weekladder
			{
				WeekLadderUI.s_QueuePlayerInfos.Clear();
				// The previous list is cleared first; then at most 100 names are read, stopping at
				// the first null or empty one.
				for(int i = 0; i < 100; i++)
				{
					string name = packet.ReadString();
					if(name == null || name == "")break;
					WeekLadderUI.s_QueuePlayerInfos.Add(name);
				}
				WeekLadderUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.WeekLadder) as WeekLadderUI;
				if(ui != null)
				{
				    ui.UpdateQueuePlayerInfos();
				}
			}
			else if(id == (uint)ESceneType.NewPlayerLadder)
			{
				NewPlayerLadderMatchEntryUI.s_QueuePlayerNum = packet.ReadInt();
				int useTime = packet.ReadInt();
			    NewPlayerLadderMatchEntryUI ui = NewPlayerLadderMatchEntryUI.GetInstance();
			    if(ui != null && ui.IsInited())
			    {
			    	ui.UpdateQueuePlayerInfos();
			    }
			}
		}

        public MatchRoom GetMatchRoomByMatchId(uint matchId)
        {
			// Checks the current room first, then today's Now8 match records whose room is loaded,
			// and returns null when neither has the id. The match room handlers below then drop
			// the packet without reading further.
			if(m_MatchRoom != null && m_MatchRoom.m_MatchId == matchId)
			{
				return m_MatchRoom;
			}
			for(int i = 0; i < m_MatchRecord.m_TodayNow8Matchs.Count; i++)
			{
				if(m_MatchRecord.m_TodayNow8Matchs[i].m_MatchId == matchId && m_MatchRecord.m_TodayNow8Matchs[i].m_Match != null)
				{
					return m_MatchRecord.m_TodayNow8Matchs[i].m_Match;
				}
			}

            return null;            
        }

        public void OnPacket_MatchDeckReady(Packet packet)
        {
            uint matchId = packet.ReadUint();
            MatchRoom room = GetMatchRoomByMatchId(matchId);
            if (room != null)
            {
                room.OnPacket_MatchDeckReady(packet);
            }
		}

        public void OnPacket_MatchDeckCancelReady(Packet packet)
        {
            uint matchId = packet.ReadUint();
            MatchRoom room = GetMatchRoomByMatchId(matchId);
            if (room != null)
            {
                room.OnPacket_MatchDeckCancelReady(packet);
            }
        }

        public void OnPacket_MatchRoomDeskData(Packet packet)
        {
            uint matchId = packet.ReadUint();
            MatchRoom room = GetMatchRoomByMatchId(matchId);
            if (room != null)
            {
                room.OnPacket_MatchRoomDeskData(packet);
            }
        }

        public void OnPacket_MatchRoomFinish(Packet packet)
        {
            uint matchId = packet.ReadUint();
            MatchRoom room = GetMatchRoomByMatchId(matchId);
            if (room != null)
            {
                room.OnPacket_MatchRoomFinish(packet);
            }
        }

        public void OnPacket_MatchRoomToNextDesk(Packet packet)
        {
            uint matchId = packet.ReadUint();
            MatchRoom room = GetMatchRoomByMatchId(matchId);
            if (room != null)
            {
                room.OnPacket_MatchRoomToNextDesk(packet);
            }
        }

		/*build 合成
		  break 分解
		*/
		public void OnPacket_BuildCard(Packet packet)
		{
			ushort cardId = packet.ReadUInt16(); //ok
			ushort isBuild8Time = packet.ReadUInt16(); // 8次立绘 是否在这个after执行
			uint lingshi = packet.ReadUint(); // ok
			uint decLingshi = packet.ReadUint();
            int fragmentsCardCount = packet.ReadInt();


			SoundPlayMgr.GetInstance().PlayEffect("SuccessfullyMade");	

			// The Lingshi total is replaced by the server's value and one crafted card is added.
			// When fragmentsCardCount is positive, that many copies of the base card are also
			// removed.
			m_Lingshi = lingshi;
			m_OwnCards.AddCard (cardId, 1);
            if (fragmentsCardCount > 0)
            {
                m_OwnCards.RemoveCard(CardData.GetBaseCardId(cardId), fragmentsCardCount);
            }
            // The extra remaining-count field is read only when the build flag is 1 and the local
            // free count for the card's rarity is still above zero, so that local count has to
            // match the packet's layout. Rarity is 1-based: rarity 1 uses slot 0.
            if (isBuild8Time == 1)
            {
                CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                if (m_OwnCards.m_FreeMakeFlashCount[cardData.GetRarity() - 1] > 0)
                {
                    ushort remainMakeCount = packet.ReadUInt16();
                    m_OwnCards.m_FreeMakeFlashCount[cardData.GetRarity() - 1] = remainMakeCount;
                }
            }
			
			DeckUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
			if(ui != null)
			{
				ui.OnPacket_BuildCardResult(cardId, decLingshi);
			}

			// Each deck that referenced the removed base card is rechecked. m_IsValid still holds
			// the state from before CheckIsValid, so only a deck that was valid and has just
			// become invalid is sent back with SaveNowMatchDeck under NowMatch and redrawn.
			if(fragmentsCardCount > 0)
			{
				for(int i = 0; i < GetLocalPlayer().m_Decks.GetDeckCount(); ++i)
				{
					Deck deck = GetLocalPlayer().m_Decks.GetDeckByIndex(i);
					if(deck.RemoveMissingCardByCardId(CardData.GetBaseCardId(cardId)))
					{
						if(deck.m_IsValid)
						{
							deck.CheckIsValid();
							if(!deck.IsValid())
							{
								ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
								Packet packet2 = connection.BeginWritePacket((int)EDeckPacket.SaveNowMatchDeck);
								packet2.Write(deck.m_DeckIndex);
								packet2.Write((ushort)ESceneType.NowMatch);
								connection.EndPacket();
								if(ui != null)
								{
									ui.OnDeckUpdate(deck);
								}
							}
						}
					}
				}
			}


			LogUtil.Log("OnPacket_BuildCard addCardId=" + cardId + " decLingshi=" + decLingshi);
		}

		public void OnPacket_BreakCard(Packet packet)
		{
			ushort cardId = packet.ReadUInt16(); //
			ushort unuseId = packet.ReadUInt16();
            uint lingshi = packet.ReadUint();
			uint addLingshi = packet.ReadUint();


			m_Lingshi = lingshi;

			SoundPlayMgr.GetInstance().PlayEffect("Resolve");

			// One copy is removed, then the decks are rechecked as in OnPacket_BuildCard, using
			// the base id of the broken card.
			m_OwnCards.RemoveCard(cardId, 1);

			DeckUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
			if(ui != null)
			{
				ui.OnPacket_BreakCardResult(cardId, addLingshi);
			}

			for(int i = 0; i < GetLocalPlayer().m_Decks.GetDeckCount(); ++i)
			{
				Deck deck = GetLocalPlayer().m_Decks.GetDeckByIndex(i);
				if(deck.RemoveMissingCardByCardId(CardData.GetBaseCardId(cardId)))
				{
					if(deck.m_IsValid)
					{
						deck.CheckIsValid();
						if(!deck.IsValid())
						{
							ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
							Packet packet2 = connection.BeginWritePacket((int)EDeckPacket.SaveNowMatchDeck);
							packet2.Write(deck.m_DeckIndex);
							packet2.Write((ushort)ESceneType.NowMatch);
							connection.EndPacket();
							if(ui != null)
							{
								ui.OnDeckUpdate(deck);
							}
						}
					}
				}
			}

			LogUtil.Log("OnPacket_BreakCard removeCardId=" + cardId + " addLingshi=" + addLingshi + " lingshi=" + lingshi);
		}

		public void OnPacket_BatchBreakCard(Packet packet)
		{
			uint lingshi = packet.ReadUint();
			uint addLingshi = packet.ReadUint();

			m_Lingshi = lingshi;

			// One list per owned-card type, from 0 up to but not including Count, each prefixed by
			// its entry count.
			for(int i = 0; i < (int)EOwnCardType.Count; ++i)
			{
				ushort num = packet.ReadUInt16();
				for(int j = 0; j < num; ++j)	
				{
					ushort cardId = packet.ReadUInt16();
					ushort count = packet.ReadUInt16();
					m_OwnCards.RemoveCard(cardId, count);
				}
			}

			DeckUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
			if(ui != null)
			{
				ui.OnPacket_BatchBreakCardResult(addLingshi);
			}

			LogUtil.Log("OnPacket_BatchBreakCard addLingshi=" + addLingshi + " lingshi=" + lingshi);
		}

		public void OnPacket_BatchBuildCard(Packet packet)
		{
			uint lingshi = packet.ReadUint();
			uint decLingshi = packet.ReadUint();

			m_Lingshi = lingshi;

			{
				ushort num = packet.ReadUInt16();
				for(ushort i = 0; i < num; ++i)	
				{
					// C# evaluates arguments left to right, so the first ushort read is the card
					// id and the second the count to add.
					m_OwnCards.AddCard(packet.ReadUInt16(), packet.ReadUInt16());
				}
			}

			DeckUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Deck) as DeckUI;
			if(ui != null)
			{
				ui.OnPacket_BatchBuildCardResult(decLingshi);
			}
		}

		public void SendStoodStatus(ushort isStood)
		{
			// Sets the Stooding bit when isStood is 1 and clears it for any other value, then
			// sends isStood unchanged, so the local mask changes without waiting for the server.
			if(isStood == 1)
			{
				m_PlayerStatus = m_PlayerStatus | EPlayerStatus.Stooding;
			}
			else
			{
				m_PlayerStatus = m_PlayerStatus & ~EPlayerStatus.Stooding;
			}

			ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
			connection.BeginWritePacket((int)ESocialPacket.C2W_PlayerStatusUpdate).Write(isStood);
			connection.EndPacket();
		}

		public void OnPacket_SeasonLadderLevelReward(Packet packet)
		{
			ushort ladderLvl = packet.ReadUInt16();
			UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
        	CommonRewardUI.CreateArg createArg = new CommonRewardUI.CreateArg();

			// Cards arrive as id and count pairs, and each copy is added one at a time to both the
			// reward display and the owned cards. Items arrive as an id and a 32-bit count and are
			// only displayed, with the id passed for both of AddItem's first two arguments.
			ushort cardTypeCount = packet.ReadUInt16();
			for(ushort i = 0; i < cardTypeCount; ++i)
			{
				ushort cardId = packet.ReadUInt16();
				ushort num = packet.ReadUInt16();
				for(ushort cardi = 0; cardi < num; ++cardi)
				{
					createArg.AddCard(cardId, false);
					m_OwnCards.AddCard(cardId);
				}
			}

			ushort itemTypeCount = packet.ReadUInt16();
			for(ushort i = 0; i < itemTypeCount; ++i)
			{
				ushort itemId = packet.ReadUInt16();
				uint num = packet.ReadUint();
				createArg.AddItem(itemId, itemId, num);
			}

			option.m_CreateArg = createArg;
			PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.CommonRewardUI, option, null));
		}

		public void OnPacket_UpdatePlayerFlag(Packet packet)
		{
			uint newFlag = packet.ReadUint();
			ushort addOrRemoveFlag = packet.ReadUInt16();
			uint changeFlag = packet.ReadUint();
			// The whole flag set is replaced; the add-or-remove field is only read past.
			m_Flag = newFlag;

			SettingUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Setting) as SettingUI;
			if(ui != null)
			{
				ui.UpdateUI_AccountSafe();
			}

			m_Teacher.UpdateUi ();
            
            // When the changed bits are exactly 262144 and that bit is now set, the hall's
            // NewPlayerLadderMatch entry is hidden; nothing here shows it again.
            if (changeFlag == 262144u && HasFlag(262144u))
            {
                HallScene hall = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Hall) as HallScene;
                if (hall != null)
                {
                    hall.GetObject().transform.FindChild("MainUiCanvas/NewPlayerLadderMatch").gameObject.SetActive(false);
                }
            }
		}

		public void OnPacket_GuestToReg(Packet packet)
		{
			uint ret = packet.ReadUint();
			string acc = packet.ReadString();
			string pwd = packet.ReadString();

			// A result of 1 is success: the new account name and password replace the login info
			// and are saved through LoginConnection. Any other result is shown with the localized
			// string "EUserErrorType_" plus the code, for example "EUserErrorType_3" for 3.
			if(ret == 1)
			{
				LoginConnection.GetInstance().m_AccInfor.m_AccountName = acc;
				LoginConnection.GetInstance().m_AccInfor.m_AccountPwd = pwd;
				LoginConnection.SaveAccout(acc, pwd);
				SettingUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Setting) as SettingUI;
				if(ui != null)
				{
					ui.UpdateUI_AccountSafe();
				}

				MessageBox.ShowNormalTip("绑定成功", Util.GetString("GuestToRegOK", acc), "__MessageBoxNormalTip__");
			}
			else
			{
				MessageBox.ShowNormalTip(Util.GetString("Prompt"), "升级正式账号失败:" + Util.GetString("EUserErrorType_" + ret), "__MessageBoxNormalTip__");
			}
		}

		public void OnPacket_AccountInfo(Packet packet)
		{
			m_MobileNo = packet.ReadString ();
			SettingUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Setting) as SettingUI;
			if(ui != null)
			{
				ui.UpdateUI_AccountSafe();
			}
		}

		public void OnPacket_BindMobile(Packet packet)
		{
			uint ret = packet.ReadUint();
			string mobileNo = packet.ReadString ();
            
			// Same result convention as OnPacket_GuestToReg; the stored number changes only on
			// success.
			if(ret == 1)
			{
				m_MobileNo = mobileNo;
				SettingUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Setting) as SettingUI;
				if(ui != null)
				{
					ui.UpdateUI_AccountSafe();
				}

				MessageBox.ShowNormalTip("绑定成功", Util.GetString("BindMobileOK", mobileNo), "__MessageBoxNormalTip__");
			}
			else
			{
				MessageBox.ShowNormalTip(Util.GetString("Prompt"), "绑定手机失败:" + Util.GetString("EUserErrorType_" + ret), "__MessageBoxNormalTip__");
			}
		}

		public void OnPacket_UnbindMobile(Packet packet)
		{
			uint ret = packet.ReadUint();
            
			// On success the number is cleared and no tip is shown; a failure shows the localized
			// error string.
			if(ret == 1)
			{
				m_MobileNo = "";
				SettingUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Setting) as SettingUI;
				if(ui != null)
				{
					ui.UpdateUI_AccountSafe();
				}
			}
			else
			{
				MessageBox.ShowNormalTip(Util.GetString("Prompt"), "解绑手机失败:" + Util.GetString("EUserErrorType_" + ret), "__MessageBoxNormalTip__");
			}
		}

		public void OnPacket_AddCardPieces(Packet packet)
		{
			ushort cardId = packet.ReadUInt16();
			ushort num = packet.ReadUInt16();
			m_OwnCards.AddCardPieces(cardId, num);
		}

		public void OnPacket_DelCardPieces(Packet packet)
		{
			ushort cardId = packet.ReadUInt16();
			ushort num = packet.ReadUInt16();
			m_OwnCards.RemoveCardPieces(cardId, num);
		}

		public void OnPacket_AddCardBack(Packet packet)
		{
			ushort cardBackId = packet.ReadUInt16();
			m_OwnCards.AddCardBcak(cardBackId);
		}

		public void OnPacket_ChangeCardBack(Packet packet)
		{
			ushort cardBackId = packet.ReadUInt16();
			// The id is stored before SetDefualtCardBack runs, so the refresh picks up the new
			// back.
			m_OwnCards.m_UseCardBackId = cardBackId;
			CardRenderCreator.SetDefualtCardBack();
			PlayerInfoUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
			if(ui != null && ui.IsInited())
			{
				ui.UpdateCardBack();
			}
			MessageBox.ShowUpTipString(Util.GetString("CardBackChangeOK"), true, 0);
		}

		public void SendNewPlayerAction(uint action, int arg1 = 0, int arg2 = 0)
		{
			// An action of 0 sends nothing.
			if(action > 0)
			{
				ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
				Packet packet = connection.BeginWritePacket((int)EDataSyncPacket.NewPlayerActionLog);
				packet.Write(action);
				packet.Write(arg1);
				packet.Write(arg2);
				connection.EndPacket();
			}
		}

		public void SendNewCardList(List<ushort> cards)
		{
			ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
			// Returns without sending when there is no connection. The count is written as a
			// 32-bit int, then each id as a ushort.
			if(connection == null)return;
			Packet packet = connection.BeginWritePacket((int)EItemPacket.C2W_NewCardList);
			int count = cards.Count;
			packet.Write(count);
			foreach(ushort cardId in cards)
			{
				packet.Write(cardId);
			}
			connection.EndPacket();
		}

		public void OnPacket_OnceBuyItem(Packet packet)
		{
			// The list is replaced in full rather than merged, and relies on the constructor
			// having created it.
			m_OnceBuyList.Clear();
			ushort count = packet.ReadUInt16();
			for(ushort i = 0; i < count; ++i)
			{
				ushort id = packet.ReadUInt16();
				m_OnceBuyList.Add(id);
			}
		}

		public bool HasValidMonthCard()
		{
			// Requires the end date to be strictly later than today's date integer, so an end date
			// equal to today returns false.
			return m_Quest.m_MonthCardEndDate > Util.GetDateIntNow();
		}

		public bool HasValidMonthCard2()
		{
			return m_Quest.m_MonthCard2EndDate > Util.GetDateIntNow();
		}

		private void OnPacket_NewPlayerMatchChangeDeck(Packet packet)
		{
			// Stores the signed deck index exactly as sent.
			m_Decks.m_DefaultNewPlayerLadderDeckIndex = packet.ReadInt16();
		}

		public void OnPacket_AchievementInfo(Packet packet)
		{
			List<PlayerAchievementData> list = new List<PlayerAchievementData>();
			List<ushort> list1 = new List<ushort>();
			// Entries are pairs of a type and a 32-bit value. The extra ushort list is read only
			// when the id is this player's own, because only then does it follow the entries.
			ulong playerId = packet.ReadUint64();
			uint achievementPoint = packet.ReadUint();
			ushort listCount = packet.ReadUInt16();
			for(ushort i = 0; i<listCount; i++)
			{
				PlayerAchievementData achData = new PlayerAchievementData();
				achData.m_Type = (EAchievementType)packet.ReadUInt16();
				achData.m_CurVal = packet.ReadUint();
				list.Add(achData);
			}
			if(m_EntityId == playerId)
			{
				//list1 get Ushort
				listCount = packet.ReadUInt16();
				for(ushort i = 0; i<listCount; i++)
				{
					list1.Add(packet.ReadUInt16());
				}
			}
			// Own data goes to the already open PlayerInfo screen if it is initialised. Another
			// player's data instead opens that screen with a creation argument holding their list
			// and point total.
			if(m_EntityId == playerId)
			{
				PlayerInfoUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
				if (ui != null && ui.IsInited())
				{
					ui.m_IsOtherPlyerAch = false;
					ui.ShowAchievement(list, list1);
				}
			}
			else
			{
				AchCreateArg option = new AchCreateArg();
				option.m_AchievementDataList = list;
				option.m_AchievementPoint = achievementPoint;
				UiOpenOptionAndStyle page = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN, option);
				UiMgr.GetInstance().OpenUi(EUiTag.PlayerInfo,page);
			}
		}

		public void OnPacket_AchievementComplete(Packet packet)
		{
			ushort type = (ushort)packet.ReadUInt16();
			uint cash = packet.ReadUint();
			// An unknown achievement type shows no tip.
			AchievementData achData = AchievementDataMgr.GetInstance().GetAchievementData((EAchievementType)type);
			if(achData != null)
			{
				MessageBox.ShowAchievementTip(achData, cash);
			}
		}

		public void OnPacket_AchGetPointReward(Packet packet)
		{
			ushort level = packet.ReadUInt16();
			// The level is kept only while the PlayerInfo screen is initialised; otherwise it is
			// dropped.
			PlayerInfoUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.PlayerInfo) as PlayerInfoUI;
			if (ui != null && ui.IsInited())
			{
				ui.m_GetAchPointRewardList.Add(level);
			}
		}

		public void OnPacket_BuyCompleteDeck(Packet packet)
		{
			//花费
			packet.ReadUInt16();

			//制作卡片
			ushort typeCount = packet.ReadUInt16();
			// Each listed card id adds one copy to the local player's owned cards.
			for(ushort i = 0; i < typeCount; ++i)
			{
				ushort cardId = packet.ReadUInt16();
				m_LocalPlayer.m_OwnCards.AddCard(cardId, 1);
			}
			MessageBox.ShowNormalTip(Util.GetString("BuyCompleteDeckName"), Util.GetString("BuyCompleteDeckTxt"), "__MessageBoxNormalTip__");
			UiMgr.GetInstance().CloseUi(EUiTag.LuaUi2);
		}

		public bool HasCompleteDeck(Deck deck)
		{
			// For each main card, the deck's required count is compared with owned copies of all
			// types, and the first shortfall returns false. A deck needing 2 of a card with 1
			// owned fails; a deck with no main cards returns true.
			foreach(ushort cardId in deck.m_MainCards.Keys)
			{
				ushort cardCount = deck.GetCardCountByCardId(cardId);
				int ownCount = GetLocalPlayer().m_OwnCards.GetCardCount(cardId, EOwnCardType.All);
				if(cardCount > ownCount)return false;
			}

			return true;
		}

		public void OnPacket_BuyNewPlayerBag(Packet packet)
		{
			ushort typeCount = packet.ReadUInt16();


			// The shop chest transform is passed only when the shop screen is initialised,
			// otherwise null; the type count becomes the opening screen's count.
			Transform trans = null;
			ShopUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.Shop) as ShopUI;
			if (ui != null && ui.IsInited())
			{
				trans = ui.GetObject().transform.FindChild("Panel_xinshoubao/Bg_baoxiang");
			}

			BaoxiangOpening.CreateArg arg = new BaoxiangOpening.CreateArg();
			arg.m_Count = typeCount;
			arg.m_BaoxiangAvtor = trans;
			UiOpenOptionAndStyle option = UiOpenOptionAndStyle.CreateStyleWithArg(UiOpenOptionAndStyle.OPEN_POPUP_SCENE,arg);
			UiMgr.GetInstance().OpenUi(EUiTag.BaoxiangOpening,option);
		}

		public void OnPacket_Award_GetFlag(Packet packet)
		{
			m_AwdFlag = packet.ReadInt64();
			UnityEngine.Debug.Log ("OnPacket_Award_GetFlag : " + m_AwdFlag);
		}

		public bool HasGetShareAward()
		{
			// Tests bit 0 only: m_AwdFlag 5 gives true, 4 gives false.
			return (1 & m_AwdFlag) != 0;
		}

		public void OnPacket_LongzhuShopIndex(Packet packet)
		{
			uint weekIndex = packet.ReadUint();

			// Stores the week index sent by the server.
			if(m_shopWeekId != weekIndex)
			{
				m_shopWeekId = weekIndex;
			}
		}

		public bool HasGetedAllLingshiGift()
		{
			// Counts entries whose id lies in 3005 to 3007 inclusive and returns true at three or
			// more. Each matching entry counts, so [3005, 3006, 3007] gives true and [3005, 3006]
			// gives false.
			int lingshiGiftCount = 0; 
			foreach(ushort ware in m_OnceBuyList)
			{
				if(ware >= 3005 && ware <= 3007)
				{
					lingshiGiftCount++;
				}
			}
			if(lingshiGiftCount>=3)
			{
				return true;
			}
			return false;
		}

	} // end of Player
}
