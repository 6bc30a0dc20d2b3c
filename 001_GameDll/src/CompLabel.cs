/*
 * Lays out a flowing line-wrapped UI panel of text pieces, face icons, images, voice buttons,
 * blank spaces and rich text, all described by a JSON list stored under "Lbs". Each public Append
 * method calls Init, builds one JSON item, adds it to that list and passes it to AppendLayout,
 * which sends it by its "TP" code to a placement helper. The helpers create children, put them at
 * the shared cursor (m_X, m_Y) and register them through AddRectTrans, which moves the cursor
 * right. ChangeLine settles the current line's vertical positions and moves the cursor down, and
 * CreateWithJsonStr rebuilds everything from a JSON string. Static helpers map colors to string
 * keys, create fonts and sample objects, and pull plain text back out of item lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using GamePlugin;

namespace GameDll
{
	/// <summary>
	/// Children are anchored at this object's top-left corner: m_Y starts at 0 and goes negative as
	/// lines are added, so every child's y is zero or below.
	/// </summary>
	public class CompLabel : MonoBehaviour
	{
		/// <summary>
		/// Starting height of every line; each item taller than the current value raises it, and
		/// ChangeLine resets it.
		/// </summary>
		public static float S_MINLIMITHEIGHT = 1.0f; 
		/// <summary>
		/// Width treated as "no limit"; RefreshLinePosY centers inside m_MaxLimitWidth only when
		/// the limit is below this value.
		/// </summary>
		public static float S_NOLIMITEDWIDTH = 2048;

		/// <summary>
		/// These values are the "TP" codes stored in each JSON item. AppendLayout has branches for
		/// Text, Image, Sound, Space and RichText; an item with any other code only repositions the
		/// current line and resizes the panel.
		/// </summary>
		public enum ECompLabelType
		{
			Text=0,Image,Button,Sound,Video,Space,RichText
		};

		/// <summary>
		/// Set only by CreateWithJsonStr, after layout, so it also holds the "ID" values that
		/// RefreshLayout writes into each item.
		/// </summary>
		public string m_JsonString = "";

		/// <summary>
		/// Name-to-Color table shared by every instance; GetColorKeyString adds a new entry for
		/// each color it cannot find, so the table grows over the process's life.
		/// </summary>
		static Hashtable s_DefineColors;

		/// <summary>
		/// Horizontal pen position where the next item's left edge goes.
		/// </summary>
		private float m_X;
		/// <summary>
		/// Top of the current line; zero for the first line and negative after each ChangeLine.
		/// </summary>
		private float m_Y;
		/// <summary>
		/// Vertical gap ChangeLine adds between a line's bottom and the next line's top.
		/// </summary>
		private float m_LineSpace = 3;
		/// <summary>
		/// Height of the current line, the largest height of any item placed on it so far.
		/// </summary>
		private float m_Height = S_MINLIMITHEIGHT;
		/// <summary>
		/// Farthest right edge reached by any line, capped at m_MaxLimitWidth; it is the panel's
		/// reported width.
		/// </summary>
		private float m_MaxWidth;
		/// <summary>
		/// Wrap width; Start turns a value of 0 into S_NOLIMITEDWIDTH.
		/// </summary>
		public float m_MaxLimitWidth=S_NOLIMITEDWIDTH;
		/// <summary>
		/// Each new line starts at m_IndentCounter * m_IndentSpace; for example counter 2 and space
		/// 60 give a start x of 120.
		/// </summary>
		private float m_IndentSpace = 60;
		private int m_IndentCounter;
		/// <summary>
		/// Last item ID handed out. Append methods increment it before use, so the first item after
		/// a fresh component gets 1.
		/// </summary>
		public int m_Sid;
		/// <summary>
		/// Children on the current line, kept so RefreshLinePosY can move them again as taller
		/// items join the line.
		/// </summary>
		private List<RectTransform> m_LastLineTrans = new List<RectTransform>();
		/// <summary>
		/// Root object of the form { "Lbs": [ ... ] }; every layout pass reads items from its "Lbs"
		/// array.
		/// </summary>
		private JsonData m_JsonData;

        /// <summary>
        /// Callback delegates keyed by their GetHashCode; the int key is stored in an item's "CF"
        /// field.
        /// </summary>
        private Hashtable m_CallBackFuns = new Hashtable();
        /// <summary>
        /// Callback arguments keyed by their GetHashCode; the key is stored in an item's "CA"
        /// field.
        /// </summary>
        private Hashtable m_CallBackArgs = new Hashtable();
        /// <summary>
        /// Sprites keyed by the string form of their hash code, which AppendSprite stores in the
        /// item's "CT" field.
        /// </summary>
        private Hashtable m_SpritesMap = new Hashtable();
        /// <summary>
        /// Created on first use by pAppendText; sample transforms keyed by hash code, read back by
        /// CreateLab through "CT".
        /// </summary>
        private Hashtable m_TextSamples;

        //为文字提供的属性
        private string m_DefaultFontStyle = MFontType.System;
        /// <summary>
        /// Used when an item has no "SZ" or one that is not an integer above 1.
        /// </summary>
        private int m_DefaultFontSize = 38;
        /// <summary>
        /// Used when an item's "C" name is not in s_DefineColors.
        /// </summary>
        private Color m_DefaultColor = Color.white;

        /// <summary>
        /// Only Center changes placement in RefreshLinePosY; every other value keeps the x each
        /// item got when placed.
        /// </summary>
        public TextAlignment m_TextAlignment = TextAlignment.Left;

		/// <summary>
		/// Builds the table once. Init, Start and GetColorKeyString all call it, so the table
		/// exists before GetFontColor looks names up; the null check stops a second build, which
		/// would throw on Hashtable.Add with existing keys.
		/// </summary>
		private static void InitDefineColors()
		{
			if (s_DefineColors == null)
			{
				s_DefineColors = new Hashtable ();
				s_DefineColors.Add ("red",Color.red);
				s_DefineColors.Add ("blue",Color.blue);
				s_DefineColors.Add ("white",Color.white);
				s_DefineColors.Add ("black",Color.black);
				s_DefineColors.Add ("green",Color.green);
				s_DefineColors.Add ("grey",Color.grey);
				s_DefineColors.Add ("yellow",Color.yellow);

				s_DefineColors.Add ("my_red",MyColor.red);
				s_DefineColors.Add ("my_blue",MyColor.blue);
				s_DefineColors.Add ("my_black",MyColor.black);
				s_DefineColors.Add ("my_green",MyColor.green);
				s_DefineColors.Add ("my_brown",MyColor.brown);
				s_DefineColors.Add ("my_green2",MyColor.green2);
				s_DefineColors.Add ("my_gray2",MyColor.gray2);
				s_DefineColors.Add ("my_white2",MyColor.white2);
			}
		}

        public void SetDefaultColor(Color color) {
            m_DefaultColor = color;
        }

        public void SetDefaultFont(string fontname) {
            m_DefaultFontStyle = fontname;
        }

        public void SetDefaultSize(int size) {
            m_DefaultFontSize = size;
        }

        /// <summary>
        /// Width is m_MaxWidth; height is the current line's bottom. Example: after one 40-high
        /// line, a break and a second 40-high line, m_Y = -(40 + 3) = -43, so the height is 43 + 40
        /// = 83.
        /// </summary>
        public Vector2 GetPanelSize() {
            return new Vector2(m_MaxWidth, -m_Y + m_Height);
        }

		/// <summary>
		/// Init only creates an empty list when none exists, and the parsed string then replaces
		/// m_JsonData. The string must be an object with an "Lbs" array, because RefreshLayout
		/// indexes that key.
		/// </summary>
		public void CreateWithJsonStr(string str)
		{
			this.Init ();

			m_JsonData = JsonMapper.ToObject (str);
			RefreshLayout ();
			m_JsonString = JsonMapper.ToJson(m_JsonData);
		}
        /// <summary>
        /// Wraps strlbs, a comma-separated run of items, in an "Lbs" array. It returns the given
        /// property of the first item whose "TP" equals type, where a missing "TP" counts as 0
        /// (Text), or null if there is none. Example: strlbs {'TP':1,'CT':'k'} with type 1 and prop
        /// "CT" returns "k".
        /// </summary>
        public static string GetJsonFormatVal(string strlbs, int type, string prop)
        {
            string ret = null;
            var lbs = JsonMapper.ToObject("{\"Lbs\":[" + strlbs + "]}");
            JsonData js = lbs["Lbs"];
            for (int i = 0; i < js.Count; i++)
            {
                JsonData lb = js[i];
                if (lb == null)
                    continue;
                int tp = 0;
                if (lb.Keys.Contains("TP")) {
                    int.TryParse("" + lb["TP"], out tp);
                }

                if (type == tp && lb.Keys.Contains(prop))
                    return "" + lb[prop];


            }

            return ret;
        }
		/// <summary>
		/// Destroys all children, resets the cursor to (0, 0) without indent, clears the line and
		/// name maps, then lays the stored items out again in list order.
		/// </summary>
		private void RefreshLayout()
		{
			//要迭代一次
			Util.SafeDestroyObjectChildren (this.transform);
			JsonData rlbs = m_JsonData["Lbs"];

			m_X = 0;
			m_Y = 0;
			m_Height = S_MINLIMITHEIGHT;
			m_MaxWidth = 0;
			m_TransMap = new Hashtable ();
			m_LastLineTrans.Clear ();
			int count = rlbs.Count;
			for (int i = 0; i <count; i++)
			{
				JsonData lb = rlbs[i];
				if (lb == null)
					continue;
				// IDs are rewritten to list positions, so after a rebuild child names and
				// GetPropById follow each item's index.
				lb ["ID"] = i;
				AppendLayout (lb);
			}
			// Keeps later Append IDs ahead of every index just assigned; with 5 items m_Sid
			// becomes at least 4 and the next append gets at least 5.
			m_Sid = Mathf.Max (m_Sid, count - 1);
		}

		/// <summary>
		/// Safe to call before every append. The empty list, the cursor reset and a new name map
		/// are created only when there is no data yet, so a panel that already has items keeps its
		/// cursor.
		/// </summary>
		public void Init()
		{
			InitDefineColors ();

			if (m_JsonData == null) {
				m_JsonData = JsonMapper.ToObject ("{'Lbs':[]}");
				m_X=m_IndentCounter * m_IndentSpace;
				m_Y = 0;

				m_TransMap = new Hashtable ();
			}
		}

		/// <summary>
		/// A width limit left at 0 would make pAppendTextLab split text at once, so 0 is read as
		/// "no limit".
		/// </summary>
		void Start ()
		{
			InitDefineColors ();

			if (m_MaxLimitWidth == 0)
				m_MaxLimitWidth = S_NOLIMITEDWIDTH;
		}

        /// <summary>
        /// Linear scan comparing each item's "ID" (missing counts as 0). It returns the stored
        /// JsonData itself, so edits to it show up on the next RefreshLayout.
        /// </summary>
        public JsonData GetPropById(int id)
        {
            JsonData rlbs = m_JsonData["Lbs"];
            for (int i = 0; i < rlbs.Count; i++)
            {
                JsonData lb = rlbs[i];
                if (GetSid(lb) == id)
                {
                    return lb;
                }
            }
            return null;
        }

        //计算每行每列的位置
		private void RefreshLinePosY()
		{
            //计算所有子体的宽度
            float x0 = 0;
            // For Center, x0 is where the line starts. Example: limit 600 and items 100 and 200
            // wide give x0 = (600 - 300) / 2 = 150. With no limit, or a line wider than the limit,
            // x0 = -sum / 2, which centers the line on this object's left edge.
            if (this.m_TextAlignment == TextAlignment.Center) {
                float sum_width = 0;
                foreach (RectTransform rectTrans in m_LastLineTrans)
                {
                    if(rectTrans!=null)
                    sum_width += rectTrans.sizeDelta.x;
                }

                if (sum_width <= m_MaxLimitWidth && m_MaxLimitWidth < S_NOLIMITEDWIDTH)
                {
                    x0 = (m_MaxLimitWidth - sum_width) / 2;
                }
                else {
                    x0 = -sum_width / 2;
                }
            }
            float sumWidth = x0;
			foreach(RectTransform rectTrans in m_LastLineTrans)
			{
				if (rectTrans != null)
				{
					// Centers each item vertically in the line. Example: line height 40 and item
					// height 20 give offy 20, so the item's top sits at m_Y - 10. AppendLayout
					// calls this after every item, so earlier items move down when a taller one
					// joins.
					float offy = m_Height - rectTrans.sizeDelta.y;
					
					Vector3 vec = rectTrans.localPosition;
					vec.y = m_Y - offy / 2;

                    // Only Center rewrites x, packing the items side by side from x0 in list
                    // order.
                    if (this.m_TextAlignment == TextAlignment.Center)
                    {
                        vec.x = sumWidth;
                        sumWidth += rectTrans.sizeDelta.x;
                    }

					rectTrans.localPosition = vec;
				}
			}
		}

		/// <summary>
		/// Order matters: the finished line is positioned with its own m_Y and m_Height before they
		/// change, and the list is cleared afterwards so later calls never move that line again.
		/// </summary>
		private void ChangeLine()
		{
            RefreshLinePosY();
			m_X = m_IndentCounter * m_IndentSpace;
			m_Y -= m_Height + m_LineSpace;

			m_Height = S_MINLIMITHEIGHT;

			m_LastLineTrans.Clear ();
		}
        /// <summary>
        /// "CF" is parsed as the int key into m_CallBackFuns; a missing entry makes the Hashtable
        /// indexer return null, which the cast keeps as null.
        /// </summary>
        private ComplLabelAction GetCallFun(JsonData lb)
        {
            if (lb.Keys.Contains("CF"))
            {
                int cf = 0;
                if (int.TryParse("" + lb["CF"], out cf))
                {
                    return (ComplLabelAction)(m_CallBackFuns[cf]);
                }
            }

            return null;
        }
        /// <summary>
        /// Same lookup as GetCallFun, using "CA" and m_CallBackArgs.
        /// </summary>
        private object GetCallArg(JsonData lb)
        {
            if (lb.Keys.Contains("CA"))
            {
                int ca = 0;
                if (int.TryParse("" + lb["CA"], out ca))
                {
                    return m_CallBackArgs[ca];
                }
            }

            return null;
        }

        /// <summary>
        /// "SZ" must parse as an int above 1. pAppendText stores AppendText's default size 0, which
        /// fails the check, so that text gets m_DefaultFontSize (38 unless SetDefaultSize changed
        /// it).
        /// </summary>
        private int GetFontSize(JsonData lb)
        {
            if (lb.Keys.Contains("SZ"))
            {
                int sz = 0;
                if (int.TryParse("" + lb["SZ"], out sz) && sz > 1)
                {
                    return sz;
                }
            }
            return this.m_DefaultFontSize;
        }

        /// <summary>
        /// Missing or non-integer "ID" gives 0.
        /// </summary>
        private int GetSid(JsonData lb)
        {
            if (lb.Keys.Contains("ID"))
            {
                int id = 0;
                if (int.TryParse("" + lb["ID"], out id))
                {
                    return id;
                }
            }
            return 0;
        }
        /// <summary>
        /// Counts label pieces made for the item so far; missing or unparsable gives 0.
        /// </summary>
        public int GetWrapNum(JsonData lb)
        {
            //自动换行后的行数
            if (lb.Keys.Contains("WrapNum"))
            {
                int wrapSid = 0;
                if (int.TryParse("" + lb["WrapNum"], out wrapSid))
                {
                    return wrapSid;
                }
            }
            return 0;
        }
        /// <summary>
        /// "NM" is compared with MFontType constants elsewhere; without it the SetDefaultFont value
        /// is used.
        /// </summary>
        private string GetFontName(JsonData lb)
        {
            if (lb.Keys.Contains("NM"))
            {
                return "" + lb["NM"];
            }
            return m_DefaultFontStyle;
        }

        /// <summary>
        /// The meaning of "CT" depends on the item type: a sprite key for images, a sound path for
        /// sounds, a sample hash for text. A missing value gives an empty string.
        /// </summary>
        private string GetResKey(JsonData data)
        {
            if (data.Keys.Contains("CT"))
            {
                return "" + data["CT"];
            }
            return "";
            
        }

        /// <summary>
        /// Gives 0 when "CT" is missing or not an integer, and CreateLab treats 0 as "no sample".
        /// </summary>
        private int GetResKeyAsInt(JsonData data)
        {
            string resKey = GetResKey(data);
            if (resKey.Length > 0)
            {
                int key = 0;
                if (int.TryParse(resKey, out key))
                {
                    return key;
                }
            }

            return 0;
        }

        /// <summary>
        /// "W" parsed as float; missing or unparsable gives 0, which CreateImagePanel reads as "use
        /// the sprite's width".
        /// </summary>
        private float GetWidthAsFloat(JsonData lb)
        {
            if (lb.Keys.Contains("W"))
            {
                float w = 0;
                if (float.TryParse("" + lb["W"], out w))
                {
                    return w;
                }
            }
            return 0;
            
        }
        private float GetGapWidthAsFloat(JsonData lb) {
            if (lb.Keys.Contains("GW"))
            {
                float w = 0;
                if (float.TryParse("" + lb["GW"], out w))
                {
                    return w;
                }
            }
            return 0;
        }
        
        /// <summary>
        /// "H" parsed as float; missing or unparsable gives 0.
        /// </summary>
        private float GetHeightAsFloat(JsonData lb)
        {
            if (lb.Keys.Contains("H"))
            {
                float h = 0;
                if (float.TryParse("" + lb["H"], out h))
                {
                    return h;
                }
            }
            return 0;
        }

        private string GetTimeKey(JsonData data)
        {
            if (data.Keys.Contains("TM"))
            {
                return "" + data["TM"];
            }
            return "";
        }

        /// <summary>
        /// Missing "DR" falls back to DirectionStr.Left.
        /// </summary>
        private string GetDirection(JsonData data)
        {
            if (data.Keys.Contains("DR"))
            {
                return "" + data["DR"];
            }
            return DirectionStr.Left;
        }
        /// <summary>
        /// Looks the "C" name up in s_DefineColors. Names made by GetColorKeyString in this process
        /// are registered there; an unregistered name falls back to m_DefaultColor.
        /// </summary>
        private Color GetFontColor(JsonData lb)
        {
            if (lb.Keys.Contains("C") && s_DefineColors.ContainsKey("" + lb["C"]))
            {
                return (Color)(s_DefineColors["" + lb["C"]]);
            }
            return m_DefaultColor;
        }

        /// <summary>
        /// Each flag counts only when it parses to exactly 1; any other value or a missing key
        /// counts as off.
        /// </summary>
        private FontStyle GetFontStyle(JsonData lb)
        {
            int bold = 0, iti = 0;
            if (lb.Keys.Contains("B"))
            {
                int.TryParse("" + lb["B"], out bold);
            }
            if (lb.Keys.Contains("I"))
            {
                int.TryParse("" + lb["I"], out iti);
            }
            if (bold == 1 && iti == 1)
            {
                return FontStyle.BoldAndItalic;
            }
            else if (bold == 1)
            {
                return FontStyle.Bold;
            }
            else if (iti == 1)
            {
                return FontStyle.Italic;
            }
            else
            {
                return FontStyle.Normal;
            }
        }
        /// <summary>
        /// Child name to RectTransform. When two children share a name, the first one registered
        /// stays. Init (with no data) and RefreshLayout replace it.
        /// </summary>
        public Hashtable m_TransMap;
        /// <summary>
        /// Advances the cursor by the item's width and widens the panel up to the limit. Example:
        /// limit 500 and m_X reaching 620 leave m_MaxWidth at 500. The item also joins the current
        /// line for later repositioning.
        /// </summary>
        private void AddRectTrans(RectTransform rtrans)
        {
            rtrans.localRotation = Quaternion.Euler(0, 0, 0);

            m_X += rtrans.sizeDelta.x;

            m_MaxWidth = Mathf.Max(m_X, m_MaxWidth);

            m_MaxWidth = Mathf.Min(this.m_MaxLimitWidth, m_MaxWidth);


            string key = rtrans.gameObject.name;
            if (!m_TransMap.ContainsKey(key))
            {
                m_TransMap[key] = rtrans;
            }

            m_LastLineTrans.Add(rtrans);
        }

        /// <summary>
        /// Keys are child names: the item ID, or ID_n for later pieces of wrapped text.
        /// </summary>
        public RectTransform GetRectTrans(string key)
        {
            if (m_TransMap.ContainsKey(key))
            {
                return (RectTransform)m_TransMap[key];
            }
            return null;
        }

        /// <summary>
        /// Shared by all instances; keys join the font name and size, for example name "X" at size
        /// 38 gives "X38".
        /// </summary>
        private static Dictionary<string, Font> m_FontCache;
        /// <summary>
        /// Uses the font of the "uisamples" object with this name, and GetArtFontGameObj falls back
        /// to the "Text" object when the name is missing. An OS Arial font is created only when
        /// that asset is unavailable. A null font is not cached, so the next call tries again.
        /// </summary>
        public static Font CreateFont(string FontName, int size)
        {
            if (m_FontCache == null)
            {
                m_FontCache = new Dictionary<string, Font>();
            }
            string key = FontName + size.ToString();

            if (!m_FontCache.ContainsKey(key))
            {
                            
                Font ft = null;
                
                //艺术字
                GameObject gameObj = GetArtFontGameObj(FontName);
                if (gameObj != null)
                {
                    ft = gameObj.GetComponent<Text>().font;

                }
                else
                {
                    ft = Font.CreateDynamicFontFromOSFont("Arial", size);
                }

                if (ft != null)
                {
                    m_FontCache.Add(key, ft);
                }

                return ft;

            }
            return m_FontCache[key];
            
        }

        /// <summary>
        /// Makes one text child sized width by height at the cursor. The Sample font clones the
        /// stored sample (keeping its font and style, with its children removed); otherwise a new
        /// Text gets its font and style from the item. The label is then registered through
        /// AddRectTrans.
        /// </summary>
        private RectTransform CreateLab(string text, JsonData prop, float width, int height,bool isRich= false)
        {
            GameObject obj = null;


            if (GetFontName(prop) == MFontType.Sample)
            {
                int sid = GetResKeyAsInt(prop);
                if (sid != 0)
                {
                    if (this.m_TextSamples != null && this.m_TextSamples[sid] != null)
                    {
                        Transform sample = m_TextSamples[sid] as Transform;
                        if (sample != null)
                        {
                            obj = GameObject.Instantiate(sample.gameObject);
                            Util.SafeDestroyObjectChildren(obj.transform);
                        }

                    }
                }

            }

            //新建
            if (obj == null)
            {
                obj = new GameObject();
                obj.AddComponent<Text>();

                Text txt = obj.GetComponent<Text>();
                txt.supportRichText = isRich;

                txt.font = CreateFont(GetFontName(prop), GetFontSize(prop));
                txt.fontStyle = GetFontStyle(prop);
            }
            

            // The top-left pivot and anchors match the layout's coordinates, in which the cursor
            // marks an item's top-left corner.
            RectTransform rect = obj.transform as RectTransform;
            obj.SetActive(true);

            obj.transform.SetParent(this.transform);
            rect.pivot = new Vector2(0, 1);
            rect.anchorMax = new Vector2(0, 1);
            rect.anchorMin = new Vector2(0, 1);


            // WrapNum is stored in the item's JSON and goes up by one for each label piece. The
            // first piece is named after the ID, and later pieces are named ID_1, ID_2 and so on.
            // AppendLayout resets the saved value to zero before the item is laid out again.
            int wrapSid = GetWrapNum(prop);
            wrapSid++;
            prop["WrapNum"] = wrapSid;
            if (wrapSid <= 1)
            {
                obj.name = "" + GetSid(prop);
            }
            else {
                obj.name = "" + GetSid(prop) + "_"+(wrapSid - 1);
            }         

            Text lbl = obj.GetComponent<Text>();
            lbl.enabled = true;
            lbl.color = GetFontColor(prop);
            lbl.text = text;
            lbl.fontSize = GetFontSize(prop);

            // Only plain Bold is changed: it becomes Normal with a Shadow at zero distance in the
            // text color. BoldAndItalic is left as it is.
            if (lbl.fontStyle == FontStyle.Bold)
            {
                lbl.fontStyle = FontStyle.Normal;
                Shadow shadow = obj.GetComponent<Shadow>();
                if (shadow == null)
                {
                    shadow = obj.AddComponent<Shadow>();
                }
                shadow.enabled = true;
                shadow.effectColor = lbl.color;
                shadow.effectDistance = new Vector2(0, 0);
                shadow.useGraphicAlpha = false;
            }
            

            

            // Text may spill outside its computed box instead of being clipped.
            lbl.verticalOverflow = VerticalWrapMode.Overflow;
            lbl.horizontalOverflow = HorizontalWrapMode.Overflow;
            

            rect.localScale = new Vector3(1, 1, 1);
            rect.localPosition = new Vector3 (m_X, m_Y, 0);
			rect.sizeDelta = new Vector2 (width, height);
            lbl.alignment = TextAnchor.MiddleLeft;

            lbl.raycastTarget = false;

            lbl.resizeTextForBestFit = true;
            // Rich text takes the full limit width, wraps inside it and lets a ContentSizeFitter
            // grow its height; AppendLayout then reads preferredHeight for the line height.
            if (lbl.supportRichText)
            {
                rect.sizeDelta = new Vector2(this.m_MaxLimitWidth, height);
                lbl.resizeTextForBestFit = false;
                lbl.verticalOverflow = VerticalWrapMode.Overflow;
                lbl.horizontalOverflow = HorizontalWrapMode.Wrap;
                ContentSizeFitter cs=obj.AddComponent<ContentSizeFitter>();
                cs.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            }

            // The click handler reads "CF" and "CA" again when clicked, so it uses whatever
            // m_CallBackFuns holds at that moment; after Clear empties the tables the lookup
            // returns null and the click does nothing.
            if (GetCallFun(prop) != null)
            {
                //有回调
                lbl.raycastTarget = true;
                obj.AddComponent<Button>();
                UiUtil.BtnAddOnClickListener(obj, () =>
                {
                    ComplLabelAction callFun =GetCallFun(prop);
                    if (callFun != null)
                    {
                        callFun(GetCallArg(prop));
                    }
                }, true, true);
            }
			AddRectTrans (rect);
            return rect;
		}

        /// <summary>
        /// Measures each character's advance and splits the text at a real newline, at the two
        /// characters backslash and 'n', or where the running width passes the space left on the
        /// line. It emits the piece before the split, calls ChangeLine and recurses on the rest.
        /// Text with a callback is never split, so it stays one clickable label even when it runs
        /// past the limit.
        /// </summary>
        private void pAppendTextLab(string str, JsonData prop)
        {
            //分解成字块
            float leftWidth = this.m_MaxLimitWidth - this.m_X;

            FontStyle fontStyle = GetFontStyle(prop);
            string FontName = GetFontName(prop);
            int fontSize = GetFontSize(prop);

            Font mFont = CreateFont(FontName, fontSize);
            // Dynamic fonts only report CharacterInfo for characters already rendered into their
            // texture, so this request comes before any measuring.
            mFont.RequestCharactersInTexture(str, fontSize, fontStyle);


            bool autoChange = true;
            if (GetCallFun(prop) != null)
            {
                autoChange = false;
            }


            int len = 0;

            int maxHeight = 0;
            for (int i = 0; i < str.Length; i++)
            {
                CharacterInfo chInfo;
                // A character the font cannot report counts fontSize wide and leaves the height
                // unchanged.
                int advance = fontSize;
                int height = maxHeight;
                if (mFont.GetCharacterInfo(str[i], out chInfo, fontSize, fontStyle))
                {
                    advance = chInfo.advance;
                    int glh = chInfo.glyphHeight;
                    height = Mathf.Max(maxHeight, glh);
                }
                len += advance;
                maxHeight = height;
                this.m_Height = Mathf.Max(this.m_Height, maxHeight);
                if (str[i] == '\n'&&autoChange)
                {
                    if (i >= 1)
                    {
                        // The newline's own advance is removed from the width. Example: "ab\ncd"
                        // with advances 20, 20 and 10 reaches len 50 at i = 2, so "ab" gets width
                        // 40.
                        CreateLab(str.Substring(0,i), prop, len-advance, maxHeight);
                    }
                    ChangeLine();
                    if (i + 1 < str.Length)
                    {
                        pAppendTextLab(str.Substring(i + 1), prop);
                    }
                    return;
                }
                else if ((i + 1 < str.Length && str[i] == '\\' && str[i + 1] == 'n')&&autoChange)
                {
                    if (i >= 1)
                    {
                        CreateLab(str.Substring(0, i), prop, len-advance, maxHeight);
                    }
                    ChangeLine();
                    if (i + 2 < str.Length)
                    {
                        pAppendTextLab(str.Substring(i + 2), prop);
                    }
                    return;
                }
                else if (len > leftWidth&&autoChange)
                {
                    // The piece holds the first i characters and gets width leftWidth - advance.
                    // Example: 100 left and 30 per character give len 120 at i = 3, so three
                    // characters go out in a box of 70 and the rest starts the next line.
                    CreateLab(str.Substring(0,i), prop, leftWidth - advance, maxHeight);
                    ChangeLine();
                    pAppendTextLab(str.Substring(i), prop);
                    return;
                }
            }
            // Reached only when the remainder fits with no break: one label at its measured width.
            CreateLab(str, prop, len, maxHeight);
        }

        /// <summary>
        /// A null sprite gives a fully transparent panel, which works as an invisible spacer. A
        /// width or height of 0 takes the sprite's own size.
        /// </summary>
        private GameObject CreateImagePanel(Transform parent, Vector2 size, Sprite spr)
        {
            GameObject imgObj = CreateUiImage ();

            Image img = imgObj.GetComponent<Image> ();
            img.raycastTarget = false;
			img.sprite = spr;
			if(spr==null)
			{
				img.color=new Color(0,0,0,0);
			}

            RectTransform rect = imgObj.transform as RectTransform;
            imgObj.transform.SetParent (parent);
            rect.pivot = new Vector2(0,1);
            rect.anchorMax = new Vector2(0,1);
            rect.anchorMin = new Vector2(0,1);
            rect.localScale = new Vector3 (1, 1, 1);

            float ws = size.x;
            float hs = size.y;
			if(spr!=null)
			{
				if(ws==0)
				ws=spr.rect.width;
				if(hs==0)
				hs=spr.rect.height;
			}

            rect.sizeDelta = new Vector2 (ws, hs);
            return imgObj;
        }
        /// <summary>
        /// Looks for the sprite in m_SpritesMap first, then in HeadImageMgr. With "GW", an
        /// invisible panel gw wide holds the sprite at its top-left, so the cursor moves by gw.
        /// Example: W 40 and GW 60 give a 40-wide sprite followed by 20 of blank space.
        /// </summary>
        private void pAppendImage(JsonData prop)
        {
            string contentKey = GetResKey(prop);
			Sprite spr = (Sprite)m_SpritesMap [contentKey];

			if (spr == null) {
				spr = HeadImageMgr.Instance ().GetSprite (contentKey);
			}

            float w = GetWidthAsFloat(prop);
            float h = GetHeightAsFloat(prop);
            GameObject imgObj;
            if (prop.Keys.Contains("GW"))
            {
                //有间隔的
                float gw = 0;
                float.TryParse("" + prop["GW"], out gw);
                GameObject gapObj = CreateImagePanel(this.transform, new Vector2(gw, h),null);
                GameObject innerObj = CreateImagePanel(gapObj.transform, new Vector2(w, h), spr);
                innerObj.transform.localPosition = new Vector3(0, 0, 0);
                imgObj = gapObj;
            }
            else {
                imgObj = CreateImagePanel(this.transform, new Vector2(w, h), spr);
            }
            

            imgObj.name = "" + GetSid(prop);
            RectTransform rect = imgObj.transform as RectTransform;
            rect.localPosition = new Vector3(this.m_X, this.m_Y, 0);

            // The line breaks before the image when it would come within 5 units of the limit. The
            // image is then placed again at the start of the new line.
            if (m_X + rect.sizeDelta.x + 5 > m_MaxLimitWidth)
            {
                ChangeLine();
                rect.localPosition = new Vector3(this.m_X, this.m_Y, 0);
            }

            // The line height uses "H" as given, so an H of 0 does not raise the line even though
            // the panel takes the sprite's height.
            m_Height = Mathf.Max(this.m_Height, h);
            AddRectTrans(rect);
        }
        /// <summary>
        /// ChatBox supplies the icon object named "face" + id. When there is none, 20 units are
        /// left blank and nothing is registered. Icons are forced to 60 by 60 and raise the line to
        /// at least 60.
        /// </summary>
        private void pAppendFaceIcon(string id, JsonData prop)
        {
            GameObject obj = ChatBox.GetInstance().GetFaceObject("face" + id);
            if (obj == null)
            {
                m_X += 20;
                return;
            }

            RectTransform rect = obj.transform as RectTransform;
            obj.transform.SetParent(this.transform);
            rect.pivot = new Vector2(0, 1);
            rect.anchorMax = new Vector2(0, 1);
            rect.anchorMin = new Vector2(0, 1);
            obj.name = "" + GetSid(prop);
            rect.localScale = new Vector3(1, 1, 1);
            rect.localPosition = new Vector3(this.m_X, this.m_Y, 0);

            rect.sizeDelta = new Vector2(60, 60);
            m_Height = Mathf.Max(m_Height, 60);
            AddRectTrans(rect);
        }

        /// <summary>
        /// ChatBox builds the voice button. Clicking its "Image" child plays soundKey. When no
        /// button comes back, 60 units are left blank. The button keeps its own size, and its
        /// height raises the line.
        /// </summary>
        private void pAppendSoundLabel(JsonData prop)
        {
            string soundKey = GetResKey(prop);
            string sndTime = GetTimeKey(prop);
            string direction = GetDirection(prop);
            GameObject voicesBtnObj = ChatBox.GetInstance().GetVoiceBtn(soundKey, sndTime, direction);
            if (voicesBtnObj == null)
            {
                m_X += 60;
                return;
            }
            GameObject btn = voicesBtnObj.transform.FindChild("Image").gameObject;
            btn.AddComponent<Button>();
            UiUtil.BtnAddOnClickListener(btn, () =>
            {
                ChatBox.GetInstance().OnPlayVoice(soundKey);
            }, true, true);

            RectTransform rect = voicesBtnObj.transform as RectTransform;
            voicesBtnObj.transform.SetParent(this.transform);
            rect.pivot = new Vector2(0, 1);
            rect.anchorMax = new Vector2(0, 1);
            rect.anchorMin = new Vector2(0, 1);
            voicesBtnObj.name = "" + GetSid(prop);
            rect.localScale = new Vector3(1, 1, 1);
            rect.localPosition = new Vector3(this.m_X, this.m_Y, 0);

            rect.sizeDelta = new Vector2(rect.sizeDelta.x, rect.sizeDelta.y);
            m_Height = Mathf.Max(m_Height, rect.sizeDelta.y);
            AddRectTrans(rect);
        }

		/// <summary>
		/// Resetting "WrapNum" makes a relaid item's first piece take its plain ID name again. A
		/// missing "TP" counts as Text. After each item the current line is repositioned and this
		/// object's RectTransform is resized to the panel size.
		/// </summary>
		private void AppendLayout(JsonData lb)
		{
            int tp=0;
            if (lb.Keys.Contains("WrapNum"))
                lb["WrapNum"] = 0;
            if (lb.Keys.Contains("TP")) {
				int.TryParse("" + lb["TP"], out tp);
            }
			if (tp == (int)ECompLabelType.Text)
			{
                // Scans the text for '/' followed by three characters that parse as a number above
                // zero. Those four characters become a face icon and the text on each side goes to
                // pAppendTextLab. Any other '/' is drawn as text. The loop bound slen only caps the
                // number of passes; the loop ends through the breaks.
                int strPos = 0;
                string strText = "" + lb["T"];
                int slen = strText.Length;
			    if(slen>0)
                for (int i = slen; i >0; i--)
                {
                    if (strPos >= strText.Length)
                        break;
                    // Example: "hi/012ok" sends "hi" to text, shows face "012" (parsed as 12),
                    // then finds no more '/' and sends "ok" to text.
                    int topPos = strText.IndexOf('/', strPos);
                    if (topPos >= 0)
                    {
                        if (strPos < topPos)
                        {
                            pAppendTextLab(strText.Substring(strPos, topPos - strPos), lb);
                            strPos = topPos;
                        }
                        // A '/' needs three more characters after it to form a face code. With
                        // fewer left, or with a code that is not a number above zero, the '/' is
                        // drawn as text and stepped past.
                        if (topPos + 4 <= strText.Length)
                        {
                            string fID = strText.Substring(topPos + 1, 3);
                            int id = 0;
                            int.TryParse(fID, out id);
                            if (id > 0)
                            {
                                pAppendFaceIcon(fID, lb);
                                strPos = topPos + 4;
                            }
                            else {
                                pAppendTextLab("/", lb);
                                strPos = topPos + 1;
                            }
                            
                        }
                        else {
                            pAppendTextLab("/", lb);
                            strPos = topPos + 1;
                        }
                        continue;
                    }
                    else {
                        if (strPos >= strText.Length)
                            break;
                        pAppendTextLab(strText.Substring(strPos, strText.Length - strPos), lb);
                        break;
                    }

                }
			}
            else if (tp == (int)ECompLabelType.Sound)
            {
                pAppendSoundLabel(lb);
            }
            else if (tp == (int)ECompLabelType.Image)
            {
                pAppendImage(lb);
            }
            else if (tp == (int)ECompLabelType.Space)
            {
                // Space creates no child, only moves the cursor and raises the line. A break
                // happens after the space passes the limit, so the next item starts on a new line.
                float w = GetWidthAsFloat(lb);
                float h = GetHeightAsFloat(lb);
                m_X += w;
                m_Height = Mathf.Max(this.m_Height, h);
                if (m_X > m_MaxLimitWidth)
                {
                    ChangeLine();
                }
            }
            else if (tp == (int)ECompLabelType.RichText)
            {
                // CreateLab replaces the zero width with the full limit and the height is set from
                // preferredHeight, so AddRectTrans moves m_X by the full limit.
                string func=""+lb["T"];
                RectTransform richRect = CreateLab(func, lb, 0, 0,true);
                float richH = richRect.GetComponent<Text>().preferredHeight;
                richRect.sizeDelta = new Vector2(richRect.sizeDelta.x, richH);
                m_Height = Mathf.Max(this.m_Height, richH);
            }
			this.RefreshLinePosY ();

            ((RectTransform)this.transform).sizeDelta = new Vector2(m_MaxWidth, -m_Y + m_Height);
		}

		/// <summary>
		/// Init runs with the data dropped, so it makes a new empty list and sets m_Y to 0; m_X is
		/// then forced to 0. m_Sid is not reset, so IDs keep rising after a Clear. The indent
		/// counter is zeroed last and applies from the next line break.
		/// </summary>
		public void Clear()
		{
            Util.SafeDestroyObjectChildren(this.transform);

			//清除历史数据
			this.m_JsonData = null;
			this.Init ();
			this.m_X = 0;
			this.m_MaxWidth = 0;
			this.m_Height = S_MINLIMITHEIGHT;

            if (this.m_TextSamples != null)
                this.m_TextSamples.Clear();
            if (this.m_TransMap != null)
                this.m_TransMap.Clear();
            if (this.m_LastLineTrans != null)
                this.m_LastLineTrans.Clear();

            if (this.m_CallBackFuns != null) {
                this.m_CallBackFuns.Clear();
            }
            if (this.m_CallBackArgs != null)
                this.m_CallBackArgs.Clear();
            if (this.m_SpritesMap != null)
                this.m_SpritesMap.Clear();
            if (this.m_CallBackArgs != null)
                this.m_CallBackArgs.Clear();
			this.m_IndentCounter = 0;
		}

        void Update()
        {
        }
		/// <summary>
		/// Each parsed item gets the next m_Sid. Text and RichText items have "C" and "SZ"
		/// overwritten with the given color and size, while other fields stay as written. Example:
		/// "{'T':'hi'},{'TP':1,'CT':'k'}" recolors the first item only.
		/// </summary>
		public void AppendJsonFormatLabs(string strlbs,Color color,int size=38)
		{
            this.Init();
            var lbs=JsonMapper.ToObject ("{\"Lbs\":["+strlbs+"]}");
            JsonData rlbs =lbs ["Lbs"];
            int count = rlbs.Count;
			for (int i = 0; i <count; i++)
			{
				JsonData lb = rlbs[i];
				if (lb == null)
					continue;

                JsonData prop = this.m_JsonData["Lbs"];

				m_Sid++;

                int tp = 0;
                if (lb.Keys.Contains("TP")) {
                    int.TryParse("" + lb["TP"], out tp);
                }

				if (tp == (int)ECompLabelType.RichText || tp == (int)ECompLabelType.Text)
				{
					string colorStr = GetColorKeyString(color);
					lb ["C"] = colorStr;
					lb ["SZ"] = size;
				}

				lb ["ID"] = m_Sid;
				prop.Add (lb);

				AppendLayout (lb);
			}
		}

		public void AppendTextWhite(string text)
		{
			AppendText(text,Color.white);
		}

		public int AppendText(string text,Color color,float size= 0,bool bl=false,bool it=false, ComplLabelAction callFun=null,object callArg=null )
		{
			return pAppendText(MFontType.System, text, color, size, bl, it, callFun, callArg);
		}

        public int AppendTextWithFontType(string type, string text, Color color, float size = 0, bool bl = false, bool it = false, ComplLabelAction callFun = null, object callArg = null)
        {
            return pAppendText(type, text, color, size, bl, it, callFun, callArg);
        }

		public int AppendArtText(string text,Color color,float size= 0,bool bl=false,bool it=false, ComplLabelAction callFun=null,object callArg=null )
		{
			return pAppendText(MFontType.Art,text,color,size,bl,it,callFun, callArg);
            
		}

        public int AppendImgText(string text, Color color, float size = 0, bool bl = false, bool it = false, ComplLabelAction callFun = null, object callArg = null)
        {
            return pAppendText(MFontType.Bitmap, text, color, size, bl, it, callFun, callArg);
        }


		//使用自定义的transform样本文字
		public int AppendTextWithSample(UnityEngine.Transform sample,string text,Color color,float size= 0,bool bl=false,bool it=false, ComplLabelAction callFun=null,object callArg=null)
		{
			// A size of 0 takes the sample's own font size. The sample is stored by pAppendText
			// and cloned by CreateLab for each piece.
			if (size == 0)
				size = sample.GetComponent<UnityEngine.UI.Text> ().fontSize;
			return pAppendText (MFontType.Sample, text, color, size, bl, it, callFun, callArg,sample);
		}

		//获得颜色的key
		public static string GetColorKeyString(Color color)
		{
			// Returns the name of the first table entry equal to the color. Otherwise it builds a
			// key from the red, green and blue components joined by "_", adds "_" plus alpha when
			// that key is already taken by a color with different alpha, and registers the new
			// key.
			string color_str = "red";

			InitDefineColors ();
			foreach (DictionaryEntry de in s_DefineColors) {
				if ((Color)de.Value == color) {
					color_str = de.Key.ToString ();
					return color_str;
				}
			}

			color_str = color.r + "_" + color.g + "_" + color.b;
			if (s_DefineColors.ContainsKey (color_str))
				color_str += "_" + color.a;
			s_DefineColors.Add (color_str, color);
			return color_str;
		}


		/// <summary>
		/// Builds a RichText item in the system font, stores it in the list and lays it out; it
		/// returns the new ID.
		/// </summary>
		public int AppendRichText(string text, float size , Color color)
		{
			this.Init ();
				
			string color_str = GetColorKeyString (color);

            JsonData prop = new JsonData();
            prop["TP"] = (int)ECompLabelType.RichText;
            prop["NM"] = MFontType.System;


			prop ["T"] = text;
			prop ["SZ"] = size;
			prop ["C"] = color_str;

			m_Sid++;
			prop ["ID"] = m_Sid;
			this.m_JsonData ["Lbs"].Add (prop);
			AppendLayout (prop);
			return m_Sid;

		}

		/// <summary>
		/// Builds a Text item with every field CreateLab reads. "CT" is 0 without a sample, which
		/// CreateLab reads as "no sample". The callback and its argument go into the instance
		/// tables under their hash codes, and only those int keys go into the JSON.
		/// </summary>
		int pAppendText(string name,string text,Color color,float size= 0,bool bl=false,bool it=false, ComplLabelAction callFun=null,object callArg=null, UnityEngine.Transform sample=null)
		{
            this.Init();

			string color_str = GetColorKeyString (color);

            JsonData prop = new JsonData();
            prop["TP"] = (int)ECompLabelType.Text;
            prop["NM"] = name;
            prop["T"] = text;

            prop["C"] = color_str;
            prop["SZ"] = size;
            m_Sid++;
            prop["ID"] = m_Sid;

            prop["B"] = (int)0;
            prop["I"] = (int)0;

            //自动换行后的行数
            prop["WrapNum"] = (int)0;

            int resKey = 0;
            if (sample != null)
            {
                if (this.m_TextSamples == null)
                {
                    this.m_TextSamples = new Hashtable();
                }
                // The sample's hash code is both the table key and the "CT" value, which
                // GetResKeyAsInt reads back in CreateLab.
                resKey = sample.GetHashCode();
                this.m_TextSamples[resKey] = sample;
                
            }
            prop["CT"] = resKey;

			
            if (bl)
                prop["B"] = 1;
            if (it)
                prop["I"] = 1;
            
            //有回调
			if (callFun != null) {
				int cfKey = callFun.GetHashCode ();
				m_CallBackFuns [cfKey] =callFun;
				prop ["CF"] = cfKey;
				
				if (callArg != null) {
					int cafKey=callArg.GetHashCode();
					prop ["CA"] = cafKey;
					m_CallBackArgs [cafKey]=callArg;
				}
			}
            m_JsonData["Lbs"].Add(prop);
            AppendLayout(prop);

            return m_Sid;
		}

        //增加背景图
        public int AppendSprite(Sprite sprite, float width = 0, float height = 0, float gapWidth = 0) {
            // The sprite is found again through this key stored in "CT". A width or height of 0
            // means the sprite's own size, and "GW" is written only when not 0.
            string key = sprite.GetHashCode().ToString();
            this.m_SpritesMap[key] = sprite;
            this.Init();
            JsonData prop = new JsonData();
            prop["TP"] = (int)ECompLabelType.Image;
            prop["CT"] = key;
            m_Sid++;
            prop["ID"] = m_Sid;


            prop["W"] = width;


            if (gapWidth != 0) {
                prop["GW"] = gapWidth;
            }

            prop["H"] = height;


            m_JsonData["Lbs"].Add(prop);
            this.AppendLayout(prop);

            return m_Sid;
        }

        /// <summary>
        /// A space gets no ID, so the returned value is the ID of the last item that got one.
        /// </summary>
        public int AppendSpace(float width, float height = 2) {
            this.Init();
            JsonData prop = new JsonData();
            prop["TP"] = (int)ECompLabelType.Space;

            prop["W"] = width;
            prop["H"] = height;


            m_JsonData["Lbs"].Add(prop);
            this.AppendLayout(prop);

            return m_Sid;
        }

        /// <summary>
        /// "CT" holds the sound path, "DR" the position type and "TM" the time string, all passed
        /// to ChatBox.GetVoiceBtn.
        /// </summary>
        public int AppendSound(string path,string sndTime,string posType)
        {
            this.Init();
            JsonData prop = new JsonData();
            prop["TP"] = (int)ECompLabelType.Sound;

            prop["CT"] = path;
            prop["DR"] = posType;
            m_Sid++;
            prop["ID"] = m_Sid;


            prop["TM"] = sndTime;
            m_JsonData["Lbs"].Add(prop);
            this.AppendLayout(prop);
            return m_Sid;

        }

		public int GetIndent()
		{
			return m_IndentCounter;
		}

		/// <summary>
		/// Takes effect at the next line break; the current cursor does not move.
		/// </summary>
		public void SetIndent(int counter)
		{
			m_IndentCounter = counter;
		}

		public void SetIndentSpace(float space)
		{
			m_IndentSpace = space;
		}

		/// <summary>
		/// Clones the "Image" object from the "uisamples" asset; returns null when the asset or the
		/// object is missing.
		/// </summary>
		public static GameObject CreateUiImage()
		{
			AssetMgr mgr = AssetMgr.Instance ();
			Asset assImg = mgr.GetAsset ("uisamples", "");
			if (assImg != null) {
				UnityEngine.Object obj = assImg.GetObjectByName ("Image");
				if (obj == null) {
					return null;
				}
				return UnityEngine.Object.Instantiate (obj) as GameObject;
			}
			return null;
		}

		/// <summary>
		/// The clone is not parented. Best fit lets the text grow up to size 120.
		/// </summary>
		public static RectTransform CreateText(string text, Color color, float size= 38 , string samp="TextMB")
		{
			//创建样本
			GameObject textObj = GameObject.Instantiate(GetArtFontGameObj(samp));
			var textCom = textObj.GetComponent<Text>();
			textCom.text = text;
			textCom.color = color;
			textCom.resizeTextForBestFit = true;
			textCom.resizeTextMaxSize = 120;
			RectTransform rect = (RectTransform)textObj.transform;
			rect.localPosition = new Vector3(0, 0, 0);
			return rect;
		}

		/// <summary>
		/// Returns the object stored in the asset, not a clone, so callers copy it or only read it.
		/// A name that is not found falls back to the "Text" object.
		/// </summary>
		public static GameObject GetArtFontGameObj(string name)
		{
			AssetMgr mgr = AssetMgr.Instance ();
			Asset assImg = mgr.GetAsset ("uisamples", "");
			if (assImg != null) {
				GameObject gameObj = (GameObject)assImg.GetObjectByName (name);
				if (gameObj == null) {
					gameObj = (GameObject)assImg.GetObjectByName ("Text");
				}
				return gameObj;			
			}
			return null;
		}

		//增加下划线
		public void AddUnderLine(RectTransform trans,float size, Color cl)
		{
			// A strip as wide as trans and size thick, placed at trans's bottom edge. Passing
			// false to SetParent keeps the local position set just before.
			GameObject line = CreateUiImage ();
			line.GetComponent<Image> ().color = cl;
			RectTransform rect = line.transform as RectTransform;
			rect.sizeDelta = new Vector2 (trans.sizeDelta.x, size);
			rect.localPosition = new Vector3(0,-trans.sizeDelta.y,0);
			
			rect.SetParent (trans,false);
		}

		//开关事件响应
		public void EnableTouchEvent(RectTransform trans,bool enable = true)
		{
			// Only a Text component is changed; other RectTransforms are ignored.
			Text txt = trans.GetComponent<Text> ();
			if (txt != null) {
				txt.raycastTarget = enable;
			}
		}

        //获得文本的纯文本
        public static string GetNormalString(JsonData json)
        {

            // Joins the "T" of every Text item, where a missing "TP" counts as Text. Each item's
            // "ID" is set to its index, which changes the list passed in. Any exception stops the
            // scan and returns the text gathered so far.
            string ret = "";

            if (json == null)
            {
                return ret;
            }

            try
            {
                int count = json.Count;
                for (int i = 0; i < count; i++)
                {
                    JsonData lb = json[i];
                    if (lb == null)
                    {
                        continue;
                    }
                    lb["ID"] = (int)i;

                    int tp = 0;
                    if (lb.Keys.Contains("TP"))
                    {
                        int.TryParse("" + lb["TP"], out tp);
                    }


                    if (tp == (int)ECompLabelType.Text)
                    {
                        if (lb.Keys.Contains("T"))
                        {
                            string str = "" + lb["T"];
                            ret += str;
                        }
                    }
                }

            }
            catch (Exception)
            {

            }

            return ret;
        }

        //获得文本的纯文本
        public static string GetNormalString(string jsonstr)
        {
            // Input that does not parse as items, for example plain hello, is returned as it is.
            // Either way, the two characters backslash and 'n' become real newlines.
            string ret = "";
            try
            {
                ret = GetNormalString(JsonMapper.ToObject("{\"Lbs\":[" + jsonstr + "]}")["Lbs"]);
            }
            catch (Exception)
            {
                ret = jsonstr;
            }
            return ("" + ret).Replace("\\n", "\n");


        }

        /// <summary>
        /// Builds one single-quoted item with no "TP", so it reads as Text. Example: "it's" becomes
        /// 'T':'it\'s' followed by the color's key in 'C'.
        /// </summary>
        public static string CreateLabFormatString(string txt, Color color)
        {
            // Apostrophes inside txt are escaped; other characters are inserted as they are.
            return string.Format("{{ 'T':'{0}','C':'{1}'}}", txt.Replace("'", "\\'"), GetColorKeyString(color));
        }

    }
}
