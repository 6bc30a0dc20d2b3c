/*
 * Builds an automatic deck into m_Deck from the cards the local player can use in the current
 * scene type. Run sets per-scene limits, then calls the steps in a fixed order, each reading
 * fields the previous one filled. Card ids are grouped by color and turned into card-with-count
 * entries split into groups. Colors are scored to pick up to two, and the two colors' cards form a
 * pool sorted best first. Creatures, then magic and weapons, then fillers are drawn by
 * decrementing pool counts until the limits are met. GenerateDeck picks a hero, fills the main
 * cards and records whether the deck validates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GameDll
{
    public class AutoDeck
    {
        /// <summary>
        /// One list per level bucket, index = level - 1; the top-up steps put creatures above the
        /// last bucket's level into the last bucket. Created in SelectCreatures, so
        /// GetTotalCreatureCount needs that step first.
        /// </summary>
        private List<CardData>[] m_Creatures;
        public Deck m_Deck;
        public ESceneType m_SceneType;
        public int m_TotalCreatureCountLimit = 24;
        public int m_MagicAndWeaponCountLimit = 8;
        public int m_TotalCountLimit = 40;
        /// <summary>
        /// Chosen color indices, -1 meaning none; the second stays -1 when no other color brings
        /// the combined card count up to m_TotalCountLimit.
        /// </summary>
        public int[] m_MaxScoreColors = new int[] { -1, -1 };
        /// <summary>
        /// Per group, how many copies count toward a color's score. Its length also sets how many
        /// group lists Init creates per color, so it must be set before Init.
        /// </summary>
        public int[] m_SelectCounts;
        public int m_LevelCount;
        public int[] m_CreatureCardCountLimit;
        public int[] m_MinScores;
        /// <summary>
        /// Five entries indexed by CardData.GetColorIndex; a set, so repeated ids count once.
        /// </summary>
        private HashSet<ushort>[] m_CardIdSetByColor = new HashSet<ushort>[5];
        /// <summary>
        /// Flat per-color list used for the pool. Its entries are separate objects from those in
        /// the grouped arrays, so pool decrements never touch scoring data.
        /// </summary>
        private List<CardWithNum>[] m_CardListByColor = new List<CardWithNum>[5];
        /// <summary>
        /// Each element is a List&lt;CardWithNum&gt;[] with one list per GetColorGroupIndex group;
        /// stored as object, so readers cast it back.
        /// </summary>
        private object[] m_CardListArrayByColor = new object[5];
        private List<ColorScore> m_ColorScores = new List<ColorScore>();
        /// <summary>
        /// Entries are fresh copies, and the Select methods decrement m_Num as they take cards, so
        /// each later step only sees copies still left.
        /// </summary>
        private List<CardWithNum> m_CardPool = new List<CardWithNum>();
        private List<CardData> m_MagicAndWeapons = new List<CardData>();
        /// <summary>
        /// Set only in Now/Now8 scenes when at least 67% of the first 30 counted creature copies
        /// from the chosen colors are level 3 or lower.
        /// </summary>
        private bool m_IsLowLevelDeck;
        public class ColorScore
        {
            public int m_ColorIndex;
            public int m_TotalScore;
            public int m_TotalCardCount;
        }

        /// <summary>
        /// The five score objects are created once per instance, in color order; CalcScoreByColor
        /// later reorders them by score.
        /// </summary>
        public AutoDeck()
        {
            //初始化5个颜色的分数对象,
            for (int i = 0; i < 5; i++)
            {
                ColorScore score = new ColorScore();
                score.m_ColorIndex = i;
                m_ColorScores.Add(score);
            }
        }

        /// <summary>
        /// Must run after Run has set m_SelectCounts.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < 5; i++)
            {
                m_CardIdSetByColor[i] = new HashSet<ushort>();
                m_CardListByColor[i] = new List<CardWithNum>();
                m_CardListArrayByColor[i] = new List<CardWithNum>[m_SelectCounts.Length];
                List<CardWithNum>[] array = m_CardListArrayByColor[i] as List<CardWithNum>[];
                for (int j = 0; j < array.Length; j++)
                {
                    array[j] = new List<CardWithNum>();
                }
            }
        }

        /// <summary>
        /// 统计所有的生物卡
        /// </summary>
        /// <returns></returns>
        public int GetTotalCreatureCount()
        {
            int totalCount = 0;
            for (int i = 0; i < m_Creatures.Length; i++)
            {
                totalCount += m_Creatures[i].Count;
            }
            return totalCount;
        }
        /// <summary>
        /// 找到那种天梯卡牌分数
        /// </summary>
        /// <param name="cardData"></param>
        /// <returns></returns>
        public ushort GetScore(CardData cardData)
        {
            if (m_SceneType == ESceneType.LadderMatch)
            {
                return cardData.m_LadderDeckWeight;
            }
            return cardData.m_NowDeckWeight;
        }

        /// <summary>
        /// 生物卡与其他卡的分组
        /// </summary>
        /// <param name="cardData"></param>
        /// <returns></returns>
        public int GetColorGroupIndex(CardData cardData)
        {
            // Ladder: group 0 holds creatures of level 3 or lower, group 1 levels 4 to 6, group 2
            // everything else, including higher-level creatures. Other scenes: 0 for creatures, 1
            // otherwise. This matches the lengths 3 and 2 of m_SelectCounts in Run.
            if (m_SceneType == ESceneType.LadderMatch)
            {
                if (cardData.IsCreature() && cardData.GetLevel().m_Value <= 3)
                {
                    return 0;
                }
                if (cardData.IsCreature() && cardData.GetLevel().m_Value >= 4 && cardData.GetLevel().m_Value <= 6)
                {
                    return 1;
                }
                return 2;
            }
            if (cardData.IsCreature())
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// 天梯比较，根据牌的权重
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static int SortByLadderWeight(CardWithNum a, CardWithNum b)
        {
            //降序
            if (a.m_CardData.m_LadderDeckWeight != b.m_CardData.m_LadderDeckWeight)
            {
                // Higher weight sorts first; equal weights fall back to ascending id, so the order
                // never depends on input order.
                return b.m_CardData.m_LadderDeckWeight.CompareTo(a.m_CardData.m_LadderDeckWeight);
            }
            return a.m_CardData.m_Id.CompareTo(b.m_CardData.m_Id);
        }
        public static int SortByNowWeight(CardWithNum a, CardWithNum b)
        {
            //降序
            if (a.m_CardData.m_NowDeckWeight != b.m_CardData.m_NowDeckWeight)
            {
                return b.m_CardData.m_NowDeckWeight.CompareTo(a.m_CardData.m_NowDeckWeight);
            }
            return a.m_CardData.m_Id.CompareTo(b.m_CardData.m_Id);
        }
        /// <summary>
        /// 根据场景类型，排序卡牌列表
        /// </summary>
        /// <param name="cardList"></param>
        public void SortCardList(List<CardWithNum> cardList)
        {
            if (m_SceneType == ESceneType.LadderMatch)
            {
                cardList.Sort(SortByLadderWeight);
            }
            else
            {
                cardList.Sort(SortByNowWeight);
            }
        }

        /// <summary>
        /// Higher total score first; ties go to the color with more copies.
        /// </summary>
        public static int SortColorScore(ColorScore a, ColorScore b)
        {
            //降序
            if (b.m_TotalScore != a.m_TotalScore)
            {
                return b.m_TotalScore.CompareTo(a.m_TotalScore);
            }
            return b.m_TotalCardCount.CompareTo(a.m_TotalCardCount);
        }
        /// <summary>
        /// 统计全部卡牌id分类
        /// </summary>
        public void GroupCardIdByColor()
        {
            // Ladder reads both collections of owned cards and folds each id to its base id, so
            // variants of one card count once per color.
            if (m_SceneType == ESceneType.LadderMatch)
            {
                for (int j = 0; j < 2; ++j)
                {
                    //我的牌库卡牌
                    foreach (ushort cardId in Player.GetLocalPlayer().m_OwnCards.m_Cards[j].Keys)
                    {
                        CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                        //天梯模式不能使用的卡牌，过滤掉
                        if (cardData == null || !cardData.CanPlayerUse())
                        {
                            continue;
                        }
                        ushort baseCardId = CardData.GetBaseCardId(cardId);
                        HashSet<ushort> cardIds = m_CardIdSetByColor[cardData.GetColorIndex()];
                        if (!cardIds.Contains(baseCardId))
                        {
                            cardIds.Add(baseCardId);
                        }
                    }
                }
            }
            //便于处理，把now和now8合并一个场景处理
            else if (m_SceneType == ESceneType.NowMatch || m_SceneType == ESceneType.Now8Match)
            {
                // Now and Now8 read their own match deck and keep ids as they are, without folding
                // to base ids.
                NowMatchDeck deck = m_SceneType == ESceneType.NowMatch ? Player.GetLocalPlayer().m_NowMatchDeck : Player.GetLocalPlayer().m_Now8MatchDeck;
                foreach (ushort cardId in deck.m_CardMap.Keys)
                {
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                    //不能使用的卡牌，过滤掉
                    if (cardData == null || !cardData.CanPlayerUse())
                    {
                        continue;
                    }
                    HashSet<ushort> cardIds = m_CardIdSetByColor[cardData.GetColorIndex()];
                    cardIds.Add(cardId);//合集

                }
            }
        }

        /// <summary>
        /// 统计全部卡牌，每种卡一共有几张
        /// </summary>
        public void GroupCardNumByColor()
        {
            for (int i = 0; i < 5; i++)
            {
                List<CardWithNum>[] array = m_CardListArrayByColor[i] as List<CardWithNum>[];
                foreach (ushort cardId in m_CardIdSetByColor[i])
                {
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                    if (cardData == null)
                    {
                        continue;
                    }
                    if (m_SceneType == ESceneType.NowMatch || m_SceneType == ESceneType.Now8Match)
                    {
                        // Cards scoring 0 or 1 are dropped from Now/Now8 decks entirely.
                        if (GetScore(cardData) <= 1)
                        {
                            continue;
                        }
                    }
                    ushort count = GetCardCountByCardId(cardId);
                    // Two separate objects with the same count, one for scoring groups and one for
                    // the flat pool list.
                    CardWithNum cardWithNum = new CardWithNum(cardData, count);
                    array[GetColorGroupIndex(cardData)].Add(cardWithNum);
                    m_CardListByColor[i].Add(new CardWithNum(cardData, count));
                }
            }
        }
        /// <summary>
        /// 获取一种卡牌的数量
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public ushort GetCardCountByCardId(ushort cardId)
        {
            if (m_SceneType == ESceneType.LadderMatch)
            {
                // Ladder counts are capped at 3 copies per card.
                ushort count = (ushort)Player.GetLocalPlayer().m_OwnCards.GetCardCount(cardId, EOwnCardType.All);
                if (count > 3)
                {
                    count = 3;
                }
                return count;
            }
            else
            {
                NowMatchDeck deck = m_SceneType == ESceneType.NowMatch ? Player.GetLocalPlayer().m_NowMatchDeck : Player.GetLocalPlayer().m_Now8MatchDeck;
                return (ushort)deck.GetCardCountByCardId(cardId, EOwnCardType.All);
            }
        }
        /// <summary>
        /// 计算颜色分数
        /// </summary>
        public void CalcScoreByColor()
        {
            // Once a color is chosen the whole step is skipped, so scores are computed only once
            // per instance.
            if (m_MaxScoreColors[0] >= 0 || m_MaxScoreColors[1] >= 0)
            {
                return;
            }

            //颜色分数计算对象列表
            for (int i = 0; i < 5; i++)
            {
                List<CardWithNum>[] array = m_CardListArrayByColor[i] as List<CardWithNum>[];
                for (int lvIndex = 0; lvIndex < array.Length; lvIndex++)
                {
                    SortCardList(array[lvIndex]);//进行权重排序
                    int selectCount = 0;
                    foreach (CardWithNum value in array[lvIndex])
                    {
                        // The card count includes every copy, even copies that don't add to the
                        // score.
                        m_ColorScores[i].m_TotalCardCount += value.m_Num;
                        if (m_SceneType == ESceneType.NowMatch || m_SceneType == ESceneType.Now8Match)
                        {
                            if (GetScore(value.m_CardData) == 1)
                            {
                                continue;
                            }
                        }
                        int count = value.m_Num;
                        // Only the best m_SelectCounts[group] copies per group score: in a ladder
                        // group 0 with limit 10 and four cards of 3 copies each, they add 3, 3, 3,
                        // then 1 copy, and the fourth card's extra copies add nothing.
                        if ((selectCount + count) > m_SelectCounts[lvIndex])
                        {
                            count = (m_SelectCounts[lvIndex] - selectCount);
                        }
                        if (count > 0)
                        {
                            m_ColorScores[i].m_TotalScore += GetScore(value.m_CardData) * count;
                            selectCount += count;
                        }
                    }
                }
            }

            // After sorting, list positions no longer match color indices; m_ColorIndex carries
            // the color.
            m_ColorScores.Sort(SortColorScore);
            if (UnityEngine.Application.isEditor)
            {
                LogUtil.Log("colorScores=" + m_ColorScores[0].m_ColorIndex + ":" + m_ColorScores[0].m_TotalScore + " " + m_ColorScores[1].m_ColorIndex + ":" + m_ColorScores[1].m_TotalScore + " " + m_ColorScores[2].m_ColorIndex + ":" + m_ColorScores[2].m_TotalScore + " " + m_ColorScores[3].m_ColorIndex + ":" + m_ColorScores[3].m_TotalScore + " " + m_ColorScores[4].m_ColorIndex + ":" + m_ColorScores[4].m_TotalScore + " ");
            }
            m_MaxScoreColors[0] = m_ColorScores[0].m_ColorIndex;
            for (int j = 1; j < m_ColorScores.Count; j++)
            {
                // Takes the first color, by score order, whose copies plus the top color's reach
                // the limit: with 25 top copies, a second-ranked color with 12 fails (37) and a
                // third with 16 is taken (41).
                if (m_ColorScores[0].m_TotalCardCount + m_ColorScores[j].m_TotalCardCount >= m_TotalCountLimit)
                {
                    m_MaxScoreColors[1] = m_ColorScores[j].m_ColorIndex;
                    break;
                }
            }//找到另外一个颜色m_MaxScoreColors[1]，两颜色牌加起来>=40
            if (UnityEngine.Application.isEditor)
            {
                LogUtil.Log("maxScoreColors=" + m_MaxScoreColors[0] + " " + m_MaxScoreColors[1]);
            }
            // Checks whether the two chosen colors lean to low-level creatures, counting the best
            // creature copies first, up to 30.
            if (m_SceneType == ESceneType.NowMatch || m_SceneType == ESceneType.Now8Match)
            {
                //生物卡排序
                List<CardWithNum> cards = new List<CardWithNum>();
                for (int i = 0; i < m_MaxScoreColors.Length; i++)
                {
                    if (m_MaxScoreColors[i] < 0)
                    {
                        continue;
                    }
                    foreach (CardWithNum cardWithNum in m_CardListByColor[m_MaxScoreColors[i]])
                    {
                        if (cardWithNum.m_CardData.IsCreature())
                        {
                            cards.Add(new CardWithNum(cardWithNum.m_CardData, cardWithNum.m_Num));
                        }
                    }
                }
                SortCardList(cards);
                int TotalCreatureMaxCount = 30;//生物卡不超过30张
                int TotalCreatureCount = 0;
                int LowLevelCreatureCount = 0;
                foreach (CardWithNum cardWithNum in cards)
                {
                    int count = cardWithNum.m_Num;
                    if (count + TotalCreatureCount > TotalCreatureMaxCount)
                    {
                        count = TotalCreatureMaxCount - TotalCreatureCount;
                    }
                    if (count <= 0)
                    {
                        break;
                    }
                    TotalCreatureCount += count;
                    if (cardWithNum.m_CardData.GetLevel().m_Value <= 3)
                    {
                        LowLevelCreatureCount += count;
                    }
                }
                // For example, 21 of 30 copies at level 3 or lower gives 0.70 and marks a
                // low-level deck; 20 of 30 gives 0.667 and does not.
                if (TotalCreatureCount > 0 && (LowLevelCreatureCount / (float)TotalCreatureCount) >= 0.67f)
                {
                    m_IsLowLevelDeck = true;
                }
                if (UnityEngine.Application.isEditor)
                {
                    LogUtil.Log("curSelectCount=" + TotalCreatureCount + " lowLevelCreatureCount=" + LowLevelCreatureCount + " isLowLevelDeck=" + m_IsLowLevelDeck);
                }
                if (m_IsLowLevelDeck)//太低卡组
                {
                    // Low-level decks use five level buckets, require score 50 for levels 4 and 5,
                    // and allow up to 28 creatures; GenerateCardPool also drops level 6 and above
                    // for them.
                    m_LevelCount = 5;
                    m_CreatureCardCountLimit = new int[] { 6, 6, 6, 5, 2 };
                    m_MinScores = new int[] { 0, 0, 0, 50, 50 };
                    m_TotalCreatureCountLimit = 28;
                }
            }
        }
        /// <summary>
        /// 构建卡牌池子
        /// </summary>
        public void GenerateCardPool()
        {
            for (int i = 0; i < m_MaxScoreColors.Length; i++)
            {
                if (m_MaxScoreColors[i] >= 0)
                {
                    foreach (CardWithNum cardWithNum in m_CardListByColor[m_MaxScoreColors[i]])
                    {
                        if (m_SceneType == ESceneType.NowMatch || m_SceneType == ESceneType.Now8Match)//过滤掉这种牌
                        {
                            // Drops any card of level 6 or more, not only creatures, when the deck
                            // is low-level.
                            if (m_IsLowLevelDeck && cardWithNum.m_CardData.GetLevel().m_Value >= 6)
                            {
                                continue;
                            }
                        }
                        m_CardPool.Add(new CardWithNum(cardWithNum.m_CardData, cardWithNum.m_Num));
                    }
                }
            }
            // Sorting best first makes every later Select step take the highest-weight copies
            // first.
            SortCardList(m_CardPool);
            if (UnityEngine.Application.isEditor)
            {
                string content = "";
                foreach (CardWithNum cardWithNum in m_CardPool)
                {
                    content = content + cardWithNum.m_CardData.GetName() + "(" + cardWithNum.m_CardData.GetLevel().m_Value + ") ";
                }
                LogUtil.Log("cardPool:\n" + content);
            }
        }
        /// <summary>
        /// 选取生物卡
        /// </summary>
        public void SelectCreatures()
        {
            //初始化按等级的list容器
            m_Creatures = new List<CardData>[m_LevelCount];
            for (int i = 0; i < m_Creatures.Length; i++)
            {
                m_Creatures[i] = new List<CardData>();
            }

            //选取不同等级的怪物
            for (int i = 0; i < m_LevelCount; i++)
            {
                int selectCardCount = m_CreatureCardCountLimit[i];
                foreach (CardWithNum cardWithNum in m_CardPool)
                {
                    // Bucket i only takes creatures of exactly level i + 1 with enough score;
                    // creatures above m_LevelCount are left for the top-up steps. In ladder, a
                    // level 6 creature needs score 50 and at most 3 copies enter that bucket.
                    if (cardWithNum.m_CardData.IsCreature() && cardWithNum.m_CardData.GetLevel().m_Value == (i + 1) && cardWithNum.m_Num > 0 && GetScore(cardWithNum.m_CardData) >= m_MinScores[i])
                    {
                        int count = cardWithNum.m_Num;
                        for (int j = 0; j < count; j++)
                        {
                            m_Creatures[i].Add(cardWithNum.m_CardData);//循环添加
                            // Decrementing removes the copy from the pool, so the later steps
                            // cannot take it again.
                            cardWithNum.m_Num--;
                            if (m_Creatures[i].Count >= selectCardCount)
                            {
                                break;
                            }
                        }
                        if (m_Creatures[i].Count >= selectCardCount)
                        {
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 选取法术和装备
        /// </summary>
        public void SelectMagicAndWeapons()
        {
            // Takes magic and weapon copies best first, stopping once m_MagicAndWeaponCountLimit
            // copies (8 by default) are in.
            foreach (CardWithNum cardWithNum in m_CardPool)
            {
                if (cardWithNum.m_CardData.IsMagic() || cardWithNum.m_CardData.IsWeapon())
                {
                    if (cardWithNum.m_Num > 0)
                    {
                        int count = cardWithNum.m_Num;
                        for (int j = 0; j < count; j++)
                        {
                            m_MagicAndWeapons.Add(cardWithNum.m_CardData);
                            cardWithNum.m_Num--;
                            if (m_MagicAndWeapons.Count >= m_MagicAndWeaponCountLimit)
                            {
                                break;
                            }
                        }
                        if (m_MagicAndWeapons.Count >= m_MagicAndWeaponCountLimit)
                        {
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 添加更多的生物卡
        /// </summary>
        public void SelectMoreCreatures()
        {
            // Tops creatures up to the limit (24, or 28 for low-level decks) from leftover copies,
            // ignoring level caps and minimum scores.
            int totalCount = GetTotalCreatureCount();
            if (totalCount < m_TotalCreatureCountLimit)
            {
                foreach (CardWithNum cardWithNum in m_CardPool)
                {
                    if (cardWithNum.m_CardData.IsCreature() && cardWithNum.m_Num > 0)
                    {
                        int count = cardWithNum.m_Num;
                        for (int j = 0; j < count; j++)
                        {
                            int level = cardWithNum.m_CardData.GetLevel().m_Value - 1;
                            if (level >= m_Creatures.Length)
                            {
                                level = m_Creatures.Length - 1;
                            }
                            m_Creatures[level].Add(cardWithNum.m_CardData);
                            cardWithNum.m_Num--;
                            totalCount++;
                            if (totalCount >= m_TotalCreatureCountLimit)
                            {
                                break;
                            }
                        }
                        if (totalCount >= m_TotalCreatureCountLimit)
                        {
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 添加更多的卡牌
        /// </summary>
        public void SelectMoreCards()
        {
            // Fills the deck to m_TotalCountLimit with any leftover copies of any type, best
            // first; if the pool runs dry first, the deck stays short.
            int totalCount = GetTotalCreatureCount() + m_MagicAndWeapons.Count;
            int moreCount = m_TotalCountLimit - totalCount;//所有卡数量40
            // moreCount only bounds the number of passes over the pool; each pass can add many
            // copies, and the check at the end stops it at the limit. A zero or negative moreCount
            // adds nothing.
            for (int j = 0; j < moreCount; j++)
            {
                foreach (CardWithNum cardWithNum in m_CardPool)
                {
                    //一张张的挂载相应的容器
                    if (cardWithNum.m_Num > 0)
                    {
                        int count = cardWithNum.m_Num;
                        for (int j2 = 0; j2 < count; j2++)
                        {
                            if (cardWithNum.m_CardData.IsCreature())
                            {
                                //生物卡
                                int level = cardWithNum.m_CardData.GetLevel().m_Value - 1;
                                if (level >= m_Creatures.Length)
                                {
                                    level = m_Creatures.Length - 1;
                                }
                                m_Creatures[level].Add(cardWithNum.m_CardData);
                            }
                            else
                            {
                                m_MagicAndWeapons.Add(cardWithNum.m_CardData);
                            }
                            cardWithNum.m_Num--;
                            totalCount++;
                            if (totalCount >= m_TotalCountLimit)
                            {
                                break;
                            }
                        }
                        if (totalCount >= m_TotalCountLimit)
                        {
                            break;
                        }
                    }
                }
                if (totalCount >= m_TotalCountLimit)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// 构建牌组信息
        /// </summary>
        public void GenerateDeck()
        {
            //1、确定英雄
            if (m_SceneType == ESceneType.LadderMatch)
            {
                // Ladder hero choice counts chosen creature copies with ladder weight of at least
                // 90 and level 3 or 4.
                int highLevelCreatures = 0;
                for (int i = 0; i < m_Creatures.Length; i++)
                {
                    foreach (CardData cardData in m_Creatures[i])
                    {
                        if (cardData.m_LadderDeckWeight >= 90)
                        {
                            if (cardData.m_Level.m_Value >= 3 && cardData.m_Level.m_Value <= 4)
                            {
                                highLevelCreatures++;
                            }
                        }
                    }
                }
                if (highLevelCreatures >= 5)
                {
                    m_Deck.m_HeroCardId = 1670;
                }
                else if (m_MaxScoreColors[0] != 3 && m_MaxScoreColors[0] != 4 && m_MaxScoreColors[1] != 3 && m_MaxScoreColors[1] != 4)
                {
                    m_Deck.m_HeroCardId = 1671;
                }
                else
                {
                    m_Deck.m_HeroCardId = 1672;
                }
                // The name uses localized strings keyed Color1 to Color5, the color index plus
                // one.
                m_Deck.m_DeckName = "智能." + Util.GetString("Color" + (m_MaxScoreColors[0] + 1));
                if (m_MaxScoreColors[1] >= 0)
                {
                    m_Deck.m_DeckName = m_Deck.m_DeckName + Util.GetString("Color" + (m_MaxScoreColors[1] + 1));
                }
            }
            else
            {
                ushort[] heroIds = null;
                if (m_IsLowLevelDeck)
                {
                    heroIds = new ushort[] {
				1671,
				1670
			};
                }
                else
                {
                    heroIds = new ushort[] { 
				1671,
				1670,
				1672
			};
                }
                // UnityEngine.Random.Range with int bounds excludes the upper bound, so each
                // listed id has an equal chance.
                m_Deck.m_HeroCardId = heroIds[UnityEngine.Random.Range(0, heroIds.Length)];
            }

            //2、生成牌组列表
            m_Deck.m_MainCards.Clear();
            m_Deck.m_ReserveCards.Clear();

            //主牌库，生物卡放在前
            for (int i = 0; i < m_Creatures.Length; i++)
            {
                foreach (CardData cardData in m_Creatures[i])
                {
                    // Counts copies per id; creatures are added before magic and weapons so they
                    // come first in insertion order.
                    if (m_Deck.m_MainCards.ContainsKey(cardData.GetId()))
                    {
                        m_Deck.m_MainCards[cardData.GetId()] = (ushort)((ushort)m_Deck.m_MainCards[cardData.GetId()] + 1);
                    }
                    else
                    {
                        m_Deck.m_MainCards.Add(cardData.GetId(), (ushort)1);
                    }
                }
            }
            foreach (CardData cardData in m_MagicAndWeapons)
            {
                if (m_Deck.m_MainCards.ContainsKey(cardData.GetId()))
                {
                    m_Deck.m_MainCards[cardData.GetId()] = (ushort)((ushort)m_Deck.m_MainCards[cardData.GetId()] + 1);
                }
                else
                {
                    m_Deck.m_MainCards.Add(cardData.GetId(), (ushort)1);
                }
            }

            //3、检查合法性
            m_Deck.m_IsValid = (m_Deck.CheckData(m_SceneType) == EDeckErrorType.OK);
        }
        /// <summary>
        /// 运行
        /// </summary>
        public void Run()
        {
            //组牌详细规则配置
            if (m_SceneType == ESceneType.LadderMatch)
            {
                // Ladder uses three scoring groups (levels up to 3, levels 4 to 6, the rest) with
                // 10, 8 and 6 scoring copies.
                m_SelectCounts = new int[] { 10, 8, 6 };//按颜色分数区分
                m_LevelCount = 7;
                m_CreatureCardCountLimit = new int[] { 4, 4, 4, 4, 4, 3, 2 };
                m_MinScores = new int[] { 0, 0, 0, 0, 0, 50, 50 };
                m_TotalCreatureCountLimit = 24;
            }
            else
            {
                // Other scenes score up to 13 creature copies and 5 other copies per color.
                m_SelectCounts = new int[] { 13, 5 };

                m_LevelCount = 7;
                m_CreatureCardCountLimit = new int[] { 4, 4, 4, 4, 4, 3, 2 };//每种生物卡限制数量
                m_MinScores = new int[] { 0, 0, 0, 0, 0, 50, 50 };//生物卡权重小于m_MinScores就废弃
                m_TotalCreatureCountLimit = 24;
            }

            // The order matters: each step reads fields set by the ones before it, and
            // CalcScoreByColor may replace the level limits set above before SelectCreatures uses
            // them.
            Init();              //c.结构数据初始化
            GroupCardIdByColor();//d.把全部生物卡按颜色分类,把全部法术和装备卡按颜色分类
            GroupCardNumByColor();//f.把全部生物卡按颜色分类,统计每种生物卡的数量，把全部法术和装备卡按颜色分类，统计数量
            CalcScoreByColor();//g.计算分数，按照剩下的5种颜色，每种颜色上构建container.进行颜色分数权重排序获得最佳的2种颜色
            GenerateCardPool();//h.把最佳2种颜色,构建一个池子
            SelectCreatures();//i.按等级选取生物卡
            SelectMagicAndWeapons();//j.选取法术和装备
            SelectMoreCreatures();//k.生物卡不够时选取更多的生物卡
            SelectMoreCards();//l.进一步选取卡牌，把所有牌的数量补满40
            GenerateDeck(); //m.构建卡组数据，并且校验卡牌合法性
        }
    }
}
