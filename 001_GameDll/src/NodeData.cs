/*
 * Attaches named values to a GameObject, kept in one dictionary per value type, with each
 * dictionary created on its first Set. The same name can be used in different types without
 * clashing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
	public class NodeData : MonoBehaviour
	{
		private Dictionary<string, Vector3> m_Vector3Value;
		private Dictionary<string, int> m_IntValue;
		private Dictionary<string, float> m_FloatValue;
		private Dictionary<string, bool> m_BoolValue;

		public void SetVector3(string name, Vector3 value)
		{
			if (m_Vector3Value == null)
			{
				m_Vector3Value = new Dictionary<string, Vector3>();
			}
			
			// Dictionary.Add throws if the name is already present for this type, so each name can
			// be set only once per component.
			m_Vector3Value.Add(name, value);
		}
		
		public void SetInt(string name, int value)
		{
			if (m_IntValue == null)
			{
				m_IntValue = new Dictionary<string, int>();
			}

			m_IntValue.Add(name, value);
		}
		
		public void SetFloat(string name, float value)
		{
			if (m_FloatValue == null)
			{
				m_FloatValue = new Dictionary<string, float>();
			}

			m_FloatValue.Add(name, value);
		}
		
		public void SetBool(string name, bool value)
		{
			if (m_BoolValue == null)
			{
				m_BoolValue = new Dictionary<string, bool>();
			}

			m_BoolValue.Add(name, value);
		}

		/// <summary>
		/// A missing name, or a type that was never set, logs an error and returns Vector3.zero.
		/// </summary>
		public Vector3 GetVector3(string name)
		{
			if (m_Vector3Value != null)
			{
				if (m_Vector3Value.ContainsKey(name))
				{
					return m_Vector3Value[name];
				}
			}
			
			LogUtil.LogError(" ### Can not Find Vector3 Data By Name[" + name + "] in NodeData Component");
			return Vector3.zero;
		}
		
		public int GetInt(string name)
		{
			if (m_IntValue != null)
			{
				if (m_IntValue.ContainsKey(name))
				{
					return m_IntValue[name];
				}
			}
			
			LogUtil.LogError(" ### Can not Find Int Data By Name[" + name + "] in NodeData Component");
			// A missing name gives 0, which cannot be told apart from a stored 0 without the error
			// log; GetFloat and GetBool behave the same with 0f and false.
			return 0;
		}
		
		public float GetFloat(string name)
		{
			if (m_FloatValue != null)
			{
				if (m_FloatValue.ContainsKey(name))
				{
					return m_FloatValue[name];
				}
			}
			
			LogUtil.LogError(" ### Can not Find Float Data By Name[" + name + "] in NodeData Component");
			return 0f;
		}
		
		public bool GetBool(string name)
		{
			if (m_BoolValue != null)
			{
				if (m_BoolValue.ContainsKey(name))
				{
					return m_BoolValue[name];
				}
			}
			
			LogUtil.LogError(" ### Can not Find bool Data By Name[" + name + "] in NodeData Component");
			return false;
		}
	}
}
