// Stand-in for the Unity engine's player loop: the scene registry, the MonoBehaviour life cycle, coroutines,
// Invoke, SendMessage, the fixed-step clock, Instantiate/Destroy and the blank-placeholder rule of DESIGN.md.
// Not a Unity type: the host (start/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of game time one frame advances.</summary>
        public const float FrameStep = 1f / 30f;
        /// <summary>When true, each frame waits out its step in real time (sockets, downloads and the clock agree).</summary>
        public static bool RealTime = true;
        /// <summary>The host's folder: Application.dataPath is HostFolder/Game_Data.</summary>
        public static string HostFolder = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static bool QuitRequested { get; internal set; }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly HashSet<Behaviour> s_Awoken = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> s_Started = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> s_Enabled = new HashSet<Behaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_MethodCache = new Dictionary<(Type, string), MethodInfo>();

        class InvokeEntry { public MonoBehaviour m_Target; public string m_Method; public float m_Time; public float m_Repeat; }

        // ---------------------------------------------------------------- scene registry

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        /// <summary>Scene objects (assets such as prefabs and placeholder field values are left out).</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            return s_Objects.Where(g => !g.m_Destroyed && !IsAssetTree(g)).ToList();
        }
        public static IEnumerable<GameObject> RootObjects()
        {
            return SceneObjects().Where(g => g.transform.m_Parent == null);
        }
        static bool IsAssetTree(GameObject g) { return g.transform.root.gameObject.m_IsAsset; }

        internal static IEnumerable<GameObject> Descendants(GameObject go, bool includeSelf)
        {
            if (includeSelf) yield return go;
            foreach (Transform c in go.transform.m_Children.ToList())
                foreach (GameObject d in Descendants(c.gameObject, true))
                    yield return d;
        }

        /// <summary>Clears the scene and the clock (tests start each run from nothing).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToList()) go.m_Destroyed = true;
            s_Objects.Clear(); s_Behaviours.Clear(); s_Awoken.Clear(); s_Started.Clear(); s_Enabled.Clear();
            s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroy.Clear();
            Time.Reset();
            QuitRequested = false;
            ResetHooks?.Invoke();
        }
        /// <summary>Other parts of the stand-in (input, prefs, …) clear their state here.</summary>
        public static event Action ResetHooks;

        // ---------------------------------------------------------------- placeholders

        /// <summary>Makes a blank placeholder object (DESIGN.md): missing children and components are made on demand.</summary>
        public static GameObject CreatePlaceholder(string name, bool asset = false)
        {
            return new GameObject(name, true, asset);
        }

        /// <summary>Finds or makes the blank children of a path; null where a missing child would go under a fixed object.</summary>
        internal static Transform MakePlaceholderPath(Transform from, string path, bool pastFixed = false)
        {
            Transform t = from;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.FindExisting(part);
                if (next == null)
                {
                    if (t.gameObject.m_Fixed && !pastFixed) return null;
                    var go = new GameObject(part, true, false);
                    go.transform.SetParent(t, false);
                    next = go.transform;
                }
                t = next;
            }
            return t;
        }

        /// <summary>A missing component of a placeholder: a new one for the stand-in's own (Unity) types only, and none
        /// on an object whose prefab text lists its components.</summary>
        internal static Component PlaceholderComponent(GameObject go, Type type)
        {
            if (!go.m_Placeholder || go.m_ListedComponents || go.m_Destroyed || type.IsAbstract || type.IsInterface
                || !typeof(Component).IsAssignableFrom(type) || type.Assembly != typeof(Engine).Assembly)
                return null;
            return AddComponent(go, type);
        }

        static void FillPlaceholderFields(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(c) != null) continue;
                    Object value = MakeBlank(f.FieldType, f.Name);
                    if (value != null) f.SetValue(c, value);
                }
            }
        }

        /// <summary>A blank value of a Unity object type: a placeholder object, one of its components, or a blank asset.</summary>
        internal static Object MakeBlank(Type type, string name)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return CreatePlaceholder(name, true);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                GameObject go = CreatePlaceholder(name, true);
                return go.GetComponent(type);
            }
            if (type.IsAbstract) return null;
            try
            {
                var o = (Object)CreateInstance(type);
                o.name = name;
                return o;
            }
            catch (Exception) { return null; }
        }

        // ---------------------------------------------------------------- components and life cycle

        /// <summary>Creates an object even when its class has no parameterless constructor, as Unity does.</summary>
        internal static object CreateInstance(Type type)
        {
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null) return ctor.Invoke(null);
            ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null) return RuntimeHelpers.GetUninitializedObject(type);
            object[] args = ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            return ctor.Invoke(args);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            Component c;
            try { c = (Component)CreateInstance(type); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            c.gameObject = go;
            go.m_Components.Add(c);
            if (go.m_Placeholder) FillPlaceholderFields(c);
            OnComponentAdded(c);
            // A prefab's components (assets, not in the scene) start their life cycle in the copies Instantiate makes.
            if (c is MonoBehaviour mb && !IsAssetTree(go))
            {
                s_Behaviours.Add(mb);
                if (go.activeInHierarchy) Awaken(mb);
            }
            return c;
        }

        /// <summary>Hook for other parts of the stand-in (UI components set themselves up here).</summary>
        static void OnComponentAdded(Component c)
        {
            (c as IComponentSetup)?.OnAdded();
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (s_Awoken.Contains(mb)) return;
            s_Awoken.Add(mb);
            Call(mb, "Awake");
            if (mb.m_Enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }
        static void Enable(Behaviour b)
        {
            if (s_Enabled.Contains(b)) return;
            s_Enabled.Add(b);
            Call(b, "OnEnable");
        }
        static void Disable(Behaviour b)
        {
            if (!s_Enabled.Remove(b)) return;
            Call(b, "OnDisable");
        }

        internal static void OnEnabledChanged(Behaviour b, bool wasActiveAndEnabled)
        {
            if (!(b is MonoBehaviour mb)) return;
            bool now = b.isActiveAndEnabled;
            if (now && !wasActiveAndEnabled) { if (!s_Awoken.Contains(mb)) Awaken(mb); else Enable(mb); }
            else if (!now && wasActiveAndEnabled) Disable(mb);
        }

        internal static Dictionary<GameObject, bool> CollectActivity(GameObject go)
        {
            var map = new Dictionary<GameObject, bool>();
            if (go == null) return map;
            foreach (GameObject d in Descendants(go, true)) map[d] = d.activeInHierarchy;
            return map;
        }

        internal static void ApplyActivityChange(Dictionary<GameObject, bool> before)
        {
            foreach (var kv in before)
            {
                GameObject go = kv.Key;
                bool now = go.activeInHierarchy;
                if (now == kv.Value) continue;
                foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    if (now)
                    {
                        if (!s_Awoken.Contains(mb)) Awaken(mb);
                        else if (mb.m_Enabled) Enable(mb);
                    }
                    else
                    {
                        if (mb.m_Enabled) Disable(mb);
                        // Unity stops an object's coroutines when it is deactivated.
                        StopCoroutines(mb, c => true);
                    }
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int argCount = -1)
        {
            var key = (type, name + "/" + argCount);
            lock (s_MethodCache)
            {
                if (s_MethodCache.TryGetValue(key, out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name) continue;
                        int n = m.GetParameters().Length;
                        if (argCount == -1 ? n > 1 : n != argCount) continue;
                        found = m; break;
                    }
                }
                s_MethodCache[key] = found;
                return found;
            }
        }

        /// <summary>Calls a Unity message by name; an exception is logged and the frame goes on, as in Unity.</summary>
        internal static bool Call(object target, string method)
        {
            MethodInfo m = FindMethod(target.GetType(), method, 0);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return true;
        }

        internal static void SendMessage(GameObject go, string methodName, object value, bool requireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.m_Destroyed) continue;
                MethodInfo m = FindMethod(mb.GetType(), methodName, -1);
                if (m == null) continue;
                received = true;
                var ps = m.GetParameters();
                if (ps.Length == 1 && value != null && !ps[0].ParameterType.IsInstanceOfType(value)) continue;
                try { m.Invoke(mb, ps.Length == 0 ? null : new[] { value }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            if (!received && requireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---------------------------------------------------------------- destroy and clone

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var before = CollectActivity(go);
                foreach (GameObject d in Descendants(go, true).Reverse())
                {
                    foreach (Component c in d.m_Components.ToList()) DestroyComponent(c, before.TryGetValue(d, out bool a) && a);
                    d.m_Destroyed = true;
                    s_Objects.Remove(d);
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole game object, unlike Unity, which
                // refuses to destroy a Transform component and logs an error.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c, bool wasActive)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (wasActive && mb.m_Enabled) Disable(mb);
                if (s_Awoken.Contains(mb)) Call(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                CancelInvoke(mb, null);
                s_Behaviours.Remove(mb); s_Awoken.Remove(mb); s_Started.Remove(mb); s_Enabled.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        /// <summary>Object.Instantiate: a deep copy of the object tree with copies of its components' fields.</summary>
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)CreateInstance(original.GetType());
                CopyFields(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject clone = CloneTree(src, map);
            clone.name = src.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            // Fields are copied once the whole tree exists, so references inside the tree point at the copies.
            foreach (var kv in map.ToList())
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            foreach (var kv in map.ToList())
                if (kv.Key is Transform st) CopyTransform(st, (Transform)kv.Value);
            // Life cycle starts once the copy is complete.
            var pending = map.Values.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour mb in pending) s_Behaviours.Add(mb);
            foreach (MonoBehaviour mb in pending)
                if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Awaken(mb);
            if (original is Component oc) return (Object)map[oc];
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.m_Placeholder, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_ListedComponents = src.m_ListedComponents;
            go.m_Fixed = src.m_Fixed;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)CreateInstance(c.GetType());
                copy.gameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        static void CopyTransform(Transform s, Transform d)
        {
            d.localPosition = s.localPosition; d.localRotation = s.localRotation; d.localScale = s.localScale;
            if (s is RectTransform sr && d is RectTransform dr)
            {
                dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta;
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            // Every instance field is copied, private and non-serialized ones included, unlike
            // Unity's Instantiate, which copies only serialized fields. A reference found in map
            // is swapped for its copy, and any other reference is copied as it is.
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "m_Destroyed" || f.Name.Contains("<gameObject>") || f.Name == "m_GameObject") continue;
                    if (f.IsInitOnly && f.FieldType.IsValueType == false && f.Name == "m_InstanceId") continue;
                    object v = f.GetValue(src);
                    if (v != null && map != null && map.TryGetValue(v, out object mapped)) v = mapped;
                    else if (v is ICloneableState cs) v = cs.CloneState();
                    f.SetValue(dst, v);
                }
            }
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);   // runs until its first yield, as Unity does
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => c.m_Owner == owner && which(c)).ToList())
            {
                c.m_Done = true;
                s_Coroutines.Remove(c);
            }
        }

        /// <summary>Steps a coroutine until it yields something to wait for; false once it has finished.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_Done && co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; co.m_Stack.Clear(); }
                if (!more) { if (co.m_Stack.Count > 0) co.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_YieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) co.m_WaitUntil = Time.time + w.m_Seconds;
                return;
            }
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object y = co.m_Wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (Time.frameCount <= co.m_YieldFrame) return false;
            if (y == null) return true;
            if (y is WaitForSeconds) return Time.time >= co.m_WaitUntil;
            if (y is Coroutine other) return other.m_Done;
            if (y is AsyncOperation op) return op.isDone;
            if (y is IWaitable wt) return wt.IsDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToList())
            {
                if (co.m_Done || co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) continue;
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { m_Target = target, m_Method = method, m_Time = Time.time + time, m_Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_Invokes.RemoveAll(i => i.m_Target == target && (method == null || i.m_Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToList())
            {
                if (Time.time < e.m_Time || !s_Invokes.Contains(e)) continue;
                if (e.m_Target.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (e.m_Repeat > 0f) e.m_Time += e.m_Repeat; else s_Invokes.Remove(e);
                if (e.m_Target.isActiveAndEnabled || e.m_Repeat <= 0f)
                    if (!Call(e.m_Target, e.m_Method))
                        Debug.LogError("Trying to Invoke method: " + e.m_Target.GetType().Name + "." + e.m_Method + " couldn't be called.");
            }
        }

        // ---------------------------------------------------------------- the frame loop

        /// <summary>Runs one frame: Start, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines, destroys.</summary>
        public static void Step()
        {
            DateTime began = DateTime.UtcNow;
            // Game time advances by the fixed FrameStep however long the frame really took, unlike
            // Unity, where Time.deltaTime follows the measured frame time.
            Time.Advance(FrameStep);
            BeforeUpdate?.Invoke();
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
            {
                if (!mb.isActiveAndEnabled || s_Started.Contains(mb) || !s_Awoken.Contains(mb)) continue;
                s_Started.Add(mb);
                Call(mb, "Start");
            }
            // Of the per-frame messages, this loop sends only Start, Update and LateUpdate.
            // Unity's player loop also sends FixedUpdate and OnGUI, which this loop does not send.
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
                if (mb.isActiveAndEnabled && s_Started.Contains(mb)) Call(mb, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
                if (mb.isActiveAndEnabled && s_Started.Contains(mb)) Call(mb, "LateUpdate");
            RunCoroutines(true);
            foreach (var kv in s_PendingDestroy.ToList())
            {
                if (Time.time < kv.Value) continue;
                s_PendingDestroy.Remove(kv);
                DestroyNow(kv.Key);
            }
            if (RealTime)
            {
                TimeSpan left = TimeSpan.FromSeconds(FrameStep) - (DateTime.UtcNow - began);
                if (left > TimeSpan.Zero) Thread.Sleep(left);
            }
        }

        /// <summary>Fired at the start of each frame before Update (input is read here).</summary>
        public static event Action BeforeUpdate;

        /// <summary>Runs frames until count is reached or Application.Quit is called.</summary>
        public static void Run(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Step();
        }

        /// <summary>Calls Application.quit handlers: OnApplicationQuit on every behaviour.</summary>
        internal static void Quit()
        {
            if (QuitRequested) return;
            foreach (MonoBehaviour mb in s_Behaviours.ToList()) Call(mb, "OnApplicationQuit");
            QuitRequested = true;
        }
    }

    /// <summary>Parts of the stand-in that set themselves up when added (UI components).</summary>
    interface IComponentSetup { void OnAdded(); }
    /// <summary>State objects that a copy by Instantiate must not share (UI events).</summary>
    interface ICloneableState { object CloneState(); }
    /// <summary>Anything a coroutine may yield and wait on (WWW, requests).</summary>
    interface IWaitable { bool IsDone { get; } }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_WaitUntil;
        internal bool m_Done;
        internal int m_YieldFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Everything loads at once here: an operation is done when made.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
    }
}
