// Stand-in for the Unity engine's asset bundles (AssetBundle, AssetBundleRequest) and Resources. A stand-in bundle is
// a zip file (DESIGN.md): each entry is one asset named by its file name without extension, its kind by extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        class Entry { public string m_Name; public string m_Path; public string m_Extension; public byte[] m_Bytes; public Object[] m_Assets; }

        readonly List<Entry> m_Entries = new List<Entry>();
        bool m_Unloaded;

        /// <summary>Reads a bundle from a file; a missing file or one that is no bundle gives null and Unity's error line.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return FromBytes(File.ReadAllBytes(path), path);
        }

        internal static AssetBundle FromBytes(byte[] data, string source)
        {
            var bundle = new AssetBundle { name = Path.GetFileName(source ?? string.Empty) };
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.Name.Length == 0) continue;   // a folder
                        var bytes = new MemoryStream();
                        using (Stream s = e.Open()) s.CopyTo(bytes);
                        bundle.m_Entries.Add(new Entry
                        {
                            m_Name = Path.GetFileNameWithoutExtension(e.Name),
                            m_Path = e.FullName.ToLowerInvariant(),
                            m_Extension = Path.GetExtension(e.Name).ToLowerInvariant(),
                            m_Bytes = bytes.ToArray()
                        });
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + source + "'.");
                return null;
            }
            return bundle;
        }

        /// <summary>The assets of an entry, made once: .txt .xml .json .bytes a TextAsset, .prefab a blank placeholder
        /// GameObject, .png a blank Texture2D and its Sprite, .wav a blank AudioClip, .mat a blank Material.
        /// An entry of another kind is read as a TextAsset of its bytes.</summary>
        Object[] Assets(Entry e)
        {
            if (e.m_Assets != null) return e.m_Assets;
            switch (e.m_Extension)
            {
                case ".prefab":
                    e.m_Assets = new Object[] { Engine.CreatePlaceholder(e.m_Name, asset: true) };
                    break;
                case ".png":
                    var texture = new Texture2D { name = e.m_Name };
                    texture.LoadImage(e.m_Bytes);
                    Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    e.m_Assets = new Object[] { texture, sprite };
                    break;
                case ".wav":
                    e.m_Assets = new Object[] { new AudioClip { name = e.m_Name } };
                    break;
                case ".mat":
                    e.m_Assets = new Object[] { new Material { name = e.m_Name } };
                    break;
                default:
                    e.m_Assets = new Object[] { new TextAsset { name = e.m_Name, bytes = e.m_Bytes } };
                    break;
            }
            return e.m_Assets;
        }

        IEnumerable<Entry> Live { get { return m_Unloaded ? Enumerable.Empty<Entry>() : m_Entries; } }

        Entry Find(string name)
        {
            if (name == null) return null;
            string n = name.ToLowerInvariant();
            return Live.FirstOrDefault(e => e.m_Name.ToLowerInvariant() == n || e.m_Path == n
                || Path.GetFileNameWithoutExtension(n) == e.m_Name.ToLowerInvariant() && n.EndsWith(e.m_Extension));
        }

        public Object mainAsset { get { Entry e = Live.FirstOrDefault(); return e == null ? null : Assets(e)[0]; } }
        public bool Contains(string name) { return Find(name) != null; }
        public string[] GetAllAssetNames() { return Live.Select(e => e.m_Path).ToArray(); }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            Entry e = Find(name);
            return e == null ? null : Assets(e).FirstOrDefault(type.IsInstanceOfType);
        }
        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets(Type type) { return Live.SelectMany(Assets).Where(type.IsInstanceOfType).ToArray(); }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            Object asset = LoadAsset(name, type);
            return new AssetBundleRequest(asset, asset == null ? new Object[0] : new[] { asset });
        }
        public AssetBundleRequest LoadAllAssetsAsync()
        {
            Object[] all = LoadAllAssets();
            return new AssetBundleRequest(all.FirstOrDefault(), all);
        }

        /// <summary>Frees the bundle; with unloadAllLoadedObjects its loaded assets are destroyed too, as in Unity.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Entry e in m_Entries)
                    if (e.m_Assets != null)
                        foreach (Object o in e.m_Assets) DestroyImmediate(o, true);
            m_Entries.Clear();
            m_Unloaded = true;
        }
    }

    /// <summary>Loads at once: the request is done when made.</summary>
    public partial class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object asset, Object[] allAssets) { this.asset = asset; this.allAssets = allAssets; }
        public Object asset { get; }
        public Object[] allAssets { get; }
    }

    /// <summary>No Resources folder here: Load answers a blank placeholder of the asked type.</summary>
    public static partial class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            return Engine.MakeBlank(systemTypeInstance, Path.GetFileName(path ?? string.Empty));
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
