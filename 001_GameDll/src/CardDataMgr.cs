/*
 * Builds an in-memory card catalogue from XML text and answers lookups from one shared instance,
 * created the first time it is asked for. LoadCardData passes each Card element to ReadCardNode.
 * ReadCardNode fills a CardData from its attributes, then sends its child elements to the trigger,
 * special-ability, passive, active and magic readers, which read their conditions through
 * ReadSkillConditions. ReadArg turns one argument element into a typed value and uses
 * ReadCardOption, ReadSlotOption, ReadCompareValue and ReadSpecialAbility for the nested kinds.
 * Cards that load are stored in an id-keyed table plus hero and colour indexes. LoadOtherFlag only
 * tags cards already in that table, so it must run after LoadCardData; the card-back and deck
 * loaders each append to their own lists.
 */
namespace GameDll
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using LitJson;
	using UnityEngine;
	using UnityEngine.UI;
	using Object = UnityEngine.Object;

	/// <summary>
	/// Holds every loaded card together with card backs and preset decks. All lists are public and
	/// filled only by the Load methods, which append without clearing anything first.
	/// </summary>
	public class CardDataMgr
	{
		/// <summary>
		/// Created by GetInstance on first use and never replaced afterwards.
		/// </summary>
		private static CardDataMgr instance;
		/// <summary>
		/// Maps each card id to its CardData. LoadCardData writes the keys from the parsed ID, and
		/// GetCardData reads them after mapping the requested id through CardData.GetBaseCardId.
		/// </summary>
		public Hashtable m_CardDataMap = new Hashtable();
		/// <summary>
		/// Same CardData objects as in the table, kept here only for cards whose type is Hero, in
		/// load order.
		/// </summary>
		public List<CardData> m_HeroCards = new List<CardData>();
		public List<DeckInfo> m_PracticeDecks = new List<DeckInfo>();
		public List<DeckInfo> m_TryoutDecks = new List<DeckInfo>();
		/// <summary>
		/// Five id lists indexed by CardData.GetColorIndex(), so that index has to stay within 0 to
		/// 4 for LoadCardData to store a card.
		/// </summary>
		public List<ushort>[] m_CardDataColorMap = new List<ushort>[5];
		public List<CardBack> m_OpenCardBacks = new List<CardBack>();
		/// <summary>
		/// Filled by LoadPenglaiGiveCards; each entry is a whole deck read from a DupDeck element.
		/// </summary>
		public List<DeckInfo> m_PenglaiGiveCards = new List<DeckInfo>();

		public CardDataMgr()
		{
			// Every colour slot gets an empty list up front, so LoadCardData can call Add without
			// a null check.
			for (int index = 0; index < 5; index++)
			{
				m_CardDataColorMap[index] = new List<ushort>();
			}
		}

		/// <summary>
		/// Builds the instance on the first call, with all collections empty. Later calls return
		/// that same object, so data loaded through it is seen by every caller.
		/// </summary>
		public static CardDataMgr GetInstance()
		{
			if (instance == null)
			{
				instance = new CardDataMgr();
			}

			return instance;

		}
		/// <summary>
		/// Returns false only when LoadCardData reports false. Exceptions thrown while parsing the
		/// XML are not caught here and reach the caller.
		/// </summary>
		public bool Init(string text)
		{

			if (!LoadCardData(text))
			{

				LogUtil.LogError("LoadCardData Error " + text);
				return false;
			}

			return true;
		}

        /// <summary>
        /// Tags already-loaded cards with the Xiyou flag when they appear under XiyouCardList, and
        /// with CommemorateCard when they appear under CommemorateCardList. Ids with no card in the
        /// table are skipped quietly. If either list element is missing, the foreach over null
        /// throws; the catch logs it and returns false. Flags applied before the failure stay on
        /// their cards.
        /// </summary>
        public bool LoadOtherFlag(String text)
        {
            try
            {
                System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
                // Clearing the resolver stops the parser from fetching external entities or DTDs
                // named in the text.
                dom.XmlResolver = null;
                dom.LoadXml(text);
                var root = dom.DocumentElement;

                var xiyouCardList = root.SelectSingleNode("XiyouCardList") as System.Xml.XmlElement;
                foreach (System.Xml.XmlNode bstaNode in xiyouCardList)
                {
                    if (bstaNode is System.Xml.XmlElement)
                    {
                        System.Xml.XmlElement cardNode = bstaNode as System.Xml.XmlElement;
                        if (cardNode.Name == "Card")
                        {
                            // Parses the id as Int32 and narrows it to ushort, so the key is the
                            // same boxed type the table was filled with. The id is used directly,
                            // without going through GetCardData's base-id mapping.
                            ushort cardId = (ushort)(Int32.Parse(cardNode.GetAttribute("Id")));
                            if (m_CardDataMap.ContainsKey(cardId))
                            {
                                CardData cardData = (CardData)m_CardDataMap[cardId];
                                cardData.AddOtherFlag(ECardOtherFlag.Xiyou);
                            }
                        }
                    }
                }


                // Runs only if the Xiyou pass finished, because an exception there jumps straight
                // to the catch.
                var commCardList = root.SelectSingleNode("CommemorateCardList") as System.Xml.XmlElement;
                foreach (System.Xml.XmlNode bstaNode in commCardList)
                        {
                            if (bstaNode is System.Xml.XmlElement)
                            {
                                System.Xml.XmlElement cardNode = bstaNode as System.Xml.XmlElement;
                                if (cardNode.Name == "Card")
                                {
                                    ushort cardId = (ushort)(Int32.Parse(cardNode.GetAttribute("Id")));
                                    if (m_CardDataMap.ContainsKey(cardId))
                                    {
                                        CardData cardData = (CardData)m_CardDataMap[cardId];
                                        cardData.AddOtherFlag(ECardOtherFlag.CommemorateCard);
                                    }
                                }
                            }
                        }
            }
            catch (Exception e)
            {
                LogUtil.Log("LoadOtherFlag fail,error:" + e.Message);
                return false;
            }
            return true;
        }

		/// <summary>
		/// Appends one CardBack per CardBack element under the root. Elements with other names are
		/// ignored. On the first CardBack that fails to load, it logs and returns false, and the
		/// card backs added before that one stay in m_OpenCardBacks.
		/// </summary>
		public bool LoadCardBacks(String text)
		{

			try
			{
				System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
				dom.XmlResolver = null;
				dom.LoadXml(text);
				var root = dom.DocumentElement;
				foreach (System.Xml.XmlNode bstaNode in root)
				{
					if (bstaNode is System.Xml.XmlElement)
					{
						System.Xml.XmlElement cardNode = bstaNode as System.Xml.XmlElement;
						if (cardNode.Name == "CardBack")
						{
							CardBack cardBack = new CardBack();
							if (!cardBack.LoadFromXml(cardNode))
							{
								LogUtil.LogError("LoadCardBacks Error ");
								return false;
							}
							m_OpenCardBacks.Add(cardBack);
						}
					}
				}

			}
			catch (Exception e)
			{
				LogUtil.Log("LoadCardBacks fail,error:" + e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Linear scan that returns the first card back whose m_Id matches, or null when none does.
		/// If an id was loaded twice, the earlier entry wins.
		/// </summary>
		public CardBack GetCardBack(ushort id)
		{
			for (int i = 0; i < m_OpenCardBacks.Count; i++)
			{
				if (m_OpenCardBacks[i].m_Id == id)
				{
					return m_OpenCardBacks[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Reads each DupDeck element into a DeckInfo and appends it to m_PracticeDecks. Decks
		/// whose m_IsBuy is 1 also go into m_TryoutDecks as the same object, so a change through
		/// one list shows in the other.
		/// </summary>
		public bool LoadPracticeDecks(String text)
		{
			try
			{
				System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
				dom.XmlResolver = null;
				dom.LoadXml(text);
				var root = dom.DocumentElement;
				// Counts only DupDeck elements. With children DupDeck, a comment and DupDeck, the
				// decks get indexes 0 and 1.
				ushort deckIndex = 0;
				foreach (System.Xml.XmlNode bstaNode in root)
				{
					if (bstaNode is System.Xml.XmlElement)
					{
						System.Xml.XmlElement cardNode = bstaNode as System.Xml.XmlElement;
						if (cardNode.Name == "DupDeck")
						{
							DeckInfo deckInfo = new DeckInfo();
							// The index is set before LoadFromXml runs, so the deck already
							// carries it while its XML is read.
							deckInfo.m_Deck.m_DeckIndex = deckIndex;
							if (!deckInfo.LoadFromXml(cardNode))
							{
								LogUtil.LogError("LoadPracticeDecks Error deckIndex " + deckIndex);
								return false;
							}
							m_PracticeDecks.Add(deckInfo);

							if (deckInfo.m_IsBuy == 1)
							{
								m_TryoutDecks.Add(deckInfo);
							}
							deckIndex++;

						}
					}
				}

			}
			catch (Exception e)
			{
				LogUtil.Log("LoadPracticeDecks fail,error:" + e.Message);
				return false;
			}

			return true;
		}


		/// <summary>
		/// Appends DupDeck entries to m_TryoutDecks with indexes starting again at 0. A deck added
		/// here can therefore share an index with one copied in by LoadPracticeDecks.
		/// </summary>
		public bool LoadTryoutDecks(String text)
		{
			try
			{
				System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
				dom.XmlResolver = null;
				dom.LoadXml(text);
				var root = dom.DocumentElement;
				ushort deckIndex = 0;
				foreach (System.Xml.XmlNode bstaNode in root)
				{
					if (bstaNode is System.Xml.XmlElement)
					{
						System.Xml.XmlElement cardNode = bstaNode as System.Xml.XmlElement;
						if (cardNode.Name == "DupDeck")
						{
							DeckInfo deckInfo = new DeckInfo();
							deckInfo.m_Deck.m_DeckIndex = deckIndex;
							if (!deckInfo.LoadFromXml(cardNode))
							{
								LogUtil.LogError("LoadTryoutDecks Error deckIndex " + deckIndex);
								return false;
							}

							m_TryoutDecks.Add(deckInfo);
							deckIndex++;

						}
					}
				}

			}
			catch (Exception e)
			{
				LogUtil.Log("LoadTryoutDecks fail,error:" + e.Message);
				return false;
			}

			return true;
		}


		/// <summary>
		/// Follows the same DupDeck pattern as the other deck loaders but fills m_PenglaiGiveCards.
		/// Decks read before a failing one stay in the list.
		/// </summary>
		public bool LoadPenglaiGiveCards(String text)
		{
			try
			{
				System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
				dom.XmlResolver = null;
				dom.LoadXml(text);
				var root = dom.DocumentElement;
				ushort deckIndex = 0;
				foreach (System.Xml.XmlNode bstaNode in root)
				{
					if (bstaNode is System.Xml.XmlElement)
					{
						System.Xml.XmlElement cardNode = bstaNode as System.Xml.XmlElement;
						if (cardNode.Name == "DupDeck")
						{
							DeckInfo deckInfo = new DeckInfo();
							deckInfo.m_Deck.m_DeckIndex = deckIndex;
							if (!deckInfo.LoadFromXml(cardNode))
							{
								LogUtil.LogError("LoadPenglaiGiveCards Error deckIndex " + deckIndex);
								return false;
							}
							m_PenglaiGiveCards.Add(deckInfo);

							deckIndex++;

						}
					}
				}

			}
			catch (Exception e)
			{
				LogUtil.Log("LoadPenglaiGiveCards fail,error:" + e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Parses the card XML with no catch. A bad document, or a Parse call inside ReadCardNode
		/// that throws, stops the loop, and the cards already stored stay in the indexes. A card
		/// that only fails a check is logged and skipped, and the method still returns true once
		/// the loop ends.
		/// </summary>
		public bool LoadCardData(String contex)
		{
			System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
			dom.XmlResolver = null;
			dom.LoadXml(contex);

			// Only element children of the root are read; a comment or text node directly under
			// the root is skipped.
			foreach (System.Xml.XmlNode childNode in dom.DocumentElement)
			{
				System.Xml.XmlElement node = childNode as System.Xml.XmlElement;
				if (node == null)
				{
					continue;
				}
				if (node.Name == "Card")
				{
					CardData cardData = new CardData();
					bool isSucceed = ReadCardNode(cardData, node);

					if (isSucceed)
					{
						// The indexer overwrites instead of throwing. A duplicate id never gets
						// this far, because ReadCardNode rejects it first.
						m_CardDataMap[cardData.m_Id] = cardData;
						if (cardData.GetType() == ECardType.Hero)
						{
							m_HeroCards.Add(cardData);
						}

						// The card is indexed under its colour slot as well as its id, so a colour
						// lookup has the same cards as the table.
						m_CardDataColorMap[cardData.GetColorIndex()].Add(cardData.m_Id);
					}
					else
					{
						LogUtil.LogError("CardDataMgr.LoadCardData Error CardId : " + cardData.m_Id);
						cardData = null;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Fills cardData from node and returns false on a duplicate id or on any part that fails
		/// to read. Required attributes are ID, SetNo, Type, Rarity, Color and Level; when one is
		/// missing its Parse call throws instead of returning false. Optional attributes keep
		/// whatever the CardData already had.
		/// </summary>
		private bool ReadCardNode(CardData cardData, System.Xml.XmlElement node)
		{
			// The ID is read first because the duplicate check below needs it before any other
			// work is done.
			cardData.m_Id = UInt16.Parse(node.GetAttribute("ID"));
			if (null != GetCardData(cardData.m_Id))
			{
				LogUtil.LogError("CardDataMgr.LoadCardData Exist CardId : " + cardData.m_Id);
				return false;
			}

			cardData.m_SetNo = UInt16.Parse(node.GetAttribute("SetNo"));

			// The icon id defaults to the card's own id. An IconCardId attribute replaces it only
			// when the value is above zero: ID 1001 with IconCardId 0 keeps 1001, while IconCardId
			// 1002 gives 1002.
			cardData.m_IconCardId = cardData.m_Id;   
			if (node.HasAttribute("IconCardId"))
			{
				UInt16 iconId = UInt16.Parse(node.GetAttribute("IconCardId"));
				if (iconId > 0)
				{
					cardData.m_IconCardId = iconId;
				}
			}
			cardData.m_Type = (ECardType)Int32.Parse(node.GetAttribute("Type"));
			cardData.m_Rarity = UInt16.Parse(node.GetAttribute("Rarity"));
			cardData.m_Color = (ECardColor)Int32.Parse(node.GetAttribute("Color"));
			cardData.m_Flag = 0;
			if (node.HasAttribute("SndType"))
			{
				cardData.m_SndType = UInt16.Parse(node.GetAttribute("SndType"));
			}

			cardData.m_Name = node.GetAttribute("Name");
			cardData.m_Rule = node.GetAttribute("RulesText");
			if (node.HasAttribute("Desc"))
				cardData.m_Desc = node.GetAttribute("Desc");

			if (node.HasAttribute("FromDesc"))
				cardData.m_FromDesc = node.GetAttribute("FromDesc");

			if( node.HasAttribute("SoundTitle"))
				cardData.m_SoundTitle = node.GetAttribute("SoundTitle");

			if (node.HasAttribute("XiulianLvl"))
			{
				cardData.m_XiulianLvl = UInt16.Parse(node.GetAttribute("XiulianLvl"));
			}

			if (node.HasAttribute("UseLvl"))
			{
				cardData.m_UseLvl = UInt16.Parse(node.GetAttribute("UseLvl"));
			}

			if (node.HasAttribute("NpcAIFlag"))
			{
				// Parsed as Int32 and then cast, so a negative value wraps in the default
				// unchecked context. For example, -1 is stored as 4294967295.
				cardData.m_OtherFlag = (UInt32)Int32.Parse(node.GetAttribute("NpcAIFlag"));
			}


			if (node.HasAttribute("NowDeckWeight"))
			{
				cardData.m_NowDeckWeight = UInt16.Parse(node.GetAttribute("NowDeckWeight"));
			}

			if (node.HasAttribute("LadderDeckWeight"))
			{
				cardData.m_LadderDeckWeight = UInt16.Parse(node.GetAttribute("LadderDeckWeight"));
			}


			if (node.HasAttribute("PiecesNum"))
			{
				cardData.m_PiecesNum = UInt16.Parse(node.GetAttribute("PiecesNum"));
			}


			// Every card type needs a Level. It comes either from a Level child element or from a
			// Level attribute, as ReadNumber explains.
			if (!ReadNumber(ref cardData.m_Level, node, "Level"))
			{
				LogUtil.LogError("CardDataMgr.LoadCardData Error Level : " + cardData.m_Id);
				return false;
			}
			// Power and Life are read only for the four fighting types. For other types both are
			// left untouched and may be absent from the XML.
			if (cardData.m_Type == ECardType.Creature
				|| cardData.m_Type == ECardType.CreatureWeapon
				|| cardData.m_Type == ECardType.Hero
				|| cardData.m_Type == ECardType.HeroWeapon)
			{
				if (!ReadNumber(ref cardData.m_Power, node, "Power"))
				{
					LogUtil.LogError("CardDataMgr.LoadCardData Error Power : " + cardData.m_Id);
					return false;
				}
				if (!ReadNumber(ref cardData.m_Life, node, "Life"))
				{
					LogUtil.LogError("CardDataMgr.LoadCardData Error Life : " + cardData.m_Id);
					return false;
				}
			}
			// For heroes, a MinDeckCount that is missing or 0 becomes 50, and a missing or 0
			// MaxDeckCount then copies the minimum. Both absent gives 50/50; Min 40 alone gives
			// 40/40; Max 60 alone gives 50/60.
			if (cardData.m_Type == ECardType.Hero)
			{
				if (node.HasAttribute("MinDeckCount"))
				{
					cardData.m_MinDeckCount = UInt16.Parse(node.GetAttribute("MinDeckCount"));
				}

				if (node.HasAttribute("MaxDeckCount"))
				{
					cardData.m_MaxDeckCount = UInt16.Parse(node.GetAttribute("MaxDeckCount"));
				}
				if (cardData.m_MinDeckCount == 0)
				{
					cardData.m_MinDeckCount = 50;
				}
				if (cardData.m_MaxDeckCount == 0)
				{
					cardData.m_MaxDeckCount = cardData.m_MinDeckCount;
				}

			}

			// Each reader below resets this counter and then counts its own elements, so after the
			// chain it holds only the count from the last reader that ran.
			int skillCount = 0;

			if (!ReadTriggerSkills(ref cardData, ref cardData.m_TriggerSkills, ref skillCount, node, "TriggerSkill"))
			{
				return false;
			}

			if (!ReadTriggerSkills(ref cardData, ref cardData.m_AttachTriggerSkills, ref skillCount, node, "AttachTriggerSkill"))
			{
				return false;
			}

			if (!ReadSpecialAbilitys(cardData, ref cardData.m_SpecialAbilitys, ref skillCount, node, "SpecialAbility"))
			{
				return false;
			}

			if (!ReadSpecialAbilitys(cardData, ref cardData.m_AttachSpecialAbilitys, ref skillCount, node, "AttachSpecialAbility"))
			{
				return false;
			}

			if (!ReadSkills(ref cardData, ref cardData.m_PassiveSkills, ref skillCount, node, "PassiveSkill"))
			{
				return false;
			}

			if (!ReadActiveSkills(ref cardData, ref cardData.m_ActiveSkills, ref skillCount, node, "ActiveSkill"))
			{
				return false;
			}
			if (!ReadActiveSkills(ref cardData, ref cardData.m_AttachActiveSkills, ref skillCount, node, "AttachActiveSkill"))
			{
				return false;
			}
			// Magic skills are read only for Magic and InstantMagic cards. For other types,
			// MagicSkill children are ignored.
			if (cardData.m_Type == ECardType.Magic || cardData.m_Type == ECardType.InstantMagic)
			{
				if (!ReadMagicSkills(ref cardData, ref cardData.m_MagicSkills, ref skillCount, node, "MagicSkill"))
				{
					return false;
				}
			}


			// ReadTexture always returns true, so a card that gets this far loads successfully.
			if (ReadTexture(cardData, ref cardData.m_TexturePath, node))
			{
				return true;
			}

			return false;
		}

		public void Shutdown()
		{
		}

		/// <summary>
		/// Looks the id up after passing it through CardData.GetBaseCardId. Returns null when the
		/// table has no entry for that key, which is how ReadCardNode detects that an id is new.
		/// </summary>
		public CardData GetCardData(UInt16 cardId)
		{
			return (CardData)m_CardDataMap[CardData.GetBaseCardId(cardId)];
		}
        /// <summary>
        /// Collects the ids of cards for which CanPlayerUse() is true, leaving out heroes.
        /// Hashtable does not define an order, so the list order should not be relied on.
        /// </summary>
        public List<UInt16> GetTotalCard()
        {
            List<UInt16> ret = new List<UInt16>();
            foreach (CardData data in m_CardDataMap.Values)
            {
                if (data.CanPlayerUse() && data.GetType() != ECardType.Hero)
                {
                    ret.Add(data.GetId());
                }
            }
            return ret;
        }

		/// <summary>
		/// Reads a Number given either as a child element named attrName, which is read through
		/// ReadNumberFromXml, or as a plain integer attribute with NumberType None. For example,
		/// &lt;Card Level="3"&gt; gives None and 3. When both are missing, Int32.Parse throws
		/// instead of the method returning false.
		/// </summary>
		protected static bool ReadNumber(ref Number number, System.Xml.XmlElement node, string attrName)
		{
			// A child element takes priority. The attribute is consulted only when no such element
			// exists.
			System.Xml.XmlElement element = (System.Xml.XmlElement)(node.SelectSingleNode(attrName));
			if (element == null)
			{
				number.m_NumberType = ENumberType.None;
				number.m_Value = Int32.Parse(node.GetAttribute(attrName));
			}
			else
			{
				if (!number.ReadNumberFromXml(element))
				{
					LogUtil.LogError("ReadNumber Error ArgName=" + attrName);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Keeps the path attribute of the last Texture child, because each match overwrites the
		/// one before. With no Texture child, texturePath keeps its previous value.
		/// </summary>
		protected static bool ReadTexture(CardData cardData, ref String texturePath, System.Xml.XmlElement cardNode)
		{
			for (int index = 0; index < cardNode.ChildNodes.Count; index++)
			{

				if (cardNode.ChildNodes[index].Name == "Texture")
				{
					System.Xml.XmlElement textureNode = (System.Xml.XmlElement)cardNode.ChildNodes[index];
					texturePath = textureNode.GetAttribute("path");
				}
			}

			return true;
		}

		/// <summary>
		/// Uses two passes over the children: the first counts elements named skillTypeName, the
		/// second fills an array of exactly that size. When there are none, skillDatas is not
		/// reassigned. Only PassiveSkill and MagicSkill are valid names here, and any other name
		/// fails on its first match.
		/// </summary>
		protected static bool ReadSkills(ref CardData cardData, ref SkillData[] skillDatas, ref int skillCount, System.Xml.XmlElement cardNode, string skillTypeName)
		{
			skillCount = 0;
			for (int index = 0; index < cardNode.ChildNodes.Count; index++)
			{
				if (cardNode.ChildNodes[index].Name == skillTypeName)
				{
					skillCount++;
				}
			}

			if (skillCount > 0)
			{
				skillDatas = new SkillData[skillCount];
				int count = 0;
				for (int index = 0; index < cardNode.ChildNodes.Count; index++)
				{
					if (cardNode.ChildNodes[index].Name == skillTypeName)
					{
						// This cast is safe because only elements carry a name that matches.
						// Comment and text nodes report names such as #comment instead.
						System.Xml.XmlElement skillNode = (System.Xml.XmlElement)cardNode.ChildNodes[index];

						skillDatas[count] = new SkillData();

						if (skillTypeName == "PassiveSkill")
						{
							skillDatas[count].m_SkillType = ESkillType.Passive;
						}
						else if (skillTypeName == "MagicSkill")
						{
							skillDatas[count].m_SkillType = ESkillType.Magic;
						}
						else
						{
							LogUtil.LogError("ReadSkills Error CardId=" + cardData.m_Id + " SkillType=" + skillTypeName + " Index=" + count);
							return false;
						}

						// The back-reference is set before ReadSkillDataFromXml so that the skill
						// already points at its card while its XML is read.
						skillDatas[count].m_CardData = cardData;
						if (!skillDatas[count].ReadSkillDataFromXml(skillNode))
						{
							LogUtil.LogError("ReadSkills Error CardId=" + cardData.m_Id + " SkillType=" + skillTypeName + " Index=" + count);
							return false;
						}
						count++;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Uses the same count-then-fill pattern, producing ActiveSkillData entries. Each entry
		/// reads its optional UseType attribute and its ActiveCondition children before the rest of
		/// the skill data. A failure partway through leaves an array with null slots after the
		/// failing index.
		/// </summary>
		protected static bool ReadActiveSkills(ref CardData cardData, ref ActiveSkillData[] skillDatas, ref int skillCount, System.Xml.XmlElement cardNode, string skillTypeName)
		{
			skillCount = 0;
			for (int index = 0; index < cardNode.ChildNodes.Count; index++)
			{
				if (cardNode.ChildNodes[index].Name == skillTypeName)
				{
					skillCount++;
				}
			}

			if (skillCount > 0)
			{
				skillDatas = new ActiveSkillData[skillCount];
				int count = 0;
				for (int index = 0; index < cardNode.ChildNodes.Count; index++)
				{
					if (cardNode.ChildNodes[index].Name == skillTypeName)
					{
						System.Xml.XmlElement skillNode = (System.Xml.XmlElement)cardNode.ChildNodes[index];

						skillDatas[count] = new ActiveSkillData();
						skillDatas[count].m_SkillType = ESkillType.Active;
						skillDatas[count].m_CardData = cardData;
						if (skillNode.HasAttribute("UseType"))
						{
							skillDatas[count].m_UseSkillLimitType = Int32.Parse(skillNode.GetAttribute("UseType"));
						}

						int conditionCount = 0;
						if (!ReadSkillConditions("ActiveCondition", ref skillDatas[count].m_ActiveConditions, ref conditionCount, skillNode))
						{
							return false;
						}
						if (!skillDatas[count].ReadSkillDataFromXml(skillNode))
						{
							LogUtil.LogError("ReadActiveSkills Error CardId=" + cardData.m_Id + " SkillType=" + skillTypeName + " Index=" + count);
							return false;
						}
						count++;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Reads each MagicSkill element into a MagicSkillData. ActiveCondition children go to
		/// m_ActiveConditions and UseCondition children to m_UseConditions, and both are read
		/// before the general skill data.
		/// </summary>
		protected static bool ReadMagicSkills(ref CardData cardData, ref MagicSkillData[] skillDatas, ref int skillCount, System.Xml.XmlElement cardNode, string skillTypeName)
		{
			skillCount = 0;
			for (int index = 0; index < cardNode.ChildNodes.Count; index++)
			{
				if (cardNode.ChildNodes[index].Name == skillTypeName)
				{
					skillCount++;
				}
			}

			if (skillCount > 0)
			{
				skillDatas = new MagicSkillData[skillCount];
				int count = 0;
				for (int index = 0; index < cardNode.ChildNodes.Count; index++)
				{
					if (cardNode.ChildNodes[index].Name == skillTypeName)
					{
						System.Xml.XmlElement skillNode = (System.Xml.XmlElement)cardNode.ChildNodes[index];

						skillDatas[count] = new MagicSkillData();
						skillDatas[count].m_SkillType = ESkillType.Magic;
						skillDatas[count].m_CardData = cardData;

						int conditionCount = 0;
						if (!ReadSkillConditions("ActiveCondition", ref skillDatas[count].m_ActiveConditions, ref conditionCount, skillNode))
						{
							return false;
						}

						conditionCount = 0;
						if (!ReadSkillConditions("UseCondition", ref skillDatas[count].m_UseConditions, ref conditionCount, skillNode))
						{
							return false;
						}

						if (!skillDatas[count].ReadSkillDataFromXml(skillNode))
						{
							LogUtil.LogError("ReadMagicSkills Error CardId=" + cardData.m_Id + " SkillType=" + skillTypeName + " Index=" + count);
							return false;
						}
						count++;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Builds TriggerSkillData entries whose TriggerCondition children are read first. A
		/// failure in ReadSkillDataFromXml returns false without a log line of its own, so any
		/// message has to come from that call.
		/// </summary>
		protected static bool ReadTriggerSkills(ref CardData cardData, ref TriggerSkillData[] skillDatas, ref int skillCount, System.Xml.XmlElement cardNode, string skillTypeName)
		{
			skillCount = 0;
			for (int index = 0; index < cardNode.ChildNodes.Count; index++)
			{
				if (cardNode.ChildNodes[index].Name == skillTypeName)
				{
					skillCount++;
				}
			}

			if (skillCount > 0)
			{
				skillDatas = new TriggerSkillData[skillCount];
				int count = 0;
				for (int index = 0; index < cardNode.ChildNodes.Count; index++)
				{
					if (cardNode.ChildNodes[index].Name == skillTypeName)
					{
						System.Xml.XmlElement skillNode = (System.Xml.XmlElement)cardNode.ChildNodes[index];

						skillDatas[count] = new TriggerSkillData();
						skillDatas[count].m_SkillType = ESkillType.Trigger;
						skillDatas[count].m_CardData = cardData;
						int conditionCount = 0;
						if (!ReadSkillConditions("TriggerCondition", ref skillDatas[count].m_TriggerConditions, ref conditionCount, skillNode))
						{
							return false;
						}

						if (!skillDatas[count].ReadSkillDataFromXml(skillNode))
						{
							return false;
						}
						count++;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Counts the elements named nodeName, allocates that many SpecialAbility objects and reads
		/// each one through ReadSpecialAbility. The card is passed along only so that a failure can
		/// be logged with its id.
		/// </summary>
		private static bool ReadSpecialAbilitys(CardData cardData, ref SpecialAbility[] specialAbility, ref int specialAbilityCount, System.Xml.XmlElement cardNode, string nodeName)
		{
			specialAbilityCount = 0;
			for (int index = 0; index < cardNode.ChildNodes.Count; index++)
			{
				if (cardNode.ChildNodes[index].Name == nodeName)
				{
					specialAbilityCount++;
				}
			}

			if (specialAbilityCount > 0)
			{
				specialAbility = new SpecialAbility[specialAbilityCount];

				int count = 0;

				for (int index = 0; index < cardNode.ChildNodes.Count; index++)
				{
					if (cardNode.ChildNodes[index].Name == nodeName)
					{
						System.Xml.XmlElement skillNode = (System.Xml.XmlElement)cardNode.ChildNodes[index];

						specialAbility[count] = new SpecialAbility();

						if (!ReadSpecialAbility(cardData, specialAbility[count], skillNode))
						{
							return false;
						}

						count++;
					}
				}
			}

			return true;

		}

		/// <summary>
		/// Collects every child of skillNode named conditionName into a Condition array. Each
		/// Condition needs an integer Type attribute before its arguments are read. With no
		/// matching children, conditions is not reassigned and conditionCount ends at 0.
		/// </summary>
		public static bool ReadSkillConditions(string conditionName, ref Condition[] conditions, ref int conditionCount, System.Xml.XmlElement skillNode)
		{
			conditionCount = 0;
			for (int index = 0; index < skillNode.ChildNodes.Count; index++)
			{
				if (skillNode.ChildNodes[index].Name == conditionName)
				{
					conditionCount++;
				}
			}

			if (conditionCount > 0)
			{
				conditions = new Condition[conditionCount];

				int count = 0;

				for (int index = 0; index < skillNode.ChildNodes.Count; index++)
				{
					if (skillNode.ChildNodes[index].Name == conditionName)
					{
						System.Xml.XmlElement conditionNode = (System.Xml.XmlElement)skillNode.ChildNodes[index];

						conditions[count] = new Condition();
						conditions[count].m_ConditionType = Int32.Parse(conditionNode.GetAttribute("Type"));

						// Arguments are read only after the condition type is set, so the reader
						// can already see the type.
						if (!conditions[count].ReadCardArgsFromXml(conditionNode, null))
						{
							LogUtil.LogError("ErrorSkillConditionData Index=" + count);
							return false;
						}

						count++;
					}
				}
			}

			return true;

		}

		/// <summary>
		/// Sets the effect type from the Type attribute, reads any Condition children, then reads
		/// the effect's own arguments. A failure at either step logs the card id and returns false.
		/// </summary>
		public static bool ReadSkillEffect(ref CardData cardData, ESkillType skillType, ref SkillEffectData skillEffectData, System.Xml.XmlElement skillEffectNode)
		{
			skillEffectData.m_SkillEffectType = (ESkillEffect)Int32.Parse(skillEffectNode.GetAttribute("Type"));

			int conditionCount = 0;
			if (!ReadSkillConditions("Condition", ref skillEffectData.m_Conditions, ref conditionCount, skillEffectNode))
			{
				LogUtil.LogError("ReadSkillEffect ErrorConditionData CardId=" + cardData.m_Id);
				return false;
			}
			if (!skillEffectData.ReadCardArgsFromXml(skillEffectNode, null))
			{
				LogUtil.LogError("ReadSkillEffect ErrorSkillEffectData CardId=" + cardData.m_Id);
				return false;
			}

			return true;

		}


		/// <summary>
		/// Fills a card filter from the node. Type is required and the scalar attributes are
		/// optional. Level, Power, Life, Slot and CardCount child elements are read only when
		/// present, so their fields otherwise keep their earlier values. Repeated CardFlag, SndType
		/// and SpecialAbility children each become arrays sized by a counting pass.
		/// </summary>
		private static bool ReadCardOption(ref CardOption cardOption, System.Xml.XmlElement node)
		{
			cardOption.m_CardOption = (ECardOption)Int32.Parse(node.GetAttribute("Type"));
			if (node.HasAttribute("Fighter"))
			{
				cardOption.m_FighterOption = (EFighterOption)Int32.Parse(node.GetAttribute("Fighter"));
			}
			if (node.HasAttribute("Control"))
			{
				cardOption.m_ControlOption = UInt32.Parse(node.GetAttribute("Control"));
			}
			if (node.HasAttribute("CardZone"))
			{
				cardOption.m_CardZone = UInt32.Parse(node.GetAttribute("CardZone"));
			}
			if (node.HasAttribute("CardType"))
			{
				cardOption.m_CardType = UInt32.Parse(node.GetAttribute("CardType"));
			}
			if (node.HasAttribute("CardColor"))
			{
				cardOption.m_CardColor = UInt32.Parse(node.GetAttribute("CardColor"));
			}
			if (node.HasAttribute("CardId"))
			{
				cardOption.m_CardId = UInt16.Parse(node.GetAttribute("CardId"));
			}


			// SelectSingleNode with a bare name matches only the first direct child element with
			// that name, so any further Level children are ignored.
			System.Xml.XmlElement element = (System.Xml.XmlElement)node.SelectSingleNode("Level");
			if (element != null)
			{
				cardOption.m_LevelCompare = new CompareValue();
				if (!ReadCompareValue(cardOption.m_LevelCompare, element))
				{
					LogUtil.LogError("ReadCompareValue Error Level");
					return false;
				}
			}
			element = (System.Xml.XmlElement)node.SelectSingleNode("Power");
			if (element != null)
			{
				cardOption.m_PowerCompare = new CompareValue();
				if (!ReadCompareValue(cardOption.m_PowerCompare, element))
				{
					LogUtil.LogError("ReadCompareValue Error Power");
					return false;
				}
			}
			element = (System.Xml.XmlElement)node.SelectSingleNode("Life");
			if (element != null)
			{
				cardOption.m_LifeCompare = new CompareValue();
				if (!ReadCompareValue(cardOption.m_LifeCompare, element))
				{
					LogUtil.LogError("ReadCompareValue Error Life");
					return false;
				}
			}
			element = (System.Xml.XmlElement)node.SelectSingleNode("Slot");
			if (element != null)
			{
				cardOption.m_SlotOption = new SlotOption();
				if (!ReadSlotOption(cardOption.m_SlotOption, element))
				{
					LogUtil.LogError("ReadCardOption Error Slot");
					return false;
				}
			}
			element = (System.Xml.XmlElement)node.SelectSingleNode("CardCount");
			if (element != null)
			{
				cardOption.m_CardCount = new Number();
				if (!cardOption.m_CardCount.ReadNumberFromXml(element))
				{
					LogUtil.LogError("ReadCardOption Error CardCount");
					return false;
				}
			}
			int cardFlagCount = 0;
			for (int index = 0; index < node.ChildNodes.Count; index++)
			{
				if (node.ChildNodes[index].Name == "CardFlag")
				{
					cardFlagCount++;
				}
			}
			if (cardFlagCount > 0)
			{
				cardOption.m_CardFlags = new CardFlag[cardFlagCount];
				int count = 0;
				for (int index = 0; index < node.ChildNodes.Count; index++)
				{
					if (node.ChildNodes[index].Name == "CardFlag")
					{
						System.Xml.XmlElement cardFlagNode = (System.Xml.XmlElement)node.ChildNodes[index];
						cardOption.m_CardFlags[count] = new CardFlag();
						if (!cardOption.m_CardFlags[count].ReadCardFlagFromXml(cardFlagNode))
						{
							LogUtil.LogError("ReadCardOption Error CardFlag");
							return false;
						}
						count++;
					}
				}
			}

			// Each SndType child adds the ushort held in its Value attribute.
			int sndNums = 0;
			for (int index = 0; index < node.ChildNodes.Count; index++)
			{
				if (node.ChildNodes[index].Name == "SndType")
				{
					sndNums++;
				}
			}
			if (sndNums > 0)
			{
				cardOption.m_SndTypes = new ushort[sndNums];
				int count = 0;
				for (int index = 0; index < node.ChildNodes.Count; index++)
				{
					if (node.ChildNodes[index].Name == "SndType")
					{
						System.Xml.XmlElement cardFlagNode = (System.Xml.XmlElement)node.ChildNodes[index];
						cardOption.m_SndTypes[count] = ushort.Parse(cardFlagNode.GetAttribute("Value"));
						count++;
					}
				}
			}

			//特性配置
			int specialCount = 0;
			// Only the Type attribute of each SpecialAbility child is kept. Unlike
			// ReadSpecialAbility, this reads no conditions or arguments.
			for (int index = 0; index < node.ChildNodes.Count; index++)
			{
				if (node.ChildNodes[index].Name == "SpecialAbility")
				{
					specialCount++;
				}
			}
			if (specialCount > 0)
			{
				cardOption.m_SpecialAbilitys = new ESpecialAbilityType[specialCount];
				int count = 0;
				for (int index = 0; index < node.ChildNodes.Count; index++)
				{
					if (node.ChildNodes[index].Name == "SpecialAbility")
					{
						System.Xml.XmlElement cardFlagNode = (System.Xml.XmlElement)node.ChildNodes[index];
						cardOption.m_SpecialAbilitys[count] = (ESpecialAbilityType)int.Parse(cardFlagNode.GetAttribute("Type"));
						count++;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Maps the element name to an EOptionType and a boxed value; an unknown name sets None and
		/// fails. The arg is assigned before parsing, so on failure it still holds a partly filled
		/// object.
		/// </summary>
		public static bool ReadArg(ref object arg, ref short optionType, System.Xml.XmlElement argNode)
		{
			string nodeName = argNode.Name;

			// Simple kinds such as Fighter, CardType, CardColor, CardZone, DamageType, SkillFlag
			// and Time store a boxed Int32 from the Value attribute. A missing or non-numeric
			// Value makes Parse throw.
			if ("Fighter" == nodeName)
			{
				optionType = (short)EOptionType.Fighter;
				arg = (object)Int32.Parse(argNode.GetAttribute("Value"));
			}
			else if ("Card" == nodeName)
			{
				optionType = (short)EOptionType.Card;
				CardOption card = new CardOption();
				arg = card;
				if (!ReadCardOption(ref card, argNode))
				{
					LogUtil.LogError("ReadCardArgs Error CardOption");
					return false;
				}
			}
			else if ("CardType" == nodeName)
			{
				optionType = (short)EOptionType.CardType;
				arg = (object)Int32.Parse(argNode.GetAttribute("Value"));
			}
			else if ("CardColor" == nodeName)
			{
				optionType = (short)EOptionType.CardColor;
				arg = (object)Int32.Parse(argNode.GetAttribute("Value"));
			}
			else if ("CardZone" == nodeName)
			{
				optionType = (short)EOptionType.CardZone;
				arg = (object)Int32.Parse(argNode.GetAttribute("Value"));
			}
			else if ("Slot" == nodeName)
			{
				optionType = (short)EOptionType.Slot;
				SlotOption slot = new SlotOption();
				arg = slot;
				if (!ReadSlotOption(slot, argNode))
				{
					LogUtil.LogError("ReadArg Error Slot");
					return false;
				}
			}
			else if ("Number" == nodeName)
			{
				optionType = (short)EOptionType.Number;
				Number num = new Number();
				arg = num;
				if (!num.ReadNumberFromXml(argNode))
				{
					LogUtil.LogError("ReadCardArgs Error Number");
					return false;
				}
			}
			else if ("CompareValue" == nodeName)
			{
				optionType = (short)EOptionType.CompareValue;
				CompareValue compareValue = new CompareValue();
				arg = compareValue;
				if (!ReadCompareValue(compareValue, argNode))
				{
					LogUtil.LogError("ReadCardArgs Error CompareValue");
					return false;
				}
			}
			else if ("FighterControl" == nodeName)
			{
				// Both Fighter and Control attributes are required. The branch has no failure
				// path, so an error only shows up as an exception from Parse.
				optionType = (short)EOptionType.FighterControl;
				FighterControl fighterControl = new FighterControl();
				arg = fighterControl;
				fighterControl.m_FighterOption = (EFighterOption)Int32.Parse(argNode.GetAttribute("Fighter"));
				fighterControl.m_ControlOption = (EControlType)Int32.Parse(argNode.GetAttribute("Control"));
			}
			else if ("FighterCardZone" == nodeName)
			{
				optionType = (short)EOptionType.FighterCardZone;
				FighterCardZone fighterCardZone = new FighterCardZone();
				arg = fighterCardZone;
				// Fighter is optional here and CardZone is required.
				if (argNode.HasAttribute("Fighter"))
				{
					fighterCardZone.m_FighterOption = (EFighterOption)Int32.Parse(argNode.GetAttribute("Fighter"));
				}

				fighterCardZone.m_CardZone = UInt32.Parse(argNode.GetAttribute("CardZone"));
			}
			else if ("SpecialAbility" == nodeName)
			{
				optionType = (short)EOptionType.SpecialAbility;
				SpecialAbility specialAblity = new SpecialAbility();
				arg = specialAblity;
				// Passing null for the card means a failure in the ability's own arguments is not
				// logged by ReadSpecialAbility, so this line logs it instead.
				if (!ReadSpecialAbility(null, specialAblity, argNode))
				{
					LogUtil.LogError("ReadArg Error SpecialAbility");
					return false;
				}
			}
			else if ("DamageType" == nodeName)
			{
				optionType = (short)EOptionType.DamageType;
				arg = (object)Int32.Parse(argNode.GetAttribute("Value"));
			}
			else if ("SkillFlag" == nodeName)
			{
				optionType = (short)EOptionType.SkillFlag;
				arg = (object)Int32.Parse(argNode.GetAttribute("Value"));
			}
			else if ("Time" == nodeName)
			{
				optionType = (short)EOptionType.Time;
				arg = (object)Int32.Parse(argNode.GetAttribute("Value"));
			}
			else if ("TriggerSkill" == nodeName)
			{
				optionType = (short)EOptionType.TriggerSkill;

				TriggerSkillData triggerSkillData = new TriggerSkillData();
				arg = triggerSkillData;

				triggerSkillData.m_SkillType = ESkillType.Trigger;
				// A trigger skill read as an argument belongs to no card. It reads its
				// TriggerCondition children first and then its skill data from the same element.
				triggerSkillData.m_CardData = null;

				int triggerCount = 0;
				if (!ReadSkillConditions("TriggerCondition", ref triggerSkillData.m_TriggerConditions, ref triggerCount, argNode))
				{
					return false;
				}

				if (!triggerSkillData.ReadSkillDataFromXml(argNode))
				{
					LogUtil.LogError("ReadArg Error TriggerSkill");
					return false;
				}
			}
			else if ("String" == nodeName)
			{
				optionType = (short)EOptionType.String;
				// The attribute text is stored as it is, without conversion.
				arg = argNode.GetAttribute("Value");
			}
			else
			{
				optionType = (short)EOptionType.None;
				LogUtil.LogError("ReadArg Error optionType : " + nodeName);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads the comparison type from the CompareType attribute, then lets the object read its
		/// numeric part from the same element. Only that second step can return false; a bad
		/// CompareType throws.
		/// </summary>
		public static bool ReadCompareValue(CompareValue compareValue, System.Xml.XmlElement node)
		{
			compareValue.m_CompareType = (ECompareType)Int32.Parse(node.GetAttribute("CompareType"));
			if (!compareValue.ReadNumberFromXml(node))
			{
				LogUtil.LogError("ReadCompareValue Error");
				return false;
			}

			return true;
		}


		/// <summary>
		/// Type is required, while Fighter, SlotRelationType and SlotCount are set only when
		/// present. The slot's nested arguments are then read from the same element.
		/// </summary>
		public static bool ReadSlotOption(SlotOption slotOption, System.Xml.XmlElement node)
		{
			slotOption.m_SlotOption = (ESlotOption)Int32.Parse(node.GetAttribute("Type"));
			if (node.HasAttribute("Fighter"))
			{
				slotOption.m_FighterOption = (EFighterOption)Int32.Parse(node.GetAttribute("Fighter"));
			}
			if (node.HasAttribute("SlotRelationType"))
			{
				slotOption.m_SlotRelationOption = (ESlotRelationOption)Int32.Parse(node.GetAttribute("SlotRelationType"));
			}
			if (node.HasAttribute("SlotCount"))
			{
				slotOption.m_SlotCount = Int32.Parse(node.GetAttribute("SlotCount"));
			}


			if (!slotOption.ReadCardArgsFromXml(node, ""))
			{
				LogUtil.LogError("ReadSlotOption Error Args");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the ability type, its optional Text, its Condition children and then its own
		/// arguments, in that order. Failures in conditions are always logged. A failure in the
		/// final argument read is logged only when cardData is not null.
		/// </summary>
		public static bool ReadSpecialAbility(CardData cardData, SpecialAbility specialAbility, System.Xml.XmlElement skillNode)
		{
			specialAbility.m_SpecialAbilityType = (ESpecialAbilityType)Int32.Parse(skillNode.GetAttribute("Type"));
			if (skillNode.HasAttribute("Text"))
			{
				specialAbility.m_Text = skillNode.GetAttribute("Text");
			}
			// Although named triggerCount, this counts Condition children so the array can be
			// sized exactly before the second pass fills it.
			int triggerCount = 0;
			for (int index = 0; index < skillNode.ChildNodes.Count; index++)
			{
				if (skillNode.ChildNodes[index].Name == "Condition")
				{
					triggerCount++;
				}
			}
			if (triggerCount > 0)
			{
				specialAbility.m_Conditions = new Condition[triggerCount];

				int count = 0;
				for (int index = 0; index < skillNode.ChildNodes.Count; index++)
				{
					if (skillNode.ChildNodes[index].Name == "Condition")
					{
						System.Xml.XmlElement triggerNode = (System.Xml.XmlElement)skillNode.ChildNodes[index];

						specialAbility.m_Conditions[count] = new Condition();
						specialAbility.m_Conditions[count].m_ConditionType = Int32.Parse(triggerNode.GetAttribute("Type"));

						if (!specialAbility.m_Conditions[count].ReadCardArgsFromXml(triggerNode, null))
						{
							LogUtil.LogError("ErrorSpecialAbilityConditionData Index=" + count);
							return false;
						}

						count++;
					}
				}
			}

			if (!specialAbility.ReadCardArgsFromXml(skillNode, null))
			{
				if (cardData != null)
				{
					LogUtil.LogError("ErrorSpecialAbility CardId=" + cardData.m_Id);
				}
				return false;
			}
			return true;
		}

	}
}
