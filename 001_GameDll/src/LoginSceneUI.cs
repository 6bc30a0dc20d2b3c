/*
 * Drives the login scene: it shows one of five panels at a time (login, registration, find
 * account, SMS check, reset password) and wires their buttons each time a panel opens. Init must
 * run first, because it caches the panel transforms and, on non-mobile platforms, adds the
 * keyboard component that every Open*Panel call then uses. Login and registration validate the
 * input, hash the password together with the account name, and pass an AccountInfor to
 * LoginConnection. Guest registration, Steam login and account recovery instead write packets on
 * the client connection, and their replies come back through the OnPacket_* handlers. Recovery
 * keeps the user id, user name and verify code between its steps in member fields.
 */
using System;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GamePlugin;

namespace GameDll
{
	/// <summary>
	/// 登录场景界面
	/// </summary>
	public class LoginSceneUI : UiBase
	{
        /// <summary>
        /// User id for account recovery. It is set from the SMS-sent and verify replies and written
        /// back into the verify and reset packets.
        /// </summary>
        private UInt64 m_UserId = 0;

		public static string TAG = "LoginUi";
        private Transform m_Root;
		private Transform m_LoginPanel;
		private Transform m_RegPanel;
        private Transform m_Panel_FindAccount;
        private Transform m_Panel_VerifySms;
        private Transform m_Panel_ResetPwd;

        public InputField m_AccInput;
        public InputField m_PwdInput;

        /// <summary>
        /// Only created on non-mobile platforms. The panel openers touch it only under the same
        /// platform check.
        /// </summary>
        WinKeyEventComponent m_WinKeyComp;
        /// <summary>
        /// 静态创建方法
        /// </summary>
        ///
        public static LoginSceneUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            // Both arguments are ignored. Each call returns a fresh, uninitialised instance.
            LoginSceneUI ui = new LoginSceneUI();
            return ui;
        }

        /// <summary>
        /// 获取GameObject对象
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject go = base.GetObject();
            if (go == null)
                return null;
            // Hides the base lookup so that every FindChild done in Init and the panel code is
            // relative to a "Root" child when one exists. Without that child, the base object
            // itself is used.
            Transform t = go.transform.FindChild("Root");
            if (t == null)
                return go;
            return t.gameObject;
         }
		/// <summary>
		/// 初始化界面
		/// </summary>
		public override void Init()
        {
            GameObject go = GetObject();
            if (!Util.IsMobilePlatform())
            {
                // Must exist before OpenLoginPanel below, which resets it and registers the input
                // fields and the Return action on it.
                m_WinKeyComp = go.AddComponent<WinKeyEventComponent>();
            }


            SoundPlayMgr.GetInstance().PlayBgMusic("denglu");
			go.name = TAG;
			m_Root = go.transform;
			m_LoginPanel = go.transform.FindChild("Login");
			m_RegPanel = go.transform.FindChild("NewReg");
            Transform tpLoginPanel = go.transform.FindChild("TpLogin");
            m_Panel_FindAccount = go.transform.FindChild("Panel_FindAccount");
            m_Panel_VerifySms = go.transform.FindChild("Panel_VerifySms");
            m_Panel_ResetPwd = go.transform.FindChild("Panel_ResetPwd");

            // TP-activity channels get only the third-party login button, handled by the SDK.
            // m_AccInput and m_PwdInput stay unassigned on this path.
            if (MainMonoBehaviour.IsTpActChannel()){
                m_LoginPanel.gameObject.SetActive(false);
                m_RegPanel.gameObject.SetActive(false);
                tpLoginPanel.gameObject.SetActive(true);
                UiUtil.BtnAddOnClickListener(tpLoginPanel, "TpLoginBtn", TpSdk.Channel.OnLogin);
            }else{
                tpLoginPanel.gameObject.SetActive(false);
                // Loads the saved account name and saved password hash, so the login panel can
                // show the mask and reuse the hash without retyping.
                m_AccountName = MainMonoBehaviour.s_CommonSaveFile.GetString("ACC_NAME");
                m_AccountPwd = LoginConnection.GetSavePassword();
                OpenLoginPanel();
            }
        }
        public void OnGotoUrl()
        {
            // The address is read from the text of the "gotoUrl/url" label under the root object,
            // not from a field.
            string url = this.GetObject().transform.FindChild("gotoUrl/url").gameObject.GetComponent<Text>().text;
            LogUtil.Log("OPEN   URL　　" + url);
            Application.OpenURL(url);
                
 
        }

        /// <summary>
        /// m_AccountPwd holds the hashed password from GeneratePasswordMd5, the server or the save
        /// file, never the typed text.
        /// </summary>
        public string m_AccountName = "";
        public string m_AccountPwd = "";
        /// <summary>
        /// Placeholder shown in the password field when a saved hash exists. OnLogin compares the
        /// field against it to decide whether to reuse the hash.
        /// </summary>
        string m_ShowPwdMask = "******";

        /// <summary>
        /// 只显示指定面板
        /// </summary>
        void ShowPanel(Transform panel)
        {
            // Each of the five panels is active only if it is the one passed in. The TpLogin panel
            // is not touched here, and passing any other transform hides all five.
            m_LoginPanel.gameObject.SetActive(m_LoginPanel == panel);
            m_RegPanel.gameObject.SetActive(m_RegPanel == panel);
            m_Panel_FindAccount.gameObject.SetActive(m_Panel_FindAccount == panel);
            m_Panel_VerifySms.gameObject.SetActive(m_Panel_VerifySms == panel);
            m_Panel_ResetPwd.gameObject.SetActive(m_Panel_ResetPwd == panel);
        }
		/// <summary>
		/// 显示登录面板
		/// </summary>
		public void OpenLoginPanel()
		{
            ShowPanel(m_LoginPanel);
            UiUtil.BtnAddOnClickListener(m_LoginPanel, "newRegBtn", OpenRegPanel);
			UiUtil.BtnAddOnClickListener(m_LoginPanel, "loginBtn", OnLogin);
            UiUtil.BtnAddOnClickListener(m_LoginPanel, "Btn_Guest", OnGuestReg);
            UiUtil.BtnAddOnClickListener(m_LoginPanel, "Btn_FindAccount", OnClick_FindAccount);
            UiUtil.BtnAddOnClickListener(m_LoginPanel, "Btn_Steam", OnSteamLogin);

            GameObject accInput = m_LoginPanel.FindChild("zhanghao").gameObject;
			GameObject pwdInput = m_LoginPanel.FindChild("mima").gameObject;
            // Cached for OnLogin and OnGuestReg, which read these fields directly.
            m_AccInput = accInput.GetComponent<InputField>();
            m_PwdInput = pwdInput.GetComponent<InputField>();
            m_AccInput.text = m_AccountName;

            if (!Util.IsMobilePlatform())
            {
                m_WinKeyComp.ResetAll();
                m_WinKeyComp.AppendInputField(m_AccInput);
                m_WinKeyComp.AppendInputField(m_PwdInput);
                m_WinKeyComp.SetReturnAction(OnLogin);
            }

            // The mask appears only when both a saved name and a saved hash are present. That is
            // the same condition OnLogin checks before skipping validation and rehashing.
            if (!string.IsNullOrEmpty(m_AccountName) && !string.IsNullOrEmpty(m_AccountPwd))
            {
                m_PwdInput.text = m_ShowPwdMask;
            }
            else
            {
                m_PwdInput.text = "";
            }
            // On the Steam channel, only the Steam button stays visible. The early return skips
            // the guest and Steam toggles below.
            if (MainMonoBehaviour.s_ChannelName == "steam")
            {
                m_LoginPanel.FindChild("Btn_Guest").gameObject.SetActive(false);
                m_LoginPanel.FindChild("Btn_Steam").gameObject.SetActive(true);
                m_LoginPanel.FindChild("zhanghao").gameObject.SetActive(false);
                m_LoginPanel.FindChild("mima").gameObject.SetActive(false);
                m_LoginPanel.FindChild("loginBtn").gameObject.SetActive(false);
                m_LoginPanel.FindChild("newRegBtn").gameObject.SetActive(false);
                m_LoginPanel.FindChild("Btn_FindAccount").gameObject.SetActive(false);
                
                return;
            }
            m_LoginPanel.FindChild("Btn_Guest").gameObject.SetActive(true);
            m_LoginPanel.FindChild("Btn_Steam").gameObject.SetActive(false);

        }

		/// <summary>
		/// 显示注册新帐号面板
		/// </summary>
		public void OpenRegPanel()
		{
            ShowPanel(m_RegPanel);
			UiUtil.BtnAddOnClickListener(m_RegPanel, "registBtn", OnRegist);
            UiUtil.BtnAddOnClickListener(m_RegPanel, "closeBtn", BackToLoginPanel);
			
			GameObject accInput = m_RegPanel.FindChild("zhanghao").gameObject;
			GameObject pwdInput = m_RegPanel.FindChild("mima").gameObject;
            InputField accIF = accInput.GetComponent<InputField>();
            InputField pwdIF = pwdInput.GetComponent<InputField>();
            InputField realNameIF = m_RegPanel.FindChild("Input_RealName").GetComponent<InputField>();
            InputField idCardIF = m_RegPanel.FindChild("Input_IdCard").GetComponent<InputField>();
            if (!Util.IsMobilePlatform())
            {
                // Tab order runs account, password, real name, ID card, and Return submits the
                // registration.
                m_WinKeyComp.ResetAll();
                m_WinKeyComp.AppendInputField(accIF);
                m_WinKeyComp.AppendInputField(pwdIF);
                m_WinKeyComp.AppendInputField(realNameIF);
                m_WinKeyComp.AppendInputField(idCardIF);
                m_WinKeyComp.SetReturnAction(OnRegist);
            }
		
            Toggle toggle = m_RegPanel.FindChild("Toggle_ShowPwd").GetComponent<Toggle>();
            // Clearing first keeps repeated openings of the panel from stacking duplicate handlers
            // on the toggle.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(
                (bool isChecked) =>
                {
                    InputField pwdInputField = m_RegPanel.FindChild("mima").GetComponent<InputField>();
                    if (isChecked)
                    {
                        // Switching between Standard and Password content types reveals or masks
                        // the password. ForceLabelUpdate redraws the text so the change shows at
                        // once.
                        pwdInputField.contentType = InputField.ContentType.Standard;
                        pwdInputField.ForceLabelUpdate();
                    }
                    else
                    {
                        pwdInputField.contentType = InputField.ContentType.Password;
                        pwdInputField.ForceLabelUpdate();
                    }
                }
            );
		}
        void BackToLoginPanel()
        {
            // Reloads the saved name and hash, dropping anything OnRegist put into these fields,
            // so the mask logic in OpenLoginPanel matches the stored credentials again.
            m_AccountName = MainMonoBehaviour.s_CommonSaveFile.GetString("ACC_NAME");
            m_AccountPwd = LoginConnection.GetSavePassword();
            OpenLoginPanel();
        }
        /// <summary>
        /// 显示找回帐号面板
        /// </summary>
        public void OpenFindAccountPanel()
        {
    
            ShowPanel(m_Panel_FindAccount);
            UiUtil.BtnAddOnClickListener(m_Panel_FindAccount, "Btn_OK", OnClick_FindAccount_OK);
            UiUtil.BtnAddOnClickListener(m_Panel_FindAccount, "Btn_Back", BackToLoginPanel);

        }
        /// <summary>
        /// 显示短信验证面板
        /// </summary>
        public void OpenVerifySmsPanel()
        {
            
            ShowPanel(m_Panel_VerifySms);
            UiUtil.BtnAddOnClickListener(m_Panel_VerifySms, "Btn_OK", OnClick_VerifySms_OK);
            // Back returns one step: from SMS to find account, and from reset (below) to SMS.
            UiUtil.BtnAddOnClickListener(m_Panel_VerifySms, "Btn_Back", OpenFindAccountPanel);
        }
        /// <summary>
        /// 显示重置密码面板
        /// </summary>
        public void OpenResetPwdPanel()
        {
            ShowPanel(m_Panel_ResetPwd);
            UiUtil.BtnAddOnClickListener(m_Panel_ResetPwd, "Btn_OK", OnClick_ResetPwd_OK);
            UiUtil.BtnAddOnClickListener(m_Panel_ResetPwd, "Btn_Back", OpenVerifySmsPanel);
        }
		/// <summary>
		/// 检查账号密码是否合法
		/// </summary>
		public static bool CheckUserNamePwd(string userName, string pwd)
		{
            // Stops at the first failure, so the user sees at most one tip.
            if (!CheckUserName(userName))
                return false;
            if (!CheckUserPwd(pwd))
                return false;
			return true;
		}
        public static bool CheckUserName(string userName)
        {
            // Each rule below shows its own tip and returns false. A name must be 4–16 characters,
            // letters and digits only, not all digits, and must not start with "youke" in any
            // letter case. For example, "YouKe12" fails the last rule.
            if (userName == "")
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "账号不能为空", "__MessageBoxNormalTip__");
                return false;
            }
            if (userName.Length < 4 || userName.Length > 16)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "账号长度必须在4-16之间", "__MessageBoxNormalTip__");
                return false;
            }
            if (!Regex.IsMatch(userName, "^[A-Za-z0-9]+$"))
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "账号只能是字母和数字的组合", "__MessageBoxNormalTip__");
                return false;
            }
            // This pattern also matches an empty string, but empty input was already rejected
            // above.
            if (Regex.IsMatch(userName, "^[0-9]*$"))
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "账号不能为纯数字", "__MessageBoxNormalTip__");
                return false;
            }

            if (userName.ToLower().IndexOf("youke") == 0)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "账号名不能以youke开头", "__MessageBoxNormalTip__");
                return false;
            }
            return true;
        }
        public static bool CheckUserPwd(string pwd)
        {
            if (pwd == "")
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "密码不能为空", "__MessageBoxNormalTip__");
                return false;
            }
            // Passwords must be 6–16 characters and not all digits. Other characters are allowed
            // here, unlike account names.
            if (pwd.Length < 6 || pwd.Length > 16)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "密码长度必须在6-16之间", "__MessageBoxNormalTip__");
                return false;
            }
            if (Regex.IsMatch(pwd, "^[0-9]*$"))
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "密码不能为纯数字", "__MessageBoxNormalTip__");
                return false;
            }

            return true;
        }
        public static bool CheckMobile(string mobileNo)
        {
            if (mobileNo == "")
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "手机号不能为空", "__MessageBoxNormalTip__");
                return false;
            }
            // Accepts exactly 11 characters, all of them digits.
            if (mobileNo.Length != 11)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "手机号长度必须是11位", "__MessageBoxNormalTip__");
                return false;
            }
            if (!Regex.IsMatch(mobileNo, "^[0-9]*$"))
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "手机号格式错误", "__MessageBoxNormalTip__");
                return false;
            }
            return true;
        }
        public static bool CheckRealName(string realName)
        {
            if (realName.Length < 2)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "姓名至少2个汉字", "__MessageBoxNormalTip__");
                return false;
            }
            for (int i = 0; i < realName.Length; ++i)
            {
                // Every character must be above code 127, so any ASCII letter, digit or space
                // rejects the name.
                if (realName[i] <= 127)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "姓名必须是汉字", "__MessageBoxNormalTip__");
                    return false;
                }
            }
            return true;
        }

        public static bool CheckIdCard(string idCard)
        {
            // Upper-casing first makes a trailing 'x' compare equal to the 'X' in the
            // check-character table.
            idCard = idCard.ToUpper();

            // Accepts 15 digits, 18 digits, or 17 digits followed by X.
            if (!Regex.IsMatch(idCard, "^(\\d{15}$|^\\d{18}$|^\\d{17}(\\d|X|x))$"))
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "身份证号码格式错误", "__MessageBoxNormalTip__");
                return false;
            }
            // Position i of the number is multiplied by weight i. The weighted sum modulo 11
            // indexes the expected check character.
            int[] ARR_Wi = new int[] { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2, 1 };
            char[] ARR_ValidateCode = new char[] { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };
            int sum = 0;

            if (idCard.Length == 15)
            {
                // A 15-digit number becomes 17 characters by inserting "19" after the first six
                // digits and keeping the remaining nine. The computed check character is then
                // appended to make 18, so all later checks run on the 18-character form.
                string str = idCard.Substring(0, 6) + "19" + idCard.Substring(6, 9);
                for (int i = 0; i < str.Length; ++i)
                {
                    int temp = 0;
                    int.TryParse(str[i].ToString(), out temp);
                    sum += temp * ARR_Wi[i];
                }
                idCard = str + ARR_ValidateCode[sum % 11].ToString();
                LogUtil.Log("15->18 idCard=" + idCard);
            }

            int year = 0;
            int month = 0;
            int day = 0;

            // Characters 6–13 of the 18-character form are read as year (4 digits), month (2) and
            // day (2).
            int.TryParse(idCard.Substring(6, 4), out year);
            int.TryParse(idCard.Substring(10, 2), out month);
            int.TryParse(idCard.Substring(12, 2), out day);

            // The year must fall between 1900 and the fixed upper bound in this check. The month
            // must be 1–12, and it is checked here before it indexes monthDays below.
            if ( year < 1900 || year > 2017 || month > 12 || month < 1)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "出生日期不对", "__MessageBoxNormalTip__");
                return false;
            }

            
            int[] monthDays = new int[] { 31, 28 ,31 ,30 ,31 ,30 ,31 ,31 ,30 ,31 ,30 ,31 };
            // Gregorian leap-year rule: for example, 2000 gets 29 days in February, and 1900 stays
            // at 28.
            if ((year%4==0 && year%100!=0) || year%400==0)
                monthDays[1] = 29;

            if (day > monthDays[month-1] || day < 1)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "出生日期不对", "__MessageBoxNormalTip__");
                return false;
            }

            int prov_code = 0;
            // The first two digits must fall between 11 and 65.
            int.TryParse(idCard.Substring(0, 2), out prov_code);
            if (prov_code<11 || prov_code>65)
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "身份证号码错误:省级行政区划代码错误", "__MessageBoxNormalTip__");
                return false;
            }
            sum = 0;
            // The weighted sum covers the first 17 characters. The 18th character must equal the
            // table entry at sum % 11.
            for (int i = 0; i < 17; ++i)
            {
                int temp = 0;
                int.TryParse(idCard[i].ToString(), out temp);
                sum += temp * ARR_Wi[i];
            }
            if (idCard[17].ToString() != ARR_ValidateCode[sum % 11].ToString())
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "身份证号码错误:效验失败", "__MessageBoxNormalTip__");
                return false;
            }
            return true;
        }

        public void OnRegist()
        {
            
            GameObject accInput = m_RegPanel.FindChild("zhanghao").gameObject;
            GameObject pwdInput = m_RegPanel.FindChild("mima").gameObject;
            // The account name and password are trimmed. The real name and ID card number are used
            // exactly as typed.
            string userName = accInput.GetComponent<InputField>().text.Trim();
            string pwd = pwdInput.GetComponent<InputField>().text.Trim();

            InputField  realNameInput = m_RegPanel.FindChild("Input_RealName").GetComponent<InputField>();
            InputField idCardInput = m_RegPanel.FindChild("Input_IdCard").GetComponent<InputField>();
            string realName = realNameInput.text;
            string idCard = idCardInput.text;

            if (!CheckUserNamePwd(userName, pwd))
                return;
            // Real name and ID card are optional. If either field has text, both must pass their
            // checks.
            if (realName.Length > 0 || idCard.Length > 0)
            {
                if (!CheckRealName(realName))
                    return;
                if (!CheckIdCard(idCard))
                    return;
            }

            
            TpSdk.TDM.ReportEvent("STEP", "Reg");
			m_AccountName = userName;
            m_AccountPwd = GeneratePasswordMd5(userName, pwd);
			
			// The pending callback type is cleared before the connection call that passes Reg.
			LoginConnection.GetInstance().m_ConnectedCallbackType = LoginConnection.EConnectedCallbackType.None;

            LoginConnection.AccountInfor info = new LoginConnection.AccountInfor(m_AccountName, m_AccountPwd);
            info.m_RealName = realName;
            info.m_IdCard = idCard;
            LoginConnection.GetInstance().BeginConnectLoginServer(info, LoginConnection.EConnectedCallbackType.Reg);
		}

        public void OnGuestReg()
        {
            if (MainMonoBehaviour.s_ChannelName == "steam")
            {
                return;
            }
            // 已填写游客账号时直接登录
            if (m_AccInput.text.IndexOf("youke") >= 0 && m_PwdInput.text.Length >= 6)
            {
                OnLogin();
                return;
            }
            

            TpSdk.TDM.ReportEvent("STEP", "GuestReg");
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            // The request carries only the channel name and system information. The server
            // generates the account.
            Packet packet = conn.BeginWritePacket((int)ELoginPacket.GuestRegRequest);
            packet.Write(MainMonoBehaviour.s_ChannelName);
            Util.WriteSystemInfo(packet);
            conn.EndPacket();
        }

        public void OnSteamLogin()
        {
            if(MainMonoBehaviour.s_ChannelName == "steam")
            {
                string userID = "";
                string session = "";
                
                GameObject channelGo = GameObject.Find("Channel");
                if (channelGo != null)
                {
                    DataComponent data = channelGo.GetComponent<DataComponent>();
                    if (data != null)
                    {
                        userID = (string)data.GetObject("SDKUserID");
                        // The AppID value is read and discarded.
                        data.GetObject("AppID");
                        session = (string)data.GetObject("UserSession");

                        ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                        Packet packet = conn.BeginWritePacket((int)ELoginPacket.ThirdLogin);
                        packet.Write(MainMonoBehaviour.s_ClientVersion);
                        packet.Write(userID);
                        packet.Write(session);
                        // The third-party login packet is written in this order: client version,
                        // SDK user id, session, SDK type, channel name, system information.
                        packet.Write((int)GameServerHandler.SDK.Momo);
                        packet.Write(MainMonoBehaviour.s_ChannelName);
                        Util.WriteSystemInfo(packet);
                        // The "block" overlay is shown only if the packet was sent successfully.
                        if (conn.EndPacket())
                        {
                            m_Root.FindChild("block").gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        // If the Channel object lacks a DataComponent, the main camera is asked to
                        // reset the channel info. If no Channel object exists at all, nothing
                        // happens.
                        if (MainMonoBehaviour.s_MainCamera != null)
                        {
                            MainMonoBehaviour.s_MainCamera.SendMessage("ResetChannelInfo");
                        }
                    }
                }
            }
        }

		/// <summary>
		/// 执行登录
		/// </summary>
		public void OnLogin()
		{
			string accName = m_AccInput.text;
            string pwd = m_PwdInput.text;

            // A masked field together with a saved hash means the stored hash is sent unchanged,
            // with whatever name is now in the account field.
            if (pwd == m_ShowPwdMask && !string.IsNullOrEmpty(m_AccountPwd))
            {
                /// 没有修改帐号密码
            }
            else
            {

                if (accName.Length == 0 || pwd.Length == 0)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "账号名和密码不能为空", "__MessageBoxNormalTip__");
                    return;
                }
                else
                {
                    // Clamping the length keeps Substring in range for short names. For example,
                    // "ab" compares "ab" against "steam@". Names starting with "steam@" skip the
                    // letters-and-digits rule.
                    int subLen = accName.Length;
                    if (subLen > 6) subLen = 6;
                    if (accName.Substring(0, subLen) != "steam@")
                    {
                        if (!Regex.IsMatch(accName, "^[A-Za-z0-9]+$"))
                        {
                            MessageBox.ShowNormalTip(Util.GetString("Prompt"), "账号名只能是字母和数字的组合", "__MessageBoxNormalTip__");
                            return;
                        }
                    }
                }
                m_AccountPwd = GeneratePasswordMd5(accName,pwd);
            }
			
			m_AccountName = accName;
            LoginConnection.AccountInfor info = new LoginConnection.AccountInfor(m_AccountName, m_AccountPwd);
            LoginConnection.GetInstance().BeginConnectLoginServer(info, LoginConnection.EConnectedCallbackType.Login);
		}
        public static string GeneratePasswordMd5(string srcUserName, string srcPwd)
        {
            // The account name is part of the hashed text, so the same password gives a different
            // hash per account. For example, "abc1" and "pass12" hash "abc1_pass12".
            string md5 = Util.Md5Sum(srcUserName + "_" + srcPwd);
            return md5;
        }

        public void OnPacket_GuestRegResult(Packet packet)
        {
            // All five fields are read in order even on failure. The user id is read only to move
            // past it.
            uint result = packet.ReadUint();
            /*userId*/
            packet.ReadUint64();
            string accName = packet.ReadString();
            string pwd = packet.ReadString();
            string md5 = packet.ReadString();
            if (result == 1)
            {
                m_AccInput.text = accName;
                // The password field shows the plaintext returned by the server, while the login
                // itself uses the returned hash.
                m_PwdInput.text = pwd;

                m_AccountName = accName;
                m_AccountPwd = md5;
                
                LoginConnection.AccountInfor info = new LoginConnection.AccountInfor(m_AccountName, m_AccountPwd);
                LoginConnection.GetInstance().BeginConnectLoginServer(info, LoginConnection.EConnectedCallbackType.Login);
                TpSdk.TDM.ReportEvent("STEP", "GuestRegOk");
            }
            else
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "游客账号注册失败,请手动注册自己的账号", "__MessageBoxNormalTip__");
            }

           
        }

        public void OnClick_FindAccount()
        {
            OpenFindAccountPanel();
            // Opens the recovery panel and starts a login-server connection using the None
            // callback type rather than Login or Reg.
            LoginConnection.AccountInfor info = new LoginConnection.AccountInfor(m_AccountName, m_AccountPwd);
            LoginConnection.GetInstance().BeginConnectLoginServer(info, LoginConnection.EConnectedCallbackType.None);
        }
        void OnClick_FindAccount_OK()
        {
            string mobile = m_Panel_FindAccount.FindChild("Input_Mobile").GetComponent<InputField>().text.Trim();
            if (!CheckMobile(mobile))
                return;
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket((int)ELoginPacket.FindAccountByMobile);
            packet.Write(mobile);
            conn.EndPacket();
        }
        public void OnPacket_FindAccountByMobile(Packet packet)
        {
            uint type = packet.ReadUint();
            string mobile = packet.ReadString();
            if (type != (uint)EUserErrorType.OK)
            {
                // Tip text comes from a string key built from the error number. For example, error
                // 3 looks up "EUserErrorType_3". On success nothing happens here.
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("EUserErrorType_" + type), "__MessageBoxNormalTip__");
            }
        }
        public void OnPacket_FindAccountSendSmsResult(Packet packet)
        {
            uint type = packet.ReadUint();
            // The string is read and discarded. The user id follows it only in a successful reply.
            packet.ReadString();
            if (type == (uint)EUserErrorType.OK)
            {
                m_UserId = packet.ReadUint64();
                OpenVerifySmsPanel();
            }
            else
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("EUserErrorType_" + type), "__MessageBoxNormalTip__");
            }
        }
        void OnClick_VerifySms_OK()
        {
           
            string verifyCode = m_Panel_VerifySms.FindChild("Input_Sms").GetComponent<InputField>().text.Trim();
           
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket((int)ELoginPacket.VerifySms);
            // The user id comes from the SMS-sent reply. The code is sent without any local check.
            packet.Write(m_UserId);
            packet.Write(verifyCode);
            conn.EndPacket();
        }
        string m_UserName = "";
        string m_VerifyCode = "";
        public void OnPacket_VerifySms(Packet packet)
        {
            uint type = packet.ReadUint();
            if (type == (uint)EUserErrorType.OK)
            {
                m_UserId = packet.ReadUint64();
                // The user name and verify code are kept for OnClick_ResetPwd_OK, which hashes
                // with this user name and sends this code back.
                m_UserName = packet.ReadString();
                m_VerifyCode = packet.ReadString();
                OpenResetPwdPanel();
                // The reset panel is opened before its name label is filled.
                m_Panel_ResetPwd.FindChild("Text_UserName").GetComponent<Text>().text = m_UserName;
            }
            else
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("EUserErrorType_" + type), "__MessageBoxNormalTip__");
            }
        }
        void OnClick_ResetPwd_OK()
        {
            string newPwd = m_Panel_ResetPwd.FindChild("Input_NewPwd").GetComponent<InputField>().text.Trim();
            // The hash uses the user name returned by the server, matching the name-plus-password
            // scheme of GeneratePasswordMd5.
            string newPwdMd5 = GeneratePasswordMd5(m_UserName, newPwd);
            if (!CheckUserPwd(newPwd))
                return;

  
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            Packet packet = conn.BeginWritePacket((int)ELoginPacket.ResetPwd);
            // The reset packet is written in this order: user id, verify code, new plaintext
            // password, new hash.
            packet.Write(m_UserId);
            packet.Write(m_VerifyCode);
            packet.Write(newPwd);
            packet.Write(newPwdMd5);
            conn.EndPacket();
        }

    }
}
