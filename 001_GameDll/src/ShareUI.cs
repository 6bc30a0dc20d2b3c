/*
 * Share panel opened through UiMgr under the Share tag. Init wires the platform buttons and shows
 * either the invite view or the common view with the saved screenshot. A platform click then hands
 * the image file at TpSdk.s_ShootFile to TpSdk.Share. m_ShareType must be set before Init, since
 * both Init and OnClickShare branch on it, and each share also notifies the server and copies the
 * type into the static s_ShareType.
 */
using System;
using System.IO;
using GamePlugin;
using UnityEngine;
using UnityEngine.UI;

namespace GameDll
{
    public class ShareUI : UiBase
    {
        //引导图
        private Transform m_XuanChuanObj;

        //显示界面
        public enum ShareType
        {
            GameResult = 0,
            GetCard = 1,
            Invite = 2,
            Other = 3
        }

        //类型
        public ShareType m_ShareType;

        //静态变量分享类型
        public static ShareType s_ShareType;

        /// <summary>
        /// Returns null when the UI under the Share tag is not a ShareUI.
        /// </summary>
        public static ShareUI GetInstance()
                           
        {
            UiBase ui = UiMgr.GetInstance().GetUiByTag(EUiTag.Share);
            return (ui as ShareUI);
        }

        //创建界面
        public static ShareUI Create(EUiTag tag, UiOpenOptionAndStyle style)
        {
            // The tag and style arguments are not used; a plain instance is returned.
            ShareUI share = new ShareUI();
            return share;
        }

        //截图设置
        public void SetShootImageTex(object objt)
        {
            // Arguments that are not a texture are ignored; a texture is shown in the common
            // view's image slot.
            Texture texture = objt as Texture;
            if (texture != null)
            {
                Transform tf = GetObject().transform.FindChild("Center/panel/Common/ImageCt");
                RawImage shareImage = tf.GetComponent<RawImage>();
                tf.gameObject.SetActive(true);
                shareImage.texture = texture;
            }
        }

        public static OnCompleteCallBack OnCompleteAction
        {
            get;
            private set;
        }

        public override void Init()
        {
            //初始界面
            GameObject root = GetObject();

            //分享点击事件
            UiUtil.BtnAddOnClickListener(root.transform, "bg", OnClose);

            //支持的分享平台
            Transform plats = root.transform.FindChild("Center/panel/btns");
            // Each child of btns is one platform button; OnClickShare receives the button object
            // and reads its name.
            for (int i = 0; i < plats.childCount; i++)
            {
                UiUtil.BtnAddOnClickListenerParameter(plats.GetChild(i).gameObject, OnClickShare);
            }

            //设置首次分享获得奖励 
            Transform firstAward = root.transform.FindChild("Center/panel/FirstAward");
            if (firstAward != null)
            {
                // The first-share reward hint is shown only while the local player has not yet
                // claimed it.
                firstAward.gameObject.SetActive(!Player.GetLocalPlayer().HasGetShareAward());
            }

            Transform invite = root.transform.FindChild("Center/panel/Invite");
            Transform common = root.transform.FindChild("Center/panel/Common");
            Transform icon = common.transform.FindChild("ImageCt");
            RawImage shareImage = icon.GetComponent<RawImage>();
            String file = TpSdk.s_ShootFile;

            //宣传分享
            m_XuanChuanObj = invite.transform.FindChild("ImageXc");

            // All three views start hidden, and then exactly one of invite or common is turned
            // back on.
            invite.gameObject.SetActive(false);
            common.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);

            //邀请界面
            if (m_ShareType == ShareType.Invite)
            {
                invite.gameObject.SetActive(true);
            }
            else
            {
                common.gameObject.SetActive(true);
                if (file != null && icon != null)
                {
                    LoadImgArg arg = new LoadImgArg();
                    // The screenshot path is prefixed with the local file host and handed to
                    // MainMonoBehaviour to load, while the image slot is left hidden here.
                    arg.m_File = Util.GetLocalFileHost() + file;
                    arg.m_ImgTrans = icon;
                    icon.gameObject.SetActive(false);
                    MainMonoBehaviour.Instance.StartLoadImg(arg);
                }
            }
            //设置截图后的回调

            ResultActionEventReceiver rReceiver = root.transform.Find("Center").gameObject.AddComponent<ResultActionEventReceiver>();
            // The static OnCompleteAction is added to a receiver component attached to Center.
            rReceiver.m_OnCompleteCallBack += OnCompleteAction;
        }

        //关闭分享界面
        public void OnClose()
        {
            // Re-enables the share button before closing this panel.
            TpSdk.Share.ShowShareBtn(true);
            UiMgr.GetInstance().CloseUi(EUiTag.Share);
        }

        //具体平台分享事件
        public void OnClickShare(GameObject obj)
        {
            string name = obj.name;
            // Object names not matched below leave the type as Unknown, which is still passed on
            // to the share call.
            TpSdk.Share.PlatformType pType = TpSdk.Share.PlatformType.Unknown;
            if (name == "qq")
            {
                pType = TpSdk.Share.PlatformType.QQ;
            }
            else if (name == "qqzone")
            {
                pType = TpSdk.Share.PlatformType.QZone;
            }
            else if (name == "wechat")
            {
                pType = TpSdk.Share.PlatformType.WeChat;
            }
            else if (name == "wechatcircle")
            {
                pType = TpSdk.Share.PlatformType.WeChatMoments;
            }
            else if (name == "sina")
            {
                pType = TpSdk.Share.PlatformType.SinaWeibo;
            }
            else if (name == "txweibo")
            {
                pType = TpSdk.Share.PlatformType.TencentWeibo;
            }

            ShootArg arg = new ShootArg();
            arg.m_ShareType = pType;

            if (m_ShareType == ShareType.GameResult)
            {
                DirectShowBattleResult(arg);
            }
            else if (m_ShareType == ShareType.Invite)
            {
                // 给邀请函添加图像
                string code = Player.GetLocalPlayer().m_InviteCode;
                // For invites, the promo image's texture is encoded to JPG and written over the
                // screenshot file, so the shared picture becomes that image.
                Texture2D two = m_XuanChuanObj.GetComponent<Image>().sprite.texture;
                byte[] texJpg = two.EncodeToJPG();
                Debug.Log("PPPPath " + TpSdk.s_ShootFile);

                File.WriteAllBytes(TpSdk.s_ShootFile, texJpg); 

                DirectShowBattleResult(arg);
            }
            else
            {
                DirectShowBattleResult(arg);
            }
        }

        //分享对战结果
        public void DirectShowBattleResult(ShootArg arg)
        {
            // The server notification is sent before the share call, whatever the share's outcome.
            OnShareSucess(0);  //服务器设置tag
            s_ShareType = m_ShareType;
            // The platform value is cast back from ShootArg's field.
            TpSdk.Share.DirectShow((TpSdk.Share.PlatformType)arg.m_ShareType, TpSdk.s_ShootFile, Util.GetString("ShareTitle"), arg.m_Text);
        }

        //通知服务器添加奖励
        public static void OnShareSucess(int plat)
        {
            // plat is only logged; the packet always carries message 4100 with the value 1.
            LogUtil.Log("分享成功 添加奖励 " + plat);
            ClientConnection conn = NetFramework.GetInstance().GetClientConnection();
            conn.BeginWritePacket(4100).Write(1u);
            conn.EndPacket();
        }
    }
}
