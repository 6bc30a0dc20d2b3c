/*
 * Sizes a message box background to fit its text plus a border, and replaces the label text on
 * request.
 */
using System;
using UnityEngine;

namespace GameDll
{
	public class MsgBoxAdapter : MonoBehaviour
	{
		public Vector4 m_Border = new Vector4(30, 20, 30, 20);

		bool inited = false;
		RectTransform bg;
		RectTransform cptext;
		RectTransform text;
		
		void Start()
		{
			Init();
		}

		void Init()
		{
			bg = this.transform.FindChild("Bg") as RectTransform;
			cptext = bg.FindChild("Text/CompTxt") as RectTransform;
			text = bg.FindChild("Text") as RectTransform;
		}

		private int m_Ticker = 0;
		
		void LateUpdate()
		{
			// Resizing runs only on the first five LateUpdate calls; later text changes are not
			// followed.
			if (m_Ticker++ < 5)
			{
				UpdateBg();
			}
		}

		void UpdateBg()
		{
			text.sizeDelta = cptext.sizeDelta;
			var border = m_Border;
			// Border x and z pad the width, and y and w pad the height: 200x40 text gives a 260x80
			// background.
			var w = text.sizeDelta.x + border.x + border.z;
			var h = text.sizeDelta.y + border.y + border.w;
			bg.sizeDelta = new Vector2(w, h);
		}
		
		public void SetString(String str, Color color, float wrap)
		{
			// Init runs here too, so SetString works before Start.
			Init();
			var compText = cptext.GetComponent<CompLabel>();
			if(null != compText)
			{
				compText.Clear();
				Destroy(compText);
			}
			
			compText = cptext.gameObject.AddComponent<CompLabel>();
			compText.m_MaxLimitWidth = wrap;

			compText.AppendText(str, color);
		}
	}
}
