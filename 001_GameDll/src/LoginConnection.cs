/*
 * Drives account login and registration for the client through one shared instance.
 * BeginConnectLoginServer records the account and the wanted request, then does one of three
 * things: opens a new connection and registers reply handlers, sends the request at once on an
 * already secured connection, or shows a tip or error. OnLoginConnectionSecurityInit sends the
 * pending request once a connection finishes its security setup. The reply handlers clear tip
 * boxes, save credentials tied to the device id, and on an accepted login send packet 16 on the
 * same connection. GoToAutoLogin uses the saved credentials to choose between logging in
 * automatically and showing the login scene.
 */
using UnityEngine;
using System;
using GamePlugin;
using Ionic.Zlib;

namespace GameDll
{
    /// <summary>
    /// 处理登陆和注册
    /// </summary>
    public class LoginConnection
    {
        /// <summary>
        /// Created on the first GetInstance call and then reused; every method reaches the shared
        /// state through it.
        /// </summary>
        private static LoginConnection s_LoginConnection; //单例模式处理
        /// <summary>
        /// The request to send once the connection is secured; None means connect without sending
        /// anything.
        /// </summary>
        public enum EConnectedCallbackType
        {
            None,
            Login,
            Reg
        }

        /// <summary>
        /// Holds the credentials for the current attempt. RealName and IdCard start empty, so
        /// SendRegRequest writes empty strings unless a caller fills them.
        /// </summary>
        public class AccountInfor
        {
            public string m_AccountName;
            public string m_AccountPwd;
            public int m_Type;
            public string m_RealName = "";
            public string m_IdCard = "";
            public AccountInfor(string acc, string psw)
            {
                this.m_AccountName = acc;
                this.m_AccountPwd = psw;
            }
        }

        /// <summary>
        /// Set by BeginConnectLoginServer and reset to None by OnLoginConnectionSecurityInit after
        /// dispatch, so a later security init does not resend.
        /// </summary>
        public EConnectedCallbackType m_ConnectedCallbackType = EConnectedCallbackType.None;
        /// <summary>
        /// OnPacket_LoginResult overwrites its name, password and type with the values the server
        /// returns.
        /// </summary>
        public AccountInfor m_AccInfor;
        /// <summary>
        /// Set by GoToAutoLogin; when it is true, a failed login sends the user back to the login
        /// scene.
        /// </summary>
        public bool m_IsAutoLogin = false;

        public static LoginConnection GetInstance()
        {
            if (s_LoginConnection == null)
            {
                s_LoginConnection = new LoginConnection();
            }
            return s_LoginConnection;
        }

        /// <summary>
        /// Goes to the login scene only when no usable name and password are held; otherwise it
        /// does nothing.
        /// </summary>
        public void HandlerAutoLoginResult()
        {
            if (this.m_AccInfor == null || 
                string.IsNullOrEmpty(this.m_AccInfor.m_AccountName)
                || string.IsNullOrEmpty(this.m_AccInfor.m_AccountPwd))
            {
                UiMgr.GetInstance().GotoLoginScene();
            }
        }

        /// <summary>
        /// needRecd only controls whether the AutoLogin event is reported; OnPacket_RegResult
        /// passes false.
        /// </summary>
        public void GoToAutoLogin(bool needRecd = true)
        {
            LogUtil.Log(" GoToAutoLogin  With Channel : " + MainMonoBehaviour.s_ChannelName);

            string defaultName = "";
            string defaultPwd = "";
            // On Steam, and on channels where IsTpActChannel is true, saved credentials are never
            // read, so both stay empty and the else branch runs.
            if (MainMonoBehaviour.s_ChannelName != "steam" && (!MainMonoBehaviour.IsTpActChannel()))
            {
                defaultName = MainMonoBehaviour.s_CommonSaveFile.GetString("ACC_NAME");
                // Gives an empty string unless the saved device id matches this device.
                defaultPwd = LoginConnection.GetSavePassword();
            }

            // Both values need at least two characters; for example, name "ab" with an empty saved
            // password takes the else branch.
            if (defaultName.Length > 1 && defaultPwd.Length > 1)
            {
                UnityEngine.Debug.Log("UiMgr.Skip accInput>>>>");
                this.m_IsAutoLogin = true;
                this.BeginConnectLoginServer(new AccountInfor(defaultName, defaultPwd), GameDll.LoginConnection.EConnectedCallbackType.Login);
                if (needRecd)
                {
                    TpSdk.TDM.ReportEvent("STEP", "AutoLogin");
                }
            }
            else
            {
                this.m_IsAutoLogin = false;
                // Still starts connecting, with type None, so a connection comes up while the
                // login scene shows but no request is sent on security init.
                this.BeginConnectLoginServer(new AccountInfor(defaultName, defaultPwd), GameDll.LoginConnection.EConnectedCallbackType.None);
                GameDll.UiMgr.GetInstance().GotoLoginScene();
                TpSdk.TDM.ReportEvent("STEP", "GoLogin");
            }
        }

        public void BeginReConnectLoginServer()
        {
            // Reuses the last stored account and type; after OnLoginConnectionSecurityInit has
            // run, that type is None.
            this.BeginConnectLoginServer(m_AccInfor, m_ConnectedCallbackType);
        }

        public void BeginConnectLoginServer(AccountInfor accInfor, EConnectedCallbackType ctype)
        {
            // Stored before connecting because OnLoginConnectionSecurityInit reads both fields
            // when the handshake completes.
            m_ConnectedCallbackType = ctype;
            m_AccInfor = accInfor;
            string gateServerIp = "";

            ClientConnection lsConnection = NetFramework.GetInstance().GetClientConnection();
            // With no connection, or one that is None, failed or disconnected, a fresh connection
            // is opened; a secured connection gets the request directly; any other state shows a
            // tip or an error.
            if (lsConnection == null || lsConnection.m_ConnectionState == ConnectionState.None || lsConnection.m_ConnectionState == ConnectionState.ConnectFaild || lsConnection.m_ConnectionState == ConnectionState.Disconnected)
            {
                string[] cmdArgs = MainMonoBehaviour.Instance.GetCmdLineArgs();
                // The loop keeps the last "-ip" that has a following argument, so "-ip A -ip B"
                // connects to B.
                if (cmdArgs != null && cmdArgs.Length > 1)
                {
                    for (int i = 0; i < cmdArgs.Length; ++i)
                    {
                        if (cmdArgs[i] == "-ip" && i + 1 < cmdArgs.Length)
                        {
                            gateServerIp = cmdArgs[i + 1];
                        }
                    }
                }

                // Without a command-line override, the address comes from the gate server list.
                if (gateServerIp == "")
                {
                    NetFramework.GetInstance().InitGateServerList();
                    gateServerIp = NetFramework.GetInstance().GetAGateServerIP();
                }

                LogUtil.Log("连接服务器============> " + gateServerIp);

                // Stays true until OnPacket_LoginResult accepts a login with the world available.
                NetFramework.GetInstance().m_IsInAccountLoginState = true;
                NetFramework.GetInstance().ConnectionServer(gateServerIp);

                // Handlers are registered each time a fresh connection is opened; the replies are
                // handled by the methods below.
                NetFramework.GetInstance().RegisterPacket((ushort)258, new ClientConnection.PacketEventHandler(OnPacket_LoginResult));
                NetFramework.GetInstance().RegisterPacket((ushort)260, new ClientConnection.PacketEventHandler(OnPacket_RegResult));
                NetFramework.GetInstance().RegisterPacket((ushort)262, new ClientConnection.PacketEventHandler(OnPacket_GuestRegResult));

                NetFramework.GetInstance().RegisterPacket((ushort)264, new ClientConnection.PacketEventHandler(OnPacket_FindAccountByMobile));
                NetFramework.GetInstance().RegisterPacket((ushort)265, new ClientConnection.PacketEventHandler(OnPacket_FindAccountSendSmsResult));
                NetFramework.GetInstance().RegisterPacket((ushort)266, new ClientConnection.PacketEventHandler(OnPacket_VerifySms));
                NetFramework.GetInstance().RegisterPacket((ushort)267, new ClientConnection.PacketEventHandler(OnPacket_ResetPwd));
            }
            else if (lsConnection.IsSecurityInited())
            {
                //可能是重新登录
                if (this.m_ConnectedCallbackType == EConnectedCallbackType.Reg)
                {
                    this.SendRegRequest(lsConnection);
                }
                else if (this.m_ConnectedCallbackType == EConnectedCallbackType.Login)
                {
                    this.SendLoginRequest(lsConnection);
                }
            }
            else
            {
                // A Connecting state only shows a progress tip, leaving the send to
                // OnLoginConnectionSecurityInit; any other unsecured state shows an error box.
                if (lsConnection.m_ConnectionState == ConnectionState.Connecting)
                {
                    LogUtil.Log("OnRegist Connecting");
                    NetFramework.GetInstance().ShowNetTip("正在连接(2)", true, false);

                }
                else
                {
                    // The "LoginErrorTip" tag lets the reply handlers and security init remove
                    // this box by name.
                    MessageBox.Show(new MessageBoxArg("LoginErrorTip", Util.GetString("Prompt"), "服务器连接错误" + ctype.ToString(), "确定", null, null));
                    LogUtil.Log("服务器连接错误 " + ctype.ToString());
                }
            }
        }


        private void OnPacket_RegResult(Packet packet)
        {
            // Removes the connecting tip and any connection error box before showing the result.
            TipsCanvas.Instance().RemoveUiByFixName("NetTip");
            TipsCanvas.Instance().RemoveUiByFixName("LoginErrorTip");

            // Fields must be read in the order the reply carries them: result, player id, name,
            // gate server id.
            uint resultType = packet.ReadUint();
            UInt64 playerId = packet.ReadUint64();
            string playerName = packet.ReadString();
            uint gateServerId = packet.ReadUint();

            // Credentials are saved only when the echoed name matches the one sent and a password
            // is held, because the saved password is the one entered locally.
            if (resultType == 1 && playerName == this.m_AccInfor.m_AccountName
                && !string.IsNullOrEmpty(m_AccInfor.m_AccountPwd))
            {
                SaveAccout(m_AccInfor.m_AccountName, m_AccInfor.m_AccountPwd);
            }

            if (resultType == 1)
            {
                LogUtil.Log("注册成功");

                TpSdk.TDM.ReportEvent("STEP", "RegOk");
                
                // Re-runs auto login without reporting; it picks up the credentials just saved,
                // but on the channels GoToAutoLogin excludes it shows the login scene instead.
                GetInstance().GoToAutoLogin(false);
            }
            else
            {
                // The error text key comes from the result code; for example, code 3 looks up
                // "EUserErrorType_3".
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "注册失败:" + Util.GetString("EUserErrorType_" + resultType), "__MessageBoxNormalTip__");
                LogUtil.Log("注册失败: code[" + resultType + "]");
            }
        }

        private void OnPacket_GuestRegResult(Packet packet)
        {
            TipsCanvas.Instance().RemoveUiByFixName("NetTip");
            TipsCanvas.Instance().RemoveUiByFixName("LoginErrorTip");

            // The packet is passed on only if the login UI is already set up; otherwise it is
            // dropped unread.
            LoginSceneUI loginUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Login) as LoginSceneUI;
            if (loginUI != null)
            {
                loginUI.OnPacket_GuestRegResult(packet);
            }
        }

        /// <summary>
        /// Saves the device's unique id with the credentials so GetSavePassword can refuse the
        /// password on another device.
        /// </summary>
        public static void SaveAccout(string name, string pwd)
        {
            MainMonoBehaviour.s_CommonSaveFile.SetString("ACC_NAME", name, true);
            MainMonoBehaviour.s_CommonSaveFile.SetString("ACC_PWD", pwd, true);
            MainMonoBehaviour.s_CommonSaveFile.SetString("ACC_UniqueId", UnityEngine.SystemInfo.deviceUniqueIdentifier, true);
        }

        /// <summary>
        /// Returns an empty string when no id is saved or the saved id differs from this device's.
        /// </summary>
        public static string GetSavePassword()
        {
            if (MainMonoBehaviour.s_CommonSaveFile.HasKey("ACC_UniqueId") &&
                MainMonoBehaviour.s_CommonSaveFile.GetString("ACC_UniqueId") == UnityEngine.SystemInfo.deviceUniqueIdentifier)
                return MainMonoBehaviour.s_CommonSaveFile.GetString("ACC_PWD");

            return "";
        }


        private void OnPacket_LoginResult(Packet packet)
        {
            TipsCanvas.Instance().RemoveUiByFixName("NetTip");
            TipsCanvas.Instance().RemoveUiByFixName("LoginErrorTip");

            uint resultType = packet.ReadUint();
            // Every field is read before branching, because the failure branch also needs
            // ExpireToDate.
            NetFramework.GetInstance().m_LoginServerId = packet.ReadUint();
            NetFramework.GetInstance().m_PlayerId = packet.ReadUint64();

            // Replaces the local account values with the server's, so SaveAccout below stores what
            // the server returned.
            m_AccInfor.m_AccountName = packet.ReadString();
            m_AccInfor.m_AccountPwd = packet.ReadString();
            m_AccInfor.m_Type = (int)packet.ReadUint();
            NetFramework.GetInstance().m_VerifyCode = packet.ReadString();
            uint ExpireToDate = packet.ReadUint();
            uint isWorldLogin = packet.ReadUint();

            if (resultType == 1)
            {
                TpSdk.TDM.ReportEvent("STEP", "LoginResultOk");
                
                LogUtil.Log("账号验证成功 UserName=" + m_AccInfor.m_AccountName);
                // Saved before the world check, so the credentials stay stored even when
                // maintenance ends the flow.
                SaveAccout(m_AccInfor.m_AccountName, m_AccInfor.m_AccountPwd);

                // When isWorldLogin is 0, only a tip is shown; m_IsInAccountLoginState stays true
                // and no world packet is sent.
                if (isWorldLogin == 0)
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), "世界服务器维护中,请稍后登录", "__MessageBoxNormalTip__");
                    return;
                }

                NetFramework.GetInstance().m_IsInAccountLoginState = false;

                WorldScene.GetInstance().Register();
                ClientConnection lsConnection = NetFramework.GetInstance().GetClientConnection();
                // Sent on the login connection with client version, player id, verify code, a
                // constant 1, and system info, in that order.
                Packet writePacket = lsConnection.BeginWritePacket((ushort)16);
                writePacket.Write(MainMonoBehaviour.s_ClientVersion);
                writePacket.Write(NetFramework.GetInstance().m_PlayerId);
                writePacket.Write(NetFramework.GetInstance().m_VerifyCode);
                writePacket.Write((ushort)1);
                Util.WriteSystemInfo(writePacket);
                lsConnection.EndPacket();
            }
            else
            {
                TpSdk.TDM.ReportEvent("STEP", "LoginResultFail");
                
                if (resultType == 16)
                {
                    // ExpireToDate is in seconds; for example, 90061 gives 90061/86400 = 1 day,
                    // 3661/3600 = 1 hour, 61/60 = 1 minute.
                    string error = string.Format("你的帐号被冻结,剩余时间{0}天{1}小时{2}分,请与客服联系", ExpireToDate / 86400, ExpireToDate % 86400 / 3600, ExpireToDate % 3600 / 60);
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), error, "__MessageBoxNormalTip__");
                }
                else
                {
                    MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("EUserErrorType_" + resultType), "__MessageBoxNormalTip__");
                }
                LogUtil.Log("账号验证失败: code[" + resultType + "]");

                //自动登录失败则返回登录界面
                if (this.m_IsAutoLogin)
                {
                    UiMgr.GetInstance().GotoLoginScene();
                }
            }
        }

        public delegate void LoginResultDelegate();

        /// <summary>
        /// The dialog is tagged "NetTip" and cannot be closed by clicking elsewhere, so its button,
        /// which calls NetFramework.BackToLogin, is the way out.
        /// </summary>
        public void OnReconnectFail(ClientConnection connection)
        {
            TipsCanvas.Instance().RemoveUiByFixName("NetTip");
            MessageBoxArg arg = new MessageBoxArg("NetTip", Util.GetString("Prompt"), "已断线,请重新登录", "重新登录", new UnityActionParameter(NetFramework.BackToLogin), null
            ) { m_IsClickAnywhereToClose = false };
            MessageBox.Show(
                arg
                );
        }

        /// <summary>
        /// Called with a connection whose security setup has finished or failed; on success it
        /// sends whatever request BeginConnectLoginServer left pending.
        /// </summary>
        public void OnLoginConnectionSecurityInit(ClientConnection connection)
        {
            TipsCanvas.Instance().RemoveUiByFixName("NetTip");
            TipsCanvas.Instance().RemoveUiByFixName("LoginErrorTip");

            if (connection.IsSecurityInited())
            {
                //连上登录服务器
                LogUtil.Log("连接上登录服务器 " + this.m_ConnectedCallbackType.ToString());
                if (m_AccInfor != null)
                {
                    // A request goes out only when both name and password are non-empty, so the
                    // empty credentials from GoToAutoLogin's else branch send nothing.
                    if (!string.IsNullOrEmpty(m_AccInfor.m_AccountName) && !string.IsNullOrEmpty(m_AccInfor.m_AccountPwd))
                    {
                        if (this.m_ConnectedCallbackType == EConnectedCallbackType.Login)
                        {
                            this.SendLoginRequest(connection);
                        }
                        else if (this.m_ConnectedCallbackType == EConnectedCallbackType.Reg)
                        {
                            this.SendRegRequest(connection);
                        }

                    }
                    // Reset whether or not a request was sent, so one security init sends at most
                    // one request.
                    this.m_ConnectedCallbackType = EConnectedCallbackType.None;
                }
            }
            else
            {
                MessageBox.Show(new MessageBoxArg("LoginErrorTip", Util.GetString("Prompt"), "登录服务器连接错误", "确定", null, null));
                LogUtil.Log("登录服务器连接错误");
            }
        }

        public void SendLoginRequest(ClientConnection connection)
        {
            // Field order must match what the server expects: version, name, password, int 0,
            // channel, then system info.
            Packet packet = connection.BeginWritePacket((ushort)257);

            packet.Write(MainMonoBehaviour.s_ClientVersion);
            packet.Write(m_AccInfor.m_AccountName);
            packet.Write(m_AccInfor.m_AccountPwd);
            packet.Write((int)0);
            packet.Write(MainMonoBehaviour.s_ChannelName);
            Util.WriteSystemInfo(packet);

            connection.EndPacket();
        }

        public void SendRegRequest(ClientConnection connection)
        {
            // Unlike the login request, registration sends no client version but does send the
            // real name and id card fields.
            Packet packet = connection.BeginWritePacket((ushort)259);

            packet.Write(m_AccInfor.m_AccountName);
            packet.Write(m_AccInfor.m_AccountPwd);
            packet.Write(m_AccInfor.m_RealName);
            packet.Write(m_AccInfor.m_IdCard);
            packet.Write(MainMonoBehaviour.s_ChannelName);
            Util.WriteSystemInfo(packet);

            connection.EndPacket();
        }

        /// <summary>
        /// Reports the failure only while no HallScene instance exists.
        /// </summary>
        private void OnWorldConnectionReconnectFail(ClientConnection connection)
        {
            TipsCanvas.Instance().RemoveUiByFixName("NetTip");
            TipsCanvas.Instance().RemoveUiByFixName("LoginErrorTip");

            if (null == GameDll.HallScene.GetInstance())
            {
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), "连接世界服务器失败", "__MessageBoxNormalTip__");
            }
        }



        /// <summary>
        /// Reads nothing here; the login UI reads the whole payload.
        /// </summary>
        private void OnPacket_FindAccountByMobile(Packet packet)
        {
            LoginSceneUI loginUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Login) as LoginSceneUI;
            if (loginUI != null)
            {
                loginUI.OnPacket_FindAccountByMobile(packet);
            }
        }

        private void OnPacket_FindAccountSendSmsResult(Packet packet)
        {
            LoginSceneUI loginUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Login) as LoginSceneUI;
            if (loginUI != null)
            {
                loginUI.OnPacket_FindAccountSendSmsResult(packet);
            }
        }

        private void OnPacket_VerifySms(Packet packet)
        {
            LoginSceneUI loginUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Login) as LoginSceneUI;
            if (loginUI != null)
            {
                loginUI.OnPacket_VerifySms(packet);
            }
        }

        private void OnPacket_ResetPwd(Packet packet)
        {
            // Read in the order the reply carries them: result, account name, then two password
            // strings.
            uint resultType = packet.ReadUint();
            string accName = packet.ReadString();
            string password = packet.ReadString();
            string newPassword = packet.ReadString();

            if (resultType == 1)
            {
                // Saves the new password, which is then tied to this device.
                SaveAccout(accName, newPassword);

                LoginSceneUI loginUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.Login) as LoginSceneUI;
                if (loginUI != null)
                {
                    // Fills the login panel's inputs and stored fields from the reply, then
                    // reopens the login panel.
                    loginUI.m_AccInput.text = accName;
                    loginUI.m_PwdInput.text = password;

                    loginUI.m_AccountName = accName;
                    loginUI.m_AccountPwd = newPassword;
                    loginUI.OpenLoginPanel();
                }

                // Logs in straight away with the new password; on an already secured connection
                // the request is sent immediately.
                LoginConnection.AccountInfor accInfor = new AccountInfor(accName, newPassword);
                LoginConnection.GetInstance().BeginConnectLoginServer(accInfor, EConnectedCallbackType.Login);
            }
            else
            {
                // Failure codes map to the same "EUserErrorType_" text keys as the login and
                // registration results.
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), Util.GetString("EUserErrorType_" + resultType), "__MessageBoxNormalTip__");
            }
        }
    }
}
