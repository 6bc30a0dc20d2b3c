/*
 * Stacks card transforms vertically under this object in a top-to-bottom list and scrolls them as
 * a group. Adding a card first hooks the ScrollRect on the grandparent, so its value-change event
 * drives UpdateOnDrag, which shifts every card by the pointer's vertical movement since the last
 * RollStart or drag call. GotoTrans tweens all cards so the chosen one lands at m_InitPos's
 * height. When that card's tween ends, AfterMoveComplete removes and destroys every other card.
 * RollBack repeats the move to the last target.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

namespace GameDll
{
    public class AutoCircleLayout : MonoBehaviour
    {
        /// <summary>
        /// Index 0 is the top card; GotoTrans derives each card's target height from its index
        /// here.
        /// </summary>
        private List<Transform> m_Pages = new List<Transform>();
        public float m_PageSpace = 10f;
        public Vector3 m_InitPos;
        public Transform m_DestTrans;
        private RectTransform m_Rect;
        private ScrollRect m_ScrollRect;
        private Vector3 m_TouchCurPos;
        private void Awark()
        {
            m_Rect = transform as RectTransform;
            m_InitPos = Vector3.zero;
        }

        private void Start()
        {
        }
        /// <summary>
        /// 增加卡牌到最顶部
        /// </summary>
        /// <param name="trans"></param>
        public void AppendToTop(Transform trans)
        {
            InitScrollRect();

            Vector3 bottom = m_InitPos;
            if (m_Pages.Count > 0)
            {
                // The new top card goes one spacing above the current top card, but never lower
                // than y = m_PageSpace: with spacing 10 and the top card dragged to y = -25, it
                // lands at 10 rather than -15.
                bottom = m_Pages[0].localPosition + new Vector3(0, m_PageSpace, 0);
                if (bottom.y < m_PageSpace)
                {
                    bottom.y = m_PageSpace;
                }
            }
            // Inserting at 0 shifts every existing index down the list by one, which lowers their
            // target heights in a later GotoTrans.
            m_Pages.Insert(0, trans);
            // Passing false keeps local values, so the localPosition set next is in this object's
            // space.
            trans.SetParent(transform, false);
            trans.localPosition = bottom;
        }
        /// <summary>
        /// 增加卡牌到最底部
        /// </summary>
        /// <param name="trans"></param>
        public void AppendToBottom(Transform trans)
        {
            InitScrollRect();

            Vector3 bottom = m_InitPos;
            if (m_Pages.Count > 0)
            {
                // Mirror of AppendToTop: one spacing below the bottom card, clamped to at most
                // -m_PageSpace; a bottom card at y = 30 gives 20, which becomes -10.
                bottom = m_Pages[m_Pages.Count - 1].localPosition + new Vector3(0, -m_PageSpace, 0);
                if (bottom.y > -m_PageSpace)
                {
                    bottom.y = -m_PageSpace;
                }
            }
            m_Pages.Add(trans);
            trans.SetParent(transform, false);
            trans.localPosition = bottom;
        }
        public void GotoTransWithName(string name)
        {
        }
        /// <summary>
        /// 跳转到这张卡牌
        /// </summary>
        /// <param name="trans"></param>
        /// <param name="time"></param>
        public void GotoTrans(Transform trans, float time = 0.7f)
        {
            m_DestTrans = trans;

            // With an empty list IndexOf returns -1, the loop does nothing and no cleanup callback
            // is registered.
            if (!m_Pages.Contains(trans) && m_Pages.Count > 0) //如果中心选中的是空格，初始化中心为第一个
            {
                trans = m_Pages[0];
            }
            int index = m_Pages.IndexOf(trans);
            // The chosen card ends at m_InitPos.y: for index 2 and spacing 10 the cards go to 20,
            // 10, 0, then -10 and lower.
            float h = m_InitPos.y + index * m_PageSpace;
            for (int i = 0; i < m_Pages.Count; i++)
            {
                Transform card = m_Pages[i];
                if (card != null)
                {
                    // Stops any running tween on the card so the new move starts from where the
                    // card currently is.
                    card.DOKill();
                    var tween = card.DOLocalMoveY(h, time);
                    if (time > 0)
                    {
                        tween.SetEase(Ease.InOutSine);
                    }
                    // Height only steps down for non-null cards, so null entries take no slot.
                    h -= m_PageSpace;
                    if (index == i)
                    {
                        // Only the target's tween gets the callback, so cleanup runs once per
                        // jump.
                        tween.OnComplete(() => AfterMoveComplete(trans));
                    }
                }
            }
        }

        /// <summary>
        /// 卡牌滑动或按钮翻页完成之后
        /// 去掉不移动的卡牌数据
        /// </summary>
        public void AfterMoveComplete(Transform destTrans)
        {
            // Cards are collected first and removed afterwards, since removing while walking
            // m_Pages by index would skip entries.
            List<Transform> removeCards = new List<Transform>();
            for (int i = 0; i < m_Pages.Count; i++)
            {
                Transform card = m_Pages[i];
                if (card == destTrans)
                {
                    continue;
                }
                removeCards.Add(card);
            }

            foreach (var card in removeCards)
            {
                m_Pages.Remove(card);
                Util.SafeDestroyObject(card.gameObject);
            }
        }

        public void RollBack()
        {
            // m_DestTrans is the transform originally passed to GotoTrans, even if that call fell
            // back to the first card.
            GotoTrans(m_DestTrans, 0.5f);
        }

        public void RollStart()
        {
            // Sets the reference point so the first drag delta is measured from the touch start.
            m_TouchCurPos = Input.mousePosition;
        }

        public void Clear(bool isDestroy = false)
        {
            // Destroys every child, not only listed cards; the ScrollRect listener stays attached.
            Util.SafeDestroyObjectChildren(transform);
            m_Rect = transform as RectTransform;
            m_Pages.Clear();
        }

        private void Update()
        {
        }
        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="val"></param>
        public void UpdateOnDrag(Vector2 val)
        {
            // The ScrollRect's value is replaced by the pointer's screen-pixel movement; only its
            // y part moves the cards.
            val = Input.mousePosition - m_TouchCurPos;
            m_TouchCurPos = Input.mousePosition;

            for (int i = 0; i < m_Pages.Count; i++)
            {
                Transform w = m_Pages[i];
                if (w != null)
                {
                    Vector3 pos = w.localPosition;
                    w.localPosition = pos + new Vector3(0,val.y, 0);
                }
            }
        }
        /// <summary>
        /// 监听序列改变事件
        /// </summary>
        public void InitScrollRect()
        {
            if (m_ScrollRect == null)
            {
                // Needs a ScrollRect on the grandparent. RemoveAllListeners drops any other
                // listener on that event. The cached field makes this happen once.
                m_ScrollRect = transform.parent.parent.GetComponent<ScrollRect>();
                m_ScrollRect.onValueChanged.RemoveAllListeners();
                m_ScrollRect.onValueChanged.AddListener(UpdateOnDrag);
            }
        }
    }
}
