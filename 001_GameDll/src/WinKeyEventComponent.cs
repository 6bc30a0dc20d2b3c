/*
 * Adds keyboard handling to a window: Enter or keypad Enter runs the registered action, and Tab
 * moves focus to the next registered input field, wrapping around. ResetAll clears both settings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

namespace GameDll
{
	public class WinKeyEventComponent : MonoBehaviour
	{
		List<InputField> m_InputList = new List<InputField>();
		private UnityAction m_EnterAction;

		public void ResetAll()
		{
			m_InputList.Clear();
			m_EnterAction = null;
		}
		
		public void AppendInputField(InputField input)
		{
			m_InputList.Add(input);
		}
		
		public void SetReturnAction(UnityAction act)
		{
			m_EnterAction = act;
		}
		
		// Use this for initialization
		public void Start () 
		{
		}
		
		// Update is called once per frame
		public void Update () {
			
			// Because of the else-if, when Enter and Tab are released in the same frame only Enter
			// is handled.
			if(Input.GetKeyUp( KeyCode.Return )||Input.GetKeyUp(KeyCode.KeypadEnter))
			{
				if(m_EnterAction!=null)
				{
					m_EnterAction();
				}
			}
			else if (Input.GetKeyUp(KeyCode.Tab))
			{
				if (m_InputList.Count == 0)
				{
					return;
				}

				int sel = -1;
				for (int i = 0; i < m_InputList.Count; i++)
				{
					var input = m_InputList[i];
					
					if(input.isFocused)
					{
						sel = i;
						break;
					}
				}
				
				// If nothing is focused, sel goes from -1 to 0 and the first field gets focus.
				// With 3 fields and the last one focused, sel becomes 3 and wraps to 0.
				sel++;
				
				if(sel>=m_InputList.Count)
				{
					sel = 0;
				}

				m_InputList[sel].ActivateInputField();
			}
		}
	}
}
