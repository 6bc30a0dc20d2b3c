/*
 * Bridges game code to the native platform layer for sharing, channel login, voice chat and
 * analytics. Nearly every outbound call is a Unity SendMessage to the main camera object, carrying
 * a command name and, where needed, a JSON string or string dictionary. Results come back through
 * the On... callback methods as a dictionary or JSON string; these are parsed and passed on to UI,
 * the login connection or event reporting. The test panel helpers treat a button's label text as
 * its on/off state, so the click handlers and voice callbacks must rewrite labels in step. A
 * loader also turns saved image files into textures after checking their header sizes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using GamePlugin;
using System.IO;
using System.Security.Cryptography;
using LitJson;

namespace GameDll
{
    public static class TpSdk
    {
        /// <summary>
        /// Root of the test panel. The Room, Mic and Speaker click handlers and the voice room
        /// callbacks read and relabel its buttons, so it has to be set before any of them run.
        /// </summary>
        public static Transform testPanel;

        /// <summary>
        /// Both screenshot paths sit under Application.persistentDataPath. The game-result capture
        /// below writes to s_ShootFile.
        /// </summary>
        public static string s_BattleEndShootFile = Application.persistentDataPath + "/battleResult.png";//局末分享截图
        public static string s_ShootFile = Application.persistentDataPath + "/screenShoot.jpg";//大厅的截图

        //十六进制转换十进制
        private static int HexToNum(byte[] bt, int sid, int len)
        {
            // Returns 0 when the requested range runs past the end of the array; the texture
            // loader treats 0 as an invalid size. Otherwise the bytes are read big-endian as two
            // hex digits each: bytes 00 00 02 80 build "0x00000280", which parses to 640.
            if (bt.Length < sid + len)
            {
                return 0;
            }

            var str = "0x";
            for (var i = 0; i < len; i++)
            {
                str += Convert.ToString(bt[sid + i], 16).PadLeft(2, '0');
            }

            // Convert.ToInt32 with base 16 accepts the 0x prefix and reads eight hex digits as
            // two's complement, so FF FF FF FF gives -1 instead of overflowing; more than four
            // bytes would throw.
            return Convert.ToInt32(str, 16);
        }

        /// <summary>
        /// Reads the whole file into memory and checks the width and height stored in its header;
        /// only then does it decode the bytes into a texture. Headers that are too short, sizes
        /// outside 1 to 2048, and any exception raised while reading or decoding all result in
        /// null, with exceptions logged.
        /// </summary>
        public static Texture LoadExternFileAsTexture(string path)
        {
            try
            {
                var fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                fs.Seek(0, SeekOrigin.Begin);
                var btImage = new byte[fs.Length];
                fs.Read(btImage, 0, (int)fs.Length);
                fs.Close();
                fs.Dispose();
                fs = null;
                if (btImage.Length < 38)
                {
                    return null;
                }

                // Only the header prefix is needed. Width is the big-endian 32-bit value at offset
                // 16 and height the one at offset 20.
                var data = new byte[40];
                for (var i = 0; i < 40; i++)
                {
                    data[i] = btImage[i];
                }

                var nWidth = HexToNum(data, 16, 4);
                var nHeight = HexToNum(data, 20, 4);

                // This range check also rejects a 0 from HexToNum and a negative value from a set
                // top bit, as well as anything above 2048.
                if (nWidth > 2048 || nWidth <= 0)
                {
                    return null;
                }

                if (nHeight > 2048 || nHeight <= 0)
                {
                    return null;
                }

                // The initial size only allocates the texture, because LoadImage resizes it to the
                // decoded image's own dimensions. The header values act as a gate, not as the
                // final size.
                var txtImage = new Texture2D(nWidth, nHeight, TextureFormat.ARGB32, true);
                txtImage.LoadImage(btImage);

                return txtImage;
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }

            return null;
        }


        /// <summary>
        /// Looks up the Text component at the child path name/Text and returns its string. It
        /// returns null when either the child or the component is missing; the test click handlers
        /// then take the join or open branch.
        /// </summary>
        public static string GetButtonString(Transform trans, string name)
        {
            var text = trans.FindChild(name + "/Text");
            if (text != null)
            {
                var t = text.GetComponent<Text>();
                if (t != null)
                {
                    return t.text;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same lookup as GetButtonString and does nothing when the child or its Text
        /// component is missing.
        /// </summary>
        public static void SetButtonString(Transform trans, string name, string val)
        {
            var text = trans.FindChild(name + "/Text");
            if (text != null)
            {
                var t = text.GetComponent<Text>();
                if (t != null)
                {
                    t.text = val;
                }
            }
        }

        public static void TestOnClickRoom()
        {
            var lab = GetButtonString(testPanel, "Room");
            // The label is the only record of room state here. OnJoinRoomComplete writes a label
            // containing RID, so RID means joined and the click quits. Any other label, or none at
            // all, joins.
            if (lab != null && lab.Contains("RID"))
            {
                GVoice.QuitRoom("tdjTest");
            }
            else
            {
                GVoice.JoinRoom("tdjTest");
            }
        }

        public static void TestOnClickMic()
        {
            var lab = GetButtonString(testPanel, "Mic");
            // A label containing 关 is the one written after the mic was opened, so this click
            // closes the mic and relabels to 话筒开. Otherwise the mic is opened and the label
            // becomes 话筒关.
            if (lab != null && lab.Contains("关"))
            {
                GVoice.CloseMic();
                SetButtonString(testPanel, "Mic", "话筒开");
            }
            else
            {
                GVoice.OpenMic();
                SetButtonString(testPanel, "Mic", "话筒关");
            }
        }

        public static void TestOnClickSpeaker()
        {
            var lab = GetButtonString(testPanel, "Speaker");
            // Same label-as-state toggle as the mic button, driving the speaker commands instead.
            if (lab != null && lab.Contains("关"))
            {
                GVoice.CloseSpeaker();
                SetButtonString(testPanel, "Speaker", "话筒开");
            }
            else
            {
                GVoice.OpenSpeaker();
                SetButtonString(testPanel, "Speaker", "话筒关");
            }
        }

        public static class Share
        {
            private static Transform s_SharePanel;
            private static Transform s_ShareBtn;

            /// <summary>
            /// Only the numbers cross to the native layer. DirectShow sends them as integer strings
            /// and share callbacks report them back in the type field, so existing values must not
            /// be renumbered.
            /// </summary>
            public enum PlatformType
            {
                Unknown = 0,
                SinaWeibo = 1, //新浪微博
                TencentWeibo = 2, //腾讯微博
                DouBan = 5, //豆瓣
                QZone = 6, //QQ空间
                Renren = 7, //人人网
                Kaixin = 8, //开心网
                Pengyou = 9, //朋友网
                Facebook = 10, //Facebook
                Twitter = 11, //Twitter
                Evernote = 12, //印象笔记
                Foursquare = 13, //Foursquare
                GooglePlus = 14, //Google+
                Instagram = 15, //Instagram
                LinkedIn = 16, //LinkedIn
                Tumblr = 17, //Tumblr
                Mail = 18, //邮件
                SMS = 19, //短信
                Print = 20, //打印
                Copy = 21, //拷贝
                WeChat = 22, //微信好友
                WeChatMoments = 23, //微信朋友圈
                QQ = 24, //QQ
                Instapaper = 25, //Instapaper
                Pocket = 26, //Pocket
                YouDaoNote = 27, //有道云笔记
                Pinterest = 30, //Pinterest
                Flickr = 34, //Flickr
                Dropbox = 35, //Dropbox
                VKontakte = 36, //VKontakte
                WeChatFavorites = 37, //微信收藏
                YiXinSession = 38, //易信好友
                YiXinTimeline = 39, //易信朋友圈
                YiXinFav = 40, //易信收藏
                MingDao = 41, //明道
                Line = 42, //Line
                WhatsApp = 43, //WhatsApp
                KakaoTalk = 44, //KakaoTalk
                KakaoStory = 45, //KakaoStory
                FacebookMessenger = 46, //Facebook Messenger
                Bluetooth = 48, //蓝牙
                Alipay = 50, //支付宝好友
                AlipayMoments = 51, //支付宝朋友圈
                DingTalk = 52, //钉钉
            }


            public static void Init()
            {
            }



            public static void ShowShareBtn(bool show)
            {
            }

            //主动显示分享
            public static void ActiveShareBtn(bool active, ShareUI.ShareType type = ShareUI.ShareType.Other, string pos = "Center")
            {
            }


            public static void OnClickShareBtn()
            {
            }


            public static void ActiveSharePanelWithType(GameObject obj, ShareUI.ShareType type)
            {
                // Visibility follows Util.NeedShare. When sharing is off, the object is hidden and
                // no click listener is attached.
                obj.SetActive(Util.NeedShare());
                if (true == Util.NeedShare())
                {
                    Transform point = obj.transform.FindChild("point");
                    if (null != point)
                    {
                        // The point marker stays visible until the local player has collected the
                        // share award.
                        point.gameObject.SetActive(!Player.GetLocalPlayer().HasGetShareAward());
                    }
                    UiUtil.BtnAddOnClickListener(obj, () =>
                    {
                        // For game results, the result window is hidden, the chat box closed and
                        // the game logo shown before capturing. The screenshot therefore holds the
                        // logo but not the result window, and the 0.1 second delay lets those UI
                        // changes take effect before the shot.
                        if (type == ShareUI.ShareType.GameResult)
                        {
                            var ui = ResultUI.GetInstance();
                            if (null != ui)
                            {
                                ui.GetObject().SetActive(false);
                                ChatBox.GetInstance().OnCloseBox();
                                ChatBox.GetInstance().OnActiveGameLogo(true);
                                Util.DelayCall(0.1f, null, CaptureGameResult);
                            }
                        }
                        else
                        {
                            // Any share type other than a game result opens the share popup
                            // directly, without a screenshot, and tags it with the requested type.
                            UiMgr.GetInstance().OpenUi(EUiTag.Share, UiOpenOptionAndStyle.OPEN_POPUP_SCENE, null, null);
                            ShareUI.GetInstance().m_ShareType = type;
                        }
                    });
                }
            }

            private static void CaptureGameResult()
            {
                ShootArg arg = new ShootArg();
                arg.m_File = s_ShootFile;
                arg.m_CallBack = CaptureGameResult;
                // The capture is written to s_ShootFile, and CaptureGameResult is registered as
                // the completion callback.
                MainMonoBehaviour.Instance.StartShootScreen(arg);
            }

            private static void CaptureGameResult(ShootArg arg)
            {
                // Undoes the preparation made before the capture: it shows the result window
                // again, hides the game logo, then opens the share popup marked as a game-result
                // share.
                ResultUI ui = ResultUI.GetInstance();
                if (null != ui)
                {
                    ui.GetObject().SetActive(true);
                }
                ChatBox.GetInstance().OnActiveGameLogo(false);
                UiMgr.GetInstance().OpenUi(EUiTag.Share, UiOpenOptionAndStyle.OPEN_POPUP_SCENE, null, null);
                ShareUI.GetInstance().m_ShareType = ShareUI.ShareType.GameResult;
            }


            public static void DirectShow(PlatformType plat, string imgPath, string title, string text)
            {
                // Does nothing when the main camera is missing. Every value travels as a string;
                // the platform goes as its enum number, so WeChat is sent as "22".
                if (null != MainMonoBehaviour.s_MainCamera)
                {
                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("plat", ((int)plat) + "");
                    param.Add("text", text);
                    param.Add("title", title);
                    param.Add("imgpath", imgPath);
                    MainMonoBehaviour.s_MainCamera.SendMessage("DirectShare", param);
                }
            }


            //发起授权
            public static void OnAuthorize()
            {
                Debug.Log("===>开始认证 00");
                MainMonoBehaviour.s_MainCamera.SendMessage("OnAuthorize");
            }



            public static void OnShareCallBack(Dictionary<string, string> content)
            {
                LogUtil.Log("分享结果 >>>>");
                // Expects state, type and result keys. A missing key, or a state or type that is
                // not numeric, throws out of the callback before anything is reported. Only state
                // 1 counts as success and notifies ShareUI with the platform number, but every
                // parsed outcome is reported to TDM under ShareResult.
                int state = int.Parse(content["state"]);
                LogUtil.Log("Code " + state);
                int plat = int.Parse(content["type"]);
                LogUtil.Log("plat " + plat);
                string res = content["result"];
                LogUtil.Log("Result: " + res);
                if (state == 1)
                {
                    ShareUI.OnShareSucess(plat);
                }
                TDM.ReportEvent("ShareResult", state + "");
            }


            public static void OnShareGetUserInfor(Dictionary<string, string> content)
            {
                // Parses the same three keys as OnShareCallBack but only logs them; a missing or
                // non-numeric value throws here as well.
                int state = int.Parse(content["state"]);
                int plat = int.Parse(content["type"]);
                string res = content["result"];
                LogUtil.Log("分享获取用户信息 >>>> Code " + state + " plat " + plat + "Result: " + res);
            }



            public static void OnShareAuthCallBack(Dictionary<string, string> content)
            {
                // Authorization results are only logged; nothing else reacts to them in this
                // method.
                int state = int.Parse(content["state"]);
                int plat = int.Parse(content["type"]);
                string res = content["result"];
                LogUtil.Log(plat + "认证结果 >>>>" + "Code " + state + " plat " + plat + "Result: " + res);
            }
        }

        public static class Channel
        {
            /// <summary>
            /// Set by OnCreatePlayer and cleared by every OnSetPlayerData call. Only the first
            /// player-data report after role creation carries the createRole state.
            /// </summary>
            public static bool IsCreatedNow;

            public static void OnLogin()
            {
                LogUtil.Log("TP Login >>>>");
                // SendMessage returns nothing, so the login command's outcome is not available
                // here; only the channel name travels with it.
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCmdLogin", MainMonoBehaviour.s_ChannelName);
                LogUtil.Log("TP Login 2 end>>>>");
            }

            public static void OnCmdQuit()
            {
                LogUtil.Log("TP Quit >>>>");
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCmdQuit", MainMonoBehaviour.s_ChannelName);
                LogUtil.Log("TP Quit 2 end>>>>");
            }

            public static void OnLoginResult(string content)
            {
                // Maps the channel SDK's JSON login result onto the uid, sid and sign fields of
                // the ThirdLogin packet. Each listed channel stores them under different keys, and
                // any other channel is read from keys literally named uid, sid and sign.
                LogUtil.Log("DLLOnLoginResult CHANNEL " + MainMonoBehaviour.s_ChannelName);
                var uid = "";
                var sid = "";
                var sign = "";
                var app_channel = MainMonoBehaviour.s_ChannelName;
                var table = JsonMapper.ToObject(content);
                if (MainMonoBehaviour.s_ChannelName == "huawei")
                {
                    uid = table["playerId"].ToString();
                    sid = table["gameAuthSign"].ToString();
                    // For huawei the sign is the ts value and the lv value joined by #: ts 1500
                    // and lv 3 give "1500#3".
                    sign = table["ts"].ToString();
                    sign += "#" + table["lv"].ToString();
                    LogUtil.Log("HuaWei Login >>>>" + "Uid:" + uid);
                }
                else if (MainMonoBehaviour.s_ChannelName == "oppo")
                {
                    // For oppo, uid comes from the sid key and sid from the sgin key; no sign is
                    // read.
                    uid = table["sid"].ToString();
                    sid = table["sgin"].ToString();
                    LogUtil.Log("Oppo Login >>>>" + "Uid:" + uid);
                }

                else if (MainMonoBehaviour.s_ChannelName == "yijie")
                {
                    var id = table["id"].ToString();
                    uid = table["channeluserid"].ToString();
                    // For yijie, the channel sent to the server comes from the result's channelid
                    // rather than the configured channel name. The sign becomes yijie# followed by
                    // the result's id, so id 42 gives "yijie#42".
                    app_channel = table["channelid"].ToString();
                    sid = table["token"].ToString();
                    var code = table["productcode"].ToString();
                    var uname = table["username"].ToString();
                    sign = "yijie#" + id ;
                }
                else
                {
                    uid = table["uid"].ToString();
                    sid = table["sid"].ToString();
                    sign = table["sign"].ToString();
                }
               
                // The login fields go out on the shared client connection from NetFramework rather
                // than on a connection cached by this class.
                var conn = NetFramework.GetInstance().GetClientConnection();
                // The field order must match what the server reads for ThirdLogin: version, uid,
                // sid, the constant 2, channel, system info, then sign.
                var packet = conn.BeginWritePacket((int)ELoginPacket.ThirdLogin);
                packet.Write(MainMonoBehaviour.s_ClientVersion);
                packet.Write(uid);
                packet.Write(sid);
                packet.Write(2);
                packet.Write(app_channel);
                Util.WriteSystemInfo(packet);
                packet.Write(sign);
                conn.EndPacket();
            }

            public static void OnLoginOut()
            {
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCmdLoginOut");
            }

            public static void OnPay()
            {
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCmdPay");
            }

            public static void OnCreatePlayer()
            {
                IsCreatedNow = true;
            }


            public static void OnSetPlayerData(Player player, bool isLevelUp = false)
            {
                var table = new JsonData();
                // id：游戏中账户唯一 id（如：role_1）
                // name：游戏中玩家的昵称
                // tp：账号类型（1：sdk账号；2：个人账号）
                // lv：游戏角色的等级
                // playerid：游戏中角色 id
                // ladder：梯队
                table["id"] = LoginConnection.GetInstance().m_AccInfor.m_AccountName;
                table["name"] = player.m_EntityName;
                table["playerid"] = player.m_EntityId.ToString();
                table["lv"] = player.GetLevel();
                table["tp"] = LoginConnection.GetInstance().m_AccInfor.m_Type.ToString();
                // The ladder entry is the localized string for the key LadderLvl_ plus the
                // player's ladder level, so level 3 is looked up as "LadderLvl_3".
                table["ladder"] = Util.GetString("LadderLvl_" + player.GetLadderLvl());
                table["createtime"] = Util.DateStringFromNow(Util.GetTime(player.m_CreateTime.ToString()));
                table["sex"] = player.m_Sex.ToString();
                table["yuanbao"] = player.m_Yuanbao;
                // State precedence is createRole, then levelUp, then enterServer. A level-up
                // reported right after creation is therefore still sent as createRole.
                if (IsCreatedNow)
                {
                    table["state"] = "createRole";
                }
                else if (isLevelUp)
                {
                    table["state"] = "levelUp";
                }
                else
                {
                    table["state"] = "enterServer";
                }
                IsCreatedNow = false;

                // The whole table is serialized to one JSON string, since SendMessage passes a
                // single argument.
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCmdSetPlayerData", JsonMapper.ToJson(table));
            }
        }
        public static class GVoice
        {
            public static Transform s_TestPanel;

            //----------------------------------------创建引擎 ------------------------------------
            public static void CreateVoiceEngine(string openid)
            {
                // The open id is wrapped in a JSON object under openId rather than sent bare,
                // matching the JSON-string argument used by the room commands.
                var table = new JsonData();
                table["openId"] = openid;
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCreateVoiceEngine", JsonMapper.ToJson(table));
            }
            //----------------------------------------加入房间------------------------------------
            public static void JoinRoom(string roomName)
            {

                var table = new JsonData();
                table["roomName"] = roomName;
                MainMonoBehaviour.s_MainCamera.SendMessage("OnJoinRoom", JsonMapper.ToJson(table));
            }

            public static void OnJoinRoomComplete(string str)
            {
                // Expects code, roomName and memberID keys in the JSON. The Room label is then
                // rewritten to contain RID and the member id, which is what tells TestOnClickRoom
                // that the next click should quit.
                var table = JsonMapper.ToObject(str);
                var code = int.Parse(table["code"].ToString());
                var roomName = table["roomName"].ToString();
                var id = table["memberID"].ToString();
                Debug.Log("OnJoinRoomComplete >>>> " + roomName + " Id " + id);
                SetButtonString(testPanel, "Room", "房RID" + id);
            }
            public static void OnQuitRoomComplete(string str)
            {
                var table = JsonMapper.ToObject(str);
                var code = int.Parse(table["code"].ToString());
                var roomName = table["roomName"].ToString();
                var id = table["memberID"].ToString();
                Debug.Log("OnQuitRoomComplete >>>> " + roomName + " Id " + id);
                // Restoring a label without RID makes the next room click join again.
                SetButtonString(testPanel, "Room", "房间");
            }

            //----------------------------------------退出房间------------------------------------
            public static void QuitRoom(string roomName)
            {
                var table = new JsonData();
                table["roomName"] = roomName;
                // Quitting names the room in the same JSON shape as joining, so both commands must
                // use the same room name.
                MainMonoBehaviour.s_MainCamera.SendMessage("OnQuitRoom", JsonMapper.ToJson(table));
            }

            //----------------------------------------打开话筒------------------------------------
            public static void OpenMic()
            {
                // The mic and speaker commands carry no payload; only the test panel labels show
                // their current state.
                MainMonoBehaviour.s_MainCamera.SendMessage("OnOpenMic");
            }

            //----------------------------------------关闭话筒------------------------------------
            public static void CloseMic()
            {
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCloseMic");
            }

            //----------------------------------------打开扬声器------------------------------------
            public static void OpenSpeaker()
            {
                MainMonoBehaviour.s_MainCamera.SendMessage("OnOpenSpeaker");
            }

            //----------------------------------------关闭扬声器------------------------------------
            public static void CloseSpeaker()
            {
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCloseSpeaker");
            }

        }
        public static class TDM
        {
            /// <summary>
            /// Sends the account name, player name, level and account type as JSON. SendMessage
            /// looks receivers up by exact method name, so the onReoprtLogin spelling must match
            /// the native side.
            /// </summary>
            public static void ReportLogin(Player player)
            {
                var table = new JsonData();
                // id：游戏中账户唯一 id（如：role_1）
                // name：游戏中玩家的昵称
                // tp：账号类型（1：sdk账号；2：个人账号）
                // lv：游戏角色的等级
                table["id"] = LoginConnection.GetInstance().m_AccInfor.m_AccountName;
                table["name"] = player.m_EntityName;
                table["lv"] = player.GetLevel();
                table["tp"] = LoginConnection.GetInstance().m_AccInfor.m_Type.ToString();
                MainMonoBehaviour.s_MainCamera.SendMessage("onReoprtLogin", JsonMapper.ToJson(table));
            }

            public static void ReportLoginOut(Player player)
            {
                // The logout report carries no player data, even though a player is passed in.
                MainMonoBehaviour.s_MainCamera.SendMessage("onReoprtLogout");
            }

            public static void ReportEvent(string evtId, string val)
            {
                // Generic analytics hook: any event id and value pair is sent as JSON with evt and
                // val keys. OnShareCallBack uses it with ShareResult and the share state, for
                // example "1" on success.
                var table = new JsonData();
                table["evt"] = evtId;
                table["val"] = val;
                MainMonoBehaviour.s_MainCamera.SendMessage("onReportEvent", JsonMapper.ToJson(table));
            }
        }
    }
}
