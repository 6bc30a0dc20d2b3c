/*
 * Attaches data to a GameObject: one untyped object read and written through GetObject and
 * SetObject, plus a string-keyed table of further objects that is created only on the first
 * AddObject.
 */
using UnityEngine;
using System.Collections;

namespace GamePlugin
{
    public class DataComponent : MonoBehaviour
    {
        private object m_Object;
        private Hashtable m_ObjMap;

        public object GetObject()
        {
            return m_Object;
        }

        public void SetObject(object obj)
        {
            m_Object = obj;
        }

        public DataComponent(object obj)
        {
            m_Object = obj;
        }

        public void AddObject(string key, object obj)
        {
            if (m_ObjMap == null)
            {
                m_ObjMap = new Hashtable();
            }
            // Removing the old entry first lets a repeated key replace its value instead of making
            // Hashtable.Add throw on a duplicate.
            if (m_ObjMap.ContainsKey(key))
                m_ObjMap.Remove(key);
            m_ObjMap.Add(key, obj);
        }

        public object GetObject(string key)
        {
            if (m_ObjMap == null)
                return null;
            if (m_ObjMap.ContainsKey(key))
                return m_ObjMap[key];
            return null;
        }
    }
}
