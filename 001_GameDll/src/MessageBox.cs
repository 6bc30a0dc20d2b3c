/*
 * Builds pop-up dialogs and short floating tips by cloning template objects that TipsCanvas
 * supplies, filling in their text and button handlers, and handing each clone back to TipsCanvas
 * to be shown. MessageBoxArg carries every option for a dialog. Show reads it to set the title,
 * the body and which buttons appear, and optionally lays an extra RectTransform into the dialog
 * and resizes the background around it. Every dialog button destroys the clone before it invokes
 * its delegate. The tip methods follow the same clone-then-push pattern with other templates.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GamePlugin;
using System;

namespace GameDll
{
    /// <summary>
    /// Options for one Show call; fields left at their defaults keep the template's layout and hide
    /// the optional parts.
    /// </summary>
    public class MessageBoxArg
    {
        /// <summary>
        /// When null or empty, Show registers the dialog under the clone's own object name instead
        /// of under this name.
        /// </summary>
        public string      m_FixName;              // 固定名称
        public string     m_Title;                  // 标题
        public string     m_Text;                      // 文本
        /// <summary>
        /// Zero keeps the template's font size.
        /// </summary>
        public int        m_TextSize;                      // 文本字号
        /// <summary>
        /// Null or empty hides the OK button.
        /// </summary>
        public string      m_OkString;                     // OK按钮文字
        /// <summary>
        /// Null or empty hides the Cancel button and centres the OK button horizontally.
        /// </summary>
        public string      m_CancelString;                 // 取消按钮文字
        public bool        m_ShowCloseButton = false;      // 显示窗口关闭按钮
        /// <summary>
        /// When true, a click on the background button closes the dialog and runs the cancel
        /// delegate, if one is set.
        /// </summary>
        public bool        m_IsClickAnywhereToClose = true;
        public UnityActionParameter m_OkDelegate = null;           // OK的代理
        public UnityActionParameter m_CancelDelegate = null;       // 取消的代理
        /// <summary>
        /// Passed to whichever delegate runs, and also attached to the dialog object through
        /// DataComponent when it is not null.
        /// </summary>
        public object m_CallbackArg = null;
        /// <summary>
        /// Extra content that Show re-parents into the dialog; the dialog's second background image
        /// is hidden while it is used.
        /// </summary>
        public RectTransform m_ExtenTrans = null;
        /// <summary>
        /// When false, the extra content is re-parented but the dialog keeps its template layout.
        /// </summary>
        public bool m_IsAutoExtenPos = true;

        public MessageBoxArg(string fixName, string title, string text, string okString = null, UnityActionParameter okDelegate = null, string cancelString = null, UnityActionParameter cancelDelegate = null)
        {
            m_FixName = fixName;
            m_Title = title;
            m_Text = text;
            m_OkString = okString;
            m_CancelString = cancelString;
            m_OkDelegate = okDelegate;
            m_CancelDelegate = cancelDelegate;
        }

        /// <summary>
        /// This overload leaves m_FixName null, so the dialog is registered under the clone's
        /// object name.
        /// </summary>
        public MessageBoxArg(string title, string text, string okString, UnityActionParameter okDelegate, string cancelString, UnityActionParameter cancelDelegate = null)
        {
            m_Title = title;
            m_Text = text;
            m_OkString = okString;
            m_CancelString = cancelString;
            m_OkDelegate = okDelegate;
            m_CancelDelegate = cancelDelegate;
        }
    }
    
    public class MessageBox
    {
        /// <summary>
        /// Returns the new dialog, or null when the template or any of its required buttons is
        /// missing.
        /// </summary>
        public static Transform Show(MessageBoxArg messageBoxArg)
        {
            var frame = TipsCanvas.Instance().GetMessageBoxTransform();
            if (frame == null)
            {
                return null;
            }
            // The template is deactivated first so the copy starts inactive while it is being
            // filled in; the template itself stays hidden.
            frame.gameObject.SetActive(false);
            var messageBoxTrans = GameObject.Instantiate(frame.gameObject).transform;
            if (messageBoxTrans == null)
            {
                return null;
            }
            messageBoxTrans.gameObject.SetActive(true);
            var panel = messageBoxTrans.gameObject;
            var textTitle = panel.transform.Find("title").gameObject;
            var textText = panel.transform.Find("text").gameObject;

            var buttonOkTrans = panel.transform.Find("Button_OK");
            GameObject buttonOk = null;
            if (buttonOkTrans)
            {
                buttonOk = buttonOkTrans.gameObject;
            }
            else
            {
                LogUtil.LogError("Can't find ButtonOk");
                return null;
            }

            var buttonCancelTrans = panel.transform.Find("Button_Cancel");
            GameObject buttonCancel = null;
            if (buttonCancelTrans)
            {
                buttonCancel = buttonCancelTrans.gameObject;
            }
            else
            {
                LogUtil.LogError("Can't find Button_Cancel");
                return null;
            }

            if (panel.transform.Find("Button_Bg") == null)
            {
                LogUtil.LogError("Can't find Button_Bg");
                return null;
            }
            panel.transform.Find("Button_Bg").gameObject.SetActive(true);
            if (messageBoxArg.m_IsClickAnywhereToClose)
            {
                // The background images stop taking raycasts so that clicks over them are not
                // caught by the images themselves.
                panel.transform.Find("Image_Bg").GetComponent<Image>().raycastTarget = false;
                Transform imageBg2 = panel.transform.Find("Image_Bg2");
                if (imageBg2 != null)
                {
                    imageBg2.GetComponent<Image>().raycastTarget = false;
                }
                // The listener destroys the panel before it runs the delegate, so the delegate
                // sees the dialog already scheduled for destruction.
                UiUtil.BtnAddOnClickListener(panel.transform.Find("Button_Bg").gameObject, () =>
                {
                    GameObject.Destroy(panel);
                    if (messageBoxArg.m_CancelDelegate != null)
                    {
                        messageBoxArg.m_CancelDelegate(messageBoxArg.m_CallbackArg);
                    }
                });
            }

            textTitle.GetComponent<Text>().text = messageBoxArg.m_Title;
            if (messageBoxArg.m_TextSize != 0)
            {
                textText.GetComponent<Text>().fontSize = messageBoxArg.m_TextSize;
            }
            textText.GetComponent<Text>().text = messageBoxArg.m_Text;
            if (string.IsNullOrEmpty(messageBoxArg.m_OkString))
            {
                buttonOk.SetActive(false);
            }
            else
            {
                buttonOk.SetActive(true);
                buttonOk.transform.Find("Text").GetComponent<Text>().text = messageBoxArg.m_OkString;
                UiUtil.BtnAddOnClickListener(buttonOk, () =>
                {
                    GameObject.Destroy(panel);
                    if (messageBoxArg.m_OkDelegate != null)
                    {
                        messageBoxArg.m_OkDelegate(messageBoxArg.m_CallbackArg);
                    }
                });
            }
            
            if (string.IsNullOrEmpty(messageBoxArg.m_CancelString))
            {
                // With only one button left, the OK button keeps its y and z but moves to x = 0.
                buttonOk.transform.localPosition = new Vector3(0, buttonOk.transform.localPosition.y, buttonOk.transform.localPosition.z);
                buttonCancel.SetActive(false);
            }
            else
            {
                buttonCancel.SetActive(true);
                buttonCancel.transform.Find("Text").GetComponent<Text>().text = string.IsNullOrEmpty(messageBoxArg.m_CancelString) ? "取消" : messageBoxArg.m_CancelString;
                UiUtil.BtnAddOnClickListener(buttonCancel, () =>
                {
                    GameObject.Destroy(panel);
                    if (messageBoxArg.m_CancelDelegate != null)
                    {
                        messageBoxArg.m_CancelDelegate(messageBoxArg.m_CallbackArg);
                    }
                });
            }

            var buttonClose = panel.transform.Find("Button_Close");
            // The close button destroys the dialog without running either delegate.
            if (messageBoxArg.m_ShowCloseButton)
            {
                buttonClose.gameObject.SetActive(true);
                UiUtil.BtnAddOnClickListener(buttonClose.gameObject, () =>
                {
                    GameObject.Destroy(panel);
                });
            }
            else
            {
                buttonClose.gameObject.SetActive(false);
            }

            //扩充弹出对话框大小
            var extenTrans = messageBoxArg.m_ExtenTrans;
            if (extenTrans != null)
            {
                Transform imageBg2 = panel.transform.Find("Image_Bg2");
                if (imageBg2 != null)
                {
                    imageBg2.gameObject.SetActive(false);
                }
                extenTrans.SetParent(panel.transform);

                if (messageBoxArg.m_IsAutoExtenPos)
                {
                    // Worked example: background 600x300 and extra content 400x200 give extenSize
                    // (400, 230) and a new background of (600, 530). curY starts at 265 - 80 =
                    // 185, where the title goes; the close button goes to (200, 185). The extra
                    // content is then placed at 185 - 100 - 100 = -15 and the text at -15 - 100 -
                    // 50 = -165. The buttons go at y = -265, x = -150 and +150.
                    Vector2 extenSize = extenTrans.sizeDelta + new Vector2(0, 30);
                    RectTransform imageBgTrans = panel.transform.Find("Image_Bg") as RectTransform;
                    // The width only grows, never shrinks, while the height always grows by the
                    // content height plus 30.
                    Vector2 newBgSize = new Vector2(Math.Max(imageBgTrans.sizeDelta.x, extenSize.x), imageBgTrans.sizeDelta.y + extenSize.y);
                    imageBgTrans.sizeDelta = newBgSize;
                    float curY = newBgSize.y / 2 - 80;//80 is top Y length;
                    //set close btn
                    textTitle.transform.localPosition = new Vector3(0, curY, 0);
                    buttonClose.localPosition = new Vector3(newBgSize.x / 2 - 100, curY, 0);//100 is close btn x pos

                    curY -= extenTrans.sizeDelta.y / 2;
                    curY -= 100;//offset
                    extenTrans.localPosition = new Vector3(0, curY, 0);

                    curY -= extenTrans.sizeDelta.y / 2;
                    curY -= 50;//offset

                    //set text&button
                    textText.transform.localPosition = new Vector3(0, curY, 0);
                    curY -= 100;//offset
                    buttonOkTrans.localPosition = new Vector3(-newBgSize.x / 4, curY, 0);
                    buttonCancelTrans.localPosition = new Vector3(newBgSize.x / 4, curY, 0);
                }
            }
            if (messageBoxArg.m_CallbackArg != null)
            {
                messageBoxTrans.gameObject.AddComponent<DataComponent>().SetObject(messageBoxArg.m_CallbackArg);
            }

            // A fixed name lets TipsCanvas identify the dialog by that name; without one the
            // clone's generated name is used.
            if (string.IsNullOrEmpty(messageBoxArg.m_FixName))
                TipsCanvas.Instance().PushUi(messageBoxTrans.gameObject, messageBoxTrans.gameObject.name, false);
            else
                TipsCanvas.Instance().PushUiByFixName(messageBoxTrans.gameObject, messageBoxArg.m_FixName, false);
            return messageBoxTrans;
        }

        /// <summary>
        /// Both button texts are empty, so both buttons are hidden and the close button stays off
        /// by default; the only way to close is a click on the background, which runs no delegate
        /// here.
        /// </summary>
        public static Transform ShowNormalTip(string title, string text, string name = "__MessageBoxNormalTip__")
        {
            return Show(new MessageBoxArg(name, title, text, "", null, "", null) {m_IsClickAnywhereToClose = true});
        }

        /// <summary>
        /// bgSizeHeight greater than zero replaces only the height of the "Image" background, and
        /// zero or a negative value keeps the template height. isImmediatelyShow is forwarded
        /// unchanged to PushString.
        /// </summary>
        public static Transform ShowUpTipString(string tipStr, bool isImmediatelyShow = true, int bgSizeHeight = 0)
        {
            var uiTrans = TipsCanvas.Instance().GetMessageTextTransfrom();
            if (uiTrans == null)
            {
                return null;
            }
            uiTrans.gameObject.SetActive(false);
            Transform gameObjectTrans = GameObject.Instantiate(uiTrans.gameObject).transform;
            if (gameObjectTrans != null)
            {
                gameObjectTrans.gameObject.SetActive(true);
                gameObjectTrans.gameObject.SetActive(true);
                Transform imageTrans = gameObjectTrans.Find("Image");
                if (imageTrans == null)
                {
                    return null;
                }

                if (bgSizeHeight > 0)
                {
                    var bgSizeTrans = imageTrans.GetComponent<RectTransform>();
                    bgSizeTrans.sizeDelta = new Vector2(bgSizeTrans.sizeDelta.x, bgSizeHeight);
                }
                imageTrans.FindChild("Text").GetComponent<Text>().text = tipStr;
                TipsCanvas.Instance().PushString(gameObjectTrans.gameObject, gameObjectTrans.gameObject.name, isImmediatelyShow);
            }
            return gameObjectTrans;
        }

        /// <summary>
        /// Shows a tip only when some condition of the achievement has exactly this value;
        /// otherwise it returns null and the clone is destroyed.
        /// </summary>
        public static Transform ShowAchievementTip(AchievementData data, uint value)
        {
            var uiTrans = TipsCanvas.Instance().GetAchievementTextTransfrom();
            if (uiTrans == null)
            {
                return null;
            }
            uiTrans.gameObject.SetActive(false);
            Transform gameObjectTrans = GameObject.Instantiate(uiTrans.gameObject).transform;
            if (gameObjectTrans != null)
            {
                // The first condition whose m_Value equals value wins, and later matches are
                // ignored.
                for (var i = 0; i < data.m_AchievementConditionList.Count; i++)
                {
                    if (data.m_AchievementConditionList[i].m_Value == value)
                    {
                        gameObjectTrans.gameObject.SetActive(true);
                        gameObjectTrans.gameObject.SetActive(true);
                        for (var j = 0; j < data.m_AchievementConditionList[i].m_AchievementRewardList.Count; j++)
                        {
                            // Only the first reward with this item id sets the Point text; if no
                            // reward has it, the template's text stays.
                            if (data.m_AchievementConditionList[i].m_AchievementRewardList[j].m_ItemId == 5)
                            {
                                gameObjectTrans.FindChild("Point").GetComponent<Text>().text = data.m_AchievementConditionList[i].m_AchievementRewardList[j].m_ItemCount.ToString();
                                break;
                            }
                        }
                        if (data.m_Type == EAchievementType.WatchTotalTime)
                        {
                            // Integer division on uint: a value of 150 is formatted as 2.
                            gameObjectTrans.FindChild("Txt2").GetComponent<Text>().text = string.Format(data.m_Desc, value / 60);
                        }
                        else
                        {
                            gameObjectTrans.FindChild("Txt2").GetComponent<Text>().text = string.Format(data.m_Desc, value);
                        }
                        gameObjectTrans.FindChild("Txt1").GetComponent<Text>().text = data.m_AchievementConditionList[i].m_Name;
                        TipsCanvas.Instance().PushString(gameObjectTrans.gameObject, gameObjectTrans.gameObject.name, true);
                        return gameObjectTrans;
                    }
                }
                GameObject.Destroy(gameObjectTrans.gameObject);
            }
            return null;
        }

        public static void ShowUpQuestAward(string contentStr)
        {
            var uiTrans = TipsCanvas.Instance().GetQuestAwardTransfrom();
            if (uiTrans == null)
            {
                return;
            }
            uiTrans.gameObject.SetActive(false);
            Transform gameObjectTrans = GameObject.Instantiate(uiTrans.gameObject).transform;
            if (gameObjectTrans != null)
            {
                gameObjectTrans.gameObject.SetActive(true);
                gameObjectTrans.Find("Center/Money").GetComponent<Text>().text = contentStr;
                // Quest award pop-ups are always pushed under the same fixed name, with the flag
                // set to true.
                TipsCanvas.Instance().PushUiByFixName(gameObjectTrans.gameObject, "QuestAward", true);
            }
        }
    }
}
