// Stand-in for the Unity engine (UnityEngine.Object and GameObject): the scene's objects, without rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_NextId = 1;
        internal bool m_Destroyed;
        readonly int m_InstanceId = s_NextId++;
        string m_Name = string.Empty;

        public virtual string name { get { return m_Name; } set { m_Name = value ?? string.Empty; } }

        public int GetInstanceID() { return m_InstanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && IsNull(this)); }
        public override int GetHashCode() { return m_InstanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored in this stub, so any object that is not
        /// already destroyed or null is destroyed at once. Unity refuses to destroy an asset unless
        /// that argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Engine.Clone(original, parent, worldPositionStays);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Engine.Clone(original, parent, true);
            Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return copy;
        }
        public static Object Instantiate(Object original) { return Engine.Clone(original, null, true); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        /// <summary>Made from a blank placeholder prefab or built by the host as a scene object (DESIGN.md).</summary>
        internal bool m_Placeholder;
        /// <summary>An asset (a prefab read from a bundle, or a placeholder field value): not part of the scene.</summary>
        internal bool m_IsAsset;
        /// <summary>Its prefab text lists its components: none is made on demand.</summary>
        internal bool m_ListedComponents;
        /// <summary>Its prefab text marks it fixed: a missing child is not made on demand.</summary>
        internal bool m_Fixed;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // A new GameObject here always gets a RectTransform. In Unity, a GameObject built with
            // new gets a plain Transform.
            m_Transform = new RectTransform();
            m_Transform.gameObject = this;
            m_Components.Add(m_Transform);
            Engine.Register(this);
        }

        internal GameObject(string name, bool placeholder, bool asset) : this(name)
        {
            m_Placeholder = placeholder;
            m_IsAsset = asset;
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                Transform p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            var before = Engine.CollectActivity(this);
            m_ActiveSelf = value;
            Engine.ApplyActivityChange(before);
        }

        public void SetActiveRecursively(bool state)
        {
            SetActive(state);
            foreach (Transform child in m_Transform.m_Children.ToArray())
                child.gameObject.SetActiveRecursively(state);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return Engine.AddComponent(this, componentType); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            // When no live component matches, Unity returns null. This stub instead passes the
            // case to Engine.PlaceholderComponent.
            return Engine.PlaceholderComponent(this, type);
        }
        public Component GetComponent(string type)
        {
            return m_Components.FirstOrDefault(c => !c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type));
        }
        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Engine.Descendants(this, true))
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                Component c = go.FindComponent(type);
                if (c != null) return c;
            }
            // When no live component matches in the object or its descendants, Unity returns null.
            // This stub instead falls back to Engine.PlaceholderComponent, as GetComponent does.
            return Engine.PlaceholderComponent(this, type);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            foreach (GameObject go in Engine.Descendants(this, true))
                if (includeInactive || go.activeInHierarchy)
                    list.AddRange(go.GetComponents(type));
            return list.ToArray();
        }

        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, true); }
        public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true); }

        /// <summary>Finds an active scene object by name, or by a path "A/B/C" from a root object.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            if (slash >= 0)
            {
                string rootName = path.Substring(0, slash);
                foreach (GameObject root in Engine.RootObjects())
                {
                    if (root.name != rootName || !root.activeInHierarchy) continue;
                    Transform t = root.transform.FindExisting(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
