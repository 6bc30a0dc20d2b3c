/*
 * Holds game-wide configuration. Const maps a ban/pick mode to deck counts, and EPlayerStatus
 * defines 64-bit status flags with combined masks. ValueConfigs is a lazily created singleton that
 * parses one XML text into tuning values and reward lists. ValueConfigs.Init walks the root's
 * child elements by name and overwrites field defaults for each section it recognises; sections
 * missing from the XML keep their initializer values. GetNowMatchRewardByWinCount and
 * GetSeasonLadderReward read the arrays and maps that Init fills, so Init has to run first.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;

namespace GameDll
{
    /// <summary>
    /// Answers how many decks are submitted, banned and picked for a given ban/pick mode.
    /// </summary>
    public class Const
    {
        /// <summary>
        /// Submit3Ban1Pick1 gives 3 and Submit4Ban1Pick1 gives 4. Every other mode gives 1.
        /// </summary>
        public static int GetSubmitDeckCount(EBanPickType banPickType)
        {
            if (banPickType == EBanPickType.Submit3Ban1Pick1)
            {
                return 3;
            }
            else if (banPickType == EBanPickType.Submit4Ban1Pick1)
            {
                return 4;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Both Submit modes ban 1 deck; any other mode bans none.
        /// </summary>
        public static int GetBanDeckCount(EBanPickType banPickType)
        {
            if (banPickType == EBanPickType.Submit3Ban1Pick1)
            {
                return 1;
            }
            else if (banPickType == EBanPickType.Submit4Ban1Pick1)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        /// <summary>
        /// Both branches return 1, so the result is 1 for every mode.
        /// </summary>
        public static int GetPickDeckCount(EBanPickType banPickType)
        {
            if (banPickType == EBanPickType.Submit3Ban1Pick1)
            {
                return 1;
            }
            else
            {
                return 1;
            }
        }
    }
    /// <summary>
    /// 玩家状态
    /// </summary>
    public class EPlayerStatus
    {
        /// <summary>
        /// Each value is a distinct power of two, so several states can be held at once in one
        /// ulong. Test a state with (status &amp; Flag) != 0.
        /// </summary>
        public static UInt64 None = 0;                         // 无任何状态
        public static UInt64 LoadingMap = 1;                   // 进入、加载地图
        public static UInt64 Fighting = 2;                     // 战斗中
        public static UInt64 InviteFighting = 4;               // 邀请中(被邀请中)
        public static UInt64 Watching = 8;                     // 围观中
        public static UInt64 WelcomeFighting = 16;             // 接待真人
        public static UInt64 WuXingFighting = 32;              // 五行修练
        public static UInt64 PengLaiFighting = 64;             // 蓬莱修练
        public static UInt64 TianGongFighting = 128;           // 天宫修练
        public static UInt64 ShuiJinFighting = 256;            // 水晶修练
        public static UInt64 UnFinishFighting = 512;           // 断线重连
        public static UInt64 YuxuFighting = 1024;              // 御虚修练
        public static UInt64 LadderFighting = 4096;            //天梯对战中
        public static UInt64 NowFighting = 8192;               //realtime对战中
        public static UInt64 Now8Fighting = 16384;             //now8对战中
        public static UInt64 Now8Matching = 32768;             //now8匹配中
        public static UInt64 WeekLadderFighting = 65536;       // 周天梯战斗中
        public static UInt64 WeekLadderMatching = 131072;      // 周天梯匹配中
        public static UInt64 LadderPracticeFighting = 262144;  //天梯练习对战中
        public static UInt64 NowPracticeFighting = 524288;     //realtime练习对战中
        /// <summary>
        /// The four queue states mark waiting before real matching begins. They are separate bits
        /// from the matching and fighting states.
        /// </summary>
        public static UInt64 LadderQueue = 16777216;           //天梯排队中（不直接在匹配状态，需要扣金币）
        public static UInt64 NowQueue = 33554432;              //Now排队中（不直接在匹配状态，需要扣金币）
        public static UInt64 Now8Queue = 67108864;             //Now8排队中（不直接在匹配状态，需要扣金币）
        public static UInt64 LadderQueueNoRank = 134217728;    // 30天原创天梯排队中（不直接在匹配状态，需要扣金币）
        public static UInt64 NewPlayerLadderQueue = 268435456; //萌新赛排队中
        public static UInt64 Disconnect = 536870912;           //断线中
        public static UInt64 Stooding = 1073741824;            //代聊中
        public static UInt64 NewPlayerLadderMatching = 2147483648; // 萌新天梯匹配中
        /// <summary>
        /// 4294967296 is 2^32 and does not fit in 32 bits, which is why these fields and
        /// PlayerInfo.m_PlayerStatus are 64-bit.
        /// </summary>
        public static UInt64 NewPlayerLadderFighting = 4294967296; // 萌新天梯战斗中

        /// <summary>
        /// Static field initializers run in textual order, so these masks must stay below the flags
        /// they combine; moved above them, they would combine zeros. AllPiPei covers LadderQueue,
        /// NowQueue, Now8Queue and NewPlayerLadderQueue but not LadderQueueNoRank.
        /// </summary>
        public static UInt64 AllPiPei = LadderQueue | NowQueue | Now8Queue | NewPlayerLadderQueue;
        /// <summary>
        /// Combines the fighting-type flags. Loading, watching, matching, queue, disconnect and the
        /// remaining flags are not included.
        /// </summary>
        public static UInt64 AllFighting = Fighting | InviteFighting | WelcomeFighting | WuXingFighting |
                                           ShuiJinFighting | TianGongFighting | PengLaiFighting | UnFinishFighting |
                                           YuxuFighting | LadderFighting | NowFighting | Now8Fighting |
                                           WeekLadderFighting | LadderPracticeFighting | NowPracticeFighting | NewPlayerLadderFighting;
    }

    /// <summary>
    /// Defaults of 1 initial and 20 maximum decks apply until a Decks element overwrites them.
    /// </summary>
    public class DecksConfig
    {
        public int m_InitCount = 1;
        public int m_MaxCount = 20;
        /// <summary>
        /// Stays null until a Decks element is parsed. It is then sized to MaxCount and indexed by
        /// deck number minus one.
        /// </summary>
        public int[] m_UnlockFees;
    }
    public class SeasonLadderReward
    {
        /// <summary>
        /// Holds 11 lists, one per ladder level 0 through 10, matching the Ladder0 to Ladder10
        /// elements Init reads.
        /// </summary>
        public List<MultiItemData>[] m_SeasonLadderLevelRewards = new List<MultiItemData>[11];
        public SeasonLadderReward()
        {
            // Every slot gets an empty list up front, so Init can call Add on any level without a
            // null check.
            for (int i = 0; i < m_SeasonLadderLevelRewards.Length; i++)
            {
                m_SeasonLadderLevelRewards[i] = new List<MultiItemData>();
            }
        }

    }

    /// <summary>
    /// 自定义的参数配置
    /// </summary>
    public class ValueConfigs
    {
        /// <summary>
        /// Created on the first GetInstance call.
        /// </summary>
        private static ValueConfigs instance;

        public uint m_LadderRewardCount;//天梯多少胜才给奖励
        public uint m_LadderPreWin;     //天梯多少注视才给奖励
        public uint m_WatchRewardTime;  //注视多久才给奖励
        public uint m_DayWatchRewardCount;   //一天注视给奖励多少局
        public int m_WeekLadderMatchEntryFee;      //周天梯报名费
        public int m_WeekLadderMatchStartTime = 2100;     //周天梯开启时间
        /// <summary>
        /// Indexed as [Set number minus one, 0 for plain or 1 for Flash, attribute slot], where the
        /// attribute slots are Xi, Fan, Di, Tian, Ji as 0 to 4. For example, the Di attribute of
        /// Set3Flash lands in [2,1,2]. Entries without a matching attribute stay 0.
        /// </summary>
        public int[,,] m_BuildLingshis = new int[4,2,5];//每种建筑每种牌组建筑需要操作灵石
        public int[,,] m_BreakLingshis = new int[4,2,5];//每种拆牌操作需要的灵石
        /// <summary>
        /// Indexed as [Set number minus one, attribute slot], with the same Xi to Ji slot order as
        /// m_BuildLingshis but no Flash dimension.
        /// </summary>
        public int[,] m_HechengFlash = new int[4, 5]; //每种闪蓝操作需要的灵石
        public int m_HechengFlashXiyouExtraLingshi = 10000;  //闪蓝额外赠送的灵石
        public int m_HechengFlashJinianExtraLingshi = 10000;  //闪蓝额外赠送的灵石
        public uint m_RSCount;          //免费刷新次数
        public uint m_RSMoney;          //超出免费刷新次数刷新需要消耗的元宝数量

        public uint m_CMBaseMoney;      //首次更名需要的元宝数量
        public uint m_CMMaxMoney;       //最大需要的更名元宝数量
        public uint m_CMPreMoney;       //每次更名增加的元宝数量
        public uint m_CMCD;             //更名冷却时间
        public int m_NowMatchMaxLoseCount = 3; //now匹配最大失败次数
        public int m_NowMatchMaxWinCount = 6;  //now匹配最大胜利次数
        public int m_NowMatchEntryFee;     //now匹配报名费
        public int m_NowMatchBeginTime = 800;    //now匹配开始时间
        public int m_NowMatchEndTime = 2400;      //now匹配结束时间
        /// <summary>
        /// Stays null until a NowMatchRewards element is parsed. It is then sized MaxWinCount + 1
        /// and indexed by win count.
        /// </summary>
        public List<MultiItemData>[] m_NowMatchRewards;    //now匹配奖励
        public int m_Now8MatchEntryFee;     //now匹配报名费
        public int m_Now8MatchBeginTime = 1000;    //now匹配开始时间
        public int m_Now8MatchEndTime = 2300;      //now匹配结束时间
        /// <summary>
        /// Holds four lists, for Round0 to Round3. The slots stay null unless a Now8Match element
        /// is parsed.
        /// </summary>
        public List<MultiItemData>[] m_Now8MatchAward = new List<MultiItemData>[4];         //now8匹配奖励（胜4为冠军）

        public DecksConfig m_DecksConfig = new DecksConfig();

        public ushort m_YuxuMaxCount;       //御虚最大数量
        public List<ushort> m_YuxuBuyMoney = new List<ushort>();   //御虚每次刷新需要的元宝数量
        /// <summary>
        /// The keys and values are boxed UInt16 values, so a lookup must pass a UInt16; a boxed int
        /// with the same number does not match.
        /// </summary>
        public Hashtable m_YuxuCardLimitMap = new Hashtable();      //御虚不出现的卡牌
        
        public int m_NewPlayerMatchEntryFee = 300;     //萌新赛报名费
        public int m_NewPlayerMatchChampionCount = 5;      //萌新赛打几次就可以冠军了
        public int m_NewPlayerMatchLadderLvlLimit = 7;     //达到这个天梯等级就不能参加萌新赛了
        public List<int> m_NewPlayerLadderStartTimes = new List<int>();  //萌新天梯开启时间配置
        
        /// <summary>
        /// The keys are the boxed int Date attributes, and GetSeasonLadderReward looks them up with
        /// an int of the same form.
        /// </summary>
        public Hashtable m_SeasonLadderRewardMap = new Hashtable(); //赛季天梯奖励
        public List<AchievementPointRewardData> m_AchievementPointRewardData = new List<AchievementPointRewardData>();

        public List<MultiItemData> m_FirstWinTrainingRewardList = new List<MultiItemData>();   //练习天梯首胜奖励
        public List<MultiItemData> m_Ladder20WinRewardList = new List<MultiItemData>();   //天梯超过20场胜率大于70%后奖励。
        public List<MultiItemData> m_WatchRewardList = new List<MultiItemData>();   //注视奖励。

        public ushort m_TeacherLadderLvl = 6;               //想成为老师需要的最低天梯等级
        public ushort m_GraduatedWinCount = 100;              //学生胜利多少场才算毕业
        public ushort m_GraduatedLadderLvl = 6;              //学生天梯等级达到多少算毕业
        public ushort m_StudentsLimited = 10;                //老师收的最大学生数
        public ushort m_TotalStudentsLimit = 110;               //老师所有的学生数量包括已出师的
        public ushort m_StudentPromoteDays = 2;             //学生上线多少天内可以有属性提升

        /// <summary>
        /// Lazily creates the shared instance. Every call after the first returns the same object.
        /// </summary>
        public static ValueConfigs GetInstance()
        {
            if (instance == null)
            {
                instance = new ValueConfigs();
            }

            return instance;
        }

        /// <summary>
        /// Walks the root's child elements and dispatches on each element's name. Unrecognised
        /// names are ignored, and only the sections present overwrite their fields. Any exception
        /// is logged and turns into a false result. Fields set before the failing section keep
        /// their new values, so a false return can leave a partly updated configuration. Reward
        /// lists, the season map and the Yuxu collections are appended to rather than replaced,
        /// while the new-player start times are cleared first.
        /// </summary>
        public bool Init(string text)
        {
            try
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(text);

                foreach (System.Xml.XmlNode node in xmlDoc.DocumentElement.ChildNodes)
                {
                    // Skips comments and text nodes, because the branches below cast node to
                    // XmlElement.
                    if (!(node is System.Xml.XmlElement)) continue;

                    if (node.Name == "Build")
                    {
                        // Set1 to Set4 map to first index 0 to 3. The inner loop reads the plain
                        // SetN element first, then SetNFlash. A missing child element is skipped,
                        // leaving its row as it was.
                        for (int i = 1; i <= 4; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                System.Xml.XmlElement elem = (System.Xml.XmlElement)node.SelectSingleNode(
                                    j == 0 ? "Set"+i : "Set" + i + "Flash");
                                if (elem != null)
                                {
                                    // Each attribute is optional. When it is absent, the earlier
                                    // value (0 by default) is kept.
                                    if(elem.HasAttribute("Xi"))           m_BuildLingshis[i - 1, j, 0] = int.Parse(elem.GetAttribute("Xi"));
                                    if (elem.HasAttribute("Fan"))         m_BuildLingshis[i - 1, j, 1] = int.Parse(elem.GetAttribute("Fan"));
                                    if (elem.HasAttribute("Di"))          m_BuildLingshis[i - 1, j, 2] = int.Parse(elem.GetAttribute("Di"));
                                    if (elem.HasAttribute("Tian"))        m_BuildLingshis[i - 1, j, 3] = int.Parse(elem.GetAttribute("Tian"));
                                    if (elem.HasAttribute("Ji"))          m_BuildLingshis[i - 1, j, 4] = int.Parse(elem.GetAttribute("Ji"));
                                }
                            }
                        }
                    }
                    else if (node.Name == "HechengFlash")
                    {
                        // These two attributes are required. When one is absent, GetAttribute
                        // yields an empty string, int.Parse throws, and Init returns false.
                        m_HechengFlashXiyouExtraLingshi = int.Parse(((System.Xml.XmlElement)node).GetAttribute("XiLingshi"));
                        m_HechengFlashJinianExtraLingshi = int.Parse(((System.Xml.XmlElement)node).GetAttribute("JiLingshi"));

                        for (int i = 1; i <= 4; i++)
                        {
                            System.Xml.XmlElement elem = (System.Xml.XmlElement)node.SelectSingleNode("Set" + i);
                            if (elem != null)
                            {
                                if(elem.HasAttribute("Xi"))             m_HechengFlash[i - 1, 0] = int.Parse(elem.GetAttribute("Xi"));
                                if (elem.HasAttribute("Fan"))           m_HechengFlash[i - 1, 1] = int.Parse(elem.GetAttribute("Fan"));
                                if (elem.HasAttribute("Di"))            m_HechengFlash[i - 1, 2] = int.Parse(elem.GetAttribute("Di"));
                                if (elem.HasAttribute("Tian"))          m_HechengFlash[i - 1, 3] = int.Parse(elem.GetAttribute("Tian"));
                                if (elem.HasAttribute("Ji"))            m_HechengFlash[i - 1, 4] = int.Parse(elem.GetAttribute("Ji"));
                            }
                        }
                    }
                    else if (node.Name == "Break")
                    {
                        for (int i = 1; i <= 4; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                System.Xml.XmlElement elem = (System.Xml.XmlElement)node.SelectSingleNode(
                                    j == 0 ? "Set" + i : "Set" + i + "Flash");
                                if (elem != null)
                                {
                                    if(elem.HasAttribute("Xi")) m_BreakLingshis[i - 1, j, 0] = int.Parse(elem.GetAttribute("Xi"));
                                    if (elem.HasAttribute("Fan")) m_BreakLingshis[i - 1, j, 1] = int.Parse(elem.GetAttribute("Fan"));
                                    if (elem.HasAttribute("Di")) m_BreakLingshis[i - 1, j, 2] = int.Parse(elem.GetAttribute("Di"));
                                    if (elem.HasAttribute("Tian")) m_BreakLingshis[i - 1, j, 3] = int.Parse(elem.GetAttribute("Tian"));
                                    if (elem.HasAttribute("Ji")) m_BreakLingshis[i - 1, j, 4] = int.Parse(elem.GetAttribute("Ji"));
                                }
                            }
                        }
                    }
                    else if (node.Name == "SeasonLadderLevelRewards")
                    {
                        // Date becomes the map key. A Date already in the map makes Hashtable.Add
                        // throw, and the whole Init fails.
                        int date = int.Parse(((System.Xml.XmlElement)node).GetAttribute("Date"));

                        SeasonLadderReward seasonLadderReward = new SeasonLadderReward();
                        for (int ladderLevel = 0; ladderLevel <= 10; ladderLevel++)
                        {
                            // Ladder0 ~ Ladder10 与天梯等级一一对应
                            System.Xml.XmlElement ladderLevelRewardNode = (System.Xml.XmlElement)node.SelectSingleNode("Ladder" + ladderLevel);

                            // All eleven Ladder0 to Ladder10 children must exist. A missing one
                            // leaves ladderLevelRewardNode null, and reading its ChildNodes
                            // throws.
                            foreach (System.Xml.XmlNode elementNode in ladderLevelRewardNode.ChildNodes)
                            {
                                System.Xml.XmlElement element = elementNode as System.Xml.XmlElement;
                                if (element != null)
                                {
                                    MultiItemData multiItem = new MultiItemData();
                                    multiItem.LoadFromXml(element);

                                    seasonLadderReward.m_SeasonLadderLevelRewards[ladderLevel].Add(multiItem);
                                }
                            }
                        }

                        m_SeasonLadderRewardMap.Add(date, seasonLadderReward);
                    }
                    else if (node.Name == "NowMatchRewards")
                    {
                        m_NowMatchMaxLoseCount = int.Parse(((System.Xml.XmlElement)node).GetAttribute("MaxLoseCount"));
                        m_NowMatchMaxWinCount = int.Parse(((System.Xml.XmlElement)node).GetAttribute("MaxWinCount"));
                        m_NowMatchEntryFee = int.Parse(((System.Xml.XmlElement)node).GetAttribute("EntryFee"));
                        m_NowMatchBeginTime = int.Parse(((System.Xml.XmlElement)node).GetAttribute("BeginTime"));
                        m_NowMatchEndTime = int.Parse(((System.Xml.XmlElement)node).GetAttribute("EndTime"));
                        // Sized so every win count from 0 to MaxWinCount has a slot. For example,
                        // MaxWinCount 6 gives seven lists, for Win0 through Win6, and each of
                        // those elements must exist.
                        m_NowMatchRewards = new List<MultiItemData>[m_NowMatchMaxWinCount + 1];
                        for (int winCount = 0; winCount <= m_NowMatchMaxWinCount; winCount++)
                        {
                            m_NowMatchRewards[winCount] = new List<MultiItemData>();

                            foreach (System.Xml.XmlNode elementNode in ((System.Xml.XmlElement)node.SelectSingleNode("Win" + winCount)).ChildNodes)
                            {
                                System.Xml.XmlElement element = elementNode as System.Xml.XmlElement;
                                if (element != null)
                                {
                                    MultiItemData multiItem = new MultiItemData();
                                    multiItem.LoadFromXml(element);

                                    m_NowMatchRewards[winCount].Add(multiItem);
                                }
                            }
                        }
                    }
                    else if (node.Name == "Now8Match")
                    {
                        System.Xml.XmlElement root = (System.Xml.XmlElement)node;
                        m_Now8MatchEntryFee = int.Parse(root.GetAttribute("EntryFee"));
                        m_Now8MatchBeginTime = int.Parse(root.GetAttribute("BeginTime"));
                        m_Now8MatchEndTime = int.Parse(root.GetAttribute("EndTime"));
                        // Four rounds, Round0 to Round3, each loaded through
                        // MultiItemData.LoadItemList using the element name AwardItem.
                        for (int i = 0; i <= 3; i++)
                        {
                            m_Now8MatchAward[i] = new List<MultiItemData>();
                            MultiItemData.LoadItemList(m_Now8MatchAward[i], (System.Xml.XmlElement)root.SelectSingleNode("Round" + i), "AwardItem");
                        }
                    }
                    else if (node.Name == "Decks")
                    {
                        System.Xml.XmlElement elem = (System.Xml.XmlElement)node;
                        m_DecksConfig.m_InitCount = int.Parse(elem.GetAttribute("InitCount"));
                        m_DecksConfig.m_MaxCount = int.Parse(elem.GetAttribute("MaxCount"));
                        // Sized MaxCount rather than MaxCount minus InitCount, so a deck number
                        // maps straight to index number minus one.
                        m_DecksConfig.m_UnlockFees = new int[m_DecksConfig.m_MaxCount];
                        // Only decks above the initial count have fees. With InitCount 1 and
                        // MaxCount 20, Deck2 to Deck20 fill indices 1 to 19, and index 0 stays 0.
                        // Deck elements that are absent leave 0 in their slot. If InitCount is at
                        // least MaxCount, nothing is read.
                        for (int i = m_DecksConfig.m_InitCount + 1; i <= m_DecksConfig.m_MaxCount; ++i)
                        {
                            System.Xml.XmlElement node_deck = (node.SelectSingleNode("Deck" + i) as System.Xml.XmlElement);
                            if (node_deck != null)
                            {
                                m_DecksConfig.m_UnlockFees[i - 1] = int.Parse(node_deck.GetAttribute("Yuanbao"));
                            }
                        }
                    }
                    else if (node.Name == "FirstWinTrainingReward")
                    {
                        foreach (System.Xml.XmlNode elementNode in node.ChildNodes)
                        {
                            System.Xml.XmlElement element = elementNode as System.Xml.XmlElement;
                            if (element != null)
                            {
                                MultiItemData multiItem = new MultiItemData();
                                multiItem.LoadFromXml(element);

                                m_FirstWinTrainingRewardList.Add(multiItem);
                            }
                        }
                    }
                    else if (node.Name == "Ladder20WinReward")
                    {
                        m_LadderRewardCount = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("RewardCount"));
                        m_LadderPreWin = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("PreWin"));
                        foreach (System.Xml.XmlNode elementNode in node.ChildNodes)
                        {
                            System.Xml.XmlElement element = elementNode as System.Xml.XmlElement;
                            if (element != null)
                            {
                                MultiItemData multiItem = new MultiItemData();
                                multiItem.LoadFromXml(element);

                                m_Ladder20WinRewardList.Add(multiItem);
                            }
                        }
                    }
                    else if (node.Name == "WatchReward")
                    {
                        m_WatchRewardTime = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("Time"));
                        m_DayWatchRewardCount = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("DayRewardCount"));
                        foreach (System.Xml.XmlNode elementNode in node.ChildNodes)
                        {
                            System.Xml.XmlElement element = elementNode as System.Xml.XmlElement;
                            if (element != null)
                            {
                                MultiItemData multiItem = new MultiItemData();
                                multiItem.LoadFromXml(element);

                                m_WatchRewardList.Add(multiItem);
                            }
                        }
                    }
                    else if (node.Name == "WeekLadderMatch")
                    {
                        System.Xml.XmlElement root = (System.Xml.XmlElement)node;
                        m_WeekLadderMatchEntryFee = int.Parse(root.GetAttribute("EntryFee"));
                        m_WeekLadderMatchStartTime = int.Parse(root.GetAttribute("StartTime"));
                    }
                    else if (node.Name == "NewPlayerLadderMatch")
                    {
                        System.Xml.XmlElement root = (System.Xml.XmlElement)node;
                        m_NewPlayerMatchEntryFee = int.Parse(root.GetAttribute("EntryFee"));
                        m_NewPlayerMatchChampionCount = int.Parse(root.GetAttribute("ChampionCount"));
                        m_NewPlayerMatchLadderLvlLimit = int.Parse(root.GetAttribute("LadderLvlLimit"));
                        
                        // Cleared first so re-parsing replaces the list instead of appending to
                        // it.
                        m_NewPlayerLadderStartTimes.Clear();
                        // Splits a comma list; for example "1200,2000" becomes 1200 and 2000 in
                        // that order. A missing or empty attribute gives one empty piece, which
                        // int.Parse rejects, so Init fails.
                        string[] times = root.GetAttribute("StartTimes").Split(new char[] {','});
                        for (int i = 0; i < times.Length; ++i)
                        {
                            m_NewPlayerLadderStartTimes.Add(int.Parse(times[i]));
                        }
                    }
                    else if (node.Name == "TeacherStudent")
                    {
                        m_TeacherLadderLvl = UInt16.Parse(((System.Xml.XmlElement)node).GetAttribute("TeacherLadderLvl"));
                        m_GraduatedLadderLvl = UInt16.Parse(((System.Xml.XmlElement)node).GetAttribute("GraduatedLadderLvl"));
                        m_GraduatedWinCount = UInt16.Parse(((System.Xml.XmlElement)node).GetAttribute("GraduatedWinCount"));
                        m_StudentsLimited = UInt16.Parse(((System.Xml.XmlElement)node).GetAttribute("StudentsLimited"));
                        m_TotalStudentsLimit = UInt16.Parse(((System.Xml.XmlElement)node).GetAttribute("TotalStudentsLimit"));
                        m_StudentPromoteDays = UInt16.Parse(((System.Xml.XmlElement)node).GetAttribute("StudentOnlinePromateDays"));
                    }
                    else if (node.Name == "AchievementRewards")
                    {
                        foreach (System.Xml.XmlNode elementNode in node.ChildNodes)
                        {
                            System.Xml.XmlElement element = elementNode as System.Xml.XmlElement;
                            if (element != null)
                            {
                                AchievementPointRewardData achievementReward = new AchievementPointRewardData();
                                System.Xml.XmlElement achievementRewardElement = element;
                                // Id, Point, Name and Desc come from attributes, and each child
                                // element becomes one reward item. An absent Id or Point makes the
                                // parse throw.
                                achievementReward.m_Id = UInt16.Parse(achievementRewardElement.GetAttribute("Id"));
                                achievementReward.m_Value = UInt32.Parse(achievementRewardElement.GetAttribute("Point"));
                                achievementReward.m_Name = achievementRewardElement.GetAttribute("Name");
                                achievementReward.m_Desc = achievementRewardElement.GetAttribute("Desc");

                                // 解析多重奖励
                                foreach (System.Xml.XmlNode subNode in elementNode.ChildNodes)
                                {
                                    if (subNode is System.Xml.XmlElement)
                                    {
                                        MultiItemData multiItem = new MultiItemData();
                                        multiItem.LoadFromXml((System.Xml.XmlElement)subNode);
                                        achievementReward.m_achievementRewardList.Add(multiItem);
                                    }
                                }

                                // Kept in document order; nothing here sorts by point value.
                                m_AchievementPointRewardData.Add(achievementReward);
                            }
                        }
                    }
                    else if (node.Name == "YuxuConfig")
                    {
                        System.Xml.XmlElement elem = (System.Xml.XmlElement)node;
                        m_YuxuMaxCount = UInt16.Parse(elem.GetAttribute("MaxCount"));
                        foreach (System.Xml.XmlNode subNode in node.ChildNodes)
                        {
                            // Only children named BuyMoneys or CardLimits are read. The Count
                            // values are appended in document order, one per refresh.
                            if (subNode.Name == "BuyMoneys")
                            {
                                foreach (System.Xml.XmlNode subNode2 in subNode.ChildNodes)
                                {
                                    if (subNode2 is System.Xml.XmlElement)
                                    {
                                        UInt16 count = UInt16.Parse(((System.Xml.XmlElement)subNode2).GetAttribute("Count"));
                                        m_YuxuBuyMoney.Add(count);
                                    }
                                }
                            }
                            else if (subNode.Name == "CardLimits")
                            {
                                foreach (System.Xml.XmlNode subNode2 in subNode.ChildNodes)
                                {
                                    if (subNode2 is System.Xml.XmlElement)
                                    {
                                        System.Xml.XmlElement elem2 = (System.Xml.XmlElement)subNode2;
                                        UInt16 heroCardId = UInt16.Parse(elem2.GetAttribute("HeroCardId"));
                                        UInt16 limitCardId = UInt16.Parse(elem2.GetAttribute("LimitCardId"));
                                        // A HeroCardId that appears twice makes Hashtable.Add
                                        // throw, so Init returns false.
                                        m_YuxuCardLimitMap.Add(heroCardId, limitCardId);
                                    }
                                }
                            }
                        }
                    }
                    else if (node.Name == "ChangeName")
                    {
                        m_CMCD = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("CD"));
                        m_CMBaseMoney = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("BaseMoney"));
                        m_CMMaxMoney = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("MaxMoney"));
                        m_CMPreMoney = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("PreMoney"));
                    }
                    else if (node.Name == "RefreshRandomShop")
                    {
                        m_RSCount = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("Count"));
                        m_RSMoney = uint.Parse(((System.Xml.XmlElement)node).GetAttribute("Money"));
                    }
                }
            }
            catch (Exception e)
            {
                // e.Message is logged without the stack trace.
                LogUtil.Log("ValueConfigs Load fail,error:" + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Win counts above the maximum are clamped to the last slot. For example, with MaxWinCount
        /// 6, winCount 9 returns the Win6 list and winCount 3 returns Win3. NowMatchRewards must
        /// have been parsed, or the array is null.
        /// </summary>
        public List<MultiItemData> GetNowMatchRewardByWinCount(UInt16 winCount)
        {
            if (winCount > m_NowMatchMaxWinCount)
            {
                return m_NowMatchRewards[m_NowMatchMaxWinCount];
            }
            else
            {
                return m_NowMatchRewards[winCount];
            }
        }

        public SeasonLadderReward GetSeasonLadderReward()
        {
            // Integer division by 100 drops the last two decimal digits of Util.GetDateIntNow();
            // for example, 123456 becomes 1234. That result must equal a Date attribute for an
            // exact match.
            int date = (int)Util.GetDateIntNow() / 100;

            if (m_SeasonLadderRewardMap.ContainsKey(date))
            {
                return (SeasonLadderReward)m_SeasonLadderRewardMap[date];
            }
            else if (m_SeasonLadderRewardMap.Count == 0)
            {
                return null;
            }
            else
            {
                // When there is no exact match, the first value in Hashtable enumeration order is
                // returned. That order does not follow insertion order, so with several seasons
                // configured, any one of them may come back.
                foreach (object objValue in m_SeasonLadderRewardMap.Values)
                {
                    return (SeasonLadderReward)objValue;
                }
            }

            return null;
        }
    }
}
