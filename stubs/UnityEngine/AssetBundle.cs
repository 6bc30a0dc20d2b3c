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
        class Entry { public string m_Name; public string m_Extension; public byte[] m_Bytes; public Object[] m_Assets; }

        readonly List<Entry> m_Entries = new List<Entry>();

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

        /// <summary>The assets of an entry, made once: .txt .xml .json .bytes a TextAsset, .prefab a placeholder
        /// GameObject (blank, or laid out by its prefab text), .png a blank Texture2D and its Sprite, .wav a blank AudioClip, .mat a blank Material.
        /// An entry of another kind is read as a TextAsset of its bytes.</summary>
        Object[] Assets(Entry e)
        {
            if (e.m_Assets != null) return e.m_Assets;
            switch (e.m_Extension)
            {
                case ".prefab":
                    e.m_Assets = new Object[] { PrefabText.Read(e.m_Name, TextAsset.Decode(e.m_Bytes)) };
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

        /// <summary>The main asset of the entry of that name (any case): for a .png its Texture2D.</summary>
        public Object LoadAsset(string name)
        {
            Entry e = name == null ? null : m_Entries.FirstOrDefault(x => string.Equals(x.m_Name, name, StringComparison.OrdinalIgnoreCase));
            return e == null ? null : Assets(e)[0];
        }
        public Object[] LoadAllAssets() { return m_Entries.SelectMany(Assets).ToArray(); }
        public AssetBundleRequest LoadAllAssetsAsync() { return new AssetBundleRequest(LoadAllAssets()); }

        /// <summary>Frees the bundle; with unloadAllLoadedObjects its loaded assets are destroyed too, as in Unity.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Entry e in m_Entries)
                    if (e.m_Assets != null)
                        foreach (Object o in e.m_Assets) DestroyImmediate(o, true);
            m_Entries.Clear();
        }
    }

    /// <summary>Loads at once: the request is done when made.</summary>
    public partial class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object[] allAssets) { this.allAssets = allAssets; }
        public Object[] allAssets { get; }
    }

    /// <summary>No Resources folder here (the callers only unload).</summary>
    public static partial class Resources
    {
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
