/*
 * Builds and runs the settings window. Create binds the window to the local player. Init reads
 * that player's setting cells, loads each stored string value into its dropdown, toggle group,
 * slider or toggle, and attaches listeners that write edits back into the same cell. Graphics,
 * resolution and full-screen edits save the whole setting set at once and apply it, while sound
 * sliders write straight into the shared common save file that InitCommonSaveSetting seeds with
 * defaults. A row of title toggles shows one of four panels, and the account panel's labels,
 * buttons and red point are rebuilt from player flags and the account name. Command buttons save
 * and close, return to login, quit, or send server packets for rewards and a password change.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Ionic.Zlib;
using UnityEngine.UI;
using GamePlugin;


namespace GameDll
{
    /// <summary>
    /// Each instance holds the player captured in Create, while the static members (background
    /// source, init flag, quality and volume helpers) can be used with no window open.
    /// </summary>
    public class SettingUI : UiBase
    {
        /// <summary>
        /// Background audio source that StopSoundBg deactivates; StopSoundBg returns without effect
        /// while this is null.
        /// </summary>
        public static AudioSource s_BgSound = null;
        /// <summary>
        /// Set once InitCommonSaveSetting has seeded defaults, so later calls skip the key checks;
        /// nothing in this class resets it.
        /// </summary>
        public static bool s_SaveConfigIsInited = false;

        /// <summary>
        /// Local player captured in Create; Init, OnSavingData and the account checks read its
        /// data, so Init requires it to be set.
        /// </summary>
        Player m_Player;

        /// <summary>
        /// Applies the level with expensive changes enabled. On mobile the requested level is
        /// replaced by 0, so the graphics group's high/mid/low choice (2/1/0) only changes quality
        /// on other platforms.
        /// </summary>
        public static void SetQulityLevel(int val)
        {
            if( Util.IsMobilePlatform() ) {
                val = 0; // 移动平台无效果
            }
            LogUtil.Log(">>>>>>SetQulityLevel " + val);
            QualitySettings.SetQualityLevel(val, true);
        }

        public static void StopSoundBg()
        {
            if (s_BgSound == null)
            {
                return;
            }
            s_BgSound.gameObject.SetActive(false);
        }

        /// <summary>
        /// Seeds volume defaults of 0.9 only for missing keys, so existing player values are kept.
        /// The effect value is written only together with a missing background value, so an
        /// existing background key with no effect key leaves the effect key unset. The dubbing key
        /// is checked on its own.
        /// </summary>
        public static void InitCommonSaveSetting() // 初始化音量配置
        {
            if (!s_SaveConfigIsInited)
            {
                if (!MainMonoBehaviour.s_CommonSaveFile.m_Content.Keys.Contains("SoundBgVal"))
                {
                    MainMonoBehaviour.s_CommonSaveFile.SetFloat("SoundBgVal", 0.9f);
                    MainMonoBehaviour.s_CommonSaveFile.SetFloat("SoundEftVal", 0.9f, true);
                }
                if (!MainMonoBehaviour.s_CommonSaveFile.m_Content.Keys.Contains("SoundPyVal"))
                {
                    MainMonoBehaviour.s_CommonSaveFile.SetFloat("SoundPyVal", 0.9f, true);
                }
                s_SaveConfigIsInited = true;
            }
        }

        public static void ActiveSoundAsBg(GameObject obj)
        {
        }

        /// <summary>
        /// Sets the object's AudioSource volume straight from the stored effect level, e.g. 0.9
        /// after default seeding; the initial 1f is always replaced by GetFloat, and objects
        /// without an AudioSource are left alone.
        /// </summary>
        public static void ActiveSoundAsEft(GameObject obj)
        {
            AudioSource aus = obj.GetComponent<AudioSource>();
            if (aus == null)
            {
                return;
            }
            float val = 1f;
            val = MainMonoBehaviour.s_CommonSaveFile.GetFloat("SoundEftVal");
            aus.volume = val;
        }

        /// <summary>
        /// Factory for the window; tag and style are not read, and only the local player is
        /// captured.
        /// </summary>
        public static SettingUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            SettingUI ui = new SettingUI();
            ui.m_Player = Player.GetLocalPlayer();
            return ui;
        }

        /// <summary>
        /// Returns the window's Root child when it exists, falls back to the base object itself,
        /// and returns null when the base has none; every panel lookup in this class is relative to
        /// this result.
        /// </summary>
        public GameObject GetObject()
        {
            GameObject obj = base.GetObject();
            if (obj == null)
            {
                return null;
            }

            Transform tf = obj.transform.FindChild("Root");
            if (tf == null)
            {
                return obj;
            }

            return tf.gameObject;
        }

        public override void Init()
        {
            // 初始化信息
            m_Player.m_SettingData.InitSetting();
            // InitSetting runs first so each cell holds a value before it is parsed into a
            // control.
            GameObject Prefab_SetUi = GetObject();
            foreach (SettingCell data in m_Player.m_SettingData.m_Settings)
            {
                // Each cell is wired inside its own try, so a missing node, component or
                // unparsable value skips only that cell, logs its node name, and lets the
                // remaining settings still be wired.
                try
                {
                    if (data.m_UiType == ESettingUiType.Dropdown)// 下拉框
                    {
                        // The control is a child named Dropdown under the cell's node; the stored
                        // value is an option index string, e.g. "2" selects the third option.
                        Transform nd = Prefab_SetUi.transform.FindChild(data.m_NdName).FindChild("Dropdown");
                        Dropdown dd = nd.GetComponent<Dropdown>();
                        
                        // Only the resolution dropdown has its options replaced from the cell;
                        // other dropdowns keep the options set on the prefab.
                        if (data.m_Type == ESettingType.Resolution)
                        {
                            dd.ClearOptions();
                            dd.AddOptions(data.m_Options);
                        }
                        // The value is assigned before the listener is added, so loading the
                        // stored value does not run DropdownOnChange or trigger a save.
                        dd.value = int.Parse(data.m_Value);
                        // The chosen option's text is passed along so DropdownOnChange can store
                        // it next to the index.
                        dd.onValueChanged.AddListener(delegate(int val) {
                            DropdownOnChange(val, nd, data, dd.options[val].text);
                        });
                    }
                    else if (data.m_UiType == ESettingUiType.ToggleGroup)
                    {
                        Transform nd = Prefab_SetUi.transform.FindChild(data.m_NdName);
                        ToggleGroup tgSub = nd.GetComponent<ToggleGroup>();
                        tgSub.ActiveToggles(); // 激活有可能被注册取消
                        Dictionary<string, int> valSet = new Dictionary<string, int>();
                        List<Toggle> tgList = new List<Toggle>();
                        // Only the graphics group gets name-to-value entries (high 2, mid 1, low
                        // 0); for any other group valSet stays empty, so no toggle is collected or
                        // wired.
                        if (data.m_Type == ESettingType.Graphics)
                        {
                            valSet.Add("high", 2);
                            valSet.Add("mid", 1);
                            valSet.Add("low", 0);
                        }
                        // All toggles are cleared first. Then each child found under a valSet name
                        // is turned on only when its mapped value equals the stored value, e.g. a
                        // stored "1" turns on mid only, and names with no matching child are
                        // skipped.
                        tgSub.SetAllTogglesOff();
                        foreach (string name in valSet.Keys)
                        {
                            Transform tf = nd.FindChild(name);
                            if (tf != null)
                            {
                                Toggle rb = tf.GetComponent<Toggle>();
                                tgList.Add(rb);
                                if (valSet[rb.gameObject.name] == int.Parse(data.m_Value))
                                {
                                    rb.isOn = true;
                                }
                                else
                                {
                                    rb.isOn = false;
                                }
                            }
                        }
                        // Listeners are attached after the initial isOn assignments, so setting up
                        // the group does not trigger a save; each listener gets the full list and
                        // map so the value can be recomputed from the whole group.
                        foreach (Toggle rb in tgList)
                        {
                            rb.onValueChanged.AddListener(delegate(bool isOn)
                            {
                                ToggleGroupOnChange(isOn, tgList, data, valSet);
                            });
                        }
                    }
                    else if (data.m_UiType == ESettingUiType.Slider)
                    {
                        Transform nd = Prefab_SetUi.transform.FindChild(data.m_NdName).FindChild("Slider");
                        Slider sr = nd.GetComponent<Slider>();
                        // The stored value is a float string such as "0.9", as written by
                        // SliderOnChange.
                        sr.value = float.Parse(data.m_Value);
                        sr.onValueChanged.AddListener(delegate(float val) { 
                            SliderOnChange(val, nd, data); 
                        });
                    }
                    else if (data.m_UiType == ESettingUiType.Toggle)
                    {
                        Transform nd = Prefab_SetUi.transform.FindChild(data.m_NdName);
                        Toggle tg = nd.GetComponent<Toggle>();
                        // Stored values are "True" or "False", as written by bool.ToString in
                        // ToggleOnChange, which bool.Parse reads back.
                        tg.isOn = bool.Parse(data.m_Value);
                        
                        // The full-screen node is activated on the Windows player only; elsewhere
                        // its active state is left as the prefab sets it.
                        if (data.m_Type == ESettingType.FullScreen)
                        {
                            if (Application.platform == RuntimePlatform.WindowsPlayer)
                            {
                                nd.gameObject.SetActive(true);
                            }
                        }

                        tg.onValueChanged.AddListener(delegate(bool isOn) { 
                            ToggleOnChange(isOn, nd, data);
                        });
                    }
                }
                catch (Exception e)
                {
                    LogUtil.Log("InitSetting Error " + data.m_NdName);
                }
            }


            // The Share node is optional: when sharing is needed it becomes an invite share panel,
            // otherwise it is hidden.
            Transform tfShare = Prefab_SetUi.transform.FindChild("Share");
            if( tfShare != null ) {
                if (Util.NeedShare()) {
                    TpSdk.Share.ActiveSharePanelWithType(tfShare.gameObject, ShareUI.ShareType.Invite);
                } else {
                    tfShare.gameObject.SetActive(false);
                }
            }
            Transform tfHelp = Prefab_SetUi.transform.FindChild("Help");
            if( tfHelp != null ) {
                UiUtil.BtnAddOnClickListener(tfHelp.gameObject, OnOpenHelp);
            }
            // These four buttons all go to OnCommondBtn, which branches on the clicked object's
            // name, so the node names Relogin, Quitgame, Notice and Btn_CloseInfo must match the
            // strings it tests.
            UiUtil.BtnAddOnClickListenerParameter(Prefab_SetUi.transform, "PlJichu/Relogin", OnCommondBtn);
            UiUtil.BtnAddOnClickListenerParameter(Prefab_SetUi.transform, "PlJichu/Quitgame", OnCommondBtn);
            UiUtil.BtnAddOnClickListenerParameter(Prefab_SetUi.transform, "PlJichu/Notice", OnCommondBtn);
            UiUtil.BtnAddOnClickListenerParameter(Prefab_SetUi.transform, "Btn_CloseInfo", OnCommondBtn);
            UiUtil.BtnAddOnClickListener(Prefab_SetUi.transform, "PlAccountSafe/Btn_GuestToReg", OnClick_GuestToReg);
            UiUtil.BtnAddOnClickListener(Prefab_SetUi.transform, "PlAccountSafe/Btn_BindMobile", OnClick_BindMobile);
            UiUtil.BtnAddOnClickListener(Prefab_SetUi.transform, "PlAccountSafe/Panel_RealName/Btn_Bind", OnClick_BindRealName);
            UiUtil.BtnAddOnClickListener(Prefab_SetUi.transform, "PlAccountSafe/SteamUser/Btn_Bind", OpenSteamPwd);
            UiUtil.BtnAddOnClickListener(Prefab_SetUi.transform, "Panel_ResetPwd/Btn_Back", CloseSteamPwd);
            UiUtil.BtnAddOnClickListener(Prefab_SetUi.transform, "Panel_ResetPwd/Btn_OK", OnClick_SteamPwd);

            // Pointer-up on the window or its Bg child also goes to OnCommondBtn, which acts only
            // when the object's name matches one of its button names.
            EventTriggerListener.Get(Prefab_SetUi).onUp = OnCommondBtn;
            EventTriggerListener.Get(Prefab_SetUi.transform.FindChild("Bg").gameObject).onUp = OnCommondBtn;

            Prefab_SetUi.transform.FindChild("TipDialog").gameObject.SetActive(false);

            // Starting tab is 0, or the account tab (3) when a bind or reward is pending. The
            // three tests mirror UpdateAccountSafeRedPoint, except that the first one here does
            // not exempt guests. The TP activity channel always starts on 0 because its account
            // tab is hidden.
            int toggleIndex = 0;
            if (!Player.GetLocalPlayer().HasFlag(256u))
            {
                toggleIndex = 3;
            }
            else if (Player.GetLocalPlayer().m_MobileNo != "" && !Player.GetLocalPlayer().HasFlag(512u))
            {
                toggleIndex = 3;
            }
            else if (Player.GetLocalPlayer().HasFlag(8192u) && !Player.GetLocalPlayer().HasFlag(32768u))
            {
                toggleIndex = 3;
            }
            if (MainMonoBehaviour.IsTpActChannel()) {
                toggleIndex = 0;
            }
            string[] titles = { "Jichu", "Jiaohu", "Huamian", "AccountSafe" };
            // Hidden titles are skipped before their listeners are reset, so they keep their
            // prefab state and are never selected.
            for( int i = 0; i < titles.Length; ++i ) {
                GameObject go = Prefab_SetUi.transform.FindChild("Titles/" + titles[i]).gameObject;
                if (MainMonoBehaviour.IsTpActChannel() && i == 3) {
                    go.SetActive(false);
                    continue;
                }
                if (Util.IsMobilePlatform() && i == 2) {
                    go.SetActive(false);
                    continue;
                }
                Toggle toggle = go.GetComponent<Toggle>();
                // Existing listeners are removed first, so assigning isOn below runs nothing and
                // listeners do not pile up.
                toggle.onValueChanged.RemoveAllListeners();
                toggle.isOn = i == toggleIndex;
                // Copying i into id gives each lambda its own index; capturing the shared for
                // variable directly would make every listener see its final value, 4.
                int id = i;
                toggle.onValueChanged.AddListener((isChecked) =>
                {
                    if (isChecked)
                    {
                        SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
                        OnClickTitle(id);
                    }
                    // The text styling is refreshed on both check and uncheck, while OnClickTitle
                    // runs only for the newly checked toggle.
                    UiUtil.ToggleTextUpdate(toggle, null, true);
                });
                UiUtil.ToggleTextUpdate(toggle, null, false);
            }
            // Called directly because the listeners were attached after isOn was set, so otherwise
            // the starting panel would never be shown.
            OnClickTitle(toggleIndex);
            UpdateAccountSafeRedPoint();
        }
        public void OnOpenHelp()
        {
            UiMgr.GetInstance().OpenUi(EUiTag.Help, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(EHelpOpenTag.EOpenBase));
        }
        /// <summary>
        /// Activates the panel at index id and deactivates the others, e.g. id 3 shows
        /// PlAccountSafe and refreshes its rows; panels missing from the window are skipped. id
        /// must lie in 0–3 because titles[id] is read after the loop.
        /// </summary>
        public void OnClickTitle(int id)
        {
            string[] titles = { "PlJichu", "PlJiaohu", "PlHuamian", "PlAccountSafe" };
            Transform root = (GetObject()==null) ? null : GetObject().transform;
            for( int i = 0; i < titles.Length; ++i ) {
                Transform tf = root.FindChild(titles[i]);
                if (tf != null) {
                    tf.gameObject.SetActive(i == id);
                }
            }
            if (titles[id] == "PlAccountSafe")
            {
                UpdateUI_AccountSafe();
            }
        }

        //修改配置
        public void ToggleOnChange(bool isOn, Transform obj, SettingCell data)
        {
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
            data.m_Value = isOn.ToString();
            if (data.m_Type == ESettingType.FullScreen)
            {
                OnSavingData();
                MainMonoBehaviour.FixScreenResolution();
            }
        }

        //修改配置
        public void SliderOnChange(float val, Transform obj, SettingCell data)
        {
            // Volume sliders write each change to the common save file at once, separately from
            // the per-player setting set. The background slider also updates the playing music
            // level live.
            data.m_Value = val.ToString();
            if (data.m_Type == ESettingType.SoundBg)
            {
                SoundPlayMgr.GetInstance().UpdateBgMusicValue(val);
                MainMonoBehaviour.s_CommonSaveFile.SetFloat("SoundBgVal", float.Parse(data.m_Value));
            }
            else if (data.m_Type == ESettingType.SoundEft)
            {
                MainMonoBehaviour.s_CommonSaveFile.SetFloat("SoundEftVal", float.Parse(data.m_Value));
            }else if( data.m_Type == ESettingType.Dubbing ) {
                MainMonoBehaviour.s_CommonSaveFile.SetFloat("SoundPyVal", float.Parse(data.m_Value));
            }
        }

        /// <summary>
        /// isOn is not read; the value comes from the first toggle in the list that is on, via its
        /// name in the map. When no toggle is on, the value falls back to 0, the low level.
        /// </summary>
        public void ToggleGroupOnChange(bool isOn, List<Toggle> tgs, SettingCell data, Dictionary<string,int> valDict)
        {
            SoundPlayMgr.GetInstance().PlayEffect("ClickBox", ESoundPlayChannel.None);
            int val = 0;
            foreach (Toggle tg in tgs)
            {
                if (tg.isOn == true)
                {
                    val = valDict[tg.gameObject.name];
                    break;
                }
            }

            data.m_Value = val.ToString();
            if (data.m_Type == ESettingType.Graphics)
            {
                // The setting set is saved before the level is applied, so the stored graphics
                // level matches the one in use.
                OnSavingData();
                SetQulityLevel(val);
            }
        }

        //修改配置
        public void DropdownOnChange(int val, Transform obj, SettingCell data, string optionText)
        {
            // The index and the visible option text are both stored; only a resolution change
            // saves all settings and reapplies the screen resolution straight away.
            data.m_Value = val.ToString();
            data.m_OptionText = optionText;
            if (data.m_Type == ESettingType.Resolution )
            {
                OnSavingData();
                MainMonoBehaviour.FixScreenResolution();
            }
        }

        /// <summary>
        /// Dispatches on the clicked object's name; names that match no branch do nothing.
        /// </summary>
        public void OnCommondBtn(GameObject obj)
        {
            if (obj.name == "Btn_CloseInfo")
            {
                // Closing saves the settings first; the window closes whatever OnSavingData
                // returns.
                if (OnSavingData())
                {
                    UiMgr.GetInstance().CloseUi(EUiTag.Setting);
                }
                else
                {
                    UiMgr.GetInstance().CloseUi(EUiTag.Setting);
                }
            }
            else if (obj.name == "Relogin") 
            {
                this.ActiveLoginOutAlert();
            }
            else if (obj.name == "Quitgame") 
            {
                // When the TP quit command is needed, the game quits at once with no confirm
                // dialog.
                if (MainMonoBehaviour.NeedUseTpQuitCmd())
                {
                    MainMonoBehaviour.OnQuitGame(null);
                    return;
                }
                this.ActiveQuitGameAlert();
            }
            else if( obj.name == "Notice" ) {
                // The notice window is opened by asking the main camera to call a Lua function by
                // name.
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "NoticeUi_Open");
            }
        }

        /// <summary>
        /// Writes the player's setting set through SaveSetting and reports true.
        /// </summary>
        public bool OnSavingData()
        {
            // 保存数据
            m_Player.m_SettingData.SaveSetting();
            return true;
        }

        /// <summary>
        /// With isRestart, the dialog asks about restarting, and cancelling also closes the
        /// settings window; a plain quit that is cancelled leaves the window open.
        /// </summary>
        public void ActiveQuitGameAlert(bool isRestart = false)
        {
            string content = isRestart ? "你修改的配置需要重启游戏才能生效,是否重启?" : "是否要退出游戏?";
            MessageBox.Show(new MessageBoxArg("操作确认", content, "确定", delegate(object go)
            {
                // On confirm, packet 22 carrying the local entity id is sent, the quit is
                // scheduled through a coroutine on the main behaviour, and the settings window
                // closes.
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet outs = conn.BeginWritePacket(22);
                outs.Write(Player.GetLocalPlayer().m_EntityId);
                conn.EndPacket();
                MainMonoBehaviour.Instance.StartCoroutine(QuitNextSecond(isRestart));
                UiMgr.GetInstance().CloseUi(EUiTag.Setting);
            }, "取消", delegate(object go)
            {
                if (isRestart)
                {
                    UiMgr.GetInstance().CloseUi(EUiTag.Setting);
                }
            }));
        }

        /// <summary>
        /// Waits one second, calls Application.Quit, and when restarting also asks the system to
        /// open an executable one folder above the data path.
        /// </summary>
        IEnumerator QuitNextSecond(bool isRestart)
        {
            yield return new WaitForSeconds(1f);
            Application.Quit();
            if (isRestart)
            {
                Application.OpenURL(Application.dataPath + "/../bx.exe");
            }
        }

        /// <summary>
        /// On confirm: saves settings, closes the window, sends packet 22 with the local entity id
        /// (the same packet as quitting), then goes to the login scene, logs the player out and
        /// clears chat data. Cancel has no handler.
        /// </summary>
        public void ActiveLoginOutAlert()
        {
            MessageBox.Show(new MessageBoxArg("操作确认", "是否要退回登录界面?", "确定", delegate(object go)
            {
                OnSavingData();
                UiMgr.GetInstance().CloseUi(EUiTag.Setting);
                // 发送退角色选择协议
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet outs = conn.BeginWritePacket(22);
                outs.Write(Player.GetLocalPlayer().m_EntityId);
                conn.EndPacket();

                UiMgr.GetInstance().GotoLoginScene();
                Player.LoginOut();
                ChatBox.GetInstance().ClearData();
            }, "取消", null));
        }

        /// <summary>
        /// The red point shows when a non-guest account lacks flag 256, when a bound mobile lacks
        /// flag 512, or when flag 8192 is set without 32768; any one test is enough. E.g. a guest
        /// with no flags and no mobile number gets no point.
        /// </summary>
        private void UpdateAccountSafeRedPoint()
        {
            bool shouldShow = false;
            Player player = Player.GetLocalPlayer();
            // A guest is an account whose name starts with youke; IndexOf returns 0 only when the
            // name begins with it.
            bool isGuest = LoginConnection.GetInstance().m_AccInfor.m_AccountName.IndexOf("youke") == 0;
            // 游客红点
            if (!isGuest && !player.HasFlag(256u))
            {
                shouldShow = true;
            }
            else if (player.m_MobileNo != "" && !player.HasFlag(512u))
            {
                shouldShow = true;
            }
            else if (player.HasFlag(8192u) && !player.HasFlag(32768u))
            {
                shouldShow = true;
            }
            GameObject go = GetObject();
            go.transform.FindChild("Titles/AccountSafe/point").gameObject.SetActive(shouldShow);
        }


        /// <summary>
        /// Rebuilds every row of the account panel from the current player flags, mobile number,
        /// account name and channel, then refreshes the tab's red point so it agrees with the rows.
        /// </summary>
        public void UpdateUI_AccountSafe()
        {
            Player player = Player.GetLocalPlayer();

            bool isGuest = LoginConnection.GetInstance().m_AccInfor.m_AccountName.IndexOf("youke") == 0;

            // 游客条目
            Text guestText = GetObject().transform.FindChild("PlAccountSafe/Txt_GuestToRegStatus").GetComponent<Text>();
            guestText.text = isGuest ? "未绑定" : "已绑定"; guestText.color = isGuest ? MyColor.red : MyColor.green;
            // The reward tip text shows when flag 256 is set and the tip image shows otherwise, so
            // exactly one of the two is visible.
            GetObject().transform.FindChild("PlAccountSafe/Txt_GuestToRegRewardTip").gameObject.SetActive(player.HasFlag(256u));
            GetObject().transform.FindChild("PlAccountSafe/Image_GuestToRegRewardTip").gameObject.SetActive(!player.HasFlag(256u));
            // The button shows for guests (labelled bind) and for non-guests without flag 256
            // (labelled claim); for a non-guest with the flag it is hidden and its label is left
            // unchanged.
            bool showBtn = isGuest || !player.HasFlag(256u);
            GetObject().transform.FindChild("PlAccountSafe/Btn_GuestToReg").gameObject.SetActive(showBtn);
            Text btnText = GetObject().transform.FindChild("PlAccountSafe/Btn_GuestToReg/Text").GetComponent<Text>();
            if (showBtn)
            {
                btnText.text = isGuest ? "绑定" : "领取";
            }

            // 手机绑定条目
            Text mobileText = GetObject().transform.FindChild("PlAccountSafe/Txt_BindMobileStatus").GetComponent<Text>();
            mobileText.text = (player.m_MobileNo == "") ? "未绑定" : "已绑定"; mobileText.color = (player.m_MobileNo == "") ? MyColor.red : MyColor.green;
            GetObject().transform.FindChild("PlAccountSafe/Txt_BindMobileRewardTip").gameObject.SetActive( player.HasFlag(512u) );
            GetObject().transform.FindChild("PlAccountSafe/Image_BindMobileRewardTip").gameObject.SetActive(!player.HasFlag(512u));
            btnText = GetObject().transform.FindChild("PlAccountSafe/Btn_BindMobile/Text").GetComponent<Text>();
            // No number gives bind, a number without flag 512 gives claim, and a number with flag
            // 512 gives unbind; OnClick_BindMobile branches on the same conditions.
            btnText.text = (player.m_MobileNo == "") ? "绑定" : player.HasFlag(512u) ? "解绑" : "领取" ;

            // 账号名条目
            InputField inputText = GetObject().transform.FindChild("PlAccountSafe/Text_UserName").GetComponent<InputField>();
            // Guests see a fixed guest label in place of their account name.
            inputText.text = isGuest ? "游客账号" : LoginConnection.GetInstance().m_AccInfor.m_AccountName;

            // 实名制条目
            Text realNameText = GetObject().transform.FindChild("PlAccountSafe/Panel_RealName/Txt_BindStatus").GetComponent<Text>();
            realNameText.text = (!player.HasFlag(8192u)) ? "未绑定" : "已绑定"; realNameText.color = (!player.HasFlag(8192u)) ? MyColor.red : MyColor.green;
            GetObject().transform.FindChild("PlAccountSafe/Panel_RealName/Txt_RewardTip").gameObject.SetActive(player.HasFlag(32768u));
            GetObject().transform.FindChild("PlAccountSafe/Panel_RealName/Image_RewardTip").gameObject.SetActive(!player.HasFlag(32768u));
            btnText = GetObject().transform.FindChild("PlAccountSafe/Panel_RealName/Btn_Bind/Text").GetComponent<Text>();
            btnText.text = (!player.HasFlag(8192u)) ? "绑定" : "领取";
            // Once flag 32768 is set the real-name button is hidden; nothing in this class shows
            // it again.
            if (player.HasFlag(32768u))
            {
                GetObject().transform.FindChild("PlAccountSafe/Panel_RealName/Btn_Bind").gameObject.SetActive(false);
            }
            // On the steam channel the guest-to-registration row is hidden and the SteamUser row,
            // whose button opens the password panel, is shown instead.
            if (MainMonoBehaviour.s_ChannelName == "steam")
            { // 特殊处理，steam绑定处理
                GetObject().transform.FindChild("PlAccountSafe/Txt_GuestToRegRewardTip").gameObject.SetActive(false);
                GetObject().transform.FindChild("PlAccountSafe/Txt_GuestToReg").gameObject.SetActive(false);
                GetObject().transform.FindChild("PlAccountSafe/Txt_GuestToReg2").gameObject.SetActive(false);
                GetObject().transform.FindChild("PlAccountSafe/Image_GuestToRegRewardTip").gameObject.SetActive(false);
                GetObject().transform.FindChild("PlAccountSafe/Txt_GuestToRegStatus").gameObject.SetActive(false);
                GetObject().transform.FindChild("PlAccountSafe/Btn_GuestToReg").gameObject.SetActive(false);
                GetObject().transform.FindChild("PlAccountSafe/SteamUser").gameObject.SetActive(true);
            }
            else {
                GetObject().transform.FindChild("PlAccountSafe/SteamUser").gameObject.SetActive(false);
            }
            this.UpdateAccountSafeRedPoint();
        }

        /// <summary>
        /// Guests get the account input popup in guest-to-registration mode; non-guests without
        /// flag 256 send packet 787 with no body; anyone else gets no action.
        /// </summary>
        private void OnClick_GuestToReg()
        {
            Player player = Player.GetLocalPlayer();
            if (LoginConnection.GetInstance().m_AccInfor.m_AccountName.IndexOf("youke") == 0)
            {
                UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
                option.m_CreateArg = AccountSafeInputUI.ESubUIType.GuestToReg;
                UiMgr.GetInstance().OpenUi(EUiTag.AccountSafeInput, option);
            }
            else if (!player.HasFlag(256u))
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet outs = conn.BeginWritePacket(787);
                conn.EndPacket();
            }
        }

        /// <summary>
        /// No number opens the bind popup, a number without flag 512 sends packet 788 with no body,
        /// and a number with flag 512 opens the unbind popup.
        /// </summary>
        private void OnClick_BindMobile()
        {
            Player player = Player.GetLocalPlayer();
            if (player.m_MobileNo == "")
            {
                UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
                option.m_CreateArg = AccountSafeInputUI.ESubUIType.BindMobile;
                UiMgr.GetInstance().OpenUi(EUiTag.AccountSafeInput, option);
            }
            else if (!player.HasFlag(512u))
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet outs = conn.BeginWritePacket(788);
                conn.EndPacket();
            }
            else
            {
                UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
                option.m_CreateArg = AccountSafeInputUI.ESubUIType.UnbindMobile;
                UiMgr.GetInstance().OpenUi(EUiTag.AccountSafeInput, option);
            }
        }

        /// <summary>
        /// Without flag 8192 the bind UI opens through a Lua call; with 8192 but not 32768, packet
        /// 791 is sent with no body; with both flags nothing happens, matching the hidden button.
        /// </summary>
        private void OnClick_BindRealName()
        {
            Player player = Player.GetLocalPlayer();
            if (!player.HasFlag(8192u))
            {
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "RealNameData_OpenBindUI");
            }
            else if (!player.HasFlag(32768u))
            {
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet outs = conn.BeginWritePacket(791);
                conn.EndPacket();
            }
        }

        /// <summary>
        /// Opens the password panel with the account name filled in, on the steam channel only.
        /// </summary>
        private void OpenSteamPwd() {
            if (MainMonoBehaviour.s_ChannelName != "steam") {
                return;
            }
            GameObject go = GetObject();
            go.transform.FindChild("Panel_ResetPwd").gameObject.SetActive(true);
            InputField inputText = go.transform.FindChild("Panel_ResetPwd/Text_UserName").GetComponent<InputField>();
            string accountName = LoginConnection.GetInstance().m_AccInfor.m_AccountName;
            inputText.text = accountName;
        }

        /// <summary>
        /// Hides the password panel; the typed entries are left in place.
        /// </summary>
        private void CloseSteamPwd() {
            GetObject().transform.FindChild("Panel_ResetPwd").gameObject.SetActive(false);
        }
        
        /// <summary>
        /// Both trimmed entries must match, or a tip is shown and nothing is sent. The hash of
        /// account name and password is built before CheckUserPwd, and when that returns false
        /// nothing is sent. Packet 803 carries only the hash, and the panel closes only when
        /// EndPacket reports true.
        /// </summary>
        private void OnClick_SteamPwd() {
            if( MainMonoBehaviour.s_ChannelName != "steam" ) {
                return;
            }
            GameObject go = GetObject();
            Player player = Player.GetLocalPlayer();
            string accountName = LoginConnection.GetInstance().m_AccInfor.m_AccountName;
            string password = go.transform.FindChild("Panel_ResetPwd/Input_NewPwd").GetComponent<InputField>().text.Trim();
            string password2 = go.transform.FindChild("Panel_ResetPwd/Input_NewPwd2").GetComponent<InputField>().text.Trim();
            if( password != password2 ) {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("PwdError"), "__MessageBoxNormalTip__");
                return;
            }
            string md5pwd = LoginSceneUI.GeneratePasswordMd5(accountName, password);
            if( !LoginSceneUI.CheckUserPwd(password) ) {
                return;
            }

            // 发送修改密码消息
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet outs = conn.BeginWritePacket(803);
            outs.WriteString( md5pwd );
            if( conn.EndPacket() ) {
                this.CloseSteamPwd();
            }
        }
    }
}
