/*
 * Saves, deletes and reloads a deck as a text file under SaveData/TmpDeckData/<local player entity
 * id>. All three methods derive the same file name from the scene: the deck index for None, Invite
 * and LadderMatch, Now.tmp or Now8.tmp for the two Now match scenes, and for any other scene they
 * do nothing. The file holds the modify count, deck name and hero card id on one line each, then
 * one "id count" line per main card, then an optional ReserveCards marker followed by reserve
 * lines, which LoadDeckDataFromLocalFile parses back into the deck.
 */
using System;
using UnityEngine;
using GameDll;

namespace GameDll
{
    public class DeckHelper
    {
        public static void SaveDeckDataToLocalFile(Deck deck, ESceneType sceneType)
        {
            // Both directory levels are created when missing, because FileInfo.CreateText does not
            // create folders.
            string path = Util.GetWritePath("SaveData/TmpDeckData");
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(path);
            if (!di.Exists)
            {
                di.Create();
            }

            path = path + "/" + Player.GetLocalPlayer().m_EntityId;
            di = new System.IO.DirectoryInfo(path);
            if (!di.Exists)
            {
                di.Create();
            }

            string saveFileName = "";
            if (sceneType == ESceneType.None || sceneType == ESceneType.Invite || sceneType == ESceneType.LadderMatch)
            {
                saveFileName = path + "/" + deck.m_DeckIndex + ".tmp";
            }
            else if (sceneType == ESceneType.NowMatch)
            {
                saveFileName = path + "/Now.tmp";
            }
            else if (sceneType == ESceneType.Now8Match)
            {
                saveFileName = path + "/Now8.tmp";
            }
            else
            {
                return;
            }
            

            string dataStr = deck.m_ModifyCount.ToString();
            dataStr += "\n" + deck.m_DeckName;
            dataStr += "\n" + deck.m_HeroCardId.ToString();
            // Pass 0 writes the main cards; pass 1 writes the ReserveCards marker and the reserve
            // cards only when the reserve map is non-empty, so a deck with no reserves has no
            // marker.
            for (int i = 0; i < 2; i++)
            {
                System.Collections.Hashtable cardMap = i == 0 ? deck.m_MainCards : deck.m_ReserveCards;
                if (i == 1)
                {
                    if (cardMap.Count == 0)
                    {
                        break;
                    }
                    dataStr += "\nReserveCards";
                }
                foreach (ushort cardId in cardMap.Keys)
                {
                    // Counts are stored boxed in the Hashtable; this unboxing cast throws unless
                    // the stored value is a ushort.
                    ushort num = (ushort)cardMap[cardId];
                    CardData cardData = CardDataMgr.GetInstance().GetCardData(cardId);
                    // An id without card data ends the method before anything is written, so any
                    // earlier file is left as it was.
                    if (cardData == null)
                    {
                        return;
                    }
                    dataStr += "\n" + cardId.ToString() + " " + num.ToString();
                }
            }

            //写
            System.IO.FileInfo fi = new System.IO.FileInfo(saveFileName);
            // CreateText replaces the contents of an existing file with the same name.
            System.IO.StreamWriter sw = fi.CreateText();
            sw.WriteLine(dataStr);
            sw.Close();
            sw.Dispose();
            LogUtil.Log("SaveDeckDataToLocalFile " + saveFileName);
        }

        /// <summary>
        /// Builds the same path as the save method but creates no folders; a missing file is simply
        /// left alone.
        /// </summary>
        public static void DeleteLocalDeckData(Deck deck, ESceneType sceneType)
        {
            string path = Util.GetWritePath("SaveData/TmpDeckData");
            path = path + "/" + Player.GetLocalPlayer().m_EntityId;
            string saveFileName = "";

            if (sceneType == ESceneType.None || sceneType == ESceneType.Invite || sceneType == ESceneType.LadderMatch)
            {
                saveFileName = path + "/" + deck.m_DeckIndex + ".tmp";
            }
            else if (sceneType == ESceneType.NowMatch)
            {
                saveFileName = path + "/Now.tmp";
            }
            else if (sceneType == ESceneType.Now8Match)
            {
                saveFileName = path + "/Now8.tmp";
            }
            else
            {
                return;
            }

            System.IO.FileInfo fi = new System.IO.FileInfo(saveFileName);
            if (fi.Exists)
            {
                fi.Delete();
                LogUtil.Log("DeleteLocalDeckData fileName=" + deck.m_DeckIndex + ".tmp");
            }
        }

        /// <summary>
        /// Returns true only when the file exists, has at least three lines and every line parses
        /// into valid data. Fields and cards are written into deck as they are read, so a false
        /// return can leave deck partly filled.
        /// </summary>
        public static bool LoadDeckDataFromLocalFile(Deck deck, ESceneType sceneType)
        {
            string path = Util.GetWritePath("SaveData/TmpDeckData");
            path = path + "/" + Player.GetLocalPlayer().m_EntityId;
            string saveFileName = "";

            if (sceneType == ESceneType.None || sceneType == ESceneType.Invite || sceneType == ESceneType.LadderMatch)
            {
                saveFileName = path + "/" + deck.m_DeckIndex + ".tmp";
            }
            else if (sceneType == ESceneType.NowMatch)
            {
                saveFileName = path + "/Now.tmp";
            }
            else if (sceneType == ESceneType.Now8Match)
            {
                saveFileName = path + "/Now8.tmp";
            }
            else
            {
                return false;
            }

            System.IO.FileInfo fi = new System.IO.FileInfo(saveFileName);
            if (fi.Exists)
            {
                System.IO.StreamReader sr = System.IO.File.OpenText(saveFileName);
                string str = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                // The trailing newline from WriteLine leaves an empty last element, which splits
                // into a single part and is skipped below.
                string[] strArr = str.Split('\n');
                if (strArr != null && strArr.Length > 2)
                {
                    try
                    {
                        deck.m_ModifyCount = ushort.Parse(strArr[0]);
                        deck.m_DeckName = strArr[1];

                        if (strArr.Length > 2)
                        {
                            deck.m_HeroCardId = ushort.Parse(strArr[2]);
                            // A hero id of 0 skips the hero check; any other id must name a Hero
                            // card.
                            if (deck.m_HeroCardId > 0)
                            {
                                CardData heroCardData = CardDataMgr.GetInstance().GetCardData(deck.m_HeroCardId);
                                if (heroCardData == null || heroCardData.GetType() != ECardType.Hero)
                                {
                                    return false;
                                }
                            }
                        }

                        System.Collections.Hashtable cardMap = deck.m_MainCards;
                        // Card lines start at index 3, and every line after the ReserveCards
                        // marker goes into the reserve map.
                        for (int i = 3; i < strArr.Length; i++)
                        {
                            if (strArr[i] == "ReserveCards")
                            {
                                cardMap = deck.m_ReserveCards;
                            }
                            else
                            {
                                string[] arr = strArr[i].Split(' ');
                                if (arr.Length >= 2)
                                {
                                    ushort cardId = ushort.Parse(arr[0]);
                                    ushort num = ushort.Parse(arr[1]);
                                    if (CardDataMgr.GetInstance().GetCardData(cardId) == null)
                                    {
                                        return false;
                                    }
                                    // A zero count is treated as a corrupt file.
                                    if (num == 0)
                                    {
                                        return false;
                                    }
                                    // Hashtable.Add throws on an id already in the map, including
                                    // one the deck held before loading; the catch below turns that
                                    // into false.
                                    cardMap.Add(cardId, num);
                                }
                            }
                        }

                    }
                    catch (System.Exception ex)
                    {
                        // Parse failures, counts above 65535 and duplicate ids all end here: the
                        // message is logged and the load reports failure.
                        LogUtil.Log("LoadDeckDataFromLocalFile Ex=" + ex.Message);
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
