/*
 * Holds argument types for screen capture and image loading. ShootArg carries the capture
 * rectangle, target file, callback, share data, default title and text, and a scene id. LoadImgArg
 * pairs a file with the transform and texture it is loaded into.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GamePlugin;
using GameDll;

using DG.Tweening;


namespace GameDll
{
    public class ShootArg
    {
        public Rect        m_Rect;
        public string      m_File;
        public ShootScreenCallBack m_CallBack;
        public object      m_ShareType;          //分享微信时保存数据
        public string      m_Title = "五行师";
        public string      m_Text = "一起来玩吧";
        public ulong       m_SceneId;

        /// <summary>
        /// Fits a 16:9 test against the screen's aspect and clamps to the screen. Traced for
        /// 1920x1080: nw is 1.7777778, which is not below nh, so w = 1080 * nw = 1920 and x = 0.
        /// The result is the full screen.
        /// </summary>
        public ShootArg()
        {
            float x = 0;
            float y = 0;

            float w = Screen.width;
            float h = Screen.height;

            float nw = Screen.width * 1.0f / Screen.height;
            float nh = 1.77777777f;
            if (nw < nh)
            {
                h = w / nw;
                y = (Screen.height - h) / 2;
            }
            else
            {
                w = h * nw;
                x = (Screen.width - w) / 2;
            }

            // The clamps keep the rectangle inside the screen even when float rounding pushes w,
            // h, x or y slightly out.
            if (x < 0)
                x = 0;
            if (y < 0)
                y = 0;
            if (w > Screen.width)
                w = Screen.width;
            if (h > Screen.height)
                h = Screen.height;

            m_Rect = new Rect(x, y, w , h);
        }
    }

    public class LoadImgArg
    {
        public string      m_File;
        public Transform   m_ImgTrans;
        public Texture     m_Tex;
    }
}
