/*
 * Drives one account-security dialog whose shared layout is reconfigured for three modes: turning
 * a guest account into a registered one, binding a mobile number, or unbinding it. Create reads
 * the mode from the open options. Init relabels the controls, shows or hides them for that mode
 * and wires the buttons. OnOK and OnRequestVerifyCode read the two input fields, validate them
 * through LoginSceneUI and write a request packet to the client connection. Every lookup goes
 * through this class's GetObject, so child paths are relative to the Root child when the prefab
 * has one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GameDll
{
    public class AccountSafeInputUI : UiBase
    {
        /// <summary>
        /// Values line up with the integer passed as the open option's create argument; with None,
        /// Init only wires the buttons and OnOK only closes the dialog.
        /// </summary>
        public enum ESubUIType
        {
            None = 0,
            GuestToReg = 1,
            BindMobile = 2,
            UnbindMobile = 3,
        }

        public static ulong s_UserId = 0;
        public static string s_UserName = "";
        public static string s_VerifyCode = "";

        public ESubUIType m_SubUIType = ESubUIType.None;

        /// <summary>
        /// Called as the UI factory; the mode comes from a plain cast of style.m_CreateArg, so an
        /// unlisted number gives a value that no branch in Init, OnOK or OnRequestVerifyCode
        /// matches.
        /// </summary>
        public static AccountSafeInputUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            AccountSafeInputUI com = new AccountSafeInputUI();

            com.m_SubUIType = (ESubUIType)style.m_CreateArg;

            return com;
        }

        /// <summary>
        /// Hides the base version with new rather than overriding it, so only calls made through
        /// this type get the Root child; when Root is missing the whole UI object is returned, and
        /// a null root passes straight through.
        /// </summary>
        public new GameObject GetObject()
        {
            GameObject rootGo = base.GetObject();
            if (rootGo == null)
            {
                return null;
            }

            Transform rootBgTrans = rootGo.transform.FindChild("Root");
            if (rootBgTrans == null)
            {
                return rootGo;
            }

            return rootBgTrans.gameObject;
        }

        public override void Init()
        {
            Transform thisTrans = GetObject().transform;

            UiUtil.BtnAddOnClickListener(thisTrans, "Btn_Close", OnClose, true, true);

            UiUtil.BtnAddOnClickListener(thisTrans, "Btn_OK", OnOK, true, true);

            UiUtil.BtnAddOnClickListener(thisTrans, "Btn_RequestVerifyCode", OnRequestVerifyCode, true, true);
            
            // Guest registration keeps the prefab's username and password labels and uses the
            // show-password toggle, so the verify-code button is hidden.
            if(m_SubUIType == ESubUIType.GuestToReg)
            {
                thisTrans.FindChild("Btn_RequestVerifyCode").gameObject.SetActive(false);

                Toggle toggleShowPwd = thisTrans.FindChild("Toggle_ShowPwd").GetComponent<Toggle>();
                // Listeners are cleared first so that running Init again does not stack a second
                // handler on the same toggle.
                toggleShowPwd.onValueChanged.RemoveAllListeners();
                toggleShowPwd.onValueChanged.AddListener(delegate(bool isChecked)
                {
                    InputField inputFieldPwd = GetObject().transform.FindChild("Input_Pwd").GetComponent<InputField>();
                    if(isChecked)
                    {
                        inputFieldPwd.contentType = InputField.ContentType.Standard;
                        // ForceLabelUpdate redraws the label so the text already typed switches
                        // between masked and plain right away.
                        inputFieldPwd.ForceLabelUpdate();
                    }
                    else
                    {
                        inputFieldPwd.contentType = InputField.ContentType.Password;
                        inputFieldPwd.ForceLabelUpdate();
                    }
                });
            }
            else if(m_SubUIType == ESubUIType.BindMobile)
            {
                // Binding reuses the username and password fields as mobile number and
                // verification code, relabels them, shows the verify-code button and hides the
                // password toggle.
                thisTrans.FindChild("Text_Title").GetComponent<Text>().text = "绑定手机";

                thisTrans.FindChild("Text_UserName").GetComponent<Text>().text = "手机号:";
                thisTrans.FindChild("Input_UserName/Placeholder").GetComponent<Text>().text = "请输入手机号";

                thisTrans.FindChild("Text_Pwd").GetComponent<Text>().text = "验证码:";
                thisTrans.FindChild("Input_Pwd/Placeholder").GetComponent<Text>().text = "请输入验证码";
                thisTrans.FindChild("Btn_RequestVerifyCode").gameObject.SetActive(true);
                thisTrans.FindChild("Toggle_ShowPwd").gameObject.SetActive(false);

                thisTrans.FindChild("Btn_OK/Text").GetComponent<Text>().text = "绑定";

                // Both inputs are restricted to integer content, matching a phone number and a
                // numeric code.
                GetObject().transform.FindChild("Input_UserName").GetComponent<InputField>().contentType = InputField.ContentType.IntegerNumber;
                GetObject().transform.FindChild("Input_Pwd").GetComponent<InputField>().contentType = InputField.ContentType.IntegerNumber;
            }
            else if (m_SubUIType == ESubUIType.UnbindMobile)
            {
                thisTrans.FindChild("Text_Title").GetComponent<Text>().text = "解绑手机";

                thisTrans.FindChild("Text_UserName").GetComponent<Text>().text = "已绑定手机号:";

                thisTrans.FindChild("Text_Pwd").GetComponent<Text>().text = "验证码:";
                thisTrans.FindChild("Input_Pwd/Placeholder").GetComponent<Text>().text = "请输入验证码";
                thisTrans.FindChild("Btn_RequestVerifyCode").gameObject.SetActive(true);
                thisTrans.FindChild("Toggle_ShowPwd").gameObject.SetActive(false);

                thisTrans.FindChild("Btn_OK/Text").GetComponent<Text>().text = "解绑";

                // The number field is disabled and pre-filled from the local player's stored
                // mobile number, so the user only types the verification code.
                InputField inputFieldUserName = GetObject().transform.FindChild("Input_UserName").GetComponent<InputField>();
                inputFieldUserName.enabled = false;
                inputFieldUserName.text = Player.GetLocalPlayer().m_MobileNo;

                GetObject().transform.FindChild("Input_Pwd").GetComponent<InputField>().contentType = InputField.ContentType.IntegerNumber;
            }
        }

        public void OnClose()
        {
            UiMgr.GetInstance().CloseUi(m_UiTag);
        }

        public void OnOK()
        {
            // In every branch a failed check returns early and skips the OnClose at the end, so
            // the dialog stays open for correction.
            if(m_SubUIType == ESubUIType.GuestToReg)
            {
                InputField inputFieldUserName = GetObject().transform.FindChild("Input_UserName").GetComponent<InputField>();
                InputField inputFieldPwd = GetObject().transform.FindChild("Input_Pwd").GetComponent<InputField>();

                string userName = inputFieldUserName.text.Trim();
                string pwd = inputFieldPwd.text.Trim();
                if(LoginSceneUI.CheckUserNamePwd(userName, pwd) == false)
                {
                    return;
                }

                //发送请求绑定游客账户
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet writer = conn.BeginWritePacket(782);
                writer.Write(userName);
                // The password is not written as typed; the packet carries the value
                // LoginSceneUI.GeneratePasswordMd5 derives from the trimmed username and password.
                writer.Write(LoginSceneUI.GeneratePasswordMd5(userName, pwd));
                conn.EndPacket();
            }
            else if (m_SubUIType == ESubUIType.BindMobile)
            {
                InputField inputFieldUserName = GetObject().transform.FindChild("Input_UserName").GetComponent<InputField>();
                InputField inputFieldPwd = GetObject().transform.FindChild("Input_Pwd").GetComponent<InputField>();

                string mobileNo = inputFieldUserName.text.Trim();
                string verifyCode = inputFieldPwd.text.Trim();
                // Only the mobile number is validated here; the verification code is sent after
                // trimming, even when it is empty.
                if (LoginSceneUI.CheckMobile(mobileNo) == false)
                {
                    return;
                }

                //发送请求绑定手机
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet writer = conn.BeginWritePacket(784);
                writer.Write(mobileNo);
                writer.Write(verifyCode);
                conn.EndPacket();
            }
            else if (m_SubUIType == ESubUIType.UnbindMobile)
            {
                InputField inputFieldUserName = GetObject().transform.FindChild("Input_UserName").GetComponent<InputField>();
                InputField inputFieldPwd = GetObject().transform.FindChild("Input_Pwd").GetComponent<InputField>();

                string mobileNo = inputFieldUserName.text.Trim();
                string verifyCode = inputFieldPwd.text.Trim();
                if (LoginSceneUI.CheckMobile(mobileNo) == false)
                {
                    return;
                }

                //发送请求解绑手机
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet writer = conn.BeginWritePacket(786);
                writer.Write(mobileNo);
                writer.Write(verifyCode);
                conn.EndPacket();
            }

            // Reached for every mode, None included; EndPacket's result is not checked in OnOK, so
            // the dialog closes whether or not the request was written.
            OnClose();
		}

        /// <summary>
        /// Checks the trimmed number first, then sends a code request for the bind or unbind mode;
        /// in guest mode nothing is sent, and Init hides the button there.
        /// </summary>
        public void OnRequestVerifyCode()
        {
            InputField inputFieldUserName = GetObject().transform.FindChild("Input_UserName").GetComponent<InputField>();
            string mobileNo = inputFieldUserName.text.Trim();
            if (LoginSceneUI.CheckMobile(mobileNo) == false)
            {
                return;
            }

            if(m_SubUIType == ESubUIType.BindMobile)
            {
                //发送请求 获取验证码
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet writer = conn.BeginWritePacket(783);
                writer.Write(mobileNo);
                // The button is hidden only when EndPacket reports success, so a failed send lets
                // the user press it again; nothing in this class shows it again for this dialog.
                if (conn.EndPacket())
                {
                    GetObject().transform.FindChild("Btn_RequestVerifyCode").gameObject.SetActive(false);
                }
            }
            else if(m_SubUIType == ESubUIType.UnbindMobile)
            {
                //发送请求 获取验证码
                ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
                Packet writer = conn.BeginWritePacket(785);
                writer.Write(mobileNo);
                if (conn.EndPacket())
                {
                    GetObject().transform.FindChild("Btn_RequestVerifyCode").gameObject.SetActive(false);
                }
            }
        }
    }
}
