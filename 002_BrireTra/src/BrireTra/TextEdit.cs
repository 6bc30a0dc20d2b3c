/*
 * Drives a Unity screen for editing card rule text. Once the card editor's data folder is known,
 * it loads keywords and cards, shows one card at a time on a template card object, and previews
 * edited rules with keywords in bold. It saves each rule back both to memory and to the editor's
 * XML. The folder path is kept in the static m_CardEditPath, persisted in PlayerPrefs and read by
 * CardDataEditor, so it must be valid before StartEdit runs. The current card's id lives only in
 * the m_CurrentCardId label, which navigation and saving parse back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using BrireTra;
using GameDll;

namespace BrireTra
{
    public class TextEdit : MonoBehaviour
    {
        public GameObject m_CardObj;//template card object
        public InputField m_InputField;//Edit field for card rule
        public Button m_PreViewBtn;//preview changes on template obj
        public Button m_SaveBtn;//save Rule
        public Button m_NextBtn;//next card button
        public Button m_FrontBtn;//front card button
        public InputField m_ToId;//Go To Card with Id
        public Button m_ToIdBtn;//ToIdBtn
        public Text m_CurrentCardId;//cardId of current Card
        public Text m_CurrentCardName;//cardName of current Card
        public Text m_CurrentCardDes;//cardDes of current Card

        public InputField m_CardEditPathObj;//卡牌编辑器路径设置输入框
        public Button m_CardEditPathBtn;//卡牌编辑器路径设置按钮
        public Button m_CleanCardEditPathBtn;//卡牌编辑器路径设置清除按钮
        public GameObject m_TipsPanel;//提示面板
        public Button m_HelpBtn;//打开提示面板按钮

        private CardDataEditor m_CardDataManager;
        private Keywords m_Keywords;
        /// <summary>
        /// Shared with CardDataEditor; Awake overwrites this initial value with the saved
        /// PlayerPrefs path, which is empty until one is saved.
        /// </summary>
        public static string m_CardEditPath = @"H:\kapai\Program\Tool\bin\CardEditor\Data\Cards";


        void Awake()
        {
            // The help button below uses hover enter and exit instead of click, so the tips panel
            // shows only while the pointer is over it.
            EventTriggerListener.Get(m_NextBtn.gameObject).onClick = OnNext;
            EventTriggerListener.Get(m_FrontBtn.gameObject).onClick = OnFront;
            EventTriggerListener.Get(m_PreViewBtn.gameObject).onClick = OnPreView;
            EventTriggerListener.Get(m_ToIdBtn.gameObject).onClick = OnGotoId;
            EventTriggerListener.Get(m_SaveBtn.gameObject).onClick = OnSave;
            EventTriggerListener.Get(m_CardEditPathBtn.gameObject).onClick = OnSetCardEditPath;
            EventTriggerListener.Get(m_CleanCardEditPathBtn.gameObject).onClick = OnCleanCardEditPath;
            EventTriggerListener.Get(m_HelpBtn.gameObject).onEnter = OnShowTipsPanel;
            EventTriggerListener.Get(m_HelpBtn.gameObject).onExit = OnHidenTipsPanel;

            //检查是否已经设置了卡牌编辑器的路径
            m_CardEditPath = PlayerPrefs.GetString("CardEditPath", string.Empty) ;
            // The presence of set 1's file is the test for a valid folder; without it, the path
            // input's parent panel is shown and editing waits for OnSetCardEditPath.
            if (File.Exists(m_CardEditPath + "/1.xml"))
            {
                StartEdit();
            }
            else
            {
                m_CardEditPathObj.transform.parent.gameObject.SetActive(true);
            }
        }
        //设置卡牌编辑器路径
        private void OnSetCardEditPath(GameObject obj)
        {
            m_CardEditPath = m_CardEditPathObj.text;
            // A path lacking "Data" or "Cards" gets the suffix appended, so "<root>" becomes
            // "<root>/Data/Cards".
            if (!m_CardEditPath.Contains("Data") || !m_CardEditPath.Contains(@"Cards"))
            {
                m_CardEditPath += "/Data/Cards";
            }
            // Only a folder that passes the 1.xml check is saved, so a wrong entry is reported and
            // not remembered.
            if (File.Exists(m_CardEditPath + "/1.xml"))
            {
                PlayerPrefs.SetString("CardEditPath", m_CardEditPath);
                StartEdit();
            }
            else
            {
                OnLog("没用找到卡牌编辑器的正确路径! " + m_CardEditPath);
            }
        }

        //清楚卡牌编辑器路径
        private void OnCleanCardEditPath(GameObject obj)
        {
            // Clearing the saved path and quitting makes the next launch ask for the folder again.
            PlayerPrefs.SetString("CardEditPath", string.Empty);
            Application.Quit();
        }

        private void StartEdit()
        {
            m_CardEditPathObj.transform.parent.gameObject.SetActive(false);
            m_Keywords = new Keywords();
            m_Keywords.Init();

            m_CardDataManager = new CardDataEditor();
            m_CardDataManager.Init();

            // The first card in the Hashtable's enumeration order is shown; that order follows its
            // buckets, not ascending ids.
            CardData card = null;
            foreach (CardData data in CardDataMgr.GetInstance().m_CardDataMap.Values)
            {
                card = data;
                break;
            }
            setNewCard(card.GetId());
        }

        /// <summary>
        /// Walks the enumerator to the current id and shows the entry after it, so "next" follows
        /// the Hashtable's order; on the last entry nothing changes.
        /// </summary>
        void OnNext(GameObject obj)
        {
            Hashtable cardsMap = CardDataMgr.GetInstance().m_CardDataMap;
            IDictionaryEnumerator enumerator = cardsMap.GetEnumerator();
            // The label reads "ID: n", so the second part of the split is " n"; Convert accepts
            // the leading space.
            ushort cardId = Convert.ToUInt16(m_CurrentCardId.text.Split(':')[1]);
            while (enumerator.MoveNext())
            {
                if ((ushort)enumerator.Key == cardId)
                {
                    if (enumerator.MoveNext())
                    {
                        setNewCard((ushort)enumerator.Key);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Remembers the key seen before the current one; on the first entry frontId is still 0,
        /// and setNewCard leaves the view as is unless a card with id 0 exists.
        /// </summary>
        void OnFront(GameObject obj)
        {
            Hashtable cardsMap = CardDataMgr.GetInstance().m_CardDataMap;
            IDictionaryEnumerator enumerator = cardsMap.GetEnumerator();
            ushort cardId = Convert.ToUInt16(m_CurrentCardId.text.Split(':')[1]);
            ushort frontId = 0;
            while (enumerator.MoveNext())
            {
                if ((ushort)enumerator.Key == cardId)
                {
                    setNewCard(frontId);
                    break;
                }
                frontId = (ushort)enumerator.Key;
            }
        }

        void OnPreView(GameObject obj)
        {
            string info = m_InputField.text;
            setNewInfoObj(info);
        }

        void OnGotoId(GameObject obj)
        {
            string str = m_ToId.text;
            // The text must be a whole number from 0 to 65535 or Convert throws; an unknown id
            // leaves the current card shown.
            setNewCard(Convert.ToUInt16(str));
        }

        void OnSave(GameObject obj)
        {
            ushort cardId = Convert.ToUInt16(m_CurrentCardId.text.Split(':')[1]);
            string rule = m_InputField.text;
            // Double quotes become single quotes, the same swap ParseBlodKeyWords makes before
            // wrapping text in single-quoted fragments.
            rule = rule.Replace("\"", "\'");
            CardData card = CardDataMgr.GetInstance().GetCardData(cardId);
            // The in-memory card changes at once, so moving away and back shows the new rule;
            // UpdataXml then writes it to the editor's set file, which the next Init copies into
            // DataConfig.
            card.m_Rule = rule;
            string str = "修改 " + m_CurrentCardId.text + " 的描述为[ " + rule + " ]";
            Debug.Log(str);
            OnLog(str);
            m_CardDataManager.UpdataXml(cardId, rule);
        }

        public static void OnLog(string str)
        {
            GameObject log = GameObject.Find("Canvas/LogPanel/Text");
            if (log != null)
            {
                Text text = log.GetComponent<Text>();
                text.text = str;
                // Killing any running tween before resetting the colour lets a new message restart
                // the full cycle: opaque white for 4 seconds, then a 1 second fade to transparent.
                text.DOKill();
                text.color = Color.white;
                text.DOFade(0, 1f).SetDelay(4f);
            }
        }

        //显示帮助面板
        public void OnShowTipsPanel(GameObject obj)
        {
            m_TipsPanel.SetActive(true);
        }
        //隐藏帮助面板
        public void OnHidenTipsPanel(GameObject obj)
        {
            m_TipsPanel.SetActive(false);
        }

        private void setNewCard(ushort cardId)
        {
            CardData card = CardDataMgr.GetInstance().GetCardData(cardId);
            if (card == null)
            {
                return;
            }

            // This label is the only record of the current card and must keep the "ID: n" form
            // that OnNext, OnFront and OnSave split on ':'.
            m_CurrentCardId.text = "ID: " + card.GetId();
            m_CurrentCardName.text = card.GetName();
            m_CurrentCardDes.text = CompLabel.GetNormalString(card.GetRule());
            m_InputField.text = card.GetRule();

            Transform cardCanvas = m_CardObj.transform.Find("cardCanvas");
            if (cardCanvas != null)
            {
                GameObject nameObj = cardCanvas.Find("name/name_Text").gameObject;
                if (nameObj != null)
                {
                    nameObj.GetComponent<Text>().text = card.GetName();
                }
            }

            Transform headTransform = m_CardObj.transform.Find("headBorder/head");
            if (headTransform != null)
            {
                // The head texture is the bundle named after the icon id; if it cannot be loaded,
                // the material gets a null texture.
                headTransform.GetComponent<MeshRenderer>().material.mainTexture = LoadTexture(card.m_IconCardId.ToString());
            }
            setNewInfoObj(card.GetRule());
        }

        /// <summary>
        /// Renders rule text on a fresh clone of info_Text, so each preview starts from the
        /// template's size and position rather than from the last preview's.
        /// </summary>
        private void setNewInfoObj(string info)
        {
            int fontSize = 27;
            float maxWidth = 240;
            Transform cardCanvas = m_CardObj.transform.Find("cardCanvas");
            if (cardCanvas == null)
            {
                return;
            }
            Transform infoText = cardCanvas.Find("info_Text");
            if (infoText == null)
            {
                return;
            }

            // The previous preview clone is destroyed before cloning again, and the template
            // itself stays hidden while the clone is shown.
            Transform oldObj = cardCanvas.Find("copyObj");
            if (oldObj != null)
            {
                DestroyObject(oldObj.gameObject);
            }

            Transform copyObject = Instantiate(infoText, cardCanvas);
            copyObject.name = "copyObj";

            infoText.gameObject.SetActive(false);
            copyObject.gameObject.SetActive(true);

            Transform copyInfo = copyObject.Find("info_Text");
            if (copyInfo == null)
            {
                return;
            }

            //转换关键字格式
            info = ReplaceKeyWordsFormat(info);

            RectTransform copyBG = copyObject as RectTransform;
            RectTransform copyInfoTransform = copyInfo as RectTransform;
            try
            {
                CompLabel clbs = copyInfo.GetComponent<CompLabel>();
                if (clbs == null)
                {
                    clbs = copyInfo.gameObject.AddComponent<CompLabel>();
                }
                else
                {
                    clbs.Clear();
                }
                clbs.m_TextAlignment = TextAlignment.Center;
                clbs.SetDefaultFont(MFontType.System);
                clbs.SetDefaultSize(fontSize);
                clbs.SetDefaultColor(MyColor.white2);
                clbs.m_MaxLimitWidth = maxWidth;
                // Fragments are wrapped as {"Lbs":[...]}; for example, "Deal 3 damage" with the
                // keyword "damage" arrives here as three fragments, the middle one bold.
                string jsonStr = "{\"Lbs\":[" + info + "]}";
                clbs.CreateWithJsonStr(jsonStr);
            }
            catch (Exception)
            {
                // If building from JSON throws, the label is cleared or added again and the whole
                // string is appended as one run in a single colour and size.
                CompLabel clbs = copyInfo.GetComponent<CompLabel>();
                if (clbs == null)
                {
                    clbs = copyInfo.gameObject.AddComponent<CompLabel>();
                }
                else
                {
                    clbs.Clear();
                }
                clbs.SetDefaultColor(MyColor.white2);
                clbs.m_MaxLimitWidth = maxWidth;
                clbs.m_TextAlignment = TextAlignment.Center;

                clbs.AppendText(info, MyColor.white2, fontSize);
            }
            // The background only grows: text 200 high with a 180 background gives 240, while text
            // 100 high keeps the 180.
            float BGheight = Math.Max(copyInfoTransform.sizeDelta.y + 40, copyBG.sizeDelta.y);
            copyBG.sizeDelta = new Vector2(copyBG.sizeDelta.x, BGheight);

            float dy = 90f;//单行高度的0.75倍
            // Duration 0 applies the downward shift immediately instead of animating it.
            copyInfo.DOLocalMoveY(copyInfo.localPosition.y - dy, 0);

            // An empty rule leaves the clone hidden as well as the template, so no rule text is
            // shown.
            copyObject.gameObject.SetActive(!info.Equals(string.Empty));
        }

        private Texture LoadTexture(string name)
        {
            // Bundles sit in BundleDB beside the Assets folder, one file per texture, with the
            // asset inside named like the file.
            string dataPath = Application.dataPath + "/../BundleDB/cardtexture/max/";
            string path = dataPath + name;
            AssetBundle ab = AssetBundle.LoadFromFile(path);
            if (ab != null)
            {
                Texture tex = ab.LoadAsset(name) as Texture;
                // Unload(false) frees the bundle but keeps the texture already loaded from it.
                ab.Unload(false);
                return tex;
            }
            else
            {
                Debug.LogError("加载图片文件失败: " + path);
            }
            return null;
        }

        private string ReplaceKeyWordsFormat(string info)
        {
            string str = info;
            List<string> arrKeyWord = new List<string>();
            // Collects the names of the keywords whose text occurs in the rule; the rule then
            // passes through ParseBlodKeyWords once per keyword found, in the table's order.
            checkKeyWordTips(str, ref arrKeyWord);
            Dictionary<string, KeyWord> keyWords = Keywords.GetKeyWordList();
            foreach (string world in arrKeyWord)
            {
                str = ParseBlodKeyWords(str, keyWords[world].m_key);
            }
            // Text containing no keyword is returned as given, without fragment wrapping.
            return str;
        }

        private void checkKeyWordTips(string str, ref List<string> arrKeyWord)
        {
            Dictionary<string, KeyWord> keyWords = Keywords.GetKeyWordList();

            foreach (KeyValuePair<string, KeyWord> keyW in keyWords)
            {
                // Entries are checked in the table's enumeration order, which is the order
                // arrKeyWord receives them in.
                if (str.Contains(keyW.Value.m_key))
                {
                    if (!arrKeyWord.Contains(keyW.Key))
                    {
                        arrKeyWord.Add(keyW.Key);
                    }
                }
            }
        }

        private string ParseBlodKeyWords(string info, string world)
        {
            info = info.Replace("\"", "\'");
            string str = info;
            int size = 0;
            // Text already starting with "{" is treated as fragments from an earlier pass, and its
            // SZ value, if any, is copied onto the pieces split off; plain text is wrapped as one
            // fragment.
            if (str.StartsWith("{"))
            {
                string valStr = CompLabel.GetJsonFormatVal(str, 0, "SZ");
                if (valStr != null)
                {
                    int.TryParse(valStr, out size);
                }
            }
            else
            {
                str = "{ 'T':'" + str + "'}";
            }

            string outStr = string.Empty;

            int length = world.Length;
            // Each match closes the text before it, adds a bold fragment and reopens the rest:
            // with "damage", { 'T':'Deal 3 damage'} gives { 'T':'Deal 3 '},{ 'T':'damage','B':'1'}
            // and leaves ,{'T':''} in str, which is appended after the loop.
            while (str.Contains(world))
            {
                int index = str.IndexOf(world);
                if (index >= 0)
                {
                    string firstStr = str.Substring(0, index);
                    outStr += firstStr + "'},";

                    if (size <= 0)
                    {
                        outStr += "{ 'T':'" + world + "','B':'1'}";
                    }
                    else
                    {
                        outStr += "{ 'T':'" + world + "','B':'1','SZ':'" + size + "'}";
                    }

                    // The loop ends once the remainder no longer holds the keyword, or when the
                    // keyword reaches the very end of the string.
                    if (index + length < str.Length)
                    {
                        if (size <= 0)
                        {
                            str = ",{'T':'" + str.Substring(index + length);
                        }
                        else
                        {
                            str = ",{'SZ':'" + size + "','T':'" + str.Substring(index + length);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            outStr += str;
            return outStr;
        }
    }
}
