/*
 * Makes a ScrollRect move in whole pages. InitScroll, called from Start and again from
 * InitBtnAndTipNode, caches the rect, turns inertia off, hooks pointer down and up, and takes the
 * page size from the object's own size. On release, OnScrollEnd compares pointer travel with a
 * fifth of a page to step, or snap back to, a page. GotoPage normally only records m_CurPage.
 * LateUpdate sees it differ from m_PreGotoPage and calls RunGotoPage, whose DOTween move updates
 * the buttons, the tip text and the end callback when it completes. CenterCell mode uses the grid
 * cell as the page and scales children by their distance from the centre.
 */
using System;
using DG.Tweening;
using GamePlugin;
using UnityEngine;
using UnityEngine.UI;

namespace GameDll
{
    public class PageScrollView : MonoBehaviour
    {
        private ScrollRect m_ScrollRect;
        private RectTransform m_Content;
        /// <summary>
        /// The object's own sizeDelta by default; in CenterCell mode, the GridLayoutGroup cell
        /// size, re-read every LateUpdate.
        /// </summary>
        private Vector2 m_PageSize;
        private Transform m_Tips;
        private Transform m_BtnPre;
        private Transform m_BtnNext;
        private EShowType m_ShowType = EShowType.Normal;
        /// <summary>
        /// Only computed in InitBtnAndTipNode, so it stays 0 if only Start runs.
        /// </summary>
        private int m_TotalPages;
        private int m_CurPage;
        /// <summary>
        /// Cell offset added to the CenterCell target, so the chosen cell lands this many cells in
        /// from the left edge.
        /// </summary>
        private int m_CenterCellShowOffId = 1;
        /// <summary>
        /// Distance at which child shrinking stops growing; InitBtnAndTipNode sets it to three cell
        /// widths in CenterCell mode.
        /// </summary>
        public float m_ScaleEndLength = 1000f;
        /// <summary>
        /// Page of the last started or finished snap, with -1 meaning none; LateUpdate snaps
        /// whenever it differs from m_CurPage, so setting -1 forces a re-snap to the same page.
        /// </summary>
        private int m_PreGotoPage = -1;
        /// <summary>
        /// Kept so a new snap can kill a move that is still running instead of letting two tweens
        /// fight over the content position.
        /// </summary>
        private Tweener m_GotoTweener;


        public enum EShowType
        {
            Normal,
            CenterCell,
        }

        public delegate void PageScrollEndCallBack(int page);

        /// <summary>
        /// Invoked with the target page only after a snap tween completes, not when a page turn is
        /// requested.
        /// </summary>
        public PageScrollEndCallBack m_ScrollEndCallBack;
        
        private void Awark()
        {
        }

        private void Start()
        {
            InitScroll();
        }

        /// <summary>
        /// Must be called before InitBtnAndTipNode, because the CenterCell page size and scale
        /// length are read there.
        /// </summary>
        public void SetShowType(EShowType type, UnityEngine.Object arg = null)
        {
            m_ShowType = type;
        }

        /// <summary>
        /// Re-runs InitScroll and then counts pages as the ceiling of content size over page size,
        /// e.g. width 1650 with 500-wide pages gives ceil(3.3) = 4; resetting m_PreGotoPage to -1
        /// makes the next LateUpdate snap to page 0.
        /// </summary>
        public void InitBtnAndTipNode(Transform btnPre, Transform btnNext, Transform tips)
        {
            m_Tips = tips;
            InitScroll();
            m_BtnPre = btnPre;
            m_BtnNext = btnNext;
            if(btnPre != null)
                UiUtil.BtnAddOnClickListenerParameter(btnPre.gameObject, OnTurnPrePage);
            if (btnNext != null)
                UiUtil.BtnAddOnClickListenerParameter(btnNext.gameObject, OnTurnNextPage);
            if (m_ShowType == EShowType.CenterCell)
            {
                GridLayoutGroup grid = m_Content.GetComponent<GridLayoutGroup>();
                m_PageSize = grid.cellSize;
                m_ScaleEndLength = m_PageSize.x * 3;
            }

            if (m_ScrollRect.horizontal)
                m_TotalPages = Mathf.CeilToInt(m_Content.sizeDelta.x/m_PageSize.x);
            else
                m_TotalPages = Mathf.CeilToInt(m_Content.sizeDelta.y/m_PageSize.y);
            m_CurPage = 0;
            m_PreGotoPage = -1;
        }

        /// <summary>
        /// Shows pages 1-based, so page index 0 of 4 reads "1/4".
        /// </summary>
        public void UpdateTips(int curPage, int totalPage)
        {
            if (m_Tips != null)
            {
                var text = m_Tips.GetComponent<Text>();
                if(text != null)
                    text.text = (curPage + 1) + "/" + totalPage;
            }
        }

        public void OnTurnPrePage(GameObject obj)
        {
            OnTurnPage(-1); 
        }

        public void OnTurnNextPage(GameObject obj)
        {
            OnTurnPage(1);
        }

        public void OnTurnPage(int step)
        {
            // Clamps to 0..m_TotalPages-1 and plays the paging sound only when no clamp was
            // needed; e.g. with 4 pages, step +1 from page 3 stays on 3 silently.
            m_CurPage += step;
            if (m_CurPage > m_TotalPages - 1) m_CurPage = m_TotalPages - 1;
            else if (m_CurPage < 0) m_CurPage = 0;
            else SoundPlayMgr.GetInstance().PlayEffect("Paging", ESoundPlayChannel.None);
            GotoPage(m_CurPage);
        }

        /// <summary>
        /// With more than one page, both arrows are shown and un-grayed and dragging is enabled;
        /// with one page or fewer, arrows and tips are hidden and the ScrollRect is disabled.
        /// </summary>
        void RevertTurnPageBtn()
        {
            if (m_TotalPages > 1)
            {
                if (m_BtnPre != null)
                {
                    m_BtnPre.gameObject.SetActive(true);
                    UiUtil.SetImageGrayStyle(m_BtnPre.gameObject, false);
                }
                if (m_BtnNext != null)
                {
                    m_BtnNext.gameObject.SetActive(true);
                    UiUtil.SetImageGrayStyle(m_BtnNext.gameObject, false);
                }
                if (m_Tips != null)
                    m_Tips.gameObject.SetActive(true);
                if (m_ScrollRect != null)
                    m_ScrollRect.enabled = true;
            }
            else
            {
                if (m_BtnPre != null)
                    m_BtnPre.gameObject.SetActive(false);
                if (m_BtnNext != null)
                    m_BtnNext.gameObject.SetActive(false);
                if (m_Tips != null)
                    m_Tips.gameObject.SetActive(false);
                if (m_ScrollRect != null)
                    m_ScrollRect.enabled = false;
            }
        }

        public void GotoPage(int pageId, float time = 0.3f, bool rightnow = false)
        {
            // Without rightnow the move is deferred to LateUpdate, which uses the default 0.3 s
            // and ignores time; with rightnow the tween starts at once and m_PreGotoPage is set so
            // LateUpdate does not restart it.
            m_CurPage = pageId;
            if (rightnow)
            {
                m_PreGotoPage = pageId;
                RunGotoPage(pageId, time);
            }
        }

        public void RunGotoPage(int page, float time = 0.3f)
        {
            if (m_GotoTweener != null && m_GotoTweener.IsActive())
                m_GotoTweener.Kill();
            Tweener mover;
            if (m_ScrollRect.horizontal)
            {
                float posx = 0f;

                // Content no wider than a page is centred at minus half its width; otherwise the
                // target is -(page*w) - w/2, e.g. w 500 and page 2 give -1250.
                if (m_Content.sizeDelta.x <= m_PageSize.x)
                {
                    posx = -m_Content.sizeDelta.x / 2f;
                }
                else
                {
                    posx = -m_PageSize.x * page - m_PageSize.x / 2f;
                }
                if (m_ShowType == EShowType.CenterCell)
                {
                    // Shifts the target by offset cells plus half a cell; with offset 1 and w 500,
                    // -1250 becomes -500.
                    posx += m_CenterCellShowOffId*m_PageSize.x+m_PageSize.x/2;
                }
                mover = m_Content.DOLocalMoveX(posx, time);
            }
            else
            {
                float posy = 0f;
                if (m_Content.sizeDelta.y <= m_PageSize.y)
                {
                    posy = -m_Content.sizeDelta.y / 2f;
                }
                else
                {
                    // Vertical targets grow positive with the page index: page*h + h/2.
                    posy = m_PageSize.y * page + m_PageSize.y / 2f;
                }
                mover = m_Content.DOLocalMoveY(posy, time);
            }
            if (mover != null)
                mover.SetEase(Ease.OutSine);
            m_GotoTweener = mover;
            // RevertTurnPageBtn un-grays both arrows first, so the end-of-range graying below has
            // to follow it.
            mover.OnComplete(delegate
            {
                RevertTurnPageBtn();
                if (m_CurPage >= m_TotalPages - 1)
                {
                    if(m_BtnNext!=null)
                        UiUtil.SetImageGrayStyle(m_BtnNext.gameObject, true);
                }
                if (m_CurPage <= 0)
                {
                    if(m_BtnPre!=null)
                        UiUtil.SetImageGrayStyle(m_BtnPre.gameObject, true);
                }
                UpdateTips(m_CurPage, m_TotalPages);
                // This records the page the snap finished on.
                m_PreGotoPage = page;
                if (m_ScrollEndCallBack!=null)
                {
                    m_ScrollEndCallBack(page);
                }
            });
        }

        /// <summary>
        /// Pointer position recorded at pointer-down, which OnScrollEnd measures drag travel
        /// against.
        /// </summary>
        Vector3 m_ScrollRecPos;

        public void OnScrollEnd(GameObject obj)
        {
            // Clearing this first means the final GotoPage(m_CurPage) still triggers a snap back
            // even when the page is unchanged.
            m_PreGotoPage = -1;
            Vector3 mousePos = Input.mousePosition;
            Vector3 offSet = mousePos - m_ScrollRecPos;
            if (m_ScrollRect.horizontal)
            {
                int nextStep = 0;

                if (m_ShowType == EShowType.CenterCell)
                {
                    int nearestCellId = GetNearestCellId();
                    GotoPage(nearestCellId);
                    return;
                }

                // Threshold is a fifth of a page, e.g. 100 for w 500: dragging right by 150 goes
                // back one page, and left by 150 goes forward one.
                if (offSet.x > m_PageSize.x/5)
                {
                    nextStep = -1;
                }
                else if (offSet.x < -m_PageSize.x / 5)
                {
                    nextStep = 1;
                }
                if (nextStep != 0)
                {
                    OnTurnPage(nextStep); 
                    return;
                }
            }
            else
            {
                // Vertically, upward travel past the threshold turns to the next page and downward
                // travel to the previous one.
                if (offSet.y > m_PageSize.y / 5)
                {
                    OnTurnNextPage(null);
                    return;
                }
                else if (offSet.y < -m_PageSize.y / 5)
                {
                    OnTurnPrePage(null);
                    return;
                }
            }
            GotoPage(m_CurPage);
        }

        public void OnScrollStart(GameObject obj)
        {
            m_ScrollRecPos = Input.mousePosition;
        }

        public void InitScroll()
        {
            m_ScrollRect = transform.GetComponent<ScrollRect>();
            m_Content = m_ScrollRect.content;
            // With inertia off, content does not keep gliding after release, so the snap tween
            // alone decides where it stops.
            m_ScrollRect.inertia = false;
            RectTransform rect = transform as RectTransform;
            //增加滑动回调
            EventTriggerListener.Get(gameObject).onUp = OnScrollEnd;
            EventTriggerListener.Get(gameObject).onDown = OnScrollStart;
            m_PageSize = rect.sizeDelta;
        }

        void LateUpdate()
        {
            if (m_CurPage != m_PreGotoPage)
            {
                // Content size is refreshed before each snap so the computed target matches the
                // current children.
                Util.UpdateContentSize(transform, m_Content, m_ScrollRect.vertical);
                m_PreGotoPage = m_CurPage;
                RunGotoPage(m_CurPage);
            }

            if (m_ShowType == EShowType.CenterCell)
            {
                GridLayoutGroup grid = m_Content.GetComponent<GridLayoutGroup>();
                m_PageSize = grid.cellSize;
                // Simplifies to 1.5*w - x, e.g. w 200 and content x -400 give a centre of 700; a
                // child at 900 with scale length 600 is 0.33 away and scales to about 0.77, and
                // the 0.8 cap keeps every child at least 0.3.
                float centerPos = -((m_Content.localPosition.x - m_PageSize.x) / m_PageSize.x) * m_PageSize.x + m_PageSize.x/2;
                for (int i = 0; i < m_Content.childCount; i++)
                {
                    Transform child = m_Content.GetChild(i);
                    float juli = Mathf.Abs(child.localPosition.x - centerPos)/m_ScaleEndLength;
                    if (juli > 0.8f)
                        juli = 0.8f;
                    float scale = 1.1f - juli;
                    child.localScale = new Vector3(scale,scale,1);
                }
            }
        }

        /// <summary>
        /// Picks the child with the largest x scale, which is the one nearest the centre; ties keep
        /// the earlier child, and empty content returns 0.
        /// </summary>
        public int GetNearestCellId()
        {
            float scale = 0.0f;
            int off = 0;
            for (int i = 0; i < m_Content.childCount; i++)
            {
                Transform child = m_Content.GetChild(i);
                if (scale < child.localScale.x)
                {
                    scale = child.localScale.x;
                    off = i;
                }
            }
            return off;
        }
    }
}
