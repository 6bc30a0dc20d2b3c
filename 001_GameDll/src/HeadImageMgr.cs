/*
 * Looks up player head images and puts them on UI, mesh and material targets, and also handles
 * mouse and trigger input for cards laid out on a choose table. ReadIdData parses an XML string
 * into two static tables: login heads, and card heads keyed by id. The lookup methods and
 * SetPlayerIcon read these tables afterward. HeadImageMgr is a lazily built singleton over the
 * "ui/headcanvas" prefab, whose named child objects act as a sprite store that GetSprite,
 * GetHeadSprite and SetHead search by name. When a head has no sprite there, SetHead falls back to
 * loading a card texture through TextureMgs, while card table input forwards clicks, releases and
 * drag overlaps to the ChooseTable set on each card.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;


namespace GameDll
{
    /// <summary>
    /// Mouse and trigger handler for one card shown on a ChooseTable. Each mouse handler that does
    /// anything first returns when CardTouchEvent2.USE is set, so this component only acts in the
    /// other input mode. m_Card and m_ChooseTable must be assigned before clicks or overlaps are
    /// forwarded.
    /// </summary>
    internal class CardInTableTouchEvent : MonoBehaviour
    {
        public Card m_Card;
        /// <summary>
        /// Screen-space position of the card, taken on the first drag frame; its z is the depth
        /// used to turn the mouse position back into a world point.
        /// </summary>
        private Vector3 m_screenSpace;
        /// <summary>
        /// World offset between the card and the point under the mouse at drag start; it is stored
        /// here but nothing in this class moves the card with it.
        /// </summary>
        private Vector3 m_offset;
        /// <summary>
        /// False until the first OnMouseDrag call after a release; ClearDrag resets it so the next
        /// drag measures again.
        /// </summary>
        private bool m_dragInited;
        private BoxCollider m_box;
        public ChooseTable m_ChooseTable;

        public void SetChooseTable(ChooseTable table)
        {
            m_ChooseTable = table;
        }
        // Use this for initialization
        public void Start()
        {
            // The collider starts as a solid, non-trigger box, and OnMouseUp sets isTrigger back
            // to false as well.
            m_box = transform.GetComponent<BoxCollider>();
            m_box.isTrigger = false;
        }

        public void ClearDrag()
        {
            m_dragInited = false;
        }


        public void OnMouseUpAsButton()
        {

        }
        public void OnMouseUp()
        {
            if (CardTouchEvent2.USE)
            {
                return;
            }
            // The local drag state and collider are reset before the table is told about the
            // release.
            ClearDrag();
            if (m_box != null)
            {
                m_box.isTrigger = false;
            }
            if (m_ChooseTable != null)
            {
                m_ChooseTable.OnReleaseCard(m_Card, false);
            }

        }

        public void OnMouseOver()
        {

        }

        public void OnMouseExit()
        {

        }

        public void OnMouseEnter()
        {

        }

        public void OnMouseDrag()
        {

            if (CardTouchEvent2.USE)
            {
                return;
            }
            // Only the first drag frame measures depth and offset; later frames of the same drag
            // do nothing here.
            if (!m_dragInited)
            {
                m_screenSpace = Camera.main.WorldToScreenPoint(transform.position);
                // The mouse point is unprojected at the card's own screen depth, so the offset
                // lies in the card's plane; a card exactly under the cursor gives an offset of
                // zero.
                m_offset = transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, m_screenSpace.z));
                m_dragInited = true;
            }
        }


        public void OnMouseDown()
        {
            if (CardTouchEvent2.USE)
            {
                return;
            }
            // Clicks that land on a UI element are ignored, so overlays do not pick cards beneath
            // them.
            if (Util.IsPointOnUi())
            {
                return;
            }
            if (m_ChooseTable != null)
            {

                m_ChooseTable.OnClickCard(m_Card, false);
            }
        }
        /// <summary>
        /// True when the table has a card being dragged and that card is not this one. The other
        /// collider's transform is only checked for null; which object entered is not compared.
        /// </summary>
        private bool IsCardCollision(Transform trans)
        {
            if (this.m_Card == null)
            {
                return false;
            }

            if (trans == null)
            {
                return false;
            }
            if (this.m_ChooseTable == null)
            {
                return false;
            }
            if (m_ChooseTable.m_DragCard == null)
            {
                return false;
            }
            // A card never counts as overlapping itself while it is the one being dragged.
            if (m_ChooseTable.m_DragCard.GetTransform() == this.transform)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Tells the table the dragged card has moved over this card; through IsCardCollision this
        /// fires only while some other card is being dragged.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (this.m_Card == null)
            {
                return;
            }
            if (IsCardCollision(other.transform))
            {
                m_ChooseTable.DragCardEntryCard(this.m_Card);
            }
        }

        /// <summary>
        /// Mirror of OnTriggerEnter, reporting that the dragged card has left this card.
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            if (this.m_Card == null)
            {
                return;
            }
            if (IsCardCollision(other.transform))
            {
                m_ChooseTable.DragCardExitCard(this.m_Card);
            }
        }
    }

    /// <summary>
    /// Keeps a single flag for whether something is inside this trigger. It records the latest
    /// enter or exit, not a count, so with two overlapping colliders the first exit clears it.
    /// </summary>
    public class ColliderBoxTriggerEvent : MonoBehaviour
    {
        public bool m_IsCollision = false;
        void OnTriggerEnter(Collider other)
        {

            m_IsCollision = true;

        }

        void OnTriggerExit(Collider other)
        {

            m_IsCollision = false;

        }
    }


    /// <summary>
    /// One entry of the LoginHead section read by ReadIdData, filled from the Id, Sex, Half and
    /// BigHead attributes parsed as 16-bit unsigned numbers.
    /// </summary>
    public class LoginHeadData
    {
        public UInt16 m_HeadId = 0;
        public UInt16 m_Sex = 0;
        public UInt16 m_Half = 0;
        public UInt16 m_BigHead = 0;
    }
    /// <summary>
    /// One entry of the CardHead section: m_CardTexId comes from the IconId attribute, m_ResId from
    /// ResId, and m_IsGold is true only when IsGoldCard is exactly "1".
    /// </summary>
    public class HeadData
    {
        public uint m_HeadId = 0;
        public uint m_ResId = 0;
        public uint m_CardTexId = 0;
        public bool m_IsGold = false;
    }
    public class HeadImageMgr : UiBase
    {
        /// <summary>
        /// Created lazily by Instance and set back to null by Close, so the next Instance call
        /// builds a fresh canvas.
        /// </summary>
        private static HeadImageMgr instance = null;
        /// <summary>
        /// Static tables filled by ReadIdData; because they are static they outlive Close and any
        /// rebuilt instance.
        /// </summary>
        public static List<LoginHeadData> m_LoginHeadVec = new List<LoginHeadData>();
        public static Dictionary<uint, HeadData> m_HeadCardDatas = new Dictionary<uint, HeadData>();

        public override void Init()
        {
            // The head canvas is hidden right after init; the methods below only read sprites and
            // clone templates from it.
            GetObject().SetActive(false);
        }

        public static HeadImageMgr Instance()
        {
            if (instance == null)

            {
                instance = new HeadImageMgr("ui/headcanvas", "headcanvas");
            }
            return instance;
        }

        private HeadImageMgr(string path, string name)
            : base(path, name)
        {

        }

        /// <summary>
        /// Linear search that returns the first match, or null. Duplicate ids in the XML keep both
        /// entries, but only the first is found.
        /// </summary>
        public static LoginHeadData GetHeadInforById(uint headId)
        {
            foreach(var data in m_LoginHeadVec)
            {
                if (data.m_HeadId == headId)
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Parses the head config XML. Root children named LoginHead and CardHead each hold item
        /// elements whose attributes are parsed; other names and non-element nodes are skipped. A
        /// missing or non-numeric Id, Sex, Half, BigHead, IconId or ResId makes Parse throw,
        /// leaving the tables partly filled.
        /// </summary>
        public static void ReadIdData(string dataStr)
        {
            // Only the login list is cleared; card heads are merged into the existing dictionary,
            // and a repeated id replaces the earlier entry.
            m_LoginHeadVec.Clear();
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs referenced by the text are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.LoadXml(dataStr);

            // 获取根节点
            XmlElement root = doc.DocumentElement;

            // 遍历每一个Builds节点 
            foreach (object obj in root)
            {
                XmlElement build = obj as XmlElement;
                if (build != null)
                {
                    if (build.Name == "LoginHead")
                    {

                        foreach (object Bobj in build) //获取Node的子路径
                        {
                            XmlElement pathobj = Bobj as XmlElement;
                            if (pathobj != null)
                            {
                                ushort headId = ushort.Parse(pathobj.GetAttribute("Id"));
                                ushort sex = ushort.Parse(pathobj.GetAttribute("Sex"));
                                ushort half = ushort.Parse(pathobj.GetAttribute("Half"));
                                ushort bigHead = ushort.Parse(pathobj.GetAttribute("BigHead"));

                                var data = new LoginHeadData();
                                data.m_HeadId = headId;
                                data.m_Sex = sex;
                                data.m_Half = half;
                                data.m_BigHead = bigHead;
                                m_LoginHeadVec.Add(data);
                            }
                        }
                    }
                    else if (build.Name == "CardHead")
                    {
                        foreach (object Bobj in build) //获取Node的子路径
                        {
                            XmlElement pathobj = Bobj as XmlElement;
                            if (pathobj != null)
                            {
                                uint headId = uint.Parse(pathobj.GetAttribute("Id"));
                                uint cardTexId = uint.Parse(pathobj.GetAttribute("IconId"));
                                uint resId = uint.Parse(pathobj.GetAttribute("ResId"));
                                bool isGoldCard = (pathobj.GetAttribute("IsGoldCard") == "1") ? true : false;

                                var data = new HeadData();
                                data.m_HeadId = headId;
                                data.m_ResId = resId;
                                data.m_CardTexId = cardTexId;
                                data.m_IsGold = isGoldCard;
                                m_HeadCardDatas[headId] = data;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Destroys the canvas object and drops the singleton; the static tables are kept.
        /// </summary>
        public void Close()
        {
            DestroyObject();
            instance = null;
        }

        /// <summary>
        /// Returns a fresh clone of the named child of the canvas, or null when the canvas or that
        /// child is missing.
        /// </summary>
        GameObject GetHeadObj(string name)
        {
            if (GetObject() != null)
            {
                var obj = GetObject().transform.Find(name);
                if (obj != null)
                {
                    return GameObject.Instantiate(obj.gameObject);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for ids that did not appear in a CardHead entry.
        /// </summary>
        public HeadData GetHeadData(uint headId)
        {
            if (m_HeadCardDatas.ContainsKey(headId))
            {
                return m_HeadCardDatas[headId];
            }
            return null;
        }

        /// <summary>
        /// Returns 0 for unknown ids, so an unknown head looks the same as one whose IconId is 0.
        /// </summary>
        public uint GetCardImage(uint headId)
        {
            if (m_HeadCardDatas.ContainsKey(headId))
            {
                return m_HeadCardDatas[headId].m_CardTexId;
            }
            return 0;
        }

        /// <summary>
        /// Finds a child of the canvas by name or path and returns the sprite of its Image; the
        /// child must carry an Image component.
        /// </summary>
        public Sprite GetHeadSprite(string name)
        {
            if (GetObject() != null)
            {
                var obj = GetObject().transform.Find(name);
                if (obj != null)
                {
                    return obj.GetComponent<Image>().sprite;
                }
            }
            return null;
        }

        /// <summary>
        /// Like GetHeadSprite, but accepts either an Image or a SpriteRenderer on the child,
        /// preferring the Image, and returns null when neither is present.
        /// </summary>
        public Sprite GetSprite(string name)
        {
            if (GetObject() != null)
            {
                var obj = GetObject().transform.FindChild(name);
                if (obj != null)
                {
                    var image = obj.GetComponent<Image>();
                    if (image != null)
                    {
                        return image.sprite;
                    }
                    var spriteRender = obj.GetComponent<SpriteRenderer>();
                    if (spriteRender != null)
                    {
                        return spriteRender.sprite;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copies a named canvas sprite onto the Image of trans; nothing changes when the sprite or
        /// the Image is missing.
        /// </summary>
        public void SetSprite(Transform trans, string name)
        {
            var sprit = HeadImageMgr.Instance().GetSprite(name);
            if (sprit != null)
            {
                var Image = trans.GetComponent<Image>();
                if (Image != null)
                {
                    Image.sprite = sprit;
                }
            }
        }

        #region 设置头像方法
        //PlayerIcon  transform:大头部下的根节点
        //ID 玩家ID
        //Sex 玩家性别
        public static void SetPlayerIcon(Transform playerIcon, UInt32 id, UInt32 sex, bool iskeep = false, bool isOnline = true, bool useMaxRes = false)
        {
            // Fills the headbg/head RawImage of a player icon for a head id. Gold heads shown
            // online load a gold texture and then the card art, while other heads get their
            // original material back and go through SetHead. Finally the children of an optional
            // box node are reduced to the one named "0".
            if (playerIcon == null)
            {
                LogUtil.LogError("Class:HeadIamgeMgr Method:SetPlayerIcon   Parameter : PlayerIcon == NULL");
                return;
            }
            // headbg/head must exist and carry a RawImage; once the head data is found it is used
            // without further checks.
            Transform head = playerIcon.FindChild("headbg/head");
            var data = HeadImageMgr.Instance().GetHeadData(id);
            if (data == null)
            {
                LogUtil.LogError("Error!! Class:HeadIamgeMgr Method:SetPlayerIcon   GetHeadData()==null at Head.xml . id=" + id);
                return;
            }
            RawImage image = head.GetComponent<RawImage>();
            if (data.m_IsGold && isOnline)
            {
                // The DataComponent on the head remembers its original material name and depth
                // before the gold look changes them, so the non-gold branch can undo it later.
                var datacom = Util.AddComponent<GamePlugin.DataComponent>(image.gameObject);
                // Saved only on the first gold call, so later calls keep the first values. When
                // there was no material, the text "null" is stored.
                if (datacom.GetObject("Material") == null)
                {
                    datacom.AddObject("Material", image.material == null ? "null" : image.material.name);
                    datacom.AddObject("SrcZ", head.localPosition.z);
                }
                uint cardId = data.m_ResId;
                // Example: ResId 1203 loads the texture named 1203_Cold from card/gold/1203.
                string texPath = "card/gold/" + cardId;
                string texName = cardId + "_Cold";
                // After the gold texture loads, the callback moves the image to the transparent
                // render queue 3000, shows the whole texture, and puts the head one unit past its
                // saved depth. It then loads the card art at normal or max size.
                TextureMgs.GetInstance().LoadTexture(texPath, texName, image, playerIcon.gameObject, () =>
                    {
                        image.material.renderQueue = 3000;
                        image.uvRect = new Rect(0, 0, 1, 1);
                        // Depth is taken from the saved SrcZ, not the current z, so repeated gold
                        // calls do not keep shifting the head.
                        head.localPosition = new Vector3(head.localPosition.x, head.localPosition.y, (float)datacom.GetObject("SrcZ") + 1);
                        if (useMaxRes)
                        {
                            TextureMgs.GetInstance().LoadTexture("cardtexture/max/" + cardId, cardId.ToString(), image, playerIcon.gameObject, null);
                        }
                        else
                        {
                            TextureMgs.GetInstance().LoadTexture("cardtexture/" + cardId, cardId.ToString(), image, playerIcon.gameObject, null);
                        }
                    });
            }
            else
            {
                // Undoes the gold look. A saved name of "null" clears the material, and a
                // different name is reloaded from the commonui asset; if that lookup fails, the
                // material stays null.
                if (image.material != null)
                {
                    var material = Util.AddComponent<GamePlugin.DataComponent>(image.gameObject).GetObject("Material");
                    if (material != null)
                    {
                        string mname = (string)material;
                        if (mname == "null")
                        {
                            image.material = null;
                        }
                        else if (image.material.name != mname)
                        {
                            image.material = null;
                            var asset = AssetMgr.Instance().GetAsset("commonui", mname);
                            if (asset != null)
                            {
                                var assetobj = asset.GetObjectByName(mname);
                                if (assetobj != null)
                                {
                                    image.material = assetobj as Material;
                                }
                            }
                            else
                            {
                                LogUtil.LogError("Error!! Class:HeadIamgeMgr Material change Failed . Material=" + mname);
                            }
                        }
                    }
                }
                HeadImageMgr.Instance().SetHead(image, data.m_ResId, head.gameObject);
                // Online heads get a white tint; offline heads are drawn black.
                image.color = isOnline ? new Color(255f, 255f, 255f, 1f) : new Color(0f, 0f, 0f, 1f);
            }

            // Walks the box children from last to first and re-enables each one; every child not
            // named "0" is then hidden when iskeep is set, or destroyed otherwise.
            Transform box = playerIcon.FindChild("box");
            if (box != null)
            {
                sex = 0;
                for (int i = (int)box.childCount - 1; i >= 0; --i)
                {
                    Transform child = box.GetChild(i);
                    child.gameObject.SetActive(true);
                    if (child.name != sex.ToString())
                    {
                        if (iskeep)
                        {
                            child.gameObject.SetActive(false);
                        }
                        else
                        {
                            GameObject.DestroyObject(child.gameObject);
                        }
                    }
                }
            }
        }

        ///<summary>
        ///显示仙阶等级图标
        /// </summary>
        /// <param name="trans">目标Image控件</param>
        /// <param name="xjlv">仙阶等级</param>
        public void SetXianJieIcon(Transform trans, int xjlv, int xjNum = 0, bool withRankNum = true)
        {
            // The sprite name comes from Util.GetLadderLvPartKey. If no sprite matches, trans is
            // left unchanged, including any old rank text.
            Sprite sprit = HeadImageMgr.Instance().GetSprite(Util.GetLadderLvPartKey(xjlv, xjNum, true, withRankNum));
            if (sprit != null)
            {
                //清除可能存在的段位文字
                Transform tempText = trans.FindChild("TempRankNum");
                // The previous number label is removed first, so repeated calls do not stack
                // labels.
                if (tempText != null)
                {
                    Util.SafeDestroyObject(tempText.gameObject);
                }

                //设置仙阶Image图像
                trans.GetComponent<Image>().sprite = sprit;

                // A number label is added only when xjlv is at least 10, xjNum is positive and
                // withRankNum is set. Example: a 100x40 icon gets a centred 70x28 label showing
                // xjNum.
                if (xjlv >= 10 && xjNum > 0 && withRankNum)
                {
                    // trans must be a RectTransform, because its size is used for the label below.
                    RectTransform parentRect = trans as RectTransform;

                    var textGo = CompLabel.CreateText(xjNum + "", Color.white, 50, "TextMB");
                    // This name is what the cleanup above looks for on the next call.
                    textGo.gameObject.name = "TempRankNum";
                    textGo.SetParent(trans);
                    textGo.sizeDelta = parentRect.sizeDelta * 0.7f;
                    textGo.localPosition = new Vector3(0, 0, 0);
                    textGo.localScale = new Vector3(1, 1, 1);
                    textGo.localRotation = trans.localRotation;
                }
            }
        }

        ///<summary>
        ///显示成就图标
        /// </summary>
        public void SetChengJiuIcon(Transform trans, Int32 iconId)
        {
            // Example: iconId 5 looks up chengjiu/icon_cj5; an id with no sprite leaves the image
            // as it was.
            Sprite sprit = HeadImageMgr.Instance().GetSprite("chengjiu/icon_cj" + iconId);

            if (sprit != null)
            {
                trans.GetComponent<Image>().sprite = sprit;
            }
        }


        /// <summary>
        /// Applies a named canvas sprite to cb, which may be a MeshRenderer, Material, RawImage or
        /// Image; the first matching type wins. A missing sprite or a null cb does nothing, and any
        /// other type is logged.
        /// </summary>
        public void SetImage(object cb, string name)
        {
            Sprite sprite = GetSprite(name);
            if (sprite == null)
                return;
            // UV rectangle of the sprite inside its texture, in 0..1 units. Example: a 64x64
            // sprite at (128, 0) in a 256x256 texture gives offset (0.5, 0) and size (0.25, 0.25).
            Vector2 offset = new Vector2(sprite.textureRect.position.x / sprite.texture.width, sprite.textureRect.position.y / sprite.texture.height);
            Vector2 size = new Vector2(sprite.textureRect.size.x / sprite.texture.width, sprite.textureRect.size.y / sprite.texture.height);
            Rect uv = new Rect(offset, size);
            if (cb != null)
            {
                if (cb as MeshRenderer)
                {
                    MeshRenderer image = cb as MeshRenderer;
                    Material mat = image.material;
                    Material sharedMat = image.sharedMaterial;
                    // For a MeshRenderer, the texture, offset and scale of its shared material are
                    // set directly instead of a UV rect.
                    sharedMat.mainTexture = sprite.texture;
                    sharedMat.mainTextureOffset = offset;
                    sharedMat.mainTextureScale = size;
                    return;
                }
                if (cb as Material)
                {
                    (cb as Material).mainTexture = sprite.texture;
                    UiUtil.SetImageUV((cb as Material), uv);
                    return;
                }
                if (cb as RawImage)
                {
                    (cb as RawImage).texture = sprite.texture;
                    UiUtil.SetImageUV((cb as RawImage), uv);
                    return;
                }
                if (cb as Image)
                {
                    (cb as Image).sprite = sprite;
                    // Keeps the Image width and sets its height to the sprite's aspect. Example:
                    // width 100 with a 64x32 sprite gives height 50.
                    Vector2 sizeDelta = (cb as Image).gameObject.GetComponent<RectTransform>().sizeDelta;
                    (cb as Image).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta.x, sizeDelta.x * sprite.textureRect.size.y / sprite.textureRect.size.x);
                    return;
                }
                LogUtil.LogError("HeadImageMgr.SetImage Error! objectType = " + cb.GetType());
            }
        }

        /// <summary>
        /// Clones the playerIcon template from the canvas, fills it for head id, and makes it the
        /// first child of cb with its local layout kept, so in UI it draws behind cb's other
        /// children. Returns null when the canvas is gone.
        /// </summary>
        public GameObject SetHeadWithFrame(GameObject cb, UInt32 id)
        {
            if (GetObject() != null)
            {
                var obj = GetObject().transform.Find("playerIcon").gameObject;
                GameObject headObj = GameObject.Instantiate(obj);
                headObj.name = "headObj";
                RawImage image = headObj.transform.FindChild("headbg/head").GetComponent<RawImage>();
                HeadImageMgr.SetPlayerIcon(headObj.transform, id, 0, false);
                image.color = new Color(255f, 255f, 255f, 1f);
                headObj.transform.SetParent(cb.transform, false);
                headObj.transform.SetSiblingIndex(0);
                return headObj;
            }
            return null;
        }
        /// <summary>
        /// Shows head id on cb. A canvas sprite named HeadIcon_&lt;id&gt; is used directly, and
        /// callback runs at once when cb is not null. Otherwise the card texture is loaded, and
        /// callback is handed to TextureMgs.LoadTexture.
        /// </summary>
        public void SetHead(object cb, UInt32 id, GameObject onObj = null,UnityEngine.Events.UnityAction callback = null, bool useBigTex = false)
        {
            var sprit = GetHeadSprite("HeadIcon_" + id);
            if (sprit == null)
            {
                // Without a canvas sprite, the head id is swapped for its IconId; an unknown id is
                // logged and its own number is used. Example: head 12 with IconId 3041 loads
                // cardtexture/3041, or cardtexture/max/3041 when useBigTex is set.
                var data = HeadImageMgr.Instance().GetHeadData(id);
                if (data == null)
                {
                    LogUtil.LogError("Error!! Class:HeadImageMgr Method:SetHead   GetHeadData()==null at Head.xml . id=" + id);
                }
                else
                {
                    id = data.m_CardTexId;
                }
                Rect uvRect = new Rect();
                // Uses the UV rect TextureMgs holds for this texture name, or else the upper half
                // of the texture (y from 0.5, height 0.5).
                if (TextureMgs.GetInstance().GetUVDataByName(id.ToString(), ref uvRect))
                {
                    UiUtil.SetImageUV(cb, uvRect);
                }
                else
                {
                    UiUtil.SetImageUV(cb, new Rect(0, 0.5f, 1f, 0.5f));
                }
                if (useBigTex)
                {
                    TextureMgs.GetInstance().LoadTexture("cardtexture/max/" + id, id.ToString(), cb, onObj, callback);
                }
                else
                {
                    TextureMgs.GetInstance().LoadTexture("cardtexture/" + id, id.ToString(), cb, onObj, callback);
                }
                return;
            }
       
            // Same UV and per-type handling as SetImage, except that the branches fall through to
            // a shared callback call instead of returning.
            Vector2 offset = new Vector2(sprit.textureRect.position.x / sprit.texture.width, sprit.textureRect.position.y / sprit.texture.height);
            Vector2 size = new Vector2(sprit.textureRect.size.x / sprit.texture.width, sprit.textureRect.size.y / sprit.texture.height);
            Rect uv = new Rect(offset, size);
            if (cb != null)
            {
                if (cb as MeshRenderer)
                {
                    MeshRenderer image = cb as MeshRenderer;
                    Material mat = image.material;
                    Material sharedMat = image.sharedMaterial;
                    sharedMat.mainTexture = sprit.texture;
                    sharedMat.mainTextureOffset = offset;
                    sharedMat.mainTextureScale = size;
                }
                else if (cb as Material)
                {
                    (cb as Material).mainTexture = sprit.texture;
                    UiUtil.SetImageUV((cb as Material), uv);
                }
                else if (cb as RawImage)
                {
                    (cb as RawImage).texture = sprit.texture;
                    UiUtil.SetImageUV((cb as RawImage), uv);
                }
                else if (cb as Image)
                {
                    (cb as Image).sprite = sprit;
                    Vector2 sizeDelta = (cb as Image).gameObject.GetComponent<RectTransform>().sizeDelta;
                    (cb as Image).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta.x, sizeDelta.x * sprit.textureRect.size.y / sprit.textureRect.size.x);
                }
                else
                {
                    LogUtil.LogError("load SetHeadText Error!! objectType = " + cb.GetType());
                }

                if (callback != null)
                {
                    callback();
                }
            }
        }
        #endregion
    }
}
