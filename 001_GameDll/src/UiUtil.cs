/*
 * Static helpers for Unity UI screens. They wire button and toggle clicks with gray-state gating,
 * click sounds and event tracing; show, fade, hide and delete objects; fill texts, icons, card
 * backs and currency counters from player and data managers; and route quests to the screen that
 * serves them. Every button helper follows the same path: find the Button, clear its runtime
 * listeners, then install one closure that reads a "gray" flag from a DataComponent at click time.
 * SetImageGrayStyle writes that flag. The floating tip and the package preview each reuse one
 * shared node found under a named canvas, and the floating-tip lookups are cached in static fields
 * after the first successful search.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using DG.Tweening;
using GamePlugin;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameDll
{
    public class UiUtil
    {
        /// <summary>
        /// Created lazily by InitCmdsMap. DumpCmdsMap reads its Keys without a null check, so
        /// InitCmdsMap must run first.
        /// </summary>
        static Hashtable s_CmdsMap;
        static public bool m_OpenCheat = false;

        /// <summary>
        /// The null guard makes repeated calls no-ops. Without it, the second Hashtable.Add of the
        /// same key would throw.
        /// </summary>
        public static void InitCmdsMap()
        {
            if (s_CmdsMap == null)
            {
                s_CmdsMap = new Hashtable();
                s_CmdsMap.Add("XXX", "1");
            }
        }

        /// <summary>
        /// Writes every key/value pair between two marker lines. The foreach casts each key to
        /// string, so the table may only hold string keys.
        /// </summary>
        public static void DumpCmdsMap()
        {
            Debug.LogError("========Start==============");
            foreach (string key in s_CmdsMap.Keys)
            {
                Debug.LogError(key + "      " + s_CmdsMap[key]);
            }
            Debug.LogError("========End==============");
        }


        /// <summary>
        /// Traces a short ancestor path of the clicked object. With len 4, GetFullPath yields the
        /// object's name plus up to five ancestors, for example "Btn|Panel|FriendMain|Root". Any
        /// path containing "|FriendMain" after the first segment is dropped and never reported.
        /// </summary>
        public static void TraceCmdEvent(Transform trans)
        {
            string sGoName = UiUtil.GetFullPath(trans, 4);
            if (sGoName.Contains("|FriendMain"))
            {
                return;
            }
            TraceCmdEvent(sGoName);
        }

        /// <summary>
        /// Reports the value under the fixed event category "CMD" through TpSdk.TDM. The button,
        /// toggle and Transform helpers in this class all funnel their tracing through here.
        /// </summary>
        public static void TraceCmdEvent(string val)
        {
            TpSdk.TDM.ReportEvent("CMD", val);
        }

        /// <summary>
        /// Walks upward from trans and appends each parent name after a "|", so the order is child
        /// first and root last. The counter is tested after each append, so up to len+1 ancestors
        /// are added. For example, len 0 still appends the direct parent.
        /// </summary>
        public static string GetFullPath(Transform trans, int len = 100)
        {
            string sGoName = trans.name;
            Transform parent = trans;
            int temp = len;
            while (parent.parent != null)
            {
                sGoName += "|" + parent.parent.name;
                parent = parent.parent;
                if (temp-- <= 0)
                {
                    break;
                }
            }
            return sGoName;
        }

        /// <summary>
        /// btnName is resolved with FindChild relative to transform, so it may be a slash-separated
        /// path. A null transform or a missing child is logged and nothing is registered.
        /// </summary>
        public static void BtnAddOnClickListener(Transform transform, string btnName, OnClickHandler handler, bool withSound = true, bool needTrace = true)
        {
            GameObject btnObj = null;

            if (transform == null)
            {
                LogUtil.LogError("BtnAddOnClickListener transform=null btnName=" + btnName);
                return;
            }
            Transform btnTransform = transform.FindChild(btnName);
            if (btnTransform)
            {
                btnObj = btnTransform.gameObject;
            }

            if (btnObj == null)
            {
                LogUtil.LogError("BtnAddOnClickListener btnObj=null btnName=" + btnName);
                return;
            }
            // The GameObject overload does the actual wiring. This overload only resolves the
            // child and reports lookup failures.
            BtnAddOnClickListener(btnObj, handler, withSound, needTrace);
        }


        /// <summary>
        /// A null btnObj returns silently. An object without a Button logs an error.
        /// </summary>
        public static void BtnAddOnClickListener(GameObject btnObj, OnClickHandler handler, bool withSound = true, bool needTrace = true)
        {
            if (btnObj != null)
            {
                Button btn = btnObj.GetComponent<Button>();
                if (btn == null)
                {
                    LogUtil.LogError("BtnAddOnClickListener can not find GetComponent<Button>");
                    return;
                }
                // Removes listeners added from code, so each call replaces the previous handler
                // instead of stacking. Passing a null handler therefore just clears the button.
                btn.onClick.RemoveAllListeners();
                if (handler != null)
                {
                    // The handler is wrapped once here, and the closure below invokes it through
                    // btnActions.
                    UnityEngine.Events.UnityAction btnActions = new UnityEngine.Events.UnityAction(handler);
                    btn.onClick.AddListener(() =>
                    {
                        // The gray flag is read on every click, not at registration. A later
                        // SetImageGrayStyle(..., bindWithBtn: true) takes effect without
                        // registering the listener again.
                        DataComponent dc = btn.transform.GetComponent<DataComponent>();
                        bool bGray = false;
                        if (dc != null)
                        {
                            object st = dc.GetObject("gray");
                            if (st != null)
                            {
                                // The stored object goes through Convert.ToBoolean, so a bool or
                                // any value convertible to bool works.
                                bGray = System.Convert.ToBoolean(st);
                            }
                        }
                        // A gray button skips both the trace and the handler but still reaches the
                        // sound step below.
                        if (!bGray)
                        {
                            if (needTrace)
                            {
                                TraceCmdEvent(btnObj.transform);
                            }
                            btnActions();
                        }
                        if (withSound)
                        {
                            // The sound choice mirrors the gate: "NoClick" when gray, "ClickBox"
                            // when the handler ran.
                            string sSoundName = bGray ? "NoClick" : "ClickBox";
                            SoundPlayMgr.GetInstance().PlayEffect(sSoundName);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// With no parent, the button is searched scene-wide by name through GameObject.Find, which
        /// only finds active objects.
        /// </summary>
        public static void BtnAddOnClickListenerParameter(string btnName, OnClickHandlerParameter handler, bool withSound = true, bool needTrace = true)
        {
            BtnAddOnClickListenerParameter(null, btnName, handler, withSound, needTrace);
        }

        /// <summary>
        /// Unlike the non-parameter overload, a button that is not found is not logged. The
        /// GameObject overload then simply does nothing for a null object.
        /// </summary>
        public static void BtnAddOnClickListenerParameter(Transform transform, string btnName, OnClickHandlerParameter handler, bool withSound = true, bool needTrace = true)
        {
            GameObject btnObj = null;
            if (transform == null)
            {
                btnObj = GameObject.Find(btnName);
            }
            else
            {
                Transform btnTransform = transform.Find(btnName);
                if (btnTransform != null)
                {
                    btnObj = btnTransform.gameObject;
                }
            }

            BtnAddOnClickListenerParameter(btnObj, handler, withSound, needTrace);
        }

        /// <summary>
        /// Same gating, tracing and sound rules as the parameterless version. The handler receives
        /// the button's own GameObject, so one handler can serve several buttons.
        /// </summary>
        public static void BtnAddOnClickListenerParameter(GameObject btnObj, OnClickHandlerParameter handler, bool withSound = true, bool needTrace = true)
        {
            if (btnObj)
            {
                Button btn = btnObj.GetComponent<Button>();
                if (btn == null)
                {
                    LogUtil.LogError("BtnAddOnClickListener can not find GetComponent<Button>");
                    return;
                }
                // Clears earlier runtime listeners so repeated registration replaces the handler
                // instead of adding another.
                btn.onClick.RemoveAllListeners();
                if (handler != null)
                {
                    btn.onClick.AddListener(() =>
                    {
                        DataComponent dc = btn.transform.GetComponent<DataComponent>();
                        bool bGray = false;
                        if (dc != null)
                        {
                            object st = dc.GetObject("gray");
                            if (st != null)
                            {
                                bGray = System.Convert.ToBoolean(st);
                            }
                        }
                        if (!bGray)
                        {
                            if (needTrace)
                            {
                                TraceCmdEvent(btnObj.transform);
                            }
                            handler(btnObj);
                        }
                        if (withSound)
                        {
                            string sSoundName = bGray ? "NoClick" : "ClickBox";
                            SoundPlayMgr.GetInstance().PlayEffect(sSoundName);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The object is deactivated first so it disappears immediately, then it is passed to
        /// Util.SafeDestroyObject. The gameObject check uses Unity's overloaded bool, which is also
        /// false for destroyed objects.
        /// </summary>
        public static void SafeDeleteObject(Transform trans)
        {
            if (trans != null)
            {
                if (trans.gameObject)
                {
                    trans.gameObject.SetActive(false);
                    Util.SafeDestroyObject(trans.gameObject);
                }
            }
        }

        /// <summary>
        /// Same hide-then-destroy order as the Transform overload. A null or destroyed object is
        /// ignored.
        /// </summary>
        public static void SafeDeleteObject(GameObject gameObject)
        {
            if (gameObject != null)
            {
                gameObject.SetActive(false);
                Util.SafeDestroyObject(gameObject);
            }
        }


        /// <summary>
        /// Sets the active state of trans's own GameObject only; a null Transform is ignored.
        /// </summary>
        public static void SafeActiveObject(Transform trans, bool isActive = true)
        {
            if (trans != null)
            {
                if (trans.gameObject)
                {
                    trans.gameObject.SetActive(isActive);
                }
            }
        }


        /// <summary>
        /// Recolors the Text on this exact Transform; children are not searched, and a missing Text
        /// is ignored.
        /// </summary>
        public static void SetTextColor(Transform transform, UnityEngine.Color color)
        {
            if (transform == null)
            {
                return;
            }

            Text text = transform.GetComponent<Text>();
            if (text != null)
            {
                text.color = color;
            }
        }

        /// <summary>
        /// A null childName targets transform itself. Otherwise Find resolves the child path. A
        /// missing child or a missing Text component makes the call a silent no-op.
        /// </summary>
        public static void SetText(Transform transform, string childName, string text)
        {
            if (transform == null)
            {
                return;
            }

            Transform trans = transform;
            if (childName != null)
            {
                trans = transform.Find(childName);
                if (trans == null)
                {
                    return;
                }
            }

            Text comText = trans.GetComponent<Text>();
            if (comText == null)
            {
                return;
            }
            comText.text = text;
        }

        /// <summary>
        /// Recurses through every descendant and sets each one's own active flag. This differs from
        /// toggling only the root, which would leave the children's own flags unchanged.
        /// </summary>
        public static void SetChildrenActive(GameObject obj, bool active)
        {
            if (obj != null)
            {
                obj.SetActive(active);
                for (int i = 0; i < obj.transform.childCount; i++)
                {
                    var go = obj.transform.GetChild(i).gameObject;
                    go.SetActive(active);
                    SetChildrenActive(go, active);
                }
            }
        }

        /// <summary>
        /// Adds a CanvasGroup if the object has none, and it stays on the object afterwards. Alpha
        /// is forced to 1 before the DOTween fade to 0, so the fade always starts fully visible.
        /// The object itself stays active.
        /// </summary>
        public static void SetChildrenFadeOut(GameObject obj, float time = 0.6f)
        {
            if (obj != null)
            {
                CanvasGroup cg = obj.GetComponent<CanvasGroup>();
                if (cg == null)
                {
                    cg = obj.AddComponent<CanvasGroup>();
                }
                cg.alpha = 1f;
                cg.DOFade(0, time);
            }
        }

        /// <summary>
        /// Mirror of the fade-out: alpha is forced to 0, then tweened to 1 over time seconds, with
        /// a CanvasGroup added on demand.
        /// </summary>
        public static void SetChildrenFadeIn(GameObject obj, float time = 0.4f)
        {
            if (obj != null)
            {
                CanvasGroup cg = obj.GetComponent<CanvasGroup>();
                if (cg == null)
                {
                    cg = obj.AddComponent<CanvasGroup>();
                }
                cg.alpha = 0f;
                cg.DOFade(1, time);
            }
        }
        //用于修改UGUI UI背景图片时
        public static void SetImageUV(object obj, Rect rect)
        {

            // Dispatches on the runtime type of obj: Material, MeshRenderer or RawImage. Any other
            // type is ignored. For materials, rect.position becomes the texture offset and
            // rect.size the scale, so (0.5, 0, 0.5, 1) shows the right half of the texture.
            Material material = obj as Material;
            if (material != null)
            {
                material.mainTextureOffset = rect.position;
                material.mainTextureScale = rect.size;
                return;
            }

            MeshRenderer meshRenderer = obj as MeshRenderer;
            if (meshRenderer != null)
            {
                //let he do instance automatic
                Material tempMaterial = meshRenderer.material;
                // Reading .material above gives the renderer its own material instance and assigns
                // it, so sharedMaterial now returns that instance. The offset change then touches
                // only this renderer.
                material = meshRenderer.sharedMaterial;
                material.mainTextureOffset = rect.position;
                material.mainTextureScale = rect.size;
                return;
            }
            RawImage img = obj as RawImage;
            if (img != null)
            {
                // RawImage takes the whole rect directly as its uvRect.
                img.uvRect = rect;
                return;
            }
        }

        /// <summary>
        /// Returns the existing CompLabel if present. Otherwise it adds one only when
        /// createIfNotExists is true, and returns null when it is false.
        /// </summary>
        public static CompLabel GetCompLabel(Transform node, bool createIfNotExists)
        {
            CompLabel compLabel = node.GetComponent<CompLabel>();
            if (compLabel != null)
            {
                return compLabel;
            }
            if (createIfNotExists)
            {
                compLabel = node.gameObject.AddComponent<CompLabel>();
            }
            return compLabel;
        }

        /// <summary>
        /// Clears every child of gridLayoutNode, then adds one image per set bit among bits 0 to 4.
        /// Bit i maps to sprite icon_(i+1). For example, color 5 (binary 101) yields icon_1 and
        /// icon_3. Higher bits are ignored.
        /// </summary>
        public static void SetColorIcon(Transform gridLayoutNode, ushort color)
        {
            Util.SafeDestroyObjectChildren(gridLayoutNode);

            for (int i = 0; i < 5; i++)
            {
                ushort cid = (ushort)(1 << i);
                if ((color & cid) > 0)
                {
                    Sprite sp = HeadImageMgr.Instance().GetSprite("Icon_Colors/icon_" + (i + 1));
                    if (sp == null)
                    {
                        LogUtil.LogError("SetColorIcon == null name=Icon_Colors/icon_" + (i + 1));
                        // A missing sprite is logged and skipped, so the remaining colors are
                        // still shown.
                        continue;
                    }
                    GameObject obj = CompLabel.CreateUiImage();
                    obj.GetComponent<Image>().sprite = sp;
                    obj.transform.SetParent(gridLayoutNode, false);
                }
            }
        }


        /// <summary>
        /// Picks the display path by m_ItemId: 37000, 33000, 32000 and 36000 have their own
        /// branches, and any other id loads "Item_&lt;id&gt;". The node is always activated first.
        /// numNode, when given, gets the count as "x5" or "5" depending on isX, and is then shown
        /// or hidden by showNum.
        /// </summary>
        public static void SetItemIcon(Transform imageNode, MultiItemData itemData, Transform numNode = null, bool isX = true, bool showNum = true)
        {
            imageNode.gameObject.SetActive(true);
            if (itemData.m_ItemId == 37000)
            {
                // The head-with-frame object is built from the low 16 bits of m_SubId and
                // recentered. The node's own RawImage is then made fully transparent (alpha 0) so
                // only the head object shows.
                GameObject hdobj = HeadImageMgr.Instance().SetHeadWithFrame(imageNode.gameObject, Util.GetUint16Low(itemData.m_SubId));
                hdobj.transform.localPosition = Vector3.zero;
                imageNode.GetComponent<RawImage>().color = new Color(255, 255, 255, 0f);
            }
            else if (itemData.m_ItemId == 33000)
            {
                // Loads the texture named by m_SubId from "ui/cardpiecesicon" with an empty
                // completion callback. No size adjustment runs on this branch.
                TextureMgs.GetInstance().LoadTexture("ui/cardpiecesicon", itemData.m_SubId.ToString(), imageNode.GetComponent("RawImage"), null, () =>
                {
                });
            }
            else if (itemData.m_ItemId == 32000)
            {
                // Treats m_SubId as a card id. The created card object is parented under imageNode
                // while keeping its local layout, because worldPositionStays is false.
                GameObject card = UICard.Create(CardDataMgr.GetInstance().GetCardData(itemData.m_SubId)).GetObject();
                if (card != null)
                {
                    card.transform.SetParent(imageNode, false);
                }
            }
            else if (itemData.m_ItemId == 36000)
            {
                HeadImageMgr.Instance().SetImage(imageNode.GetComponent<RawImage>(), "CardBack_" + itemData.m_SubId);
                // Resizes the node width to the texture's aspect right after the image is
                // assigned. The same happens in the default branch below.
                SetImageSizeCallBack(imageNode);
            }
            else
            {
                HeadImageMgr.Instance().SetImage(imageNode.GetComponent<RawImage>(), "Item_" + itemData.m_ItemId);
                SetImageSizeCallBack(imageNode);
            }
            if (numNode != null)
            {
                if (isX)
                {
                    numNode.GetComponent<Text>().text = "x" + itemData.m_ItemCount;
                }
                else
                {
                    numNode.GetComponent<Text>().text = "" + itemData.m_ItemCount;
                }
                numNode.gameObject.SetActive(showNum);
            }
        }
        /// <summary>
        /// Keeps the node height and sets width = height × (uvWidth × texWidth) / (uvHeight ×
        /// texHeight). For example, a height of 100, a full uvRect and a 200×100 texture give a
        /// width of 200. Returns unchanged when there is no RawImage.
        /// </summary>
        public static void SetImageSizeCallBack(Transform imageNode)
        {
            RawImage image = imageNode.GetComponent<RawImage>();

            if (image == null)
                return;

            Vector2 sizeDelta = imageNode.GetComponent<RectTransform>().sizeDelta;

            sizeDelta = new Vector2(sizeDelta.y * (((image.uvRect.size.x * image.texture.width) / (image.uvRect.size.y * image.texture.height))), sizeDelta.y);

            imageNode.GetComponent<RectTransform>().sizeDelta = sizeDelta;

        }

        /// <summary>
        /// The card id is first mapped to an icon id through SkillIconDataMgr. The texture
        /// "skill&lt;iconId&gt;" is then loaded from "ui/skillicon" into the node's RawImage.
        /// </summary>
        public static void SetHeroIcon(Transform rawImageNode, ushort cardId)
        {
            ushort iconId = SkillIconDataMgr.GetInstance().GetIconId(cardId);
            TextureMgs.GetInstance().LoadTexture("ui/skillicon", "skill" + iconId, rawImageNode.GetComponent<RawImage>(), null, null);
        }

        /// <summary>
        /// Loads "help_&lt;picId&gt;" from "ui/help" into the node's RawImage.
        /// </summary>
        public static void SetHelpPic(Transform rawImageNode, int picId)
        {
            TextureMgs.GetInstance().LoadTexture("ui/help", "help_" + picId, rawImageNode.GetComponent<RawImage>(), null, null);
        }

        /// <summary>
        /// Expects a child named "Add" under lingshi. If it is missing, BtnAddOnClickListener logs
        /// an error and nothing is wired.
        /// </summary>
        public static void RegBuyLingshiBtn(Transform lingshi)
        {
            BtnAddOnClickListener(lingshi, "Add", () =>
            {
                GotoGetLingshi();
            });
        }

        public static void GotoGetLingshi()
        {
            // The branch depends on whether the player has collected every lingshi gift. If so,
            // the player goes to the deck break UI. If not, a message is sent toward Lua instead.
            if (Player.GetLocalPlayer().HasGetedAllLingshiGift())
            {
                DeckUI ui = DeckUI.GetInstance();
                if (ui != null)
                {
                    // An already open DeckUI is reused and switched to the break view directly.
                    ui.OnClick_GotoBreakUI();
                }
                else
                {
                    // Opens a fresh Deck screen without library info. It then fetches the instance
                    // by tag and sets m_InitCallBack so that the break view opens from the deck's
                    // init callback rather than right here.
                    DeckUI.CreateArg arg = new DeckUI.CreateArg(ESceneType.None);
                    arg.m_ShowLibraryInfo = false;
                    UiOpenOptionAndStyle option = UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(arg, ELayerTag.UnTaged);
                    UiMgr.GetInstance().OpenUi(EUiTag.Deck, option);
                    ui = UiMgr.GetInstance().GetUiByTag(EUiTag.Deck) as DeckUI;
                    ui.m_InitCallBack = () =>
                    {
                        ui.OnClick_GotoBreakUI();
                    };
                    ui.m_StayInWhenSubUiBack = false;
                }
            }
            else
            {
                // Builds the JSON {"fun":"ActivityGetCommonInfo","arg":"29"}. SendMessage delivers
                // it to the OnCallLuaFunWithArg method on the main camera's GameObject, so a
                // component there must implement that method.
                JsonData senddata = new JsonData();
                senddata["fun"] = "ActivityGetCommonInfo";
                senddata["arg"] = "29";
                MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg", JsonMapper.ToJson(senddata));
            }
        }


        /// <summary>
        /// Each currency type maps to a child path under parentNode and a value from the local
        /// player. NowTicket is the bag count of item 101. An unlisted type, or a missing node,
        /// returns before any button is wired.
        /// </summary>
        public static void UpdateMoneyNum(Transform parentNode, EMoneyType moneyType)
        {
            Transform moneyNumNode = null;
            uint num = 0;
            if (moneyType == EMoneyType.Money)
            {
                moneyNumNode = parentNode.FindChild("MoneyNum/Text_Num");
                num = Player.GetLocalPlayer().m_Money;
            }
            else if (moneyType == EMoneyType.Lingshi)
            {
                moneyNumNode = parentNode.FindChild("LingshiNum/Text_Num");
                num = Player.GetLocalPlayer().m_Lingshi;
            }
            else if (moneyType == EMoneyType.YuanBao)
            {
                moneyNumNode = parentNode.FindChild("YuanbaoNum/Text_Num");
                num = Player.GetLocalPlayer().m_Yuanbao;
            }
            else if (moneyType == EMoneyType.AchievementPoint)
            {
                moneyNumNode = parentNode.FindChild("Achievement/Text_Num");
                num = Player.GetLocalPlayer().m_AchievementPoint;
            }
            else if (moneyType == EMoneyType.Longzhu)
            {
                moneyNumNode = parentNode.FindChild("LongzhuNum/Text_Num");
                num = Player.GetLocalPlayer().m_Longzhu;
            }
            else if (moneyType == EMoneyType.NowTicket)
            {
                moneyNumNode = parentNode.FindChild("TicketNum/Text_Num");
                num = (uint)Player.GetLocalPlayer().m_Bag.GetItemCount(101);
            }
            if (moneyNumNode == null)
            {
                return;
            }
            Text text = moneyNumNode.GetComponent<Text>();
            // The value is written as its plain decimal string, with no separators.
            text.text = "" + num;

            // Only Money, YuanBao and Lingshi get an add button. BtnAddOnClickListener clears
            // existing listeners first, so calling this on every refresh does not pile up
            // handlers.
            if (moneyType == EMoneyType.Money)
            {
                Transform moneyAddNode = parentNode.FindChild("MoneyNum/Button_Add");
                if (moneyAddNode != null)
                {
                    BtnAddOnClickListener(moneyAddNode.gameObject, () =>
                    {
                        UiMgr.GetInstance().OpenUi(EUiTag.BuyMoney, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(null, ELayerTag.UnTaged));
                    });
                }
            }
            else if (moneyType == EMoneyType.YuanBao)
            {
                Transform moneyAddNode = parentNode.FindChild("YuanbaoNum/Button_Add");
                if (moneyAddNode != null)
                {
                    BtnAddOnClickListener(moneyAddNode.gameObject, () =>
                    {
                        BuyTipUI.OnClick_BuyYuanbao(null);
                    });
                }
            }
            else if (moneyType == EMoneyType.Lingshi)
            {
                Transform moneyAddNode = parentNode.FindChild("LingshiNum/Button_Add");
                if (moneyAddNode != null)
                {
                    BtnAddOnClickListener(moneyAddNode.gameObject, () =>
                    {
                        GotoGetLingshi();
                    });
                }
            }
        }

        /// <summary>
        /// Refreshes all six currency types in turn. A parent that lacks some counters simply skips
        /// them, so one parent can hold any subset.
        /// </summary>
        public static void UpdateMoneyNumAll(Transform parentNode)
        {
            UpdateMoneyNum(parentNode, EMoneyType.Money);
            UpdateMoneyNum(parentNode, EMoneyType.Lingshi);
            UpdateMoneyNum(parentNode, EMoneyType.YuanBao);
            UpdateMoneyNum(parentNode, EMoneyType.AchievementPoint);
            UpdateMoneyNum(parentNode, EMoneyType.NowTicket);
            UpdateMoneyNum(parentNode, EMoneyType.Longzhu);
        }


        /// <summary>
        /// Clones the Text's whole GameObject as a child named "Underline", stretched over the
        /// parent with anchors 0..1 and zero offsets. The clone's text is then filled with
        /// underscores up to the parent's preferred width. For example, a width of 120 and an
        /// underscore width of 10 give max = 12, so twelve underscores. Each call adds another
        /// child.
        /// </summary>
        public static void SetTextLine(Text texts)
        {
            Text underline = UnityEngine.Object.Instantiate(texts);
            underline.name = "Underline";
            underline.transform.SetParent(texts.transform);
            RectTransform rt = (RectTransform)underline.rectTransform;
            rt.anchoredPosition3D = Vector3.zero;
            var offset = rt.offsetMax;
            offset.x = 0;
            offset.y = 0;
            rt.offsetMax = offset;
            offset = rt.offsetMin;
            offset.x = 0;
            offset.y = 0;
            rt.offsetMin = offset;
            var anchor = rt.anchorMax;
            anchor.x = 1.0f;
            anchor.y = 1.0f;
            rt.anchorMax = anchor;
            anchor.x = 0f;
            anchor.y = 0f;
            rt.anchorMin = anchor;
            underline.text = "_";
            float width = underline.preferredWidth;
            // When the text is narrower than half an underscore, max rounds to 0 and the loop
            // leaves the single underscore.
            int max = (int)Mathf.Round(texts.preferredWidth / width);
            for (int i = 1; i < max; i++)
            {
                underline.text += "_";
            }
        }

        /// <summary>
        /// Returns true only when a raycast at the current mouse position on this canvas hits
        /// scrollTransform itself; a hit on one of its children does not count. An inactive target,
        /// or one that is not a RectTransform, returns false before any raycast.
        /// </summary>
        public static bool PointIsInRectTransform(GameObject canvas, Transform scrollTransform)
        {
            if (scrollTransform == null)
            {
                return false;
            }

            if (!scrollTransform.gameObject.activeInHierarchy)
            {
                return false;
            }
            RectTransform trans = scrollTransform as RectTransform;
            if (trans == null)
            {
                return false;
            }
            // Requires a scene object named "EventSystem" and a GraphicRaycaster on canvas.
            EventSystem eventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
            GraphicRaycaster gr = canvas.GetComponent<GraphicRaycaster>();
            PointerEventData pointerEventData = new PointerEventData(eventSystem);
            pointerEventData.pressPosition = Input.mousePosition;
            pointerEventData.position = Input.mousePosition;
            List<RaycastResult> results = new List<RaycastResult>();
            gr.Raycast(pointerEventData, results);
            foreach (RaycastResult result in results)
            {
                if (result.gameObject.transform == scrollTransform)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Collects the distinct cards (item id 32000) with a positive count across every stage of
        /// the unfinished dungeon selected in the UnFinishDup UI. It returns an empty list when
        /// that UI is not open.
        /// </summary>
        public static List<CardData> GetDupAwardCard()
        {
            List<CardData> listCards = new List<CardData>();
            UnFinishPveUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.UnFinishDup) as UnFinishPveUI;
            if (ui == null)
            {
                return listCards;
            }
            // A negative selection index falls back to the first unfinished scene.
            int idx = ui.m_unFinishIndex >= 0 ? ui.m_unFinishIndex : 0;
            ushort sceneId = DupDataMgr.GetInstance().m_UnFinishSceneVec[idx];
            DupData dupData = DupDataMgr.GetInstance().GetDupData(sceneId);

            for (int i = 0; i < dupData.m_DupList.Count; i++)
            {
                for (int j = 0; j < dupData.m_DupList[i].m_DropItem.Count; j++)
                {
                    if (dupData.m_DupList[i].m_DropItem[j].m_ItemId == 32000 &&
                        dupData.m_DupList[i].m_DropItem[j].m_ItemCount > 0)
                    {
                        // Duplicates are found by a linear search on card id, so the list keeps
                        // first-seen order, at the cost of quadratic work on long drop lists.
                        bool hasCard = false;
                        for (int k = 0; k < listCards.Count; k++)
                        {
                            if (listCards[k].GetId() == dupData.m_DupList[i].m_DropItem[j].m_SubId)
                            {
                                hasCard = true;
                                break;
                            }
                        }
                        if (!hasCard)
                        {
                            listCards.Add(CardDataMgr.GetInstance().GetCardData(dupData.m_DupList[i].m_DropItem[j].m_SubId));
                        }
                    }
                }
            }

            return listCards;
        }

        /// <summary>
        /// Sums the drop counts of one card across all stages of the selected unfinished dungeon.
        /// For example, two stages dropping it with counts 1 and 2 return 3. Returns 0 when the
        /// UnFinishDup UI is not open.
        /// </summary>
        public static uint GetAwardCardCount(ushort cardId)
        {
            uint count = 0;
            UnFinishPveUI ui = UiMgr.GetInstance().GetUiByTag(EUiTag.UnFinishDup) as UnFinishPveUI;
            if (ui == null)
            {
                return count;
            }

            int idx = ui.m_unFinishIndex >= 0 ? ui.m_unFinishIndex : 0;
            ushort sceneId = DupDataMgr.GetInstance().m_UnFinishSceneVec[idx];
            DupData dupData = DupDataMgr.GetInstance().GetDupData(sceneId);
            for (int i = 0; i < dupData.m_DupList.Count; i++)
            {
                for (int j = 0; j < dupData.m_DupList[i].m_DropItem.Count; j++)
                {
                    if (dupData.m_DupList[i].m_DropItem[j].m_ItemId == 32000 &&
                        cardId == dupData.m_DupList[i].m_DropItem[j].m_SubId)
                    {
                        // Non-positive counts are skipped rather than subtracted.
                        if (dupData.m_DupList[i].m_DropItem[j].m_ItemCount > 0)
                        {
                            count += dupData.m_DupList[i].m_DropItem[j].m_ItemCount;
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Social features count as forbidden exactly while the Welcome UI is open, which
        /// GetUiByTag shows by returning a WelcomeDupUI.
        /// </summary>
        public static bool IsForbidenSocialForNewbie()
        {
            if ((UiMgr.GetInstance().GetUiByTag(EUiTag.Welcome) as WelcomeDupUI) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the chat UI and has the friends scene refresh its button. The friends scene
        /// instance must exist.
        /// </summary>
        public static void UpdateSocialBtn()
        {
            ChatBox.ActiveChatUi(true);
            FriendsScene.GetInstance().UpdateFriendBtn();
        }

        //灰度
        public static void SetImageGrayStyle(GameObject tran, bool isShowGray = true, bool bindWithBtn = false)
        {
            // A null target is logged and ignored. Without a null check here, the GetComponent
            // calls below would throw.
            if(tran == null)
            {
                LogUtil.LogError("Method: SetImageGrayStyle Paremeter:1  Object NullReferenceException");
                return;
            }
            Image image = tran.GetComponent<Image>();
            if (image)
            {
                if (isShowGray)
                {
                    // DOColor with a duration of 0 sets the tint at once. Gray maps to the black
                    // color and normal to the (255,255,255) color built here.
                    image.DOColor(new UnityEngine.Color(0, 0, 0), 0f);
                }
                else
                {
                    image.DOColor(new UnityEngine.Color(255, 255, 255), 0f);
                }
            }
            // The flag is stored only when asked and only on objects with a Button. It goes into
            // the "gray" key that the click closures read, so a gray button then plays "NoClick"
            // and skips its handler. Without bindWithBtn, the button stays clickable even when
            // tinted.
            if (bindWithBtn && tran.GetComponent<Button>() != null)
            {
                DataComponent dc = tran.GetComponent<DataComponent>();
                if (dc == null)
                {
                    dc = tran.AddComponent<DataComponent>();
                }
                dc.AddObject("gray", isShowGray);
            }
        }

        /// <summary>
        /// Only deactivates the panel; no animation is played here.
        /// </summary>
        public static void TogglePanelAfterCloseAnim(Transform trans)
        {
            trans.gameObject.SetActive(false);
        }

        public static void TogglePanelChangeAnimator(Transform oldp, Transform newp)
        {
            // The old panel ends up hidden only when it has an Animation component. Without one,
            // the SetActive(true) leaves it active.
            if (oldp != null)
            {
                oldp.gameObject.SetActive(true);
                if(oldp.GetComponent<Animation>() != null)
                {
                    oldp.gameObject.SetActive(false);
                }
            }

            if (newp != null)
            {
                // The new panel is activated and plays the "PanelOpenRight" clip if it has an
                // Animation component.
                newp.gameObject.SetActive(true);
                Animation ani = newp.GetComponent<Animation>();
                if (ani != null)
                {
                    ani.Play("PanelOpenRight");
                }
            }
        }

        /// <summary>
        /// Shows the "On" child and hides "Off", or the reverse. A missing child is skipped.
        /// </summary>
        public static void SetToggleTextStype(Transform trans, bool isOn)
        {
            Transform on = trans.FindChild("On");
            Transform off = trans.FindChild("Off");
            if (on != null)
            {
                on.gameObject.SetActive(isOn);
            }
            if (off != null)
            {
                off.gameObject.SetActive(!isOn);
            }
        }

        public static void ToggleTextUpdate(Toggle t, Transform titleTrans = null, bool needTrace = true)
        {
            // Traces only when the toggle turns on, so in a group only the newly selected toggle
            // is reported.
            if(t.isOn && needTrace)
            {
                TraceCmdEvent(t.transform);
            }
            if (titleTrans != null)
            {
                // The title comes from the localized key "TS_" plus the toggle's GameObject name.
                string sign_title = Util.GetString("TS_" + t.gameObject.name);
                UiUtil.SetText(titleTrans, null, sign_title);
            }
            // Both "Background/Text" and "Background/Text1" style nodes are updated when present.
            Transform stypeNode = t.transform.FindChild("Background/Text");
            if (stypeNode != null)
            {
                SetToggleTextStype(stypeNode, t.isOn);
            }
            Transform stypeNode1 = t.transform.FindChild("Background/Text1");
            if (stypeNode1 != null)
            {
                SetToggleTextStype(stypeNode1, t.isOn);
            }

        }

        /// <summary>
        /// Converts the gift data to MultiItemData. The casts to ushort and uint keep only the low
        /// bits of larger values. The list overload then does the work.
        /// </summary>
        public static void ShowPackagePreview(Transform packNode, List<SGiftData> giftDatas, bool isFixed = false, bool showNum = false)
        {
            List<MultiItemData> dataList = new List<MultiItemData>();
            foreach (SGiftData sgift in giftDatas)
            {
                MultiItemData mdata = new MultiItemData();
                mdata.m_ItemId = (ushort)sgift.m_ItemId;
                mdata.m_SubId = sgift.m_SubId;
                mdata.m_ItemCount = (uint)sgift.m_ItemCount;
                dataList.Add(mdata);
            }
            ShowPackagePreview(packNode, dataList, isFixed, showNum);
        }

        /// <summary>
        /// Hides the shared "PackagePerview" node, which is assumed to exist under the tips canvas.
        /// </summary>
        public static void HidenPackagePreview()
        {
            GameObject canvas = TipsCanvas.Instance().GetObject();
            if (canvas == null)
            {
                return;
            }

            Transform showNode = canvas.transform.Find("PackagePerview");
            showNode.gameObject.SetActive(false);
        }

        /// <summary>
        /// One shared preview node under the tips canvas is reused. Each call clears the old item
        /// icons, lays out new ones from the "temp" template, sizes the background, and moves the
        /// node to packNode's screen position.
        /// </summary>
        public static void ShowPackagePreview(Transform packNode, List<MultiItemData> dataList, bool isFixed = false, bool showNum = false)
        {
            if(dataList == null)
            {
                return;
            }
            GameObject canvas = TipsCanvas.Instance().GetObject();
            if (canvas == null)
            {
                return;
            }

            Transform showNode = canvas.transform.Find("PackagePerview");
            showNode.gameObject.SetActive(true);
            Transform packItemNode = showNode.Find("ItemNode");


            // Walks from the last child down so indices not yet visited stay valid. The "bg" child
            // is kept because it holds the background and label.
            for (int i = packItemNode.childCount - 1; i >= 0; i--)
            {
                if(packItemNode.GetChild(i).name == "bg")
                {
                    continue;
                }
                Util.SafeDestroyObject(packItemNode.GetChild(i).gameObject);
            }

            // A single-item preview is always shown as fixed and with its count.
            if (dataList.Count == 1)
            {
                isFixed = true;
                showNum = true;
            }
            Transform temp = showNode.Find("temp");
            foreach (MultiItemData data in dataList)
            {
                // In the random mode without counts, an item id already shown is skipped. For
                // example, two entries with item id 5 and different sub ids produce one icon. The
                // check relies on icons being named by item id below.
                if(!isFixed && !showNum)
                {
                    bool ceaseShow = false;
                    for (int i = packItemNode.childCount - 1; i >= 0; i--)
                    {
                        if (packItemNode.GetChild(i).name == data.m_ItemId.ToString())
                        {
                            ceaseShow = true;
                            continue;
                        }
                    }

                    if(ceaseShow)
                    {
                        continue;
                    }
                }

                Transform p = UnityEngine.Object.Instantiate(temp, packItemNode) as Transform;
                p.gameObject.SetActive(true);
                // Naming the copy after its item id is what the duplicate check above matches on.
                p.name = data.m_ItemId.ToString();
                HeadImageMgr.Instance().SetImage(p.GetComponent<Image>(), "Item_" + data.m_ItemId);
                if (p != null)
                {
                    p.gameObject.SetActive(true);
                    Transform numNode = p.Find("num");
                    // Card items (id 32000) always display "x1", whatever their count.
                    if (data.m_ItemId == 32000)
                    {
                       numNode.GetComponent<Text>().text = "x" + 1;
                    }
                    else
                    {
                       numNode.GetComponent<Text>().text = "x" + data.m_ItemCount;
                    }
                    numNode.gameObject.SetActive(showNum);
                }
            }

            Transform showText = showNode.Find("ItemNode/bg/Text");
            RectTransform packBase = showNode.Find("ItemNode/bg").GetComponent<RectTransform>();
            // Random previews show the "SignUI_randomGive" label and use a background height of
            // 265. Fixed previews hide the label and use 250. The bottom offset is −47 without
            // counts, and −50 or −60 with them.
            if (!isFixed)
            {
                showText.gameObject.SetActive(true);
                showNode.Find("ItemNode/bg/Text").GetComponent<Text>().text = Util.GetString("SignUI_randomGive");
                float showOffsetY = 0;
                float showSizeDeltaY = 265; //135+65+65
                if(!showNum)
                {
                    showOffsetY = -47;
                }
                else
                {
                    showOffsetY = -50;
                }
                // SetInsetAndSizeFromParentEdge anchors the background to the parent's bottom edge
                // with the given inset and height. The next line then sets the same y as the
                // anchored position.
                packBase.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, showOffsetY, showSizeDeltaY);
                packBase.anchoredPosition = new Vector2(packBase.anchoredPosition.x, showOffsetY);
            }
            else
            {
                showText.gameObject.SetActive(false);
                float showOffsetY = 0;
                float showSizeDeltaY = 250;
                if (!showNum)
                {
                    showOffsetY = -47;
                }
                else
                {
                    showOffsetY = -60;
                }
                packBase.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, showOffsetY, showSizeDeltaY);
                packBase.anchoredPosition = new Vector2(packBase.anchoredPosition.x, showOffsetY);
            }

            // packNode is projected to screen coordinates, and those pixels are written as the
            // node's world position. This lines up where the tips canvas's world units are screen
            // pixels, as in a screen-space overlay canvas.
            Vector3 pos = MainMonoBehaviour.s_MainCamera.GetComponent<Camera>().WorldToScreenPoint(packNode.position);
            pos.z = 0;
            showNode.position = pos;
            
        }

        /// <summary>
        /// Resolves a target UI in two passes: from SceneType when it is not None, otherwise from
        /// MatchType and the quest type. Returns true whenever a tag was found, even with isOpenUI
        /// false, so it also works as a "has a destination" check. The "PveUISelectType" save index
        /// is written during resolution, even if nothing is opened afterwards.
        /// </summary>
        public static bool QuestGoto(ESceneType SceneType, EMatchType MatchType, EQuestType m_QuestType, bool isOpenUI = false)
        {
            EUiTag uiTag = EUiTag.None;
            if (SceneType != ESceneType.None)
            {
                switch (SceneType)
                {
                    // WelecomeScene, like unlisted scene types, leaves the tag at None, so the
                    // method returns false.
                    case ESceneType.WelecomeScene:
                        break;
                    case ESceneType.LadderMatch:
                        uiTag = EUiTag.LadderMatch;
                        break;
                    case ESceneType.NowMatch:
                        uiTag = EUiTag.NowMatch;
                        break;
                    case ESceneType.YuXuGongScene:
                        uiTag = EUiTag.Pve;
                        // The save index is written for this scene only when the "pve_yuxugong"
                        // sub UI is open. The other PVE scenes always write it.
                        if (OpenMgr.IsOpenedSubUI("pve_yuxugong"))
                        {
                            Util.SetSaveIndex("PveUISelectType", 108);
                        }
                        break;
                    case ESceneType.PenglaiScene:
                        uiTag = EUiTag.Pve;
                        Util.SetSaveIndex("PveUISelectType", 102);
                        break;
                    case ESceneType.TianGongScene:
                        uiTag = EUiTag.Pve;
                        Util.SetSaveIndex("PveUISelectType", 104);
                        break;
                    case ESceneType.TrainingScene:
                        uiTag = EUiTag.Pve;
                        Util.SetSaveIndex("PveUISelectType", 31);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // PVP matches and ladder-win quests both route to the ladder screen. The quest
                // checks below are tried in order, and an unmatched quest type leaves the tag at
                // None.
                if(MatchType == EMatchType.PVP || m_QuestType == EQuestType.LadderTotalWin)
                {
                    uiTag = EUiTag.LadderMatch;
                }
                else if (m_QuestType == EQuestType.WinWithPVE)
                {
                    uiTag = EUiTag.Pve;
                    if (OpenMgr.IsOpenedSubUI("pve_training"))
                    {
                        Util.SetSaveIndex("PveUISelectType", 31);
                    }
                }
                else if (m_QuestType == EQuestType.BreakOrBuildToLingshi)
                {
                    uiTag = EUiTag.Deck;
                }
                else if (m_QuestType == EQuestType.BuyMonthCard || m_QuestType == EQuestType.BuyMonthCard2)
                {
                    uiTag = EUiTag.LuaUi1;
                }
                else if (m_QuestType == EQuestType.UseYuanbao || m_QuestType == EQuestType.OneCard || m_QuestType == EQuestType.BuyPack)
                {
                    uiTag = EUiTag.Shop;
                }
                else if(m_QuestType == EQuestType.WatchTime)
                {
                    uiTag = EUiTag.WatchList;
                }
                else if (m_QuestType == EQuestType.Apprentice)
                {
                    uiTag = EUiTag.TeccherUi;
                }
                else if (m_QuestType == EQuestType.UnlockHero)
                {
                    uiTag = EUiTag.PlayerInfo;
                }

            }


            if (uiTag != EUiTag.None)
            {
                if(isOpenUI)
                {
                    // A destination that OpenMgr reports as not yet opened shows the "OnNoOpen1"
                    // tip and returns false, even though a tag was resolved.
                    if (!OpenMgr.IsOpenedUI(uiTag))
                    {
                        MessageBox.ShowUpTipString(Util.GetString("OnNoOpen1"));
                        return false;
                    }
                    else
                    {
                        // Ladder, PVE and current-match screens are entered through
                        // HallScene.OnClickJuanzhou with their matching names rather than through
                        // UiMgr.
                        if(uiTag == EUiTag.LadderMatch)
                        {
                            HallScene.GetInstance().OnClickJuanzhou(HallScene.g_JuanzhouName_LadderMatch);
                        }
                        else if(uiTag == EUiTag.Pve)
                        {
                            HallScene.GetInstance().OnClickJuanzhou(HallScene.g_JuanzhouName_Pve);
                        }
                        else if(uiTag == EUiTag.NowMatch)
                        {
                           HallScene.GetInstance().OnClickJuanzhou(HallScene.g_JuanzhouName_NowMatch);
                        }
                        else if (uiTag == EUiTag.Deck)
                        {
                            UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(new DeckUI.CreateArg(ESceneType.None), ELayerTag.UnTaged));
                        }
                        else if (uiTag == EUiTag.LuaUi1)
                        {
                            // Sends "OpenBuyUi" to the OnCallLuaFun method on the main camera's
                            // GameObject.
                            MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFun", "OpenBuyUi");
                        }
                        else 
                        {
                            if (m_QuestType == EQuestType.UnlockHero)
                            {
                                // Stores the PlayerInfoSelect save index for hero-unlock quests
                                // before the generic open below.
                                Util.SetSaveIndex("PlayerInfoSelect", 2);
                            }
                            UiMgr.GetInstance().OpenUi(uiTag, UiOpenOptionAndStyle.OPEN_FULL_SCENE_HIDDEN);
                        }

                    }
                }
                return true;
            }
            return false;

        }

        /// <summary>
        /// Opens the first practice deck with this id whose m_IsBuy is 1, in the recommend-deck
        /// view as a buy view that closes the deck screen on back. No match does nothing.
        /// </summary>
        public static void ViewBuyDeck(int deckId)
        {
            for (int i = 0; i < CardDataMgr.GetInstance().m_PracticeDecks.Count; ++i)
            {
                if(CardDataMgr.GetInstance().m_PracticeDecks[i].m_Id == deckId && 
                    CardDataMgr.GetInstance().m_PracticeDecks[i].m_IsBuy == 1)
                {
                    DeckUI.CreateArg arg = new DeckUI.CreateArg(ESceneType.None);
                    arg.m_SubUIType = DeckUI.ESubUIType.ViewRecommendDeck;
                    arg.m_Deck = CardDataMgr.GetInstance().m_PracticeDecks[i].m_Deck;
                    arg.m_DeckInfo = CardDataMgr.GetInstance().m_PracticeDecks[i];
                    arg.m_IsBuyView = true;
                    arg.m_CloseDeckWhenBack = true;
                    UiMgr.GetInstance().OpenUi(EUiTag.Deck, UiOpenOptionAndStyle.OPEN_FULL_SCENE_WITH_ARG(arg, ELayerTag.UnTaged));
                    return;
                }
            }
        }

        /// <summary>
        /// Disables, but keeps, any Text on trans so the label replaces it visually. A previous
        /// child with the same name is destroyed. Destroy is deferred until the end of the frame,
        /// so the old and new nodes briefly coexist.
        /// </summary>
        public static CompLabel CreateCompLabelNode(Transform trans, string name)
        {
            Text fromText = trans.GetComponent<Text>();
            if(fromText != null)
            {
                fromText.enabled = false;
            }
            Transform old = trans.FindChild(name);
            if(old != null)
            {
                UnityEngine.Object.Destroy(old.gameObject);
            }

            GameObject imageObj = CompLabel.CreateUiImage();
            Image img = imageObj.GetComponent<Image>();
            if (img != null)
            {
                // The image object is used only as a UI node, so its Image component is removed
                // before the CompLabel is added.
                UnityEngine.Object.Destroy(img);
            }
            imageObj.name = name;

            RectTransform rect = imageObj.transform as RectTransform;
            rect.SetParent(trans, false);
            rect.localScale = new Vector3(1, 1, 1); 
            // Pivot and both anchors are set to the top-left corner, so the label grows right and
            // down from the parent's top-left.
            rect.pivot = new Vector2(0f, 1f);
            rect.anchorMax = new Vector2(0f, 1f);
            rect.anchorMin = new Vector2(0f, 1f);

            return imageObj.AddComponent<CompLabel>();
        }

        public static void ShowPlayerName(Transform nd, string name, int lv = 0)
        {
            // Only one channel name gets the sprite-decorated label. Every other channel just sets
            // plain text on nd.
            if(MainMonoBehaviour.s_ChannelName == "qq")
            {
                Color color = MyColor.black;
                // Defaults of size 39 and black are replaced by the source Text's font size and
                // color when nd has a Text.
                int size = 39;
                Text fromText = nd.GetComponent<Text>();
                if(fromText != null)
                {
                    size = fromText.fontSize;
                    color = fromText.color;
                }
                CompLabel nameLabel = CreateCompLabelNode(nd, "playername");
                RectTransform rect = nd as RectTransform;
                nameLabel.m_TextAlignment = TextAlignment.Left;
                // The label may extend up to 100 units beyond the node's own width.
                nameLabel.m_MaxLimitWidth = rect.sizeDelta.x + 100;
                // The level sprite uses the last digit of lv: "lv<digit>" when lv is below 100,
                // "slv<digit>" from 100 up. A nonzero tens digit adds the "year" sprite. For
                // example, lv 123 gives slv3 plus year, and lv 7 gives lv7 alone.
                if(lv/100 == 0)
                {
                    nameLabel.AppendSprite(HeadImageMgr.Instance().GetSprite("qqblue/lv" + (lv % 10)), size, size, 0);
                }
                else
                {
                    nameLabel.AppendSprite(HeadImageMgr.Instance().GetSprite("qqblue/slv" + (lv%10)), size, size, 0);
                }
                if ((lv % 100 / 10) > 0)
                {
                    nameLabel.AppendSprite(HeadImageMgr.Instance().GetSprite("qqblue/year"), size, size, 0);
                }
                // With a source Text, the name copies that Text's styling through
                // AppendTextWithSample. Otherwise it is drawn as art text.
                if(fromText != null)
                {
                    nameLabel.AppendTextWithSample(nd, name, color, size, false);
                }
                else
                {
                    nameLabel.AppendArtText(name, color, size);
                }
            }
            else
            {
                SetText(nd, null, name);
            }
        }

        public static void SetCardBgTex(int cardBackId, object obj, bool isBigTex = true)
        {
            // The card back id is narrowed to ushort before lookup, and its m_ShowCardBacks number
            // builds both texture names.
            CardBack card = CardDataMgr.GetInstance().GetCardBack((ushort)cardBackId);

            var cardSmall = "card_back/cardback" + card.m_ShowCardBacks; ;
            var cardBig = "card_bg" + card.m_ShowCardBacks;


            if (isBigTex)
            {
                // The large variant adds the "_big" suffix to the second name.
                cardBig = "card_bg" + card.m_ShowCardBacks + "_big";
            }

            // The two strings fill LoadTexture's first and second arguments, the same slots other
            // calls in this class fill with a folder-like path and an asset name.
            TextureMgs.GetInstance().LoadTexture(cardSmall, cardBig, obj);

        }


        /// <summary>
        /// Wraps one item in a CommonRewardUI argument: cards (id 32000) go through AddCard with
        /// their sub id, and everything else through AddItem. The popup is queued on PopUIMgr
        /// rather than opened directly.
        /// </summary>
        public static void ShowCommonRewardItem(MultiItemData item, ERewardUIStyle UIStyle)
        {
            UiOpenOptionAndStyle option = UiOpenOptionAndStyle.NewPopupScene();
            CommonRewardUI.CreateArg arg = new CommonRewardUI.CreateArg();

            arg.m_ShowType = UIStyle;

            if (item.m_ItemId == 32000)
            {
                arg.AddCard(item.m_SubId);
            }
            else 
            {
                arg.AddItem(item.m_ItemId, item.m_SubId, item.m_ItemCount);
            }

            option.m_CreateArg = arg;
            PopUIMgr.GetInstance().AddPopUI(new PopUIArg(EUiTag.CommonRewardUI, option));
        }

        //优化添加，带有文字通知的UI元素
        public static void ActiveFloatTip(Transform trans, string tip)
        {
            // The tip template is looked up under "TopInterfaceCanvas" until found. While it is
            // missing, each call retries, and hovering shows nothing.
            if(s_FloatSample == null)
            {
                GameObject topInterface = GameObject.Find("TopInterfaceCanvas");
                if (topInterface != null)
                {
                    Transform tf = topInterface.transform.Find("tipSample");
                    if (tf != null)
                    {
                        s_FloatSample = tf.gameObject;
                    }
                }
            }
            // These assignments replace any earlier enter, exit and click handlers on the object
            // rather than adding to them.
            EventTriggerListener.Get(trans.gameObject).onEnter = (go) =>
            {
                if (s_FloatSample != null)
                {
                    // Each hover clones the template and puts the tip text into its "Text" child.
                    // ShowFloatTip then adopts the clone and destroys the previous one.
                    GameObject tipGO = GameObject.Instantiate(s_FloatSample) as GameObject;
                    tipGO.SetActive(true);
                    SetText(tipGO.transform, "Text", tip);
                    ShowFloatTip(true, trans, new Vector3(0, 0, 0), tipGO.transform);
                }
            };
            EventTriggerListener.Get(trans.gameObject).onExit = (go) =>
            {
                ShowFloatTip(false);
            };
            EventTriggerListener.Get(trans.gameObject).onClick = (go) =>
            {
                ShowFloatTip(false);
            };
        }

        /// <summary>
        /// Host for the visible tip, cached after the first successful lookup under
        /// "TopInterfaceCanvas".
        /// </summary>
        private static Transform s_FloatTip;

        /// <summary>
        /// Template cloned for each tip, cached by ActiveFloatTip.
        /// </summary>
        private static GameObject s_FloatSample;
        public static void ShowFloatTip(bool show, Transform trans = null, object offset = null, Transform sample = null)
        {
            // If the canvas or the "floattip" child is missing, the method returns without showing
            // or hiding anything.
            if(s_FloatTip == null)
            {
                GameObject topInterface = GameObject.Find("TopInterfaceCanvas");
                if (topInterface == null)
                {
                    return;
                }
                s_FloatTip = topInterface.transform.Find("floattip");
                if(s_FloatTip == null)
                {
                    return;
                }
            }
            // Every call, show or hide, first destroys the host's children, so at most the newly
            // passed sample remains.
            Util.SafeDestroyObjectChildren(s_FloatTip);
            if (!show || trans == null)
            {
                s_FloatTip.gameObject.SetActive(false);
                return;
            }
            s_FloatTip.gameObject.SetActive(true);
            Vector3 temp = Vector3.zero;
            if(offset != null)
            {
                // offset is boxed so that null can mean "no offset". Unboxing requires an actual
                // Vector3, and any other boxed type throws here.
                temp = (Vector3)offset;
            }

            // The tip host is placed at the target's world position plus offset, projected by the
            // main camera, with z flattened to 0.
            Vector3 pos = MainMonoBehaviour.GetMainCamera().WorldToScreenPoint(trans.position + temp);
            if(sample)
            {
                // The sample is reparented under the host, centered and reset to unit scale.
                sample.transform.SetParent(s_FloatTip, false);
                sample.transform.localPosition = new Vector3(0, 0, 0);
                sample.transform.localScale = new Vector3(1, 1, 1);
            }
            s_FloatTip.position = new Vector3(pos.x, pos.y, 0);
        }

        public static string GetSteamLanguageCode()
        {
            // Returns an empty string unless the channel name matches the literal compared here
            // and the "Channel" object carries a DataComponent. The stored value is cast to
            // string, so any other stored type would throw.
            string code = "";
            if(MainMonoBehaviour.s_ChannelName == "steam")
            {
                GameObject channel = GameObject.Find("Channel");
                if(channel != null)
                {
                    DataComponent dataCom = channel.GetComponent<DataComponent>();
                    if(dataCom != null)
                    {
                        code = (string)dataCom.GetObject("LanguageCode");
                    }
                }
            }

            return code;
        }

        //获取steamID
        public static string GetSteamID()
        {
            // Same lookup pattern as the language code, reading the "SDKUserID" entry. It returns
            // an empty string when the channel does not match or the object or component is
            // missing.
            string playerID = "";
            if (MainMonoBehaviour.s_ChannelName == "steam")
            {
                GameObject channel = GameObject.Find("Channel");
                if (channel != null)
                {
                    DataComponent dataCom = channel.GetComponent<DataComponent>();
                    if (dataCom != null)
                    {
                        playerID = (string)dataCom.GetObject("SDKUserID");
                    }
                }
            }

            return playerID;
        }

    }
}
