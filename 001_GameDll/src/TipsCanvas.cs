/*
 * Runs one canvas that shows three kinds of pop-up: UI tip objects, short string tips that rise
 * and fade, and system notices that scroll across a banner in priority order. Callers pass in
 * ready-made GameObjects through PushUi, PushUiByFixName or PushString. Each object is renamed,
 * hidden and parented under the canvas's "root" child, and its name is queued. OnUpdate activates
 * the newest queued UI tip and the oldest queued string tip, and drops names whose objects are
 * gone. String tips animate through FlyTo and FlyOut, which share m_OrgY. Notices pass through
 * AddSystemNotice and a flag that lets only one scroll at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LuaInterface;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core;

namespace GameDll
{
    public class TipsCanvas : UiBase
    {
        /// <summary>
        /// Name given to the canvas object in Init.
        /// </summary>
        public static string TAG = "AllTipsCanvas";

        /// <summary>
        /// Singleton, built on the first call to Instance.
        /// </summary>
        public static TipsCanvas s_Instance = null;

        /// <summary>
        /// Set to true at the end of Init, after the canvas has been shown and cleared.
        /// </summary>
        public static bool s_HasInited = false;

        /// <summary>
        /// Static, so the suffixes from GenerateTipName keep rising across every instance for the
        /// whole run.
        /// </summary>
        private static int s_AutoCounter = 0;

        /// <summary>
        /// Separate suffix counter for PushString names, counting independently of s_AutoCounter.
        /// </summary>
        private static int s_AutoStringCounter = 0;

        /// <summary>
        /// Names of pushed UI tips in push order. OnUpdate shows the last one. Names leave the list
        /// only through RemoveUiByFixName or when ShowUITips finds their object missing.
        /// </summary>
        private List<string> m_TipList = new List<string>();

        /// <summary>
        /// Names of pushed string tips in push order. OnUpdate shows the first one, and
        /// ShowStringTips drops a name once its object has been destroyed, which lets the next one
        /// through.
        /// </summary>
        private List<string> m_TipStringList = new List<string>();

        /// <summary>
        /// String tip most recently flown in by FlyTo. A later FlyTo flies it out first.
        /// </summary>
        private Transform m_CurInTrans;

        /// <summary>
        /// Tip currently flying out. It is destroyed at once if another FlyOut starts before its
        /// own tween ends.
        /// </summary>
        private Transform m_CurOutTrans;

        /// <summary>
        /// World y of the latest FlyTo target before it rose. FlyOut reads it to place the tip that
        /// is leaving.
        /// </summary>
        private float m_OrgY;

        /// <summary>
        /// System notices keyed by priority. Each list works as a queue, and its head is shown
        /// first.
        /// </summary>
        private Dictionary<int, List<NoticeData>> m_SystemNoticeList = new Dictionary<int, List<NoticeData>>();

        /// <summary>
        /// False while a notice is scrolling. _showNextSystemNotice does nothing until the scroll
        /// sequence sets it back to true.
        /// </summary>
        private bool m_canShowNext_SystemNotice = true;

        public static TipsCanvas Instance()
        {
            if (s_Instance == null)
            {
                s_Instance = Create();
            }
            return s_Instance;
        }

        public static TipsCanvas Create()
        {
            return new TipsCanvas("ui/tipscanvas", "tipscanvas");
        }

        public TipsCanvas(string path, string name) :
            base(path, name)
        {
        }

        /// <summary>
        /// Names, shows and clears the canvas and marks it initialised. It then asks the main
        /// camera object to run its OnCallLuaFun handler with "GetNotice". Any exception from that
        /// call is swallowed, so Init still completes.
        /// </summary>
        public override void Init()
        {
            var tipsCanvas = GetObject();
            tipsCanvas.name = TAG;
            tipsCanvas.SetActive(true);
            CloseAllTips();

            s_HasInited = true;

            //通知lua消息列表
            try
            {
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "GetNotice");
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// 关闭所有tips界面	
        /// </summary>
        public void CloseAllTips()
        {
            var tipsCanvas = GetObject();
            // Every direct child is hidden here, root included. That is why root is switched back
            // on after its children are destroyed.
            for (int i = 0; i < tipsCanvas.transform.childCount; i++)
            {
                var childTransform = tipsCanvas.transform.GetChild(i);
                if (childTransform != null)
                {
                    childTransform.gameObject.SetActive(false);
                }
            }

            // Every pushed tip lives under root, so this removes them all. Their names stay in
            // m_TipList and m_TipStringList until the Show methods find the objects missing.
            Util.SafeDestroyObjectChildren(GetParent());
            GetParent().gameObject.SetActive(true);
        }

        /// <summary>
        /// Each getter looks up one named direct child of the canvas. FindChild gives null when no
        /// child has that name.
        /// </summary>
        public Transform GetMessageBoxTransform()
        {
            var tipsCanvas = GetObject();
            return tipsCanvas.transform.FindChild("TipDialog");
        }

        public Transform GetMessageTextTransfrom()
        {
            var tipsCanvas = GetObject();
            return tipsCanvas.transform.FindChild("TipString");
        }

        public Transform GetQuestAwardTransfrom()
        {
            var tipsCanvas = GetObject();
            return tipsCanvas.transform.FindChild("QuestRewards");
        }

        public Transform GetAchievementTextTransfrom()
        {
            var tipsCanvas = GetObject();
            return tipsCanvas.transform.FindChild("AchievementTip");
        }

        /// <summary>
        /// root is the parent of every pushed tip object.
        /// </summary>
        public Transform GetParent()
        {
            var tipsCanvas = GetObject();
            return tipsCanvas.transform.FindChild("root");
        }

        public Transform GetNotice()
        {
            var tipsCanvas = GetObject();
            return tipsCanvas.transform.FindChild("Notice");
        }

        /// <summary>
        /// Appends a running number: "Reward" becomes "Reward_1", then "Reward_2". Repeated pushes
        /// of the same kind therefore get distinct names.
        /// </summary>
        public static string GenerateTipName(string name)
        {
            return name + "_" + (++s_AutoCounter);
        }

        public void PushUi(GameObject obj, string name, bool isImmediatelyShow = false)
        {
            PushUiByFixName(obj, GenerateTipName(name), isImmediatelyShow);
        }

        /// <summary>
        /// Any tip already under root with this name is destroyed and unlisted first, so a fixed
        /// name replaces the earlier tip instead of adding a duplicate. The object starts hidden
        /// and waits for ShowUITips unless it is shown at once.
        /// </summary>
        public void PushUiByFixName(GameObject obj, string name, bool isImmediatelyShow = false)
        {
            RemoveUiByFixName(name);
            obj.name = name;
            obj.SetActive(false);
            var parent = GetParent();
            obj.transform.SetParent(parent, false);
                
            m_TipList.Add(name);
            if (isImmediatelyShow)
            {
                ShowUITips(name);
            }
        }

        public void RemoveUiByFixName(string name)
        {
            var parent = GetParent();
            Transform tips = parent.FindChild(name);
            if (tips != null)
            {
                m_TipList.Remove(name);
                Util.SafeDestroyObject(tips.gameObject);
            }
        }

        public Transform GetUiByFixName(String name)
        {
            var parent = GetParent();
            return parent.FindChild(name);
        }

        /// <summary>
        /// Gives the object a numbered name from its own counter and removes nothing first. By
        /// default it shows at once, which flies it in and pushes out the tip already shown.
        /// </summary>
        public void PushString(GameObject obj, string name, bool isImmediatelyShow = true)
        {
            name = name + "_" + (++s_AutoStringCounter);
            obj.name = name;
            obj.SetActive(false);
            var parent = GetParent();
            obj.transform.SetParent(parent, false);

            m_TipStringList.Add(name);
            if (isImmediatelyShow)
            {
                ShowStringTips(name);
            }
        }

        /// <summary>
        /// UI tips are taken newest first and string tips oldest first. Showing a tip does not
        /// remove its name, so the same entry is checked on every call until its object disappears.
        /// </summary>
        public void OnUpdate()
        {
            //显示tipUI  取最近加入的
            if (m_TipList.Count > 0)
            {
                string tipName = m_TipList[m_TipList.Count - 1];
                ShowUITips(tipName);
            }

            //显示tipString取第一条加入的
            if (m_TipStringList.Count > 0)
            {
                string tipName = m_TipStringList[0];
                ShowStringTips(tipName);
            }
        }

        /// <summary>
        /// 在fixname指定的tips界面上显示
        /// </summary>
        /// <param name="tipName"></param>
        public void ShowUITips(string tipName)
        {
            // A missing object means the tip was destroyed, so its stale name is dropped. An
            // already active tip is left untouched.
            var parent = GetParent();
            Transform trans = parent.FindChild(tipName);
            if (trans == null)
            {
                m_TipList.Remove(tipName);
                return;
            }
            if (!trans.gameObject.activeInHierarchy)
            {
                trans.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Same lookup as ShowUITips, but a newly activated string tip also starts its fly-in. An
        /// already active tip is skipped, so its animation does not restart on each update.
        /// </summary>
        public void ShowStringTips(string tipName)
        {
            var parent = GetParent();
            Transform trans = parent.FindChild(tipName);
            if (trans == null)
            {
                if (m_TipStringList.Contains(tipName))
                {
                    m_TipStringList.Remove(tipName);
                }
            }
            else
            {
                if (!trans.gameObject.activeInHierarchy)
                {
                    trans.gameObject.SetActive(true);
                    FlyTo(trans);
                }
            }
        }

        /// <summary>
        /// trans飞入
        /// </summary>
        /// <param name="trans"></param>
        public void FlyTo(Transform trans)
        {
            // The previous tip is flown out before m_OrgY is overwritten, so it leaves from its
            // own starting height.
            if (m_CurInTrans != null)
            {
                FlyOut(m_CurInTrans);
                m_CurInTrans = null;
            }

            RectTransform rtf = trans as RectTransform;
            m_OrgY = rtf.position.y;
            
            Sequence seq = DOTween.Sequence();

            // Example: a tip at y 300 rises to 350 in 0.5 s while its children fade in. It holds
            // for 2 s, then FlyOut moves it from 350 to 400.
            float _endValue = m_OrgY + 50;
            Tweener move = rtf.DOMoveY(_endValue, 0.5f);


            UiUtil.SetChildrenFadeIn(trans.gameObject, 0.5f);

            seq.Append(move);
            seq.AppendInterval(2);
            seq.OnComplete(() =>
            {
                FlyOut(trans);
            });

            // Stored so that the next FlyTo can cut this tip's display short.
            m_CurInTrans = rtf;
        }

        /// <summary>
        /// Destroys any tip that is still leaving, so no more than one fades out through this path
        /// at a time. The given tip is snapped to 50 above m_OrgY, faded out, lifted a further 50
        /// over 0.5 s, and then destroyed.
        /// </summary>
        public void FlyOut(Transform trans)
        {
            if (m_CurOutTrans != null)
            {
                Util.SafeDestroyObject(m_CurOutTrans.gameObject);
                m_CurOutTrans = null;
            }
            if (trans != null)
            {
                UiUtil.SetChildrenFadeOut(trans.gameObject, 0.5f);
                trans.DOMoveY(m_OrgY + 50, 0.0f);
                Tweener move = trans.DOMoveY(m_OrgY + 100, 0.5f);
                move.OnComplete(() =>
                {
                    Util.SafeDestroyObject(trans.gameObject);
                });

                m_CurOutTrans = trans;
            }
        }

        /// <summary>
        /// One queued system notice and the number of times it is still to be shown.
        /// </summary>
        public class NoticeData
        {
            public string notice = "";
            public int count;
            public NoticeData(string str, int showCount)
            {
                notice = str;
                count = showCount;
            }
        }
        /// <summary>
        /// Empty text is ignored. A new priority gets its own list, and the dictionary is rebuilt
        /// from entries sorted by descending key. This matters because _showNextSystemNotice takes
        /// the first non-empty list it enumerates.
        /// </summary>
        public void AddSystemNotice(string notice, int priority = 0, int count = 3)
        {
        	if(notice.Equals("")){
        		return;
        	}
            List<NoticeData> dataList;
            if (!m_SystemNoticeList.TryGetValue(priority, out dataList)) {
                dataList = new List<NoticeData>();
                m_SystemNoticeList.Add(priority, dataList);
                //降序排序
                m_SystemNoticeList = m_SystemNoticeList.OrderByDescending(o => o.Key).ToDictionary(p => p.Key, p => p.Value);
            }
            List<NoticeData> _hideDataList = new List<NoticeData>();
            // Notices already queued at this priority are cut back before the new one is added:
            // any with 2 or fewer showings left are dropped, and the rest keep a single showing.
            // Example: [A(3), B(1)] plus C(3) becomes [A(1), C(3)].
            for (int i = 0; i < dataList.Count; i++)
            {
                //剩余次数不超过2的，直接去掉
                if (dataList[i].count <= 2)
                {
                    _hideDataList.Add(dataList[i]);
                }
                //将所有的显示次数设为1
                dataList[i].count = 1;
            }
            //删除要删除的对象
            for (int i = 0; i < _hideDataList.Count; i++)
            {
                // Removal happens in a second pass because removing inside the first loop would
                // shift the indices and skip entries.
                dataList.Remove(_hideDataList[i]);
            }
            _hideDataList = null;
            //将要添加的提示信息添加到列表里面
            dataList.Add(new NoticeData(notice, count));
            // The notice shows at once only when no notice is scrolling. Otherwise the new entry
            // waits for the running scroll to finish.
            _showNextSystemNotice();
        }

        /// <summary>
        /// Shows the head of the first non-empty list and decrements its count. The head stays in
        /// place until the count reaches zero, so one notice repeats back to back unless a
        /// higher-priority one arrives between showings. Example: a count of 3 gives three scrolls
        /// in a row.
        /// </summary>
        private void _showNextSystemNotice()
        {
            if (!m_canShowNext_SystemNotice)
                return;
            NoticeData _noticeData = null;
            Dictionary<int, List<NoticeData>>.KeyCollection keys = m_SystemNoticeList.Keys;
            int _noticeKey = 0;
            foreach (int item in keys)
            {
                List<NoticeData> dataList;
                m_SystemNoticeList.TryGetValue(item, out dataList);
                if (dataList != null && dataList.Count > 0)
                {
                    _noticeData = dataList[0];
                    _noticeKey = item;
                    break;
                }
            }

            if (_noticeData != null)
            {
                _showSystemNotice(_noticeData.notice);
                _noticeData.count--;
                if (_noticeData.count <= 0)
                {
                    // _noticeKey still names the list the notice came from, so this removes the
                    // same head that was just shown.
                    m_SystemNoticeList[_noticeKey].RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Clones the template text under MaskRect, scrolls the clone leftwards across the banner,
        /// and fades the banner out once no clone is left. It returns quietly if either node is
        /// missing.
        /// </summary>
        private void _showSystemNotice(string notice)
        {
        	if(notice.Equals("")){
        		return;
        	}
            var tipsCanvas = GetObject();
            Transform parentNode = tipsCanvas.transform.Find("SystemNotice");
            if (parentNode == null)
                return;
            Transform textTemplateNode = parentNode.Find("MaskRect/Text");
            if (textTemplateNode == null)
                return;
            // Kills tweens on the transform and its image, then fades the background image in
            // again; when the banner was hidden, alpha starts from zero.
            parentNode.DOKill();
            parentNode.GetComponent<Image>().DOKill();
            if (!parentNode.gameObject.activeSelf)
            {
                parentNode.gameObject.SetActive(true);
                Color _oldColor = parentNode.GetComponent<Image>().color;
                _oldColor.a = 0;
                parentNode.GetComponent<Image>().color = _oldColor;
                parentNode.GetComponent<Image>().DOFade(1f, 0.5f);
            }
            else
            {
                parentNode.GetComponent<Image>().DOFade(1f, 0.5f);
            }
            
            // Cleared before the scroll starts, so calls made in the meantime only queue their
            // notices.
            m_canShowNext_SystemNotice = false;
            Transform _noticeText = UnityEngine.Object.Instantiate(textTemplateNode);
            _noticeText.SetParent(textTemplateNode.parent, false);
            _noticeText.gameObject.SetActive(true);
            _noticeText.GetComponent<Text>().text = notice;
            //延迟一下执行_showNextSystemNotice()标记位的赋值，不然会立即show
            Util.DelayCall(0.101f, GetObject(), delegate
            {
                float _noticeTextX = _noticeText.GetComponent<RectTransform>().sizeDelta.x;
                float _parentX = _noticeText.parent.GetComponent<RectTransform>().sizeDelta.x;
                RectTransform _notice_rectTransform = _noticeText.GetComponent<RectTransform>();
                float _allDis = _parentX;
                float _Val = 100f;
                Sequence s = DOTween.Sequence();
                s.AppendInterval(0.5f);
                // After a 0.5 s pause, the text travels its own width plus the mask width at 100
                // units per second. Example: text 300 wide in a 500-wide mask moves to x -800 over
                // 8 s.
                s.Append(_notice_rectTransform.DOAnchorPosX(-(_noticeTextX + _allDis), (_noticeTextX + _allDis) / _Val).SetEase(Ease.Linear));
                // The next notice can start here while this clone is still on screen, because the
                // clone is destroyed only after the step that follows.
                s.AppendCallback(() =>
                {
                    m_canShowNext_SystemNotice = true;
                    _showNextSystemNotice();
                });
                if (_parentX - _allDis > 1)
                {
                    s.Append(_notice_rectTransform.DOAnchorPosX(-(_noticeTextX + _allDis) - (_parentX - _allDis), (_parentX - _allDis) / _Val).SetEase(Ease.Linear));
                }
                else
                {
                    s.AppendInterval(0.1f);
                }

                s.AppendCallback(delegate
                {
                    //文本滚动完以后再删除
                    Util.SafeDestroyObject(_noticeText.gameObject);
                    // The template is itself one child, so a count of 1 or less means no other
                    // notice text remains and the banner fades out and hides. Otherwise a
                    // following notice keeps the banner up.
                    if (textTemplateNode.parent.childCount <= 1)
                    {
                        parentNode.GetComponent<Image>().DOFade(0f, 0.5f).OnComplete(() =>
                        {
                            parentNode.gameObject.SetActive(false);
                        });
                    }
                });

            });
        }

    }
}
