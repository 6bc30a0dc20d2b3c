/*
 * Lays out a flowing row of text runs, sprites, spaces and rich text as child UI objects, and
 * keeps every item as an entry in a JSON list under "Lbs" so the whole label can be rebuilt from a
 * string. Each Append method fills one entry, adds it to the list and passes it to AppendLayout,
 * which acts on the entry's TP type; text is measured glyph by glyph and cut into one Text object
 * per line piece. All layout goes through shared cursor state (m_X, m_Y, m_Height and the objects
 * on the open line), which RefreshLinePosY positions and ChangeLine closes. CreateWithJsonStr
 * resets that state and replays each non-null entry in order. Fonts, image objects and named
 * sprites are read or cloned from a scene object named Template.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;

namespace BrireTra
{
	/// <summary>
	/// Must sit on an object whose transform is a RectTransform, since AppendLayout casts its own
	/// transform to resize it after every item.
	/// </summary>
	public class CompLabel : MonoBehaviour 
	{
	    /// <summary>
	    /// Stored as the integer TP field of each entry; an entry with no TP is read as 0, that is
	    /// Text. Button and Video have no branch in AppendLayout, so such entries lay out nothing.
	    /// </summary>
	    public enum ECompLabelType	 
		{
			Text,
			Image,
			Button,
			Sound,
			Video,
			Space,
			RichText,
		};

		/// <summary>
		/// Starting height of every line, so a line holding nothing still has a positive height.
		/// </summary>
		public static float S_MINLIMITHEIGHT = 1.0f;
		/// <summary>
		/// Width read as "no limit"; the centering in RefreshLinePosY and the zero fallback in
		/// Start both test against it.
		/// </summary>
		public static float S_NOLIMITEDWIDTH = 2048.0f;

		/// <summary>
		/// Callback stored per text entry; it receives the argument registered with it, or null.
		/// </summary>
		public delegate void ComplLabelAction(System.Object arg);
		/// <summary>
		/// Shared name-to-Color table filled once by InitDefineColors; entries store colors by name
		/// under C, so a color missing here cannot be saved.
		/// </summary>
		private static Hashtable s_DefineColors = null;

		/// <summary>
		/// Serialized entry list, refreshed only by CreateWithJsonStr after a rebuild.
		/// </summary>
		public string m_JsonString = string.Empty;
		private JsonData m_JsonData;
        public TextAlignment m_TextAlignment = TextAlignment.Left;
		
		/// <summary>
		/// Vertical gap that ChangeLine adds between lines.
		/// </summary>
		private float m_LineSpace = 3.0f;
		/// <summary>
		/// Layout cursor: m_X is the x of the next item, m_Y the top of the open line (0 for the
		/// first, then negative going down) and m_Height the tallest item on the open line.
		/// </summary>
		private float m_X = 0.0f;
		private float m_Y = 0.0f;
		private float m_Height = S_MINLIMITHEIGHT;
		/// <summary>
		/// Widest line reached so far, capped at m_MaxLimitWidth; used with m_Y and m_Height to
		/// size this object.
		/// </summary>
		private float m_MaxWidth = 0.0f;
		public float m_MaxLimitWidth = S_NOLIMITEDWIDTH;
		/// <summary>
		/// Highest ID handed out; each Append that sets an ID increments it first, so the first ID
		/// is 1.
		/// </summary>
		public int m_Sid = 0;

		/// <summary>
		/// Indent level; a new line starts at m_IndentCounter * m_IndentSpace, e.g. 2 * 60 = 120.
		/// </summary>
		private int m_IndentCounter = 0;
		private float m_IndentSpace = 60.0f;

		/// <summary>
		/// Objects on the line being built; RefreshLinePosY positions them and ChangeLine empties
		/// the list.
		/// </summary>
		private List<RectTransform> m_LastLineTrans = new List<RectTransform>();
		/// <summary>
		/// Callbacks and their arguments keyed by GetHashCode; entries hold only the integer keys,
		/// under CF and CA.
		/// </summary>
		private Hashtable m_CallBackFuns = new Hashtable();
		private Hashtable m_CallBackArgs = new Hashtable();
		
		/// <summary>
		/// Sprites passed to AppendSprite, keyed by the string form of their hash code, which the
		/// entry stores under CT.
		/// </summary>
		private Hashtable m_SpritesMap = new Hashtable();

		/// <summary>
		/// Maps a child's GameObject name to its RectTransform for GetRectTrans; only the first
		/// object with a given name is kept.
		/// </summary>
		public Hashtable m_TransMap = null;
		/// <summary>
		/// Sample transforms from AppendTextWithSample keyed by hash code; CreateLab clones them
		/// for entries whose NM is the sample type.
		/// </summary>
		private Hashtable m_TextSamples = null;

		private string m_DefaultFontStyle = MFontType.System;
		private int m_DefaultFontSize = 38;
		private Color m_DefaultColor = Color.white;

		#region init && static help

		public void SetDefaultColor(Color color)
		{
			m_DefaultColor = color;
		}

		public void SetDefaultFont(string fontname)
		{
			m_DefaultFontStyle = fontname;
		}

		public void SetDefaultSize(int size)
		{
			m_DefaultFontSize = size;
		}

		/// <summary>
		/// Same size AppendLayout gives this object: the distance down to the open line's top plus
		/// that line's height.
		/// </summary>
		public Vector2 GetPanelSize()
		{
			return new Vector2(m_MaxWidth,-m_Y + m_Height);
		}

		/// <summary>
		/// Runs from Init and Start; GetColorKeyString and GetFontColor read the table and depend
		/// on one of them having run.
		/// </summary>
		private static void InitDefineColors()
		{
			if(s_DefineColors == null)
			{
				s_DefineColors = new Hashtable();

				s_DefineColors.Add("red",Color.red);
				s_DefineColors.Add("blue",Color.blue);
				s_DefineColors.Add("white",Color.white);
				s_DefineColors.Add("black",Color.black);
				s_DefineColors.Add("green",Color.green);
				s_DefineColors.Add("grey",Color.grey);
				s_DefineColors.Add("yellow",Color.yellow);
				s_DefineColors.Add("my_red",MyColor.red);
				s_DefineColors.Add("my_blue",MyColor.blue);
				s_DefineColors.Add("my_black",MyColor.black);
				s_DefineColors.Add("my_green",MyColor.green);
				s_DefineColors.Add("my_brown",MyColor.brown);
				s_DefineColors.Add("my_green2",MyColor.green2);
				s_DefineColors.Add("my_gray2",MyColor.gray2);
				s_DefineColors.Add("my_white2",MyColor.white2);
			}
		}

		
		/// <summary>
		/// Takes a comma-separated run of entry objects, wraps it in an Lbs array and returns, as a
		/// string, the prop field of the first entry whose TP equals type. Entries with no TP count
		/// as type 0, and null is returned when none match.
		/// </summary>
		public static string GetJsonFormatVal(string strlbs,int type,string prop)
		{	
			string strdata = "{\"Lbs\":[" + strlbs + "]}";
			
			JsonData jsobj = JsonMapper.ToObject(strdata);
			JsonData jsonData = jsobj[ "Lbs"];
			
			for(int i=0; i<jsonData.Count; i++)
			{
				JsonData lb = jsonData[i];			
				if(lb == null) continue;

				int itype = 0;
				if(lb.Keys.Contains("TP"))
				{
					int.TryParse(lb["TP"].ToString(),out itype);
				}

				if(type == itype && lb.Keys.Contains(prop))
				{
					return lb[prop].ToString();
				}
			}

			return null;
		}


		#endregion
		
		#region static help
		/// <summary>
		/// Replaces the content with the entries in str, which must be an object holding an Lbs
		/// array. It rebuilds every child and stores the re-serialized data, including the IDs and
		/// WrapNum values written during layout, in m_JsonString.
		/// </summary>
		public void CreateWithJsonStr(string str)
		{
			Init();

            m_JsonData = JsonMapper.ToObject(str);

			RefreshLayout();
			m_JsonString = JsonMapper.ToJson(m_JsonData);
		}

		/// <summary>
		/// Destroys all children and replays each entry from the start. IDs are rewritten to list
		/// positions, so piece names after a rebuild follow entry order, and m_Sid is raised to at
		/// least the last index so later appends get IDs above all of them.
		/// </summary>
		private void RefreshLayout()
		{
			//清空下面节点
			CompLabel.SafeDestroyObjectChildren(this.transform);

			//cur data
			JsonData jsonData = m_JsonData[ "Lbs"];
			// The cursor restarts at x 0 here, not at the indent that Init and ChangeLine use.
			m_X = 0.0f;
			m_Y = 0.0f;
			m_Height = S_MINLIMITHEIGHT;
			m_MaxWidth = 0.0f;
			m_LastLineTrans.Clear();
			if (m_TransMap != null)
			{
				m_TransMap.Clear();
			}
			
			for(int i=0; i<jsonData.Count; i++)
			{
				JsonData lb = jsonData[i];			
				if(lb == null) continue;
				//重置ID
				lb["ID"] = i; 
				
				AppendLayout(lb);
			}
			m_Sid = Mathf.Max(m_Sid, jsonData.Count - 1);
		}
		
		/// <summary>
		/// Acts only while there is no data: it creates an empty Lbs list, puts the cursor at the
		/// indent and makes a new name map. Every Append calls it first, so appending works on a
		/// fresh or cleared component.
		/// </summary>
		public void Init()
		{
			InitDefineColors();

			if( m_JsonData == null)
			{
                m_JsonData = JsonMapper.ToObject("{'Lbs':[]}");
				
				m_X = m_IndentCounter * m_IndentSpace;
				m_Y = 0.0f;
				
				m_TransMap = new Hashtable();
			}
		}
		/// <summary>
		/// A width limit of zero set in the inspector is read as unlimited.
		/// </summary>
		void Start()
		{
			InitDefineColors();
			
			if( m_MaxLimitWidth == 0.0f)
			{
				m_MaxLimitWidth = S_NOLIMITEDWIDTH;
			}
		}
		
		/// <summary>
		/// Linear search that returns the first entry whose ID matches; entries with no parsable
		/// ID, such as spaces, count as ID 0.
		/// </summary>
		public JsonData GetPropById(int id)
		{
			JsonData jsonData = m_JsonData[ "Lbs"];
			
			for(int i=0; i<jsonData.Count; i++)
			{
				JsonData lb = jsonData[i];
				if( GetSid(lb) == id )
				{
					return lb;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Positions the open line: each item is centered vertically within the line height, and
		/// with Center alignment the items are also packed from a computed start x. It runs after
		/// every item, so the open line is always placed, and again in ChangeLine before the line
		/// is closed.
		/// </summary>
		private void RefreshLinePosY()
		{
            float startPostion = 0;
            if (m_TextAlignment == TextAlignment.Center)
            {
                float lineAllWidth = 0;
                foreach (RectTransform lastLineTrans in m_LastLineTrans)
                {
                    if (lastLineTrans != null)
                    {
						lineAllWidth += lastLineTrans.sizeDelta.x;
                    }
                }
    
                // With a real width limit the line is centered inside it, e.g. limit 600 and items
                // 400 wide start at 100; without one it is centered on x 0 and starts at -200.
                if(lineAllWidth <= m_MaxLimitWidth && m_MaxLimitWidth < S_NOLIMITEDWIDTH)
                {
                    startPostion = (m_MaxLimitWidth - lineAllWidth)/2;
                }else
                {
                    startPostion = -lineAllWidth/2;
                }
            }

            float lateStartPostion = startPostion;
			//坐标
			foreach(RectTransform lastLineTrans in m_LastLineTrans)
			{
                if (lastLineTrans != null)
                {
					// Items hang from a top-left pivot, so an item 30 high on a 40-high line moves
					// down by (40 - 30) / 2 = 5 from the line top.
					float offsetY = m_Height - lastLineTrans.sizeDelta.y;
					
					Vector3 uiPos = lastLineTrans.localPosition;
					uiPos.y = m_Y - offsetY/2;

                    if (m_TextAlignment == TextAlignment.Center)
                    {
                        uiPos.x = lateStartPostion;
                        lateStartPostion += lastLineTrans.sizeDelta.x;
                    }
					lastLineTrans.localPosition = uiPos;
                    
                }
			}
		}
		
		/// <summary>
		/// Closes the line and starts the next: x goes back to the indent and y drops by the line
		/// height plus m_LineSpace, e.g. 40 + 3 = 43.
		/// </summary>
		private void ChangeLine()
		{
			RefreshLinePosY();
			
			m_X = m_IndentCounter * m_IndentSpace;
			
			m_Y -= m_Height + m_LineSpace;
			m_Height = S_MINLIMITHEIGHT;
			
			m_LastLineTrans.Clear();
		}
		
		/// <summary>
		/// CF holds the hash key set by pAppendText; a key with no stored delegate gives null.
		/// </summary>
		private ComplLabelAction GetCallFun(JsonData lb)
		{
			if(lb.Keys.Contains("CF"))
			{
				int csid = 0;
				if(int.TryParse(lb["CF"].ToString(),out csid)) 
				{
					return m_CallBackFuns[csid] as ComplLabelAction;
				}
			}
			return null;
		}
		
		private System.Object GetCallArg(JsonData lb)
		{
			if(lb.Keys.Contains("CA"))
			{
				int csid = 0;
				if(int.TryParse(lb["CA"].ToString(),out csid)) 
				{
					return m_CallBackArgs[csid];
				}
			}
			return null;
		}
		
		/// <summary>
		/// SZ must parse as an integer above 1; 0, which AppendText passes by default, or a
		/// fractional value such as 30.5 falls back to the default size.
		/// </summary>
		private int GetFontSize(JsonData lb)
		{
			if(lb.Keys.Contains("SZ"))
			{
				int size = 0;
				if(int.TryParse(lb["SZ"].ToString(),out size) && size > 1) 
				{
					return size;
				}
			}
			return m_DefaultFontSize;
		}

		private int GetSid(JsonData lb)
		{
			if(lb.Keys.Contains("ID"))
			{
				int sid = 0;
				if(int.TryParse(lb["ID"].ToString(),out sid)) 
				{
					return sid;
				}
			}
			
			return 0;
		}

		/// <summary>
		/// Counts the line pieces already made from this entry during the current layout; CreateLab
		/// raises it and uses it to name pieces.
		/// </summary>
		public int GetWrapNum(JsonData lb)
		{
			if(lb.Keys.Contains("WrapNum"))
			{
				int wrapNum = 0;
				if(int.TryParse(lb["WrapNum"].ToString(),out wrapNum)) 
				{
					return wrapNum;
				}
			}
			
			return 0;
		}
		
		private string GetFontName(JsonData lb)
		{
			if(lb.Keys.Contains("NM"))
			{
				return lb["NM"].ToString();
			}
			
			return m_DefaultFontStyle;
		}
		
		/// <summary>
		/// CT holds a sample key, a sprite key or name, or a sound path, depending on the entry
		/// type.
		/// </summary>
		private string GetResKey(JsonData data)
		{
			if(data.Keys.Contains("CT"))
			{
				return data["CT"].ToString();
			}
			return string.Empty;
		}
		
		private int GetResKeyAsInt(JsonData data)
		{
			string strKey = GetResKey(data);
			if(strKey.Length > 0)
			{
				int key = 0;
				if(int.TryParse(strKey,out key))
				{
					return key;
				}
			}
			return 0;
		}
		
		private float GetWidthAsFloat(JsonData lb)
		{
			if(lb.Keys.Contains("W"))
			{
				float width = 0;
				if(float.TryParse(lb["W"].ToString(),out width)) 
				{
					return width;
				}
			}
			return 0.0f;
		}
		
		private float GetGapWidthAsFloat(JsonData lb)
		{
			if(lb.Keys.Contains("GW"))
			{
				float gapWidth = 0;
				if(float.TryParse(lb["GW"].ToString(),out gapWidth)) 
				{
					return gapWidth;
				}
			}
			return 0.0f;
		}
		
		private float GetHeightAsFloat(JsonData lb)
		{
			if(lb.Keys.Contains("H"))
			{
				float heith = 0;
				if(float.TryParse(lb["H"].ToString(),out heith)) 
				{
					return heith;
				}
			}
			return 0.0f;
		}	
		
		private string GetTimeKey(JsonData data)
		{
			if(data.Keys.Contains("TM"))
			{
				return data["TM"].ToString();
			}
			return string.Empty;
		}
		
		private string GetDirection(JsonData data)
		{	
			if(data.Keys.Contains("DR"))
			{
				return data["DR"].ToString();
			}
			return DirectionStr.Left;
		}

		
		/// <summary>
		/// C is a name from the shared table; a missing or unknown name gives the default color.
		/// </summary>
		private Color GetFontColor(JsonData lb)
		{
			if(lb.Keys.Contains("C") && s_DefineColors.ContainsKey(lb["C"].ToString()))
			{
				return (Color)s_DefineColors[lb["C"].ToString()];
			}
			
			return m_DefaultColor;
		}
		
		private UnityEngine.FontStyle GetFontStyle(JsonData lb)
		{
			int isBold = 0;
			int isItalic = 0;
			if(lb.Keys.Contains("B"))
			{
				int.TryParse(lb["B"].ToString(),out isBold);
			}
			
			if(lb.Keys.Contains("I"))
			{
				int.TryParse(lb["I"].ToString(),out isItalic);
			}
			
			if(isBold == 1 && isItalic == 1)
			{
				return UnityEngine.FontStyle.BoldAndItalic;
			}
			else if(isBold == 1)
			{
				return UnityEngine.FontStyle.Bold;
			}
			else if (isItalic == 1)
			{
				return UnityEngine.FontStyle.Italic;
			}
			
			return UnityEngine.FontStyle.Normal;
		}

		/// <summary>
		/// Records a laid-out object: it advances the cursor by the object's width, widens
		/// m_MaxWidth up to the limit, registers the object by name and adds it to the open line.
		/// Callers set the position before this call.
		/// </summary>
		private void AddRectTrans(RectTransform rtrans)
		{	
			rtrans.localRotation = Quaternion.Euler(0,0,0);
			
			m_X += rtrans.sizeDelta.x;
			m_MaxWidth = Mathf.Max(m_X,m_MaxWidth);
			
			m_MaxWidth = Mathf.Min(m_MaxLimitWidth,m_MaxWidth);
			
			string key = rtrans.gameObject.name;

			if (!m_TransMap.ContainsKey(key))
			{
				m_TransMap[key] = rtrans;
			}

			m_LastLineTrans.Add(rtrans);
		}
		
		public RectTransform GetRectTrans(string key)
		{
			if (m_TransMap.ContainsKey(key))
			{
              return (RectTransform)m_TransMap[key];
			}
			
			return null;
		}

		#endregion

		

		/// <summary>
		/// Fonts are cached by name plus size. When Template is found, the font of its matching or
		/// fallback Text child is used whatever the size; otherwise an OS Arial font of that size
		/// is made. A null font is returned but not cached, so the next call tries again.
		/// </summary>
		public static Font CreateFont(string FontName, int size)
		{		
			if( m_FontCache == null)
			{
				m_FontCache = new Dictionary<string, Font>();
			}

			string key = FontName + size.ToString();

			if(!m_FontCache.ContainsKey(key))
			{
				Font newFont = null;
		
				GameObject go = CompLabel.GetArtFontGameObj(FontName);

				if( go != null)
				{	
					Text otext = go.GetComponent<Text>() as Text;
					newFont = otext.font;
				}
				else
				{
					newFont = Font.CreateDynamicFontFromOSFont("Arial", size);
				}
	
				if(newFont != null)
				{
					m_FontCache.Add(key,newFont);
				}

				return newFont;
			}
			else
			{
				return m_FontCache[key];
			}
		}

		private static Dictionary<string, Font> m_FontCache = null;
		
		
		/// <summary>
		/// Builds one Text child at the cursor with the given box size and registers it through
		/// AddRectTrans. A registered sample is cloned as it is, keeping its own font and style;
		/// otherwise a new Text takes its font, style and rich-text support from the entry.
		/// </summary>
		private RectTransform CreateLab(string text, JsonData prop, float width, int height, bool isRich  = false)
		{
			
			GameObject go = null;
			
			if(GetFontName(prop) == MFontType.Sample)
			{
				int key = GetResKeyAsInt(prop);

				if( key != 0 && m_TextSamples != null && m_TextSamples[key]!= null)
				{
					Transform sample = m_TextSamples[key] as Transform;		
					
					if(sample != null)
					{
						go = GameObject.Instantiate(sample.gameObject) as GameObject;
					}
				}
			}
			
			if( go == null)
			{
				go = new GameObject();
				Text label = go.AddComponent<Text>();	
				
				label.supportRichText = isRich;
				label.font = CreateFont(GetFontName(prop),GetFontSize(prop));
				label.fontStyle = GetFontStyle(prop);
			}
			
			RectTransform rtrans = go.transform as RectTransform;
			
			go.SetActive(true);
			go.transform.SetParent(this.transform);
			rtrans.pivot =  new Vector2(0,1);
			rtrans.anchorMax = new Vector2(0,1);
			rtrans.anchorMin = new Vector2(0,1);
			
			// WrapNum is written back into the label data and goes up by one for each piece made
			// from the run. The pieces are named "5", then "5_1", "5_2" for sid 5. AppendLayout
			// resets it to zero before the run is laid out again.
			int wrapNum = GetWrapNum(prop);
			wrapNum += 1;
			prop["WrapNum"] = wrapNum;

			if(wrapNum <= 1 )
			{
				go.name = string.Empty + GetSid(prop);
			}
			else
			{
				go.name = string.Empty + GetSid(prop) + "_" + (wrapNum -1);
			}

			Text text_0 = go.GetComponent<Text>() as Text;
			Color color = GetFontColor(prop);
			text_0.color = color;
			
			text_0.text = text;
			text_0.fontSize = GetFontSize(prop);
			
			// Only a plain Bold style is swapped for a same-colored Shadow with zero offset;
			// BoldAndItalic is left as it is. A bold cloned sample gets the same treatment.
			if(text_0.fontStyle == FontStyle.Bold)
			{
				text_0.fontStyle = FontStyle.Normal;
				Shadow shadow = go.GetComponent<Shadow>();
				if (shadow == null)
                    shadow = go.AddComponent<Shadow>();
				shadow.enabled = true;
				shadow.effectColor = text_0.color;
				shadow.effectDistance = new Vector2(0, 0);
				shadow.useGraphicAlpha = false;

			}

			text_0.verticalOverflow = VerticalWrapMode.Overflow;
			text_0.horizontalOverflow = HorizontalWrapMode.Overflow;
			rtrans.localScale = new Vector3(1.0f,1.0f,1.0f);
			rtrans.localPosition = new Vector3(m_X,m_Y , 0 );
			rtrans.sizeDelta = new Vector2(width,height);

			
			text_0.alignment = TextAnchor.MiddleLeft;
			text_0.raycastTarget = false;
			text_0.resizeTextForBestFit = true;

			// Rich text instead takes the full limit width, wraps inside it and lets a
			// ContentSizeFitter set its height; AppendLayout then reads preferredHeight for the
			// line.
			if(text_0.supportRichText)
			{
				rtrans.sizeDelta = new Vector2(this.m_MaxLimitWidth,height);
				
				text_0.resizeTextForBestFit = false;
				
				text_0.verticalOverflow = VerticalWrapMode.Overflow;
				text_0.horizontalOverflow = HorizontalWrapMode.Wrap;
				
				ContentSizeFitter csf = go.AddComponent<ContentSizeFitter>();
				csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
			}

			// A clickable piece gets a Button and receives raycasts; the argument is looked up
			// once here and captured by the listener.
			ComplLabelAction callfun = GetCallFun(prop);

			if(callfun != null)
			{
				text_0.raycastTarget = true;
				
				Button btn = go.AddComponent<Button>();
				System.Object callarg = GetCallArg(prop);
				btn.onClick.AddListener(() => callfun(callarg));

			}
			
			
			AddRectTrans(rtrans);

			return rtrans;
		}

		
		/// <summary>
		/// Measures str glyph by glyph from the font's advance values and emits one Text piece per
		/// line segment, calling itself on the rest after each break. A break comes at a newline
		/// character, at a backslash followed by n, or when the running width passes the room left
		/// on the line. Entries with a callback skip all three checks and stay as one piece.
		/// </summary>
		private void pAppendTextLab(string str,JsonData prop)
		{	
			float allowWidth = m_MaxLimitWidth - m_X;
			FontStyle style  = GetFontStyle(prop);
			string nm = GetFontName(prop);
			int size = GetFontSize(prop);
			
			Font font = CompLabel.CreateFont(nm,size);
			
			// Glyphs must be in the font texture before GetCharacterInfo can report them; a glyph
			// still missing counts as size wide.
			font.RequestCharactersInTexture(str,size,style);   //size
			
			bool isword = true;
			
			if(GetCallFun(prop) != null) 
			{
				isword = false;
			}

			int myWidth = 0;
			int lineHeight = 0;

			for (int i = 0;i<str.Length;i++)
			{
				int charWidth = size;

				int GLineHeight = lineHeight;
				
				CharacterInfo  info;
				if (font.GetCharacterInfo(str[i], out info,size,style))
				{
					charWidth = info.advance;
					int heights = info.glyphHeight;
					GLineHeight = Mathf.Max(lineHeight,heights);
				}

				myWidth += charWidth;

				lineHeight = GLineHeight;

				// The line height grows with every glyph seen, including the glyph that causes a
				// width break and moves to the next line.
				m_Height = Mathf.Max(m_Height,lineHeight);
				
				// The newline's own advance is left out of the piece width; a newline at index 0
				// makes no piece and only ends the line.
				if (str[i] == '\n' && isword)
				{
					if(i>=1)
					{
						CreateLab(str.Substring(0,i),prop,myWidth-charWidth,lineHeight);
					}
					ChangeLine();
					
					if(i+1 <str.Length)
					{
						pAppendTextLab(str.Substring(i+1),prop);
					}
					return;
				}

				if(i+1 < str.Length && str[i] == '\\'  && str[i+1] == 'n' && isword)
				{
					if(i>=1)
					{
						CreateLab(str.Substring(0,i),prop,myWidth-charWidth,lineHeight);
					}
					ChangeLine();
					
					if(i+2 <str.Length)
					{
						pAppendTextLab(str.Substring(i+2),prop);
					}
					return;
				}
			
				
				// Example: limit 300, cursor 0, glyphs 20 wide: the 16th glyph brings the width to
				// 320, so the first 15 are emitted with width 300 - 20 = 280 and the rest start on
				// the next line, with the room measured again from the indent.
				if (myWidth > allowWidth && isword)
				{
					CreateLab(str.Substring(0,i),prop,allowWidth - charWidth,lineHeight);
					ChangeLine();
					
					pAppendTextLab(str.Substring(i),prop);
					return ;
				}

				
			}
			CreateLab(str,prop,myWidth,lineHeight);
		}
		
		/// <summary>
		/// Looks up a sprite by child name under Template/HidenNode/HeadCanvas, taking it from an
		/// Image or else a SpriteRenderer; returns null when there is no Template or no such child.
		/// </summary>
		public Sprite GetSprite(string name)
		{	
			GameObject templates = GameObject.Find("Template");

			if (templates != null)
			{
				Transform headCanvas = templates.transform.Find("HidenNode/HeadCanvas");
				Transform spriteNode = headCanvas.transform.FindChild(name);

				if (spriteNode != null)
				{
					Image image = spriteNode.GetComponent<Image>();
					if (image != null)
					{
						return image.sprite;
					}

					SpriteRenderer spriteRenderer = spriteNode.GetComponent<SpriteRenderer>();
					if (spriteRenderer != null)
					{
						return spriteRenderer.sprite;
					}
				}
			}

			return null;
		}
		
		/// <summary>
		/// CT is tried first as a key from AppendSprite and then as a child name for GetSprite, so
		/// entries loaded from a string can name template sprites. Nothing is laid out when neither
		/// a sprite nor the image template is found.
		/// </summary>
		private void pAppendImage(JsonData prop)
		{
			string strSprites = GetResKey(prop);

			Sprite sprite = (Sprite)m_SpritesMap[strSprites];

			if(sprite == null)
			{
				sprite = GetSprite(strSprites);
			}

			if(sprite != null)
			{
				GameObject go = CompLabel.CreateUiImage();
			    if(go == null)return;

				Image image0 = go.GetComponent<Image>();
				image0.raycastTarget = false;
				
				image0.sprite = sprite;
				
				RectTransform rtrans = go.transform as RectTransform;
				go.transform.SetParent(this.transform);
				
				rtrans.pivot =  new Vector2(0,1);
				rtrans.anchorMax = new Vector2(0,1);
				rtrans.anchorMin = new Vector2(0,1);
				
				go.name = string.Empty + GetSid(prop) ;  
				
				rtrans.localScale = new Vector3(1.0f,1.0f,1.0f); 
				rtrans.localPosition = new Vector3(m_X,m_Y , 0 );
				
				float w = GetWidthAsFloat(prop);
				float h = GetHeightAsFloat(prop);
				
				// A width or height of 0 means the size of the sprite's rect.
				if(w == 0.0f)
				{
					w = sprite.rect.width;
				}
				
				if(h == 0.0f)
				{
					h = sprite.rect.height;
				}

				rtrans.sizeDelta = new Vector2(w,h);

				// The image moves to the next line when its right edge would come within 5 of the
				// limit or past it, e.g. limit 300, x 250, width 50: 305 > 300.
				if(m_X + rtrans.sizeDelta.x + 5 > m_MaxLimitWidth)
				{
					ChangeLine();
					rtrans.localPosition = new Vector3(m_X,m_Y , 0 );
				}
				
				// Raised after any line change, so the height lands on the line that holds the
				// image.
				m_Height = Mathf.Max(m_Height,h);

				AddRectTrans(rtrans);
			}
		}
		
		
		
		private void pAppendFaceIcon(string id, JsonData prop)
		{
			
		}

		private void pAppendSoundLabel(JsonData prop)
		{

		}

		
		#region public func
		
		/// <summary>
		/// Lays out one entry at the cursor according to TP, then repositions the open line and
		/// resizes this object. An entry with no TP is handled as Text and must then have a T
		/// field.
		/// </summary>
		private void AppendLayout(JsonData lb)
		{
			int type = 0;
			if(lb.Keys.Contains("WrapNum"))
			{
				// Resetting WrapNum lets a replayed entry name its first piece from the plain ID
				// again.
				lb["WrapNum"] = 0;
			}
			if(lb.Keys.Contains("TP"))
			{
				int.TryParse(lb["TP"].ToString(),out type);
			}
			
			if(type == (int)ECompLabelType.Text)
			{
				int index = 0;
				string strContent = lb["T"].ToString();
				
				if(strContent.Length > 0)
				{
					int len = strContent.Length;
							
					// Each pass consumes at least one character, so len passes are enough to reach
					// the end.
					for(int i=0; i<len; i++)
					{
						if(index >= strContent.Length)
						{
							break;
						}
						
						// A '/' followed by three digits that parse to more than zero is taken as
						// a face-icon code and uses up four characters. Any other '/' is drawn
						// as text.
						int t_index = strContent.IndexOf('/',index);
						
						if(t_index >= 0 )
						{
							if(index < t_index)
							{
								pAppendTextLab(strContent.Substring(index ,t_index-index),lb);
								index = t_index;
							}
							
							if(t_index + 1 + 3 <= strContent.Length)
							{
								string key = strContent.Substring(t_index + 1, 3);
								int iKey = 0;
								int.TryParse(key,out iKey);
								if( iKey > 0)
								{
									pAppendFaceIcon(key,lb);
									index = t_index + 4;
								}
								else
								{
									pAppendTextLab("/",lb);
									index = t_index + 1;
								}
							}
							else 
							{
								pAppendTextLab("/",lb);
								index = t_index + 1;
							}
						}
						else
						{
							if(index < strContent.Length)
							{
								pAppendTextLab(strContent.Substring(index,strContent.Length-index),lb);
							}
							
							break;
						}
					}
				}
			}
			else if(type == (int)ECompLabelType.Sound)
			{
				pAppendSoundLabel(lb);
			}
			else if(type == (int)ECompLabelType.Image)
			{
				pAppendImage(lb);
			}
			else if(type == (int)ECompLabelType.Space)
			{
				    // A space only moves the cursor and raises the line height; if it carries the
				    // cursor past the limit, the line ends and the next starts at the indent, so
				    // the space's width is not carried over.
				    float w = GetWidthAsFloat(lb); 
				    float h = GetHeightAsFloat(lb); 

					m_X += w;
					m_Height =  Mathf.Max(m_Height,h);
					
					if(m_X > m_MaxLimitWidth) 
					{
						ChangeLine();
					}
			}else if(type == (int)ECompLabelType.RichText)
			{
				// The piece is created at the full limit width, which AddRectTrans adds to m_X,
				// and its height is then set from the Text's preferred height.
				string t_text = lb["T"].ToString();
				RectTransform item = CreateLab(t_text,lb,0,0,true);
				Text richText = item.GetComponent<Text>();
				item.sizeDelta = new Vector2(item.sizeDelta.x,richText.preferredHeight);
				m_Height = Mathf.Max(m_Height,item.sizeDelta.y);
			}
			
			RefreshLinePosY();
			
			RectTransform lbTrans = this.transform as RectTransform;
			lbTrans.sizeDelta = new Vector2(m_MaxWidth,-m_Y + m_Height);
		}

		/// <summary>
		/// Destroy in Unity takes effect only at the end of the frame, so the children are detached
		/// first; childCount becomes zero at once and a rebuild in the same frame starts empty.
		/// </summary>
		public static void SafeDestroyObjectChildren( Transform trans )
		{
			if(trans == null)
				return;
			
			List<Transform> datas = new List<Transform>();
			
			for(int i=0; i< trans.childCount;i++)
			{
				Transform t = trans.GetChild(i);
				
				if(t != null)
				{
					datas.Add(t);
				}
			}
			
			trans.DetachChildren();
			
			foreach(Transform t in datas)
			{
				GameObject.DestroyObject(t.gameObject);
			}
		}

	    /// <summary>
	    /// Empties the label and every lookup table and puts the cursor at (0, 0) with indent level
	    /// 0. m_Sid is not reset, so IDs keep counting from their last value.
	    /// </summary>
	    public void Clear()
		{
			CompLabel.SafeDestroyObjectChildren(this.transform);
			
			m_JsonData = null;
			Init();

			if(m_TextSamples != null)
			{
				m_TextSamples.Clear();
			}

			if (m_TransMap != null)
			{
                m_TransMap.Clear();
			}

			if (m_LastLineTrans != null)
			{
				m_LastLineTrans.Clear();
			}

			if (m_CallBackFuns != null)
				m_CallBackFuns.Clear();

			if (m_CallBackArgs != null)
				m_CallBackArgs.Clear();

			if (m_SpritesMap != null)
				m_SpritesMap.Clear();

			if (m_CallBackArgs != null)
				m_CallBackArgs.Clear();

			m_IndentCounter = 0;
			m_X = 0.0f;
			m_MaxWidth = 0.0f;
			m_Height = S_MINLIMITHEIGHT;
		}

        void Update()
        {
            
        }
		#endregion

		public void AppendTextWhite(string text)
		{
			AppendText(text, Color.white);
		}
		/// <summary>
		/// Appends a text entry in the system font and returns its ID; size 0 uses the default
		/// size, and a color missing from the table is stored as red.
		/// </summary>
		public int AppendText(string text,Color color,float size = 0,
		                      bool bl = false,bool it = false,ComplLabelAction callFun = null,System.Object callArg = null)
		{
			return pAppendText(MFontType.System,text,color,size,bl,it,callFun,callArg);
		}
		
		public int AppendTextWithFontType(string type,string text,Color color,float size = 0,
		                                  bool bl = false,bool it = false,ComplLabelAction callFun = null,System.Object callArg = null)
		{
			return pAppendText(type,text,color,size,bl,it,callFun,callArg);
		}
		
		public int AppendArtText(string text,Color color,float size = 0,
		                         bool bl = false,bool it = false,ComplLabelAction callFun = null,System.Object callArg = null)
		{
			return pAppendText(MFontType.Art,text,color,size,bl,it,callFun,callArg);
		}
		
		public int AppendImgText(string text,Color color,float size = 0,
		                         bool bl = false,bool it = false,ComplLabelAction callFun = null,System.Object callArg = null)
		{
			return pAppendText(MFontType.Bitmap,text,color,size,bl,it,callFun,callArg);
		}
		
		/// <summary>
		/// Size 0 takes the sample's own font size, so the sample needs a Text component.
		/// </summary>
		public int AppendTextWithSample(Transform sample,string text,Color color,float size = 0,
		                                bool bl = false,bool it = false,ComplLabelAction callFun = null,System.Object callArg = null)
		{
			if(size == 0)
			{
				Text text0 = sample.GetComponent<Text>();
				size = text0.fontSize;
			}

			return pAppendText(MFontType.Sample,text,color,size,bl,it,callFun,callArg,sample);
		}	

		/// <summary>
		/// Reverse lookup of a color's table name that falls back to red; the table must already be
		/// built.
		/// </summary>
		public static string GetColorKeyString(Color color)
		{
			string strColor = "red";
			foreach(DictionaryEntry dc in s_DefineColors)
			{
				Color item = (Color)dc.Value;
				if(item == color)
				{
					strColor = dc.Key.ToString();
					break;
				}
			}
			return strColor;
		}
		
		/// <summary>
		/// Rich-text entry: its piece spans the whole width limit and grows to its wrapped height.
		/// Returns the new ID.
		/// </summary>
		public int AppendRichText(string text,float size, Color color)
		{
			Init();
			string strColor = GetColorKeyString(color);
			
			JsonData lb = new JsonData();
			lb["TP"] = (int)ECompLabelType.RichText;
			lb["NM"] = MFontType.System;
			lb["T"] = text;
			lb["SZ"] = size; //指定大小
			lb["C"] = strColor; //指定颜色
	
			m_Sid += 1;
			lb["ID"] = m_Sid;
	
			JsonData lbs = m_JsonData[ "Lbs"];
			lbs.Add(lb);
			
			AppendLayout(lb);
			
			return m_Sid; 
		}

		/// <summary>
		/// Shared builder for all text appends: it fills the entry fields, registers sample and
		/// callback objects by hash code and lays the entry out at once.
		/// </summary>
		private int pAppendText(string name,string text,Color color,float size = 0,
		                      bool bl = false,bool it = false,ComplLabelAction callFun = null,System.Object callArg = null,Transform sample = null)
		{
			Init();
			
			string strColor = "red";
			foreach(DictionaryEntry dc in s_DefineColors)
			{
				Color item = (Color)dc.Value;
				if(item == color)
				{
					strColor = dc.Key.ToString();
					break;
				}
			}
			
			int samKey = 0;
			if(sample != null)
			{
				
				if(m_TextSamples == null)
				{
					m_TextSamples = new Hashtable();
				}
				
				// Stored under CT; for non-sample text CT stays 0, which CreateLab treats as no
				// sample.
				samKey = sample.GetHashCode();
				m_TextSamples[samKey] = sample;
			}
			//generator data
			JsonData lb = new JsonData();
			
			lb["TP"] = (int)ECompLabelType.Text;
			lb["NM"] = name;
			lb["T"] = text;
			lb["C"] = strColor;
			lb["SZ"] = size; //指定大小
			
			m_Sid += 1;
			lb["ID"] = m_Sid;
			
			lb["B"] = 0;
			lb["I"] = 0;
			lb["WrapNum"] = 0;

			lb["CT"] = samKey;
			

			if(bl == true)
			{
				lb["B"] = 1;
			}
			if(it == true)
			{
				lb["I"] = 1;
			}
			
			if(callFun != null)
			{
				
				// The JSON keeps only the integer key, so a callback works only while
				// m_CallBackFuns still holds it; Clear empties it.
				int key = callFun.GetHashCode();
				
				m_CallBackFuns[key] = callFun;
				lb["CF"] = key;
				
				// An argument is stored only together with a callback.
				if(callArg != null)
				{
					int key2 = callArg.GetHashCode();
					lb["CA"] = key2;
					
					m_CallBackArgs[key2] = callArg;
				}
			}

			JsonData lbs = m_JsonData[ "Lbs"];
			lbs.Add(lb);

			AppendLayout(lb);

			return m_Sid;
		}
		
		/// <summary>
		/// A width or height of 0 uses the sprite's rect size at layout; GW is written only when
		/// nonzero. Returns the new ID.
		/// </summary>
		public int AppendSprite(Sprite sprite,float width = 0.0f ,float height = 0.0f,float gapWidth = 0.0f)
		{
			string spriteKey = sprite.GetHashCode().ToString();

			m_SpritesMap[spriteKey] = sprite;

			Init();
			
			//generator data
			JsonData lb = new JsonData();
			
			lb["TP"] = (int)ECompLabelType.Image;
			lb["CT"] = spriteKey;//字符串key
			
			m_Sid += 1;
			lb["ID"] = m_Sid;
			lb["W"] = width;
			
			if(gapWidth != 0.0f)
			{
				lb["GW"] = gapWidth;
			}
			
			lb["H"] = height;
			
			JsonData lbs = m_JsonData[ "Lbs"];
			lbs.Add(lb);
			
			AppendLayout(lb);
			
			return m_Sid;
		}
		

		/// <summary>
		/// Spaces get no ID and do not raise m_Sid, so the returned value is the ID of the item
		/// before.
		/// </summary>
		public int AppendSpace(float width, float height = 2.0f)
		{
			Init();
			//generator data
			JsonData lb = new JsonData();
			
			lb["TP"] = (int)ECompLabelType.Space;
			lb["W"] = width;
			lb["H"] = height;
			
			JsonData lbs =  m_JsonData[ "Lbs"];
			lbs.Add(lb);
			
			AppendLayout(lb);
			
			return m_Sid;
		}

		
		/// <summary>
		/// Records a sound entry with its path in CT, its direction in DR and its time in TM.
		/// Returns the new ID.
		/// </summary>
		public int AppendSound(string path,string sndTime, string posType)
		{
			Init();
			//generator data
			JsonData lb = new JsonData();
			
			lb["TP"] = (int)ECompLabelType.Sound;
			lb["CT"] = path;
			lb["DR"] = posType;
			m_Sid += 1;
			lb["ID"] = m_Sid;

			lb["TM"] = sndTime;
			
			JsonData lbs =  m_JsonData[ "Lbs"];
			lbs.Add(lb);
			
			AppendLayout(lb);
			
			return m_Sid;
		}
		
		public int GetIndent()
		{
			return m_IndentCounter;
		}
		
		/// <summary>
		/// Takes effect when the next line starts, or at once if Init runs on empty data.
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
		/// Clones Template/HidenNode/Image; the clone starts with no parent, so callers attach it.
		/// Returns null when there is no Template or no Image child.
		/// </summary>
		public static GameObject CreateUiImage() 
		{
			GameObject templates = GameObject.Find("Template");
			
			if (templates!= null) 
			{
				Transform hidenNode = templates.transform.Find("HidenNode");
				Transform imageNode = hidenNode.transform.Find("Image");
				
				if (imageNode != null) 
				{
					GameObject go = (GameObject)GameObject.Instantiate(imageNode.gameObject);
					return go;
				}
			}
		   return null;
		}

		/// <summary>
		/// Returns the HidenNode child with this name, or the child named Text when there is none;
		/// CreateFont reads its font.
		/// </summary>
		public static GameObject GetArtFontGameObj(string name)
		{
			GameObject templates = GameObject.Find("Template");
			
			if (templates!= null) 
			{
				Transform hidenNode = templates.transform.Find("HidenNode");
				
				Transform fontNode = hidenNode.transform.Find(name);
				
				if(fontNode == null)
				{
					fontNode = hidenNode.transform.Find("Text");
				}
				
				return fontNode != null ? fontNode.gameObject : null;
			}
			
			return null;
		}
		
		/// <summary>
		/// Adds a bar of the given thickness and color as a child of trans, as wide as trans and
		/// placed its height below trans's pivot; local values are kept because worldPositionStays
		/// is false.
		/// </summary>
		public void AddUnderLine(RectTransform trans,float size,Color cl)
		{
			GameObject go = CompLabel.CreateUiImage();
			Image image = go.GetComponent<Image>();
			image.color = cl;
			RectTransform uTrans = go.transform as RectTransform;
			uTrans.sizeDelta = new Vector2(trans.sizeDelta.x,size);
			uTrans.localPosition = new Vector3(0,-trans.sizeDelta.y,0);
			
			uTrans.SetParent(trans,false);
		}
		
		/// <summary>
		/// Toggles raycasts on a piece's Text, which decides whether a Button added by CreateLab
		/// can be clicked.
		/// </summary>
		public void EnableTouchEvent(RectTransform trans,bool enable)
		{
			Text t = trans.GetComponent<Text>();
			if(t != null)
			{
				t.raycastTarget = enable;
			}
		}

		/// <summary>
		/// Joins the T text of Text entries in order and skips all other types. It writes each
		/// entry's list position into its ID, changing the given data. An exception ends the loop,
		/// and the text joined so far is returned.
		/// </summary>
		public static string GetNormalString(JsonData json)
		{
			string m_Content = string.Empty;
			
			if(json == null)
			{
				return m_Content;
			}
			
			try
			{
				for(int i=0; i<json.Count; i++)
				{
					JsonData lb = json[i];
					if( lb == null) continue;
					
					lb["ID"] = i;
					
					int type = 0;
					if(lb.Keys.Contains("TP"))
					{
						int.TryParse(lb["TP"].ToString(),out type);
					}
					
					if(type == (int)ECompLabelType.Text)
					{
						if(lb.Keys.Contains("T"))
						{
							string result = lb["T"].ToString();
							m_Content += result;
						}
					}
					else if(type == (int)ECompLabelType.Space)
					{
						
					}
				}
			}
			catch(System.Exception)
			{
			}

			return m_Content;
		}

		/// <summary>
		/// Wraps a comma-separated run of entries into a list; text that does not parse is returned
		/// as given. In both cases each backslash followed by n becomes a real newline.
		/// </summary>
		public static string GetNormalString(string jsonstr)
		{
			string strRet = string.Empty;
			try
			{
				string strdata = "{\"Lbs\":[" + jsonstr + "]}";
				JsonData jsobj = JsonMapper.ToObject(strdata);
				JsonData jsonData = jsobj[ "Lbs"];
				strRet = GetNormalString(jsonData);
			}
			catch (System.Exception)
			{
				strRet = jsonstr;
			}

            string strOut = strRet.ToString();
            strOut = strOut.Replace("\\n", "\n");

			return strOut;
		}
	}
}
