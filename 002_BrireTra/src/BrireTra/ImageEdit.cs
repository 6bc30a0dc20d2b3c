/*
 * A Unity tool for cropping card art. It steps through card texture bundles in a folder and lets
 * the user drag and resize a selection box over each full image. The box is stored per card in
 * UVData.xml as a rectangle given in fractions of the texture. ImageEdit owns the UI: its drag
 * handlers move or scale the box, then call _calcRect, which turns the box into 0–1 coordinates
 * held in m_CurRect and previews the crop on a RawImage and on mesh materials. ImageManager lists
 * the bundles, loads textures and keeps the map from card name to rectangle, rewriting the XML on
 * every save. Opening a card goes the other way: _setUVData places the box from the stored
 * rectangle. The last three classes only hold constants.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;
using System.Globalization;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using GameDll;

namespace BrireTra
{
    /// <summary>
    /// 卡牌剪切工具
    /// </summary>
    [System.Serializable]
    public class ImageEdit : MonoBehaviour
    {
        //UI引用
        public RawImage m_SrcImage;
        public RawImage m_HeadImage;
        public Image m_SelectPanel;
        public Image m_ScalePanel;
        public MeshRenderer m_weapon;
        public MeshRenderer m_creature;
        public MeshRenderer m_creature1;
        public Button m_preBtn;
        public Button m_nextBtn;
        public Button m_svaeBtn;
        public Button m_OpenIdBtn;
        public InputField m_InputID;
        public Text m_IDText;
        public Text m_RectText;
        public Text m_UntreatedText;
        public Text m_CardNameText;
        public Text m_CardRuleText;

        //当前显示的纸牌图片
        private string m_strCurName = string.Empty;
        private UnityEngine.Texture m_CurTexture;
        /// <summary>
        /// Zero-based position of the shown card in m_ImageManager.m_FileList; it is set back to 0
        /// when an out-of-range index is opened.
        /// </summary>
        private int m_Index = 0;
        /// <summary>
        /// Selection box as fractions of the source image, with x and y measured from its
        /// lower-left corner. _calcRect rebuilds it after every drag, and OnSave stores it.
        /// </summary>
        private Rect m_CurRect;
        private ImageManager m_ImageManager;
        private CardDataEditor m_CardDataManager;

        /// <summary>
        /// m_offset and m_dragInited are shared by OnMove and OnScale. The first drag event of a
        /// gesture records the offset, and OnMouseUp clears both so the next gesture starts fresh.
        /// </summary>
        private Vector3 m_offset = Vector3.zero;
        private Vector3 m_MouseDownPos = Vector3.zero;
        private bool m_dragInited = false;
        /// <summary>
        /// Starting distance from the box to the scale handle, times the box's starting scale.
        /// OnScale divides the current distance by it to get the new uniform scale.
        /// </summary>
        private float m_Initlenth = 0;
        /// <summary>
        /// Set in Start. ImageManager.SetTexture runs its coroutine on this instance, so SetTexture
        /// must not be called before Start has run.
        /// </summary>
        public static ImageEdit m_Instance;

        /// <summary>
        /// Extra renderers, each paired with a card id. Their materials get that card's saved crop
        /// once the delayed load in WaitAndPrint runs.
        /// </summary>
        public OtherCreature[] m_OtherCreature;

        // Use this for initialization
        void Start()
        {
            m_Instance = this;

            // Dragging the selection box moves it; dragging the scale handle resizes it.
            EventTriggerListener.Get(m_SelectPanel.gameObject).onDrag = OnMove;
            EventTriggerListener.Get(m_ScalePanel.gameObject).onDrag = OnScale;

            // Both panels share OnMouseUp, so either gesture ends by resetting the drag state.
            EventTriggerListener.Get(m_SelectPanel.gameObject).onUp = OnMouseUp;
            EventTriggerListener.Get(m_ScalePanel.gameObject).onUp = OnMouseUp;

            EventTriggerListener.Get(m_preBtn.gameObject).onClick = OnPre;
            EventTriggerListener.Get(m_nextBtn.gameObject).onClick = OnNext;
            EventTriggerListener.Get(m_OpenIdBtn.gameObject).onClick = OnOpenID;

            EventTriggerListener.Get(m_svaeBtn.gameObject).onClick = OnSave;

            m_CurRect = new Rect();

            // Measured before any drag, so later scales are relative to the starting layout. With
            // a starting distance of 100 at scale 1, a handle dragged to 150 gives scale 1.5.
            m_Initlenth = Vector3.Distance(m_SelectPanel.transform.position, m_ScalePanel.transform.position);
            m_Initlenth *= m_SelectPanel.transform.localScale.x;

            // Init reads the XML and lists the bundle folder, so the file list is filled before
            // any card is opened.
            m_ImageManager = new ImageManager();
            m_ImageManager.Init();

            m_CardDataManager = new CardDataEditor();
            m_CardDataManager.Init();

            // The first card and the previews load after a fixed two-second wait, not in Start
            // itself.
            StartCoroutine(this.WaitAndPrint(2.0f));
        }
        /// <summary>
        /// Opens the card at m_Index (0 at startup), fills the untreated-card label, then applies
        /// each extra renderer's saved crop. An id with no saved data keeps the zero-size Rect from
        /// new Rect().
        /// </summary>
        IEnumerator WaitAndPrint(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            _openTextureFile(m_Index);
            _untreatedText();

            foreach (var v in m_OtherCreature)
            {
                var rn = v.meshRenderer;
                Material mm = rn.material;
                mm = rn.sharedMaterial;
                Rect rect = new Rect();
                m_ImageManager.GetUVDataByName(v.id.ToString(), ref rect);
                Texture tex = m_ImageManager.GetTexture(v.id.ToString());
                _setMeshRendererUV(v.meshRenderer, tex, rect);
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// The first drag event only records the offset between the box and the mouse, then
        /// returns, so the box does not jump to the cursor. Later events place the box at the mouse
        /// plus that offset and recompute the crop.
        /// </summary>
        public void OnMove(GameObject obj)
        {
            if (!m_dragInited)
            {
                m_MouseDownPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
                m_offset = obj.transform.position - m_MouseDownPos;
                m_dragInited = true;
                return;
            }
            Vector3 tempMouseClickWorldPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z) + m_offset;
            obj.transform.position = tempMouseClickWorldPos;
            _calcRect();
        }

        /// <summary>
        /// Handles the first event the same way OnMove does. After that, the handle's would-be
        /// position sets only the box's uniform scale, as its distance from the box divided by
        /// m_Initlenth; the handle itself is not moved here.
        /// </summary>
        public void OnScale(GameObject obj)
        {
            if (!m_dragInited)
            {
                m_MouseDownPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
                m_offset = obj.transform.position - m_MouseDownPos;
                m_dragInited = true;
                return;
            }
            Vector3 tempMouseClickWorldPos =new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z) + m_offset ;
            float l = Vector3.Distance(m_SelectPanel.transform.position, tempMouseClickWorldPos);
            m_SelectPanel.transform.localScale = Vector3.one * (l / m_Initlenth);

            _calcRect();
        }

        /// <summary>
        /// Recomputes the crop once more and clears the shared drag state. Without the reset, the
        /// next gesture would reuse the old offset.
        /// </summary>
        public void OnMouseUp(GameObject obj)
        {
            _calcRect();
            m_dragInited = false;
            m_MouseDownPos = Vector3.zero;
            m_offset = Vector3.zero;
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void OnSave(GameObject obj)
        {
            // Saves only when the current index is within the file list. SetUVData rewrites the
            // XML and recounts untreated files before the label is refreshed.
            if (m_ImageManager.m_FileList.Count > m_Index)
            {
                m_ImageManager.SetUVData(m_strCurName,m_CurRect);
                _untreatedText();
            }
        }

        /// <summary>
        /// 上一个
        /// </summary>
        public void OnPre(GameObject obj)
        {
            // No wrap-around: at the first card nothing happens.
            if (m_Index > 0 && m_ImageManager.m_FileList.Count > m_Index - 1)
            {
                _openTextureFile(m_Index - 1);
            }
        }

        /// <summary>
        /// 下一个
        /// </summary>
        public void OnNext(GameObject obj)
        {
            // Stops at the last card with no wrap-around.
            if (m_ImageManager.m_FileList.Count > m_Index + 1)
            {
                _openTextureFile(m_Index + 1);
            }
        }

        /// <summary>
        /// Opens the first listed file whose name contains the typed text, so typing 12 opens 1203
        /// if 1203 comes earlier in the list. Empty input does nothing.
        /// </summary>
        public void OnOpenID(GameObject obj)
        {
            string id = m_InputID.text;
            if (!id.Equals(string.Empty))
            {
                int index = m_ImageManager.GetFileIndexByName(id);
                if (index >=0)
                {
                    _openTextureFile(index);
                }else
                {
                    Debug.LogError("找不到文件:" + id);
                }
            }
        }

        /// <summary>
        /// 计算坐标比例
        /// </summary>
        private void _calcRect()
        {
            // RectTransform.rect is in local space, with its position at the lower-left corner
            // relative to the pivot. The box rect is therefore scaled by its localScale and
            // shifted by its localPosition so it lines up with the source image's rect.
            Rect parentSize = m_SrcImage.GetComponent<RectTransform>().rect;
            Rect childSize = m_SelectPanel.GetComponent<RectTransform>().rect;

            //换算场景下大小
            childSize.position *= m_SelectPanel.transform.localScale.x;
            childSize.size *= m_SelectPanel.transform.localScale.x;

            childSize.position += new Vector2(m_SelectPanel.GetComponent<RectTransform>().localPosition.x, m_SelectPanel.GetComponent<RectTransform>().localPosition.y);

            //计算比例
            float x = (childSize.position.x - parentSize.position.x) / parentSize.size.x;
            float y = (childSize.position.y - parentSize.position.y) / parentSize.size.y;
            float w = (childSize.size.x) / parentSize.size.x;
            float h = (childSize.size.y) / parentSize.size.y;

            m_CurRect = new Rect(x, y, w, h);

            // The head image and two meshes show only the cropped part, while m_creature1 gets the
            // whole texture and keeps its own tiling.
            _setRawImageUV(m_HeadImage, m_CurTexture, m_CurRect);
            _setMeshRenderer(m_creature1,m_CurTexture);
            _setMeshRendererUV(m_creature, m_CurTexture, m_CurRect);
            _setMeshRendererUV(m_weapon, m_CurTexture, m_CurRect);
            // The "n" format uses the current culture's number format; this label is for display
            // only.
            m_RectText.text = string.Format(" x: {0} y: {1} w: {2} h: {3}",x.ToString("n"), y.ToString("n"), w.ToString("n"), h.ToString("n"));
        }

        /// <summary>
        /// 设置图片显示方式
        /// </summary>
        private void _setRawImageUV(RawImage image, Texture texture, Rect rect)
        {
            image.texture = texture;
            image.uvRect = rect;
        }
        /// <summary>
        /// Maps the fractions onto the material: offset is the rect's lower-left corner and scale
        /// is its size, so (0.25, 0.33, 0.5, 0.33) shows that same part of the texture.
        /// </summary>
        private void _setMeshRendererUV(MeshRenderer renderer, Texture texture, Rect rect)
        {   
            // Reading material first gives the renderer its own material instance, which
            // sharedMaterial then returns, so these edits stay on this renderer.
            Material mm = renderer.material;
            mm = renderer.sharedMaterial;
            mm.mainTexture = texture;
            mm.mainTextureOffset = rect.position;
            mm.mainTextureScale = rect.size;
        }

        /// <summary>
        /// Sets only the texture and keeps the material's current offset and scale.
        /// </summary>
        private void _setMeshRenderer(MeshRenderer renderer, Texture texture)
        {
            Material mm = renderer.material;
            mm = renderer.sharedMaterial;
            mm.mainTexture = texture;
        }

        /// <summary>
        /// 打开图片文件
        /// </summary>
        /// <param name="index"></param>
        private void _openTextureFile(int index)
        {
            // Only the upper bound is checked; callers pass indices of 0 or more.
            if (m_ImageManager.m_FileList.Count > index)
            {
                m_strCurName = m_ImageManager.m_FileList[index];
                m_Index = index;

                // Shows the zero-based index against the count, so the last card reads as count-1
                // /count.
                m_IDText.text = "ID: " + m_strCurName + "   " + m_Index.ToString() + " /" + m_ImageManager.m_FileList.Count.ToString();

                // File names must be whole numbers, since Convert.ToInt32 throws on anything else.
                string name = m_CardDataManager.GetCardNameByIconId(Convert.ToInt32(m_strCurName));
                
                ECardType type = m_CardDataManager.GetCardTypeByIconId(Convert.ToInt32(m_strCurName));

                // Flags are tested in this order and the first match wins, so a card flagged both
                // Creature and Magic shows as a creature. A type that matches no branch keeps the
                // previous preview objects and an unmarked name.
                if((type & ECardType.Creature) > 0 || (type & ECardType.Hero) > 0)
                {
                    name += "   (生物牌)";
                    // Children named weaponSmall, heroweaponSmall and creatureSmall must exist
                    // under this transform; otherwise Find returns null and SetActive throws.
                    transform.Find("weaponSmall").gameObject.SetActive(false);
                    transform.Find("heroweaponSmall").gameObject.SetActive(false);
                    transform.Find("creatureSmall").gameObject.SetActive(true);
                }
                else if ((type & ECardType.Magic) > 0 || (type & ECardType.InstantMagic) > 0)
                {
                    name += "   (法术牌)";
                    transform.Find("weaponSmall").gameObject.SetActive(false);
                    transform.Find("heroweaponSmall").gameObject.SetActive(false);
                    transform.Find("creatureSmall").gameObject.SetActive(false);
                }
                else if ((type & ECardType.CreatureWeapon) > 0)
                {
                    name += "   (装备牌)";
                    transform.Find("weaponSmall").gameObject.SetActive(true);
                    transform.Find("heroweaponSmall").gameObject.SetActive(false);
                    transform.Find("creatureSmall").gameObject.SetActive(false);
                }
                else if ((type & ECardType.HeroWeapon) > 0)
                {
                    name += "   (装备牌)";
                    transform.Find("weaponSmall").gameObject.SetActive(false);
                    transform.Find("heroweaponSmall").gameObject.SetActive(true);
                    transform.Find("creatureSmall").gameObject.SetActive(false);
                }

                m_CardNameText.text = name;
                m_CardRuleText.text = m_CardDataManager.GetCardRuleByIconId(Convert.ToInt32(m_strCurName));

                // The texture is loaded synchronously from its bundle each time a card is opened.
                m_CurTexture = m_ImageManager.GetTexture(m_strCurName);
                m_SrcImage.texture = m_CurTexture;

                // On a hit, m_CurRect is overwritten with the saved rect and the box is placed
                // from it. On a miss, the box stays where the previous card left it, and _calcRect
                // then reads that placement as this card's crop.
                bool hasData = m_ImageManager.GetUVDataByName(m_strCurName, ref m_CurRect);

                if (hasData)
                {
                    _setUVData(m_CurRect);
                }
                _calcRect();
            }
            else
            {
                // An out-of-range index clears the name and returns to index 0 without reloading
                // the texture or the labels.
                m_strCurName = string.Empty;
                m_Index = 0;
            }
        }

        /// <summary>
        /// 设置图片框坐标
        /// </summary>
        private void _setUVData(Rect rectData)
        {
            // Reverses _calcRect. A fraction times the source size, minus the source pivot's
            // share, gives the box's lower-left corner relative to the source pivot.
            Rect parentSize = m_SrcImage.GetComponent<RectTransform>().rect;

            float x = rectData.position.x * parentSize.size.x - parentSize.size.x * m_SrcImage.GetComponent<RectTransform>().pivot.x;
            float y = rectData.position.y * parentSize.size.y - parentSize.size.y * m_SrcImage.GetComponent<RectTransform>().pivot.y;

            float w = rectData.size.x * parentSize.size.x;
            float h = rectData.size.y * parentSize.size.y;

            // Moves from the corner to the box's own pivot, because anchoredPosition places the
            // pivot.
            x += w * m_SelectPanel.GetComponent<RectTransform> ().pivot.x;
            y += h * m_SelectPanel.GetComponent<RectTransform> ().pivot.y;

            // Only the width sets the uniform scale; the height follows the box's own aspect. In
            // the _calcRect example, with centered pivots and a box 100 wide, x is -100+100=0, y
            // is 0 and the scale is 200/100=2.
            float scale = w / m_SelectPanel.GetComponent<RectTransform>().sizeDelta.x ;
            m_SelectPanel.GetComponent<RectTransform>().localScale = Vector3.one*scale;

            m_SelectPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        }
        
        /// <summary>
        /// 未处理卡片
        /// </summary>
        private void _untreatedText()
        {
            m_UntreatedText.text = string.Format("未处理的数量:{0}/{1}  ", m_ImageManager.m_untreatedFiles.Count, m_ImageManager.m_FileList.Count);

            // Lists at most nine untreated names after the count. With twelve untreated, names 0
            // to 8 are shown and then "...".
            for (int i = 0; i < m_ImageManager.m_untreatedFiles.Count; i++)
            {
                if(i>=9)
                {
                    if(i+1 < m_ImageManager.m_untreatedFiles.Count)
                    {
                        m_UntreatedText.text += "  ...";
                    }
                    break;
                }
                m_UntreatedText.text += "   " + m_ImageManager.m_untreatedFiles[i];
            }
        }
    }

    /// <summary>
    /// 纸牌图片资源处理类
    /// </summary>
    public class ImageManager
    {
        /// <summary>
        /// Set by Init and put in front of every texture load, so GetTexture and SetTexture need
        /// Init to have run first.
        /// </summary>
        private string m_DirectoryPath = string.Empty;

        /// <summary>
        /// Card names, each taken from a bundle file name up to its first dot, in the order
        /// GetFiles returns the files.
        /// </summary>
        public List<string> m_FileList;

        /// <summary>
        /// Names in m_FileList with no entry in m_FilesData; recomputed after each load and each
        /// save.
        /// </summary>
        public List<string> m_untreatedFiles;

        /// <summary>
        /// Saved crop per card name, as fractions of the texture; SaveData writes the XML from this
        /// map alone.
        /// </summary>
        private Dictionary<string, Rect> m_FilesData;

        public ImageManager()
        {
            m_FileList = new List<string>();
            m_untreatedFiles = new List<string>();
            m_FilesData = new Dictionary<string, Rect>();
        }

        /// <summary>
        /// Order matters: CalcUntreatedFiles compares the file list against the data read just
        /// before it.
        /// </summary>
        public void Init()
        {
            m_DirectoryPath = UnityEngine.Application.dataPath + "/../BundleDB/cardtexture/max/";
            ReadData();
            ReadTextureDirectoryInfo(m_DirectoryPath);
            CalcUntreatedFiles();
        }

        /// <summary>
        /// 读配置数据
        /// </summary>
        public void ReadData()
        {
            // Cleared first, so a missing file leaves no entries rather than stale ones.
            m_FilesData.Clear();
            string path = Application.dataPath + "/../UVData.xml";
            // In the editor, the copy in the data path's DataConfig folder is read instead.
            // SaveData writes that copy too in the editor, so both files match after a save.
            if (Application.isEditor)
            {
                path = Application.dataPath + "/DataConfig/UVData.xml";
            }

            if (!File.Exists(path))
            {
                return;
            }

            XmlDocument doc = new XmlDocument();
            // With no resolver, external references in the file are not fetched.
            doc.XmlResolver = null;
            doc.Load(path);
            XmlElement root = doc.DocumentElement;

            foreach (XmlElement node in root.SelectNodes("*"))
            {
                if (node.Name == "UVData")
                {
                    string id = node.GetAttribute("ID");
                    float x = float.Parse(node.GetAttribute("X"), CultureInfo.InvariantCulture);
                    float y = float.Parse(node.GetAttribute("Y"), CultureInfo.InvariantCulture);
                    float w = float.Parse(node.GetAttribute("W"), CultureInfo.InvariantCulture);
                    float h = float.Parse(node.GetAttribute("H"), CultureInfo.InvariantCulture);

                    // A duplicate ID makes Add throw and stops the read. A value that does not
                    // parse as an invariant-culture float also throws.
                    m_FilesData.Add(id, new Rect(x, y, w, h));
                }
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public void SaveData()
        {
            // Always written beside the data folder; this is the file ReadData reads outside the
            // editor.
            string path = Application.dataPath + "/../UVData.xml";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            if (File.Exists(path))
            {
                doc.Load(path);
                // Emptying the loaded document means the file is rebuilt wholly from m_FilesData.
                doc.RemoveAll();          //先清空
            }

            //创建类型声明节点
            XmlDeclaration xmldecl;
            xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(xmldecl);
            //创建根节点
            XmlElement root = doc.CreateElement("UVDatas");
            doc.AppendChild(root);

            foreach (var file in m_FilesData)
            {
                XmlElement childNode = doc.CreateElement("UVData");
                XmlAttribute id = doc.CreateAttribute("ID");
                id.InnerText = file.Key;
                childNode.Attributes.Append(id);
                XmlAttribute x = doc.CreateAttribute("X");
                // ToString uses the invariant culture, as ReadData and the game's TextureMgs parse
                // with it.
                x.InnerText = file.Value.x.ToString(CultureInfo.InvariantCulture);
                childNode.Attributes.Append(x);
                XmlAttribute y = doc.CreateAttribute("Y");
                y.InnerText = file.Value.y.ToString(CultureInfo.InvariantCulture);
                childNode.Attributes.Append(y);
                XmlAttribute w = doc.CreateAttribute("W");
                w.InnerText = file.Value.width.ToString(CultureInfo.InvariantCulture);
                childNode.Attributes.Append(w);
                XmlAttribute h = doc.CreateAttribute("H");
                h.InnerText = file.Value.height.ToString(CultureInfo.InvariantCulture);
                childNode.Attributes.Append(h);

                root.AppendChild(childNode);
            }
            //保存好的xml文件
            doc.Save(path);
            if(Application.isEditor)
            {
                doc.Save(Application.dataPath + "/DataConfig/UVData.xml");
            }
            // Recounted here so the label refresh in OnSave sees the new entry.
            CalcUntreatedFiles();
        }

        public void ReadTextureDirectoryInfo(string path)
        {
            // A missing folder logs an error and leaves the previous list as it was.
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                Debug.LogError("路径错误: " + path);
                return;
            }
            m_FileList.Clear();
            FileInfo[] fileInfos = dir.GetFiles();
            foreach (FileInfo fileInfo in fileInfos)
            {
                // Any name containing .meta or .manifest is skipped, not only names ending with
                // them.
                if (fileInfo.Name.Contains(".meta"))
                {
                    continue;
                }
                else if (fileInfo.Name.Contains(".manifest"))
                {
                    continue;
                }
                // Keeps the part before the first dot, so 1203.ab becomes 1203. Two files with the
                // same stem give duplicate entries.
                m_FileList.Add(fileInfo.Name.Split('.')[0]);
            }
        }

        /// <summary>
        /// 计算未处理的卡片
        /// </summary>
        public void CalcUntreatedFiles()
        {
            m_untreatedFiles.Clear();
            foreach (string file in m_FileList)
            {
                string filekey = file;
                // Data entries for files not in the folder are ignored.
                if (!m_FilesData.ContainsKey(filekey))
                {
                    m_untreatedFiles.Add(file);
                }
            }
        }
        /// <summary>
        /// 获取图片对象
        /// </summary>
        public Texture GetTexture(string name)
        {
            // The bundle is looked up at the folder plus the name as given, with nothing appended,
            // and the asset inside must have the same name.
            string filePath = m_DirectoryPath + name;
            AssetBundle bundle = AssetBundle.LoadFromFile(filePath);
            if (bundle != null)
            {
                Texture tex;
                tex = bundle.LoadAsset(name) as Texture;
                // Unload(false) frees the bundle but keeps the loaded texture.
                bundle.Unload(false);
                return tex;
            }
            Debug.LogError("加载图片文件失败: " + filePath);
            return null;
        }

        /// <summary>
        /// 异步获取图片对象
        /// </summary>
        public void SetTexture(string name, System.Object cb, UnityAction call)
        {
            // Returns at once; cb is filled later, when the coroutine on ImageEdit.m_Instance
            // finishes loading.
            string filePath = "file:///" + m_DirectoryPath + name;
            ImageEdit.m_Instance.StartCoroutine(loadTexture1(filePath, name, cb, call));
        }
        /// <summary>
        /// cb may be a Material or a RawImage. call runs whenever cb is not null, even if its type
        /// matched neither. If the bundle has no texture of that name, the target gets null.
        /// </summary>
        private IEnumerator loadTexture1(string path, string name, System.Object cb, UnityAction call)
        {
            using (WWW www = new WWW(path))
            {
                yield return www;
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    Texture tex = null;
                    AssetBundle bundle = www.assetBundle;
                    if (bundle != null)
                    {
                        tex = bundle.LoadAsset(name) as Texture;

                        if (cb != null)
                        {
                            // Unity's object-to-bool conversion is false for null, so this branch
                            // is a type test.
                            if (cb as Material)
                            {
                                (cb as Material).mainTexture = tex;
                            }
                            else if (cb as RawImage)
                            {
                                (cb as RawImage).texture = tex;
                            }
                            else
                            {
                                Debug.LogError("加载图片文件失败!! objectType = " + cb.GetType());
                            }

                            if (call != null)
                            {
                                call();
                            }
                        }

                        bundle.Unload(false);
                    }
                }
                else
                {
                    Debug.LogError("加载图片文件失败: " + path);
                }
            }
        }
        /// <summary>
        /// 获取坐标尺寸
        /// </summary>
        public bool GetUVDataByName(string name, ref Rect rect)
        {
            string key = name;
            // On a miss, rect is left as the caller passed it.
            if (m_FilesData.ContainsKey(key))
            {
                rect = m_FilesData[key];
                return true;
            }
            return false;
        }

        /// <summary>
        /// 坐标尺寸:name = 文件名
        /// </summary>
        public void SetUVData(string name, Rect rect)
        {
            // Adds or overwrites the entry, then rewrites the whole XML at once, so every save
            // goes to disk.
            m_FilesData[name] = rect;
            SaveData();
        }

        /// <summary>
        /// 根据名称获取文件Index
        /// </summary>
        public int GetFileIndexByName(string name)
        {
            // Null or empty returns -1 before the search; every name contains the empty string, so
            // the search would otherwise match the first file.
            if(name == null || name.Equals(string.Empty))
            {
                return -1;
            }
            for (int i = 0; i < m_FileList.Count; i++)
            {
                // Substring match; the first hit wins.
                if (m_FileList[i].Contains(name))
                {
                    return i;
                }
            }
            return -1;
        }
    }

    /// <summary>
    /// 方向
    /// </summary>
    public class DirectionStr
    {
        public static String Left = "L";
        public static String Mid = "M";
        public static String Right = "R";
        /// <summary>
        /// List takes the three references when the type is initialized, so reassigning Left later
        /// does not change List.
        /// </summary>
        public static String[] List = { Left, Mid, Right };
    }

    /// <summary>
    /// 字体
    /// </summary>
    public class MFontType
    {
        public static String System = "Text";
        public static String Art = "TextLIS";
        public static String Bitmap = "Bitmap";
        public static String Sample = "Sample";
    }

    /// <summary>
    /// 颜色
    /// </summary>
    public class MyColor
    {
        /// <summary>
        /// Each channel is a 0–255 value divided by 256, so green's 146 becomes about 0.57.
        /// </summary>
        public static Color green = new Color(59.0f / 256.0f, 146.0f / 256.0f, 77.0f / 256.0f);
        public static Color red = new Color(131.0f / 256.0f, 0.0f / 256.0f, 0.0f / 256.0f);
        public static Color blue = new Color(0.0f / 256.0f, 48.0f / 256.0f, 255.0f / 256.0f);
        public static Color black = new Color(77.0f / 256.0f, 60.0f / 256.0f, 44.0f / 256.0f);
        public static Color brown = new Color(36.0f / 256.0f, 20.0f / 256.0f, 0.0f / 256.0f);

        public static Color green2 = new Color(48.0f / 256.0f, 92.0f / 256.0f, 75.0f / 256.0f);
        public static Color gray2 = new Color(148.0f / 256.0f, 124.0f / 256.0f, 97.0f / 256.0f);
        public static Color white2 = new Color(241.0f / 256.0f, 229.0f / 256.0f, 215.0f / 256.0f);


    }
}
