/*
 * Drives the character-creation screen: the player picks one of the login heads, gets or types a
 * name, and sends a create-player request to the server. Init wires the buttons and starts loading
 * the name dictionary bundle. When that load returns, OnLoadNameDictFinished fills the surname and
 * given-name lists and calls RandomInit, which sets up the head toggles and pre-selects a random
 * head. OnClickHead stores the chosen head and sex, refreshes the preview icon and the highlight,
 * and on that first call also rolls a random name. OnCreatePlayer checks the name and invite code
 * and writes the request packet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using GamePlugin;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

namespace GameDll
{
    class CreateRoleScene : UiBase
    {
        private InputField m_InputField;
        private string m_Name;         //角色名字
        /// <summary>
        /// OnClickHead copies this from the chosen head entry, and OnRandName treats any nonzero
        /// value as female.
        /// </summary>
        private ushort m_Sex;          //角色性别,0男，1女
        private LoginHeadData m_SelectHeadID;     //头像ID
        private List<string> m_XingList;
        private List<string> m_ManMingList;
        private List<string> m_WomanMingList;
        /// <summary>
        /// Set only after LoadNameData succeeds; until then OnRandName does nothing and the
        /// random-name button stays hidden.
        /// </summary>
        private bool m_IsLoadNamesOK;
        private Transform m_PlayerIcon;

        public static CreateRoleScene Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            CreateRoleScene scene = new CreateRoleScene();
            return scene;
        }

        public CreateRoleScene()
        {
            // The lists are made here because LoadNameData only appends to them.
            m_XingList = new List<string>();
            m_ManMingList = new List<string>();
            m_WomanMingList = new List<string>();
            this.Register();
        }

        public override void Init()
        {
            GameObject prefab = GetObject();

            m_InputField = prefab.transform.FindChild("InputField").GetComponent<InputField>();
            m_InputField.onValueChanged.AddListener(onValueChange);
            UiUtil.BtnAddOnClickListener(prefab.transform, "CreateBtn", OnCreatePlayer);
            UiUtil.BtnAddOnClickListener(prefab.transform, "RandNameBtn", OnRandName);
            // The random-name button starts hidden and is shown only after the name dictionary has
            // parsed.
            prefab.transform.FindChild("RandNameBtn").gameObject.SetActive(false);
            prefab.transform.FindChild("InputField_InviteCode").gameObject.SetActive(false);

            UiUtil.BtnAddOnClickListener(prefab.transform, "Close", OnClose);
            m_PlayerIcon = prefab.transform.FindChild("playerIcon");
            // The load is asynchronous, so RandomInit waits for OnLoadNameDictFinished; the head
            // toggles are not set up until the bundle request returns.
            var userDataBundle = new Asset("dataconfig/namedict", "");
            userDataBundle.AddLoadedCallBackFun(OnLoadNameDictFinished);
            userDataBundle.StartLoad();

            LogUtil.Log(">>>>>>Load NameDict Started ");
        }

        public void OnLoadNameDictFinished(object obj, string packName)
        {
            var asset = (Asset)obj;
            LogUtil.Log(">>>>>>Load NameDict Finished");
            // The text of the "namedict" asset is the XML that LoadNameData parses.
            var xmlStr = asset.m_Bundle.LoadAsset("namedict").ToString();
            if (!this.LoadNameData(xmlStr))
            {
                this.m_IsLoadNamesOK = false;
                LogUtil.LogError("loadNameString Error : path");
            }
            else
            {
                this.m_IsLoadNamesOK = true;
                this.GetObject().transform.FindChild("RandNameBtn").gameObject.SetActive(true);
            }

            // RandomInit runs whether or not parsing succeeded; if it failed, heads still work but
            // no name is filled in.
            asset.Unload(true);
            this.RandomInit();
        }

        public void RandomInit()
        {
            GameObject prefab = GetObject();

            // Random.Range with ints excludes the upper bound, so this yields 0..5 and then 1..6,
            // a 1-based head number; for example, 3 becomes head 4.
            int randHeadIndex = (UnityEngine.Random.Range(0, 6)) + 1;
            var toggleTrans = prefab.transform.FindChild("Toggles");
            toggleTrans.GetComponent<ToggleGroup>().SetAllTogglesOff();
            // Loops once per head entry, so the Toggles object needs at least that many children.
            for (int i = 0; i < HeadImageMgr.m_LoginHeadVec.Count; i++)
            {
                var trans = toggleTrans.GetChild(i);
                Toggle handTog = trans.GetComponent<Toggle>();

                uint index = 1;
                // The child's name, not its position, picks the head data: a child named "4" shows
                // entry 3. OnClickHead highlights by position, so the child at position i must be
                // named i+1 for the two to agree.
                uint.TryParse(trans.name, out index);

                RawImage headImg = trans.FindChild("headbg/head").GetComponent<RawImage>();
                ushort resId = HeadImageMgr.m_LoginHeadVec[(int)index - 1].m_BigHead;
                TextureMgs.GetInstance().LoadTexture("bighead/" + resId, "bighead" + resId, headImg, trans.gameObject);


                // Every head starts greyed out; OnClickHead later turns the chosen one white.
                headImg.color = new Color(0.6f, 0.6f, 0.6f, 1f);

                // isOn is set before the listener is added, so this pre-selection does not run the
                // click handler, its sound or its trace event.
                if (index == randHeadIndex)
                {
                    handTog.isOn = true;
                }

                handTog.onValueChanged.AddListener((isOn) =>
                {
                    if (isOn)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        int id = 0;
                        int.TryParse(trans.name, out id);
                        OnClickHead(id);

                        UiUtil.TraceCmdEvent("SelRoleHead|" + id);
                    }
                });
            }

            // The random head is applied directly with isFirst set, which also rolls the first
            // random name for that head's sex.
            OnClickHead(randHeadIndex, true);
        }

        /// <summary>
        /// Loads the same name dictionary by WWW from the local data path as a coroutine, following
        /// the same success and failure steps as OnLoadNameDictFinished, and unloads the bundle
        /// only when the request succeeded.
        /// </summary>
        IEnumerator loadNameString()
        {
            string url = Util.GetDataPath("dataconfig/namedict");
            LogUtil.Log("====== loadNameString " + url);

            using (WWW www = new WWW(url))
            {
                yield return www;

                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    string xmlStr = www.assetBundle.LoadAsset("namedict").ToString();
                    if (!LoadNameData(xmlStr))
                    {
                        m_IsLoadNamesOK = false;
                        LogUtil.LogError("loadNameString Error : path");
                    }
                    else
                    {
                        m_IsLoadNamesOK = true;
                        GetObject().transform.FindChild("RandNameBtn").gameObject.SetActive(true);
                    }

                    www.assetBundle.Unload(true);
                }
                else
                {
                    LogUtil.LogError("loadNameString Error:" + (www.error != null ? www.error : ""));
                }
            }
        }
        /// <summary>
        /// Expects a root element with children Xing, Man and Woman, each holding child elements
        /// whose Value attribute is one name part. If a section is missing, the cast yields null
        /// and the next access throws; the catch turns that into false. Entries added before the
        /// failure stay in the lists.
        /// </summary>
        public bool LoadNameData(string xmlStr)
        {
            try
            {
                XmlDocument XmlDoc = new XmlDocument();
                // With no resolver, the XML cannot pull in external DTDs or entities while
                // loading.
                XmlDoc.XmlResolver = null;
                XmlDoc.LoadXml(xmlStr);

                LogUtil.Log("LoadNameData 1");
                XmlElement xmlElem = XmlDoc.DocumentElement;
                XmlElement xingNode = (XmlElement)xmlElem.SelectSingleNode("Xing");
                LogUtil.Log("LoadNameData 2 xing " + xingNode.GetHashCode());
                foreach (XmlNode node in xingNode.SelectNodes("*"))
                {
                    XmlElement nodeElem = (XmlElement)node;
                    m_XingList.Add(nodeElem.GetAttribute("Value"));
                }
                XmlElement manNode = (XmlElement)xmlElem.SelectSingleNode("Man");
                LogUtil.Log("LoadNameData 3 manNode " + manNode.GetHashCode());
                foreach (XmlNode node in manNode.SelectNodes("*"))
                {
                    string mingStr = ((XmlElement)node).GetAttribute("Value");
                    m_ManMingList.Add(mingStr);
                }
                XmlElement womanNode = (XmlElement)xmlElem.SelectSingleNode("Woman");
                LogUtil.Log("LoadNameData 4 womanNode " + womanNode.GetHashCode());
                foreach (XmlNode node in womanNode.SelectNodes("*"))
                {
                    string mingStr = ((XmlElement)node).GetAttribute("Value");
                    m_WomanMingList.Add(mingStr);
                }
            }
            catch (Exception ex)
            {
                LogUtil.LogError("LoadNameData Error:" + ex.Message);
                return false;
            }
            return true;
        }
        public void OnClose()
        {
            UiMgr.GetInstance().GotoLoginScene();
        }

        //点击头像
        public void OnClickHead(int id, bool isFirst = false)
        {
            // id is 1-based, so head 1 is element 0.
            m_SelectHeadID = HeadImageMgr.m_LoginHeadVec[id - 1];
            m_Sex = HeadImageMgr.m_LoginHeadVec[id - 1].m_Sex;
            if (isFirst)
            {
                OnRandName();
            }
            UpdatePlayerIcon();

            var toggleTrans = GetObject().transform.FindChild("Toggles");
            for (int i = 0; i < HeadImageMgr.m_LoginHeadVec.Count; i++)
            {
                RawImage headImg = toggleTrans.GetChild(i).FindChild("headbg/head").GetComponent<RawImage>();
                // Only the chosen head is drawn at full colour; the others get the same grey that
                // RandomInit uses.
                if (id == i + 1)
                {
                    headImg.color = Color.white;
                }
                else
                {
                    headImg.color = new Color(0.6f, 0.6f, 0.6f, 1f);
                }
            }
        }

        public void UpdatePlayerIcon()
        {
            ushort resId = m_SelectHeadID.m_BigHead;

            // The same bighead resource is loaded into both the head and the shadow image, with
            // different keys. For resId 12 the path is "bighead/12" and the keys are "bighead12"
            // and "bighead12_shadow".
            TextureMgs.GetInstance().LoadTexture("bighead/" + resId, "bighead" + resId,
                m_PlayerIcon.Find("headbg/head").GetComponent<RawImage>(), m_PlayerIcon.Find("headbg/head").gameObject);

            TextureMgs.GetInstance().LoadTexture("bighead/" + resId, "bighead" + resId + "_shadow",
                m_PlayerIcon.Find("headbg/head_shadow").GetComponent<RawImage>(), m_PlayerIcon.Find("headbg/head_shadow").gameObject);
        }

        public void Register()
        {
        }
        public void OnRandName()
        {
            if (!m_IsLoadNamesOK)
            {
                return;
            }

            // The surname and given name are drawn separately, so any surname can pair with any
            // given name from the list for the current sex.
            int randXingIndex = UnityEngine.Random.Range(0, m_XingList.Count);
            int randMingIndex = 0;
            LogUtil.Log("randXingIndex = " + randXingIndex + " Count = " + m_XingList.Count + " m_XingStr=" + m_XingList[randXingIndex]);
            string randMingStr;
            if (m_Sex == 0)
            {
                randMingIndex = UnityEngine.Random.Range(0, m_ManMingList.Count);
                randMingStr = m_ManMingList[randMingIndex];
                LogUtil.Log("11 randMingIndex = " + randMingIndex + " Count = " + m_ManMingList.Count
                    + " randMingStr = " + randMingStr);
            }
            else
            {
                randMingIndex = UnityEngine.Random.Range(0, m_WomanMingList.Count);
                randMingStr = m_WomanMingList[randMingIndex];
                LogUtil.Log("22 randMingIndex = " + randMingIndex + " Count = " + m_WomanMingList.Count
                    + " randMingStr = " + randMingStr);
            }

            // The name is the surname followed directly by the given name, with no separator.
            m_Name = m_XingList[randXingIndex] + randMingStr;
            // Writing the field raises onValueChanged, which also stores the text in m_Name
            // through onValueChange.
            m_InputField.text = m_Name;
        }
        public void OnCreatePlayer()
        {
            // A null or empty name sends nothing and shows no message.
            if (m_Name == null || m_Name.Length <= 0)
            {
                return;
            }

            // The sensitive-word check looks at the trimmed name, but the packet carries m_Name
            // untrimmed.
            if (MainMonoBehaviour.HasFilterString(m_Name.Trim()))
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "角色名含有敏感字", "__MessageBoxNormalTip__");
                return;
            }

            // The invite code is trimmed and lowercased first. An empty code skips both checks and
            // is sent as an empty string.
            var code = GetObject().transform.FindChild("InputField_InviteCode").GetComponent<InputField>().text.Trim().ToLower();
            if (code.Length > 0)
            {
                if (!Regex.IsMatch(code, @"^[A-Za-z0-9]+$"))
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "邀请码只能是字母和数字的组合", "__MessageBoxNormalTip__");
                    return;
                }
                else
                {
                    // The regex has already passed here, so a code such as "ab12c" passes both
                    // checks, while "ab12" fails the length check.
                    if (code.Length != 5)
                    {
                        MessageBox.ShowNormalTip(Util.GetString("Prompt"), "邀请码长度必须是5", "__MessageBoxNormalTip__");
                        return;
                    }
                }
            }


            ClientConnection client = NetFramework.GetInstance().GetClientConnection();
            // The write order must match what the server reads: name, sex as ushort, head id as
            // uint, invite code, then the system info. EndPacket closes the packet.
            Packet msg = client.BeginWritePacket((int)ECommonPacket.ECommonPacket_CreatePlayerRequest);
            msg.Write(m_Name);
            msg.Write(m_Sex);
            msg.Write((uint)m_SelectHeadID.m_HeadId);
            msg.Write(code);
            Util.WriteSystemInfo(msg);
            client.EndPacket();
        }
        public void onValueChange(string str)
        {
            // Every edit, typed or set from code, becomes the name that OnCreatePlayer sends.
            m_Name = str;
            m_InputField.text = m_Name;
        }
    }
}
