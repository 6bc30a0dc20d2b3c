using UnityEngine;
using System.Collections.Generic;

namespace GameDll
{
    /// <summary>
    /// Lays chat bubbles out in one column on a scroll view's content, the first label at the top
    /// and each next one below it, m_StartX from the left edge; the content grows to hold them.
    /// </summary>
    public class WeChatLayout : MonoBehaviour
    {
        public float m_StartX = 0f;             // 消息框的左边距
        public float m_MaxWidth = 0f;           // 内容区的宽度
        private float m_Space = 10f;            // 消息框之间的间距
        // Read when used: the code also adds this component to inactive objects (the person view), whose Awake waits for their activation.
        private RectTransform m_Rect { get { return transform as RectTransform; } }
        private List<ChatLable> m_Lables = new List<ChatLable>();

        private void Awake()
        {
            m_MaxWidth = m_Rect.rect.width;
        }

        /// <summary>
        /// Replaces the shown labels with lables, in list order from the top. Each bubble is
        /// activated first, because its height is known only then.
        /// </summary>
        public void RefreshLayout(List<ChatLable> lables)
        {
            Clear(false);

            float y = 0f;
            foreach (ChatLable lable in lables)
            {
                lable.m_MsgBox.SetParent(transform, false);
                lable.ActiveMsgBox();
                lable.m_MsgBox.localPosition = new Vector3(m_StartX, -y, 0);
                y += lable.m_Height + m_Space;
                m_Lables.Add(lable);
            }
            m_Rect.sizeDelta = new Vector2(m_Rect.sizeDelta.x, y);
        }

        /// <summary>
        /// Takes the shown labels away. destroy sends their bubbles to the recycle root, as
        /// Util.SafeDestroyObject does; otherwise they go back to the message cache to be shown
        /// again later.
        /// </summary>
        public void Clear(bool destroy)
        {
            foreach (ChatLable lable in m_Lables)
            {
                if (destroy)
                {
                    Util.SafeDestroyObject(lable.m_MsgBox.gameObject);
                }
                else
                {
                    lable.m_MsgBox.SetParent(MainMonoBehaviour.s_MsgChcheParent, false);
                }
            }
            m_Lables.Clear();
            m_Rect.sizeDelta = new Vector2(m_Rect.sizeDelta.x, 0);
        }

        /// <summary>
        /// Moves the content up until its last label sits at the bottom of the viewport (its
        /// parent); content shorter than the viewport stays at the top.
        /// </summary>
        public void ScrollToBottom()
        {
            RectTransform viewport = transform.parent as RectTransform;
            float hidden = m_Rect.rect.height - viewport.rect.height;
            m_Rect.anchoredPosition = new Vector2(m_Rect.anchoredPosition.x, Mathf.Max(hidden, 0f));
        }
    }
}
