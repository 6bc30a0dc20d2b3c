// Not a Unity type: the Unity stand-in's reader of a prefab text (DESIGN.md, "Missing art"). A prefab that a job
// needs more of than a blank lists, one line per object in order, its path under the root ("." for the root) and
// optionally " | " and comma-separated items: a component type, "inactive", "on", "fixed", "WxH" or "at X Y Z" (its local
// position). The Toggles below an object that lists ToggleGroup belong to that group (Toggle.OnEnable).
using System;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    static class PrefabText
    {
        /// <summary>The prefab's root: a blank placeholder asset, with the objects and items its text lists.</summary>
        internal static GameObject Read(string name, string text)
        {
            GameObject root = Engine.CreatePlaceholder(name, asset: true);
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0) continue;
                int bar = line.IndexOf('|');
                string path = (bar < 0 ? line : line.Substring(0, bar)).Trim();
                GameObject go = path == "." ? root : Engine.MakePlaceholderPath(root.transform, path, pastFixed: true).gameObject;
                if (bar < 0) continue;
                foreach (string item in line.Substring(bar + 1).Split(',').Select(i => i.Trim()).Where(i => i.Length > 0))
                    Apply(go, item, name);
            }
            return root;
        }

        static void Apply(GameObject go, string item, string prefab)
        {
            string[] size = item.Split('x'), at = item.Split(' ');
            if (item == "inactive") go.m_ActiveSelf = false;
            else if (item == "fixed") go.m_Fixed = true;
            else if (item == "on") (go.FindComponent(typeof(Toggle)) as Toggle ?? go.AddComponent<Toggle>()).isOn = true;
            else if (size.Length == 2 && float.TryParse(size[0], out float w) && float.TryParse(size[1], out float h))
                ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
            else if (at.Length == 4 && at[0] == "at")
                go.transform.localPosition = new Vector3(float.Parse(at[1]), float.Parse(at[2]), float.Parse(at[3]));
            else
            {
                Type type = FindComponentType(item);
                if (type == null) { Debug.LogError("Prefab " + prefab + ": no component type " + item); return; }
                go.m_ListedComponents = true;
                Component component = go.FindComponent(type) ?? go.AddComponent(type);
                if (component is ToggleGroup group) group.m_Listed = true;
            }
        }

        /// <summary>A component type by its name or full name; the newest loaded assembly first (the game assembly is
        /// loaded anew at each start of the program in one process).</summary>
        static Type FindComponentType(string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Reverse())
            {
                if (assembly != typeof(Component).Assembly && !assembly.GetReferencedAssemblies().Any(a => a.Name == "UnityEngine")) continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                Type found = types.FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));
                if (found != null) return found;
            }
            return null;
        }
    }
}
