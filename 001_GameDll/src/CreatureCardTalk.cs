/*
 * Keeps one-shot dialogue lines for cards in the current dungeon level, with one list for the
 * local player's cards and one for NPC cards, both copied from the level data by EnterDup.
 * ShowTalk finds the first unshown entry for a card's id, marks it shown and returns its message
 * and delay, and can also pop up a talk box over the card. ReEnterDup rebuilds the lists after a
 * reconnect and marks entries as shown for cards already in battle or graveyard zones, so their
 * lines are not played again. The single instance comes from GetInstance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameDll
{
	public class CreatureCardTalk
	{
        //图鉴对话数据是根据关卡数据的，NPC卡是关卡level表配置的，玩家卡是卡图鉴配置的

        List<CardTalkData> m_NpcCardTalkDatas;//npc卡牌对话数据
        List<CardTalkData> m_PlayerCardTalkDatas;//玩家卡牌对话数据

        static CreatureCardTalk m_Instance;
        public static CreatureCardTalk GetInstance()
        {
            if (m_Instance == null)
                m_Instance = new CreatureCardTalk();
            return m_Instance;
        }

        private CreatureCardTalk()
        {
        }

        /// <summary>
        /// Setting both lists to null matters because ReEnterDup treats null lists as a sign that
        /// the dungeon has not been entered yet.
        /// </summary>
        private void Clear()
        {
            if (m_NpcCardTalkDatas != null)
            {
                m_NpcCardTalkDatas.Clear();
                m_NpcCardTalkDatas = null;
            }

            if(m_PlayerCardTalkDatas != null)
            {
                m_PlayerCardTalkDatas.Clear();
                m_PlayerCardTalkDatas = null;
            }


        }

        public void EnterDup()
        {
            Clear();

            // If the level has no data, both lists stay null after Clear, so every later ShowTalk
            // call finds no entries and returns false.
            ushort curLevel = Player.GetLocalPlayer().m_DupScene.m_CurLevelId;
            LevelData leveldata = DupDataMgr.GetInstance().GetLevelData(curLevel);
            if (leveldata == null)
                return;

            m_NpcCardTalkDatas = new List<CardTalkData>();
            m_PlayerCardTalkDatas = new List<CardTalkData>();

            // The lists hold the same entry objects as the level data, so setting m_isShow here
            // also marks them in the level data. Each list is copied so that it can be reset per
            // dungeon without changing the level data's list.
            m_NpcCardTalkDatas.InsertRange(0, leveldata.m_NpcCardTalkDatas);
            m_PlayerCardTalkDatas.InsertRange(0, leveldata.m_PlayerCardTalkDatas);
        }

        public void ReEnterDup(Scene scene)
        {
            // If both lists exist, the dungeon was already entered in this session, so the shown
            // flags are kept as they are.
            if (m_NpcCardTalkDatas != null && m_PlayerCardTalkDatas != null) return;

            //不然只有可能是首次进入重连
            if (scene.GetLocalFighter() == null || scene.GetOpponentFighter() == null) return;
            // EnterDup can leave the lists null when level data is missing; the level data check
            // below returns early in that case.
            EnterDup();

            //寻找可能存在的弹卡
            List<Card>[] cards = {scene.GetLocalFighter().m_BattleZone.m_Cards,
                                     scene.GetLocalFighter().m_GraveyardZone.m_Cards,
                                       scene.GetOpponentFighter().m_BattleZone.m_Cards,
                                       scene.GetOpponentFighter().m_GraveyardZone.m_Cards};
        
            ushort curLevel = Player.GetLocalPlayer().m_DupScene.m_CurLevelId;
            LevelData leveldata = DupDataMgr.GetInstance().GetLevelData(curLevel);
            if (leveldata == null)
                return;

            foreach(List<Card> cardlist in cards)
            {
                foreach(Card card in cardlist)
                {
                    if (card == null) continue;
                    List<CardTalkData> talkDatas;
                    // Each card on the field or in a graveyard uses up one entry, as ShowTalk
                    // would have, so two cards with the same id use up two entries.
                    if (card.GetOwner() == scene.GetLocalFighter())
                        talkDatas = m_PlayerCardTalkDatas;
                    else
                        talkDatas = m_NpcCardTalkDatas;

                    if(talkDatas != null)
                    {
                        foreach (CardTalkData data in talkDatas)
                        {
                            if (data.m_isShow == false && data.m_CardId == card.m_CardId)
                            {
                                data.m_isShow = true;
                                break;
                            }
                        }
                    }
                    

     
                }
            }
        }

        public bool ShowTalk(Card card)
        {
            string temp = "";
            float delay = 0f;
            return ShowTalk(card,ref temp,ref delay,true);
        }


		/// <summary>
		/// A card uses the player list when its owner is the local fighter of Scene.Get(), and the
		/// NPC list otherwise. delay is written only on success, so callers should not read it
		/// after a false return.
		/// </summary>
		public bool ShowTalk (Card card,ref string msg,ref float delay,bool immediatelyShow = false)
        {
            msg = "";
            ushort curLevel = Player.GetLocalPlayer().m_DupScene.m_CurLevelId;
            LevelData leveldata = DupDataMgr.GetInstance().GetLevelData(curLevel);
            if (leveldata == null)
                return false;

            //- 怪物/玩家卡牌，在战场上时候播放

            List<CardTalkData> talkDatas;
            if (card.GetOwner() == Scene.Get().GetLocalFighter())
                talkDatas = m_PlayerCardTalkDatas;
            else
                talkDatas = m_NpcCardTalkDatas;

            if (talkDatas != null)
            {
                foreach (CardTalkData data in talkDatas)
                {
                    if (data.m_isShow == false && data.m_CardId == card.m_CardId)
                    {
                        data.m_isShow = true;
                        // An entry with an empty message is still marked shown and ends the
                        // search, so the card's next entry is not reached on this call and false
                        // is returned.
                        if (data.m_Msg != "") 
                        {
                            msg = data.m_Msg;
                            delay = data.m_DelayTime;
                            if (immediatelyShow)
                            {
                                // The talk box sits at offset (1.5, 0, 1) from the card's
                                // transform and lasts 2 seconds. It is named "showTalk" so other
                                // code can find it by name.
                                Vector3 offset = new Vector3(1.5f, 0, 1);
                                GuideMgr.GetInstance().ShowMsgTipOnTransPosCt(card.GetTransform(), "GuideTalkBox", offset, data.m_Msg, 2.0f).transform.name = "showTalk";
                            }
                            return true;
                        }

                        break;
                    }
                }
            }

            return false;
        }
	}
}
