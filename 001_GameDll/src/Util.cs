/*
 * Static helpers shared across the game client, kept in one class whose static fields hold loaded
 * state. JSON text passed to the Init methods fills the config, string-table, client-value and
 * keyword stores, and the lookup methods read those stores back, so the Init calls must run first.
 * Bundle file lookups choose between a writable copy and the shipped StreamingAssets copy per
 * platform. The file also covers LZMA and GZip byte compression, animation-finish polling,
 * coroutine timers hosted on GameObjects, ladder rank display, and small JSON, XML, bit-flag and
 * MD5 helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using SevenZip.Compression.LZMA;
using Ionic.Zlib;
using DG.Tweening;
using LitJson;
using Debug = UnityEngine.Debug;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using SevenZip;
using GamePlugin;

namespace GameDll
{
    /// <summary>
    /// Stateless apart from its static fields; every member is static, so all callers share the
    /// same loaded tables, caches and coroutine bookkeeping.
    /// </summary>
    public class Util
    {
        public static int MOVETOUCH_MIN_DIS = 60;
        public static int MOVETOUCH_DIS = 50;
        public static int GROUPWAITTIME = 20;
        public static bool IS_TOUCH_OPERATION = false;
        /// <summary>
        /// Set once RequestFontTexture has rasterised glyphs, so that work runs at most once per
        /// session.
        /// </summary>
        public static bool s_FontTexHasSetted = false;
        /// <summary>
        /// Raw JSON text of the string table kept by InitStrings; RequestFontTexture feeds a slice
        /// of it to the font.
        /// </summary>
        public static string s_ManyStrings = "";

        //init system config
        private static JsonData s_StringsData = null;
        /// <summary>
        /// Parsed by InitConfigs; GetConfig assumes it is non-null.
        /// </summary>
        private static JsonData s_Config = null;
        private static JsonData s_ClientValueData = null;

        /// <summary>
        /// Folder segment appended to the read/write roots in the bundle path helpers.
        /// </summary>
        private static string BundleDB = "/BundleDB/";
        /// <summary>
        /// On desktop builds this is the folder one level above the data folder, used as the root
        /// for BundleDB files.
        /// </summary>
        private static string ReadWritePath = Application.dataPath + "/..";
        /// <summary>
        /// Filled by InitKeyWords in descending priority order and exposed as-is by GetKeyWordList.
        /// </summary>
        private static Dictionary<string, KeyWord> s_listKeyWords = null;

        private static EventSystem m_MainCanvasEventSystem = null;//主UI的EventSystem，用于检测鼠标是否在UI上面，避免UI穿透
        /// <summary>
        /// These raycasters are looked up by GameObject name on the first IsPointOnUi call and
        /// reused afterwards.
        /// </summary>
        private static GraphicRaycaster m_MainCanvasGraphicRaycaster = null;
        private static GraphicRaycaster m_AlltipsCanvasGraphicRaycaster = null;
        private static GraphicRaycaster m_GuideCanvasGraphicRaycaster = null;

        //固定比例的分辨率列表
        public static List<UnityEngine.Vector2> s_FixedResolutions = null;

        /// <summary>
        /// Replaces the whole config store; any key read through GetConfig afterwards comes from
        /// this JSON object.
        /// </summary>
        public static void InitConfigs(string str)
        {
            s_Config = JsonMapper.ToObject(str);

        }
        /// <summary>
        /// Returns false off Android and iOS; on those platforms it returns true when no channel
        /// name is set or the channel is not a TpAct channel, and false otherwise.
        /// </summary>
        public static bool NeedShare()
        {
            if (!IsMobilePlatform())
            {
                return false;
            }
            if (MainMonoBehaviour.s_ChannelName == null)
            {
                return true;
            }

            if (!MainMonoBehaviour.IsTpActChannel())
            {
                return true;
            }


            return false;
        }
        /// <summary>
        /// When the key is missing it logs and returns the key itself, so callers always get a
        /// non-null string. Example: GetConfig("port") with no "port" entry returns "port".
        /// </summary>
        public static string GetConfig(string key)
        {
            if (!s_Config.Keys.Contains(key))
            {
                LogUtil.LogError(" error Config !! can not find key [" + key + "]");
                return key;
            }
            return s_Config[key].ToString();
        }
        /// <summary>
        /// Does nothing until the "font" asset is loaded; while it is not loaded the flag stays
        /// false, so a later call tries again.
        /// </summary>
        public static void RequestFontTexture()
        {
            if (!s_FontTexHasSetted)
            {
                if (AssetMgr.Instance().GetAsset("font", "") != null)
                {
                    string[] strs = new string[] { "TextLIS" };
                    foreach (string fonttype in strs)
                    {
                        GameObject fontobj = CompLabel.GetArtFontGameObj(fonttype);
                        if (fontobj != null)
                        {

                            // Pre-rasterises the first third of the raw string-table text at size
                            // 48 into the font texture. With InitStrings not yet called the text
                            // is empty and Substring(0, 0) requests nothing.
                            fontobj.GetComponent<Text>().font.RequestCharactersInTexture(s_ManyStrings.Substring(0, s_ManyStrings.Length / 3), 48);
                        }

                    }
                    // Set only after the font asset was found, even if no art font object was
                    // returned for "TextLIS".
                    s_FontTexHasSetted = true;
                }


            }

        }

        public static void IntiClientValueConfig(string str)
        {
            s_ClientValueData = JsonMapper.ToObject(str);
        }
        public static JsonData GetClientValueConfig()
        {
            return s_ClientValueData;
        }

        /// <summary>
        /// Both forms are kept: the parsed object for lookups and the raw text for
        /// RequestFontTexture.
        /// </summary>
        public static void InitStrings(string str)
        {
            s_ManyStrings = str;
            s_StringsData = JsonMapper.ToObject(str);
        }
        /// <summary>
        /// Expects a JSON object whose entries each have integer "priority" plus "key" and "value"
        /// fields; the explicit int cast needs "priority" to be a JSON integer. Calling it again
        /// clears the previous keyword set.
        /// </summary>
        public static void InitKeyWords(string str)
        {
            if (s_listKeyWords == null)
            {
                s_listKeyWords = new Dictionary<string, KeyWord>();
            }
            s_listKeyWords.Clear();
            JsonData jd = JsonMapper.ToObject(str);
            foreach (string key in jd.Keys)
            {
                KeyWord kw = new KeyWord();
                kw.m_priority = (int)jd[key]["priority"];
                kw.m_key = jd[key]["key"].ToString();
                kw.m_value = jd[key]["value"].ToString();
                // JSON object keys are unique within one parse, so Add does not meet a duplicate
                // here.
                s_listKeyWords.Add(key, kw);
            }
            // Rebuilds the dictionary with entries inserted from highest to lowest priority, so
            // enumerating the result without further edits visits high-priority keywords first.
            // Example: priorities 1, 5, 3 enumerate as 5, 3, 1.
            s_listKeyWords = (from o in s_listKeyWords
                              orderby o.Value.m_priority descending
                              select o).ToDictionary(p => p.Key, p => p.Value);
        }

        public static void AndroidCallMethod()
        {

            using (AndroidJavaClass jcls = new AndroidJavaClass("com.lanbenor.norraria.AndroidClassUtil"))
            {
                jcls.CallStatic("ShowAlert", new object[] { "调用android静态方法", false});
            }

        }

        /// <summary>
        /// Plain holder for one keyword entry parsed by InitKeyWords.
        /// </summary>
        public class KeyWord
        {
            public int m_priority = 0;
            public string m_key = "";
            public string m_value = "";
        }
        public static string Trim(string str)
        {
            return str.Trim();
        }
        /// <summary>
        /// Needs InitStrings to have run; unlike GetString it has no null check.
        /// </summary>
        public static bool HasString(string key)
        {
            return s_StringsData.Keys.Contains(key);
        }
        /// <summary>
        /// Falls back to returning the key when the table is not loaded (with an error log) or when
        /// the key is missing (silently), so missing text shows up as its key.
        /// </summary>
        public static string GetString(string key)
        {
            if (s_StringsData == null)
            {
                LogUtil.LogError("Util.GetString Error s_StringsData == null");
                return key;
            }
            if (!s_StringsData.Keys.Contains(key))
            {
                return key;
            }
            return s_StringsData[key].ToString();
        }

        /// <summary>
        /// Looks up "SignHeroDesc_" plus the hero id, falling back to the entry for id 0 and then
        /// to an empty string. Example: heroid 12 reads "SignHeroDesc_12" if present, otherwise
        /// "SignHeroDesc_0".
        /// </summary>
        public static string GetSignDescribe(ushort heroid)
        {
            if (s_StringsData == null)
            {
                LogUtil.LogError("Util.GetString Error s_StringsData == null");
                return "";
            }
            string mod = "SignHeroDesc_";
            if (!s_StringsData.Keys.Contains((mod + heroid)))
            {
                if (s_StringsData.Keys.Contains(mod + 0))
                {
                    return GetString(mod + 0);
                }
                return "";
            }
            return GetString(mod + heroid);
        }
        /// <summary>
        /// Formats the looked-up text with args. If formatting throws, for example text "{1}" with
        /// only one argument, the key is returned instead. A call with just a key binds to the
        /// single-argument overload, not this one.
        /// </summary>
        public static string GetString(string key, params object[] args)
        {
            try
            {
                return string.Format(GetString(key), args);
            }
            catch (System.Exception)
            {
                return key;
            }
        }

        public static Dictionary<string, KeyWord> GetKeyWordList()
        {
            return s_listKeyWords;
        }

        public static bool IsMobilePlatform()
        {
            return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
        }
        public static bool IsAndroidPlatform()
        {
            return Application.platform == RuntimePlatform.Android;
        }

        public static bool HasFile(string dirPath)
        {
            return true;
        }
        public static string GetStreamingAssetsPath(string filename)
        {
            string adress = GetLocalFileHost() + Application.dataPath + "/StreamingAssets/" + filename;
            if (Application.platform == RuntimePlatform.Android)
            {
                adress = "jar:file://" + Application.dataPath + "!/assets/" + filename;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                adress = GetLocalFileHost() + Application.dataPath + "/Raw/" + filename;
            }
            return adress;
        }
        /// <summary>
        /// On mobile, sets IS_TOUCH_OPERATION as a side effect. A file in the persistent BundleDB
        /// folder counts first; on Android the check then reports true without looking further,
        /// because StreamingAssets there live inside the APK archive, which FileInfo cannot
        /// inspect.
        /// </summary>
        public static bool CheckHasDataFile(string nameWithSubPath)
        {
            if (IsAndroidPlatform() || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                IS_TOUCH_OPERATION = true;
                if (new FileInfo(Application.persistentDataPath + "/BundleDB/" + nameWithSubPath).Exists)
                {
                    return true;
                }

                if (IsAndroidPlatform())
                {
                    return true;
                }

                string dataPath = Application.streamingAssetsPath + "/BundleDB/" +  nameWithSubPath;
                LogUtil.Log("@@@@Streaming Path: " + dataPath);
                if (new FileInfo(dataPath).Exists)
                {
                    return true;
                }
                return false;
            }
            else
            {
                // Desktop builds only look under the folder above the data folder, not in
                // StreamingAssets.
                if (new FileInfo(ReadWritePath + Util.BundleDB + nameWithSubPath).Exists)
                {
                    return true;
                }
                return false;
            }
        }
        public static string GetDataPath(string nameWithSubPath)
        {
            if (IsAndroidPlatform() || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // Also sets the touch-operation flag as a side effect, the same as
                // CheckHasDataFile.
                IS_TOUCH_OPERATION = true;
                string targetDataPath = Application.persistentDataPath + "/BundleDB/" + nameWithSubPath;
                if (new FileInfo(targetDataPath).Exists)
                {
                    return GetLocalFileHost() + targetDataPath;
                }
                else
                {
                    return GetStreamingAssetsPath("BundleDB/" + nameWithSubPath);
                }


            }
            else
            {
                string targetDataPath = ReadWritePath + Util.BundleDB + nameWithSubPath;
                if (new FileInfo(targetDataPath).Exists)
                {
                    return GetLocalFileHost() + targetDataPath;
                }
                else
                {
                    string dataPath = Application.streamingAssetsPath + "/BundleDB/" + nameWithSubPath;
                    return GetLocalFileHost() + dataPath;
                }



            }
        }

        /// <summary>
        /// Plain file path, not a URL. Windows editor and player write under the folder above the
        /// data folder; every other platform writes under persistentDataPath.
        /// </summary>
        public static string GetWritePath(string nameWithSubPath)
        {
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return ReadWritePath + Util.BundleDB + nameWithSubPath;
            }
            else
            {
                return Application.persistentDataPath + "/BundleDB/" + nameWithSubPath;
            }
        }

        /// <summary>
        /// Three slashes by default, two on iOS; the result is prefixed to absolute paths to form
        /// file URLs.
        /// </summary>
        public static string GetLocalFileHost()
        {
            string fileHost = "file:///";
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                fileHost = "file://";
            }
            return fileHost;
        }

        /// <summary>
        /// Lowercase 32-character hex MD5 of the input. Encoding.ASCII turns any non-ASCII
        /// character into '?', so different non-ASCII inputs of the same length can hash the same.
        /// </summary>
        public static string Md5Sum(string input)
        {
            // Create a new instance of the MD5 object.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = Encoding.ASCII.GetBytes(input);
            byte[] hashBytes = md5Hasher.ComputeHash(data);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // "X2" gives uppercase hex that is lowered on return, so the result matches
                // GetMD5HashForString for the same input.
                sBuilder.Append(hashBytes[i].ToString("X2"));
            }
            // Return the hexadecimal string.
            return (sBuilder.ToString()).ToLower();
        }

        /// <summary>
        /// Exact per-component float comparison, stricter than Unity's Vector3 == operator, which
        /// tolerates tiny differences.
        /// </summary>
        public static bool Vertor3Equal(Vector3 v1, Vector3 v2)
        {
            return (v1.x == v2.x && v1.y == v2.y && v1.z == v2.z);
        }

        /// <summary>
        /// Does not destroy anything: children are moved under the shared recycle object. Null
        /// input is ignored.
        /// </summary>
        public static void SafeDestroyObjectChildren(UnityEngine.Transform trans)
        {
            if (trans == null)
            {
                return;
            }
            // The children are collected before detaching because DetachChildren empties the child
            // list and indexing afterwards would find nothing.
            List<UnityEngine.Transform> list = new List<Transform>();
            for (int i = 0; i < trans.childCount; ++i)
            {
                UnityEngine.Transform son = trans.GetChild(i);
                if (son != null)
                {
                    list.Add(son);
                }

            }
            trans.DetachChildren();
            foreach (UnityEngine.Transform son in list)
            {
                son.SetParent(MainMonoBehaviour.s_RecycleObj.transform);
            }
        }

        /// <summary>
        /// Returns true as soon as a character is neither an ASCII letter or digit nor in the range
        /// U+4E00 to U+9FC5; an empty string or one made only of those characters returns false.
        /// Example: "ab3" gives false, "a_b" gives true at the underscore.
        /// </summary>
        public static bool NameStrValidate(string str)
        {
            string checkStr = str;
            for (int i = 0; i < checkStr.Length; i++)
            {
                if ((checkStr[i] < '0' || checkStr[i] > '9') &&
                    (checkStr[i] < 'a' || checkStr[i] > 'z') &&
                    (checkStr[i] < 'A' || checkStr[i] > 'Z'))
                {
                    if (checkStr[i] < (char)0x4e00 || checkStr[i] > (char)0x9FC5)
                    {
                        return true;
                    }
                }
            }

            return false;

        }
        /// <summary>
        /// Reparents the object under the recycle object rather than destroying it; obj must be
        /// non-null.
        /// </summary>
        public static void SafeDestroyObject(UnityEngine.GameObject obj)
        {
            obj.transform.SetParent(MainMonoBehaviour.s_RecycleObj.transform);
        }

        /// <summary>
        /// True when the mouse position hits a UI graphic on the main, all-tips or guide canvas,
        /// or, when a GameScene exists, on that scene's main or top canvas. Five separate result
        /// lists are raycast and any non-empty one counts.
        /// </summary>
        public static bool IsPointOnUi()
        {
            if (m_MainCanvasEventSystem == null)
            {
                // The lookups by name run only while the cached field is still null, so the first
                // successful lookup is reused on later calls.
                m_MainCanvasEventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();
            }
            if (m_MainCanvasGraphicRaycaster == null)
            {
                m_MainCanvasGraphicRaycaster = GameObject.Find("MainCanvas").GetComponent<GraphicRaycaster>();
            }
            if (m_AlltipsCanvasGraphicRaycaster == null)
            {
                m_AlltipsCanvasGraphicRaycaster = GameObject.Find("AllTipsCanvas").GetComponent<GraphicRaycaster>();
            }
            if (m_GuideCanvasGraphicRaycaster == null)
            {
                m_GuideCanvasGraphicRaycaster = GameObject.Find("GuideCanvas").GetComponent<GraphicRaycaster>();
            }

            // Both press and current position use the mouse position, so on touch devices this
            // relies on Input.mousePosition tracking the touch.
            PointerEventData eventdata = new PointerEventData(m_MainCanvasEventSystem);
            eventdata.pressPosition = Input.mousePosition;
            eventdata.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();
            if (m_MainCanvasGraphicRaycaster != null)
            {
                m_MainCanvasGraphicRaycaster.Raycast(eventdata, results);
            }
            List<RaycastResult> tips_results = new List<RaycastResult>();
            if (m_AlltipsCanvasGraphicRaycaster != null)
            {
                m_AlltipsCanvasGraphicRaycaster.Raycast(eventdata, tips_results);
            }

            List<RaycastResult> guide_results = new List<RaycastResult>();
            if (m_GuideCanvasGraphicRaycaster != null)
            {
                m_GuideCanvasGraphicRaycaster.Raycast(eventdata, guide_results);
            }



            List<RaycastResult> scene_results = new List<RaycastResult>();
            List<RaycastResult> scene_tipret_results = new List<RaycastResult>();
            if (GameScene.Get() != null)
            {
                GraphicRaycaster gr_game = GameScene.Get().m_Canvas.GetComponent<GraphicRaycaster>();
                GraphicRaycaster gr_tipcanvas = GameScene.Get().m_CanvasTop.GetComponent<GraphicRaycaster>();
                gr_game.Raycast(eventdata, scene_results);
                gr_tipcanvas.Raycast(eventdata, scene_tipret_results);
            }
            return results.Count > 0 || tips_results.Count > 0 || guide_results.Count > 0 || scene_results.Count > 0 || scene_tipret_results.Count > 0;
        }

        /// <summary>
        /// Raycasts only against the GraphicRaycaster on the given object, which must have one;
        /// returns false for a null transform.
        /// </summary>
        public static bool IsPointOnUi(Transform uiobj)
        {
            if (uiobj == null)
            {
                return false;
            }
            EventSystem es = GameObject.Find("EventSystem").GetComponent<EventSystem>();
            GraphicRaycaster gr = uiobj.GetComponent<GraphicRaycaster>();

            PointerEventData eventdata = new PointerEventData(es);
            eventdata.pressPosition = Input.mousePosition;
            eventdata.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();
            gr.Raycast(eventdata, results);
            return results.Count > 0;
        }

        /// <summary>
        /// Output layout is 5 LZMA property bytes, then the input length as 8 little-endian bytes,
        /// then the compressed stream; SevenUnzip reads exactly this layout. Example: a 300-byte
        /// input writes length bytes 2C 01 00 00 00 00 00 00.
        /// </summary>
        public static byte[] SevenZip(byte[] data)
        {
            MemoryStream ddata = new MemoryStream(data);
            MemoryStream outStream = new MemoryStream();
            int trainSize = 0;
            int dictionary = 1 << 21;

            // trainSize is always 0 here, so the dictionary size ends up as 1 << 23 (8 MiB) rather
            // than 1 << 21.
            if (trainSize == 0)
            {
                dictionary = 1 << 23;
            }

            int posStateBits = 2;
            uint litContextBits = 0; // for normal files
            uint litPosBits = 2; // for 32-bit data
            int algorithm = 2;
            int numFastBytes = 128;
            string mf = "bt4";
            // No end marker is written, so decoding depends on the stored 8-byte length to know
            // where output stops.
            bool eos = false;

            CoderPropID[] propIDs =
                    {
                        CoderPropID.DictionarySize,
                        CoderPropID.PosStateBits,
                        CoderPropID.LitContextBits,
                        CoderPropID.LitPosBits,
                        CoderPropID.Algorithm,
                        CoderPropID.NumFastBytes,
                        CoderPropID.MatchFinder,
                        CoderPropID.EndMarker
                    };
            object[] properties =
                    {
                        (Int32)(dictionary),
                        (Int32)(posStateBits),
                        (Int32)(litContextBits),
                        (Int32)(litPosBits),
                        (Int32)(algorithm),
                        (Int32)(numFastBytes),
                        mf,
                        eos
                    };
            global::SevenZip.Compression.LZMA.Encoder encoder = new global::SevenZip.Compression.LZMA.Encoder();
            encoder.SetCoderProperties(propIDs, properties);
            encoder.WriteCoderProperties(outStream);
            Int64 fileSize;
            fileSize = ddata.Length;
            // Writes the length lowest byte first, shifting by 0, 8, ..., 56 bits.
            for (int i = 0; i < 8; i++)
                outStream.WriteByte((Byte)(fileSize >> (8 * i)));
            encoder.Code(ddata, outStream, -1, -1, null);
            return outStream.ToArray();
        }

        /// <summary>
        /// Throws when the input has fewer than 5 property bytes or fewer than 8 length bytes. The
        /// remaining bytes are all treated as compressed data, and decoding stops after the stored
        /// output length.
        /// </summary>
        public static byte[] SevenUnzip(byte[] data)
        {
            MemoryStream ddata = new MemoryStream(data);
            MemoryStream outStream = new MemoryStream();
            byte[] properties = new byte[5];
            if (ddata.Read(properties, 0, 5) != 5)
                throw (new System.Exception("input .lzma is too short"));
            global::SevenZip.Compression.LZMA.Decoder decoder = new global::SevenZip.Compression.LZMA.Decoder();
            decoder.SetDecoderProperties(properties);
            long outSize = 0;
            for (int i = 0; i < 8; i++)
            {
                int v = ddata.ReadByte();
                if (v < 0)
                    throw (new System.Exception("Can't Read 1"));
                // Rebuilds the 64-bit length in the same little-endian order SevenZip wrote it.
                outSize |= ((long)(byte)v) << (8 * i);
            }
            long compressedSize = ddata.Length - ddata.Position;
            decoder.Code(ddata, outStream, compressedSize, outSize, null);
            return outStream.ToArray();
        }

        /// <summary>
        /// GZip-compresses the whole array. The using block closes the GZip stream so its trailer
        /// is written before ToArray, which still works on a closed MemoryStream.
        /// </summary>
        public static byte[] zip(byte[] data) {
            MemoryStream origin = new MemoryStream(data);
            MemoryStream outStream = new MemoryStream();
            using (GZipStream zipStream = new GZipStream(outStream, CompressionMode.Compress))
            {
                origin.WriteTo(zipStream);
            }
            return outStream.ToArray();
        }

        /// <summary>
        /// Reverses zip by streaming the decompressed bytes into memory through CopyStream.
        /// </summary>
        public static byte[] unzip(byte[] data)
        {
            GZipStream zipStream = new GZipStream(new MemoryStream(data), CompressionMode.Decompress);
            MemoryStream outStream = new MemoryStream();
            CopyStream(zipStream, outStream);
            return outStream.ToArray();
        }
        
        /// <summary>
        /// Copies in 32 KB chunks until Read returns 0, so the output length need not be known in
        /// advance.
        /// </summary>
        static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[32768];
            while (true)
            {
                int read = input.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                {
                    break;
                }
                output.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// Pairs an Animation with a callback to run once it stops playing; each constructor sets
        /// only one of the two callback fields, and UpdateAnimChecker invokes whichever is set.
        /// </summary>
        public class AnimFinishChecker
        {
            public Animation m_Anim;
            public UnityEngine.Events.UnityAction m_Callback;
            public AnimFinishedCallBack m_CallbackWithTrans;
            public AnimFinishChecker(Animation anim, UnityEngine.Events.UnityAction act)
            {
                m_Anim = anim;
                m_Callback = act;
            }
            public AnimFinishChecker(Animation anim, AnimFinishedCallBack act)
            {
                m_Anim = anim;
                m_CallbackWithTrans = act;
            }
        }
        /// <summary>
        /// Checkers wait here until UpdateAnimChecker sees their animation stopped, so that method
        /// has to be called repeatedly for callbacks to fire.
        /// </summary>
        public static List<AnimFinishChecker> s_AnimCheckList = new List<AnimFinishChecker>();

        /// <summary>
        /// The callback is queued even when _playAnimation returns early because something was
        /// already playing; it then fires when that current playback stops. The transform must have
        /// an Animation component.
        /// </summary>
        public static void PlayAnimation(Transform trans, string animName, float speed = 1f, UnityEngine.Events.UnityAction finishedCall = null)
        {
            _playAnimation(trans, animName, speed);
            Animation anim = trans.GetComponent<Animation>();
            if (finishedCall != null)
            {
                AnimFinishChecker checker = new AnimFinishChecker(anim, finishedCall);
                s_AnimCheckList.Add(checker);
            }
        }

        /// <summary>
        /// Does nothing while any clip on the component is playing. A speed of about 0 plays
        /// backwards at speed -1 from time 0; a negative speed starts from the clip end so reverse
        /// playback covers the whole clip. Example: speed -2 sets time to the clip length and plays
        /// at double speed backwards.
        /// </summary>
        private static void _playAnimation(Transform trans, string animName, float speed = 1f)
        {
            Animation anim = trans.GetComponent<Animation>();
            AnimationState state = anim[animName];
            if (anim.isPlaying)
            {
                return;
            }
            if (System.Math.Abs(speed - 0f) < 0.0001)
            {
                state.time = 0;
                state.speed = -1;
                anim.Play(animName);
                return;
            }
            if (speed < 0)
            {
                state.time = state.length;
            }
            else
            {
                state.time = 0;
            }
            state.speed = speed;
            anim.Play(animName);
        }

        /// <summary>
        /// Polls each queued checker: destroyed animations are dropped without a callback; stopped
        /// ones get their callback and are dropped. Removal happens after the loop because changing
        /// the list during foreach would throw.
        /// </summary>
        public static void UpdateAnimChecker()
        {
            if (s_AnimCheckList.Count > 0)
            {
                List<AnimFinishChecker> removelist = new List<AnimFinishChecker>();
                foreach (AnimFinishChecker checker in s_AnimCheckList)
                {
                    if (checker.m_Anim == null)
                    {
                        removelist.Add(checker);
                        continue;
                    }
                    if (checker.m_Anim.isPlaying == false)
                    {
                        try
                        {
                            // Exceptions thrown by callbacks are swallowed so one failing callback
                            // cannot block the rest or keep its checker queued.
                            checker.m_Callback?.Invoke();
                            checker.m_CallbackWithTrans?.Invoke(checker.m_Anim.transform);
                        }
                        catch (Exception)
                        {

                        }
                        removelist.Add(checker);
                    }
                }
                foreach (AnimFinishChecker checker in removelist)
                {
                    s_AnimCheckList.Remove(checker);
                }
            }
        }

        /// <summary>
        /// Returns, in degrees from 0 to 180, the angle between the x axis and the vector p2 to p1
        /// in the XY plane, ignoring z. Example: p1 (0,1), p2 (0,0) gives acos(0) = 90.
        /// </summary>
        public static double CosAngle(Vector3 p1, Vector3 p2)
        {
            double dis = System.Math.Sqrt(System.Math.Pow(p1.x - p2.x, 2) + System.Math.Pow(p1.y - p2.y, 2));
            return System.Math.Acos((p1.x - p2.x) / dis) * (180 / System.Math.PI);
        }

        public static void ScreenAdapter(GameObject canvasObj)
        {
        }
        /// <summary>
        /// Seconds since 1970-01-01 UTC, truncated to a 32-bit unsigned value.
        /// </summary>
        public static System.UInt32 GetNowTime()
        {
            System.DateTime init_time = new System.DateTime(1970, 1, 1);
            System.DateTime now_time = System.DateTime.Now;
            now_time = now_time.ToUniversalTime();
            System.Int64 deltaTick = now_time.Ticks - init_time.Ticks;
            System.TimeSpan ts = new System.TimeSpan(deltaTick);
            return (System.UInt32)ts.TotalSeconds;
        }
        /// <summary>
        /// Encodes the local date as year*10000 + month*100 + day, so month 3 day 7 puts 0307 after
        /// the year digits.
        /// </summary>
        public static System.UInt32 GetDateIntNow()
        {
            System.DateTime now_time = System.DateTime.Now;
            return (System.UInt32)(now_time.Year * 10000 + now_time.Month * 100 + now_time.Day);
        }

        /// <summary>
        /// Takes Unix seconds as text and appends seven zeros to turn seconds into 100-ns ticks,
        /// then adds them to the local-time epoch. Example: "60" becomes 600000000 ticks, one
        /// minute after the epoch. Non-numeric input makes long.Parse throw.
        /// </summary>
        public static System.DateTime GetTime(string timeStamp)
        {
            System.DateTime dtStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            long lTime = long.Parse(timeStamp + "0000000");
            System.TimeSpan toNow = new System.TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        /// <summary>
        /// Buckets run from coarsest to finest: over 60 days prints the short date, then fixed
        /// month/2-week/1-week labels, then floored day, hour, minute or second counts. Example:
        /// 3.5 days gives "3天前", and anything under one second, including future times, gives
        /// "1秒前".
        /// </summary>
        public static string DateStringFromNow(System.DateTime dt)
        {
            TimeSpan span = DateTime.Now - dt;

            if (span.TotalDays > 60)
            {
                return dt.ToShortDateString();
            }
            else if (span.TotalDays > 30)
            {
                return "1个月前";
            }
            else if (span.TotalDays > 14)
            {
                return "2周前";
            }
            else if (span.TotalDays > 7)
            {
                return "1周前";
            }
            else if (span.TotalDays > 1)
            {
                return string.Format("{0}天前", (int)Math.Floor(span.TotalDays));
            }
            else if (span.TotalHours > 1)
            {
                return string.Format("{0}小时前", (int)Math.Floor(span.TotalHours));
            }
            else if (span.TotalMinutes > 1)
            {
                return string.Format("{0}分钟前", (int)Math.Floor(span.TotalMinutes));
            }
            else if (span.TotalSeconds >= 1)
            {
                return string.Format("{0}秒前", (int)Math.Floor(span.TotalSeconds));
            }
            else
            {
                return "1秒前";
            }
        }

        /// <summary>
        /// Stored through the local player's save file, so a local player must exist.
        /// </summary>
        public static void SetSaveIndex(string key, int value)
        {
            Player.GetLocalPlayer().m_LocalSaveFile.SetInt(key, value, true);
        }

        /// <summary>
        /// Returns -1 when the key has never been saved.
        /// </summary>
        public static int GetSaveIndex(string key)
        {
            if (Player.GetLocalPlayer().m_LocalSaveFile.HasKey(key))
            {
                return Player.GetLocalPlayer().m_LocalSaveFile.GetInt(key);
            }
            return -1;
        }

        /// <summary>
        /// Keeps srcPos's screen position but moves it to desPos's depth in front of the main
        /// camera, giving a world point that looks like src but sits at dest's distance.
        /// </summary>
        public static Vector3 TansformToCameraScenePoint(Vector3 srcPos, Vector3 desPos)
        {
            Vector3 ret = UnityEngine.Camera.main.WorldToViewportPoint(srcPos);
            ret.z = UnityEngine.Camera.main.WorldToViewportPoint(desPos).z;
            return UnityEngine.Camera.main.ViewportToWorldPoint(ret);
        }

        //重置包含gridlayoutgroup的panel的内容大小
        public static void UpdateContentSize(Transform scroll, Transform gridContent, bool vertical = true, bool contentRealSize = false)
        {
            RectTransform rtrans_content = gridContent.gameObject.GetComponent<RectTransform>();
            GridLayoutGroup glayout = gridContent.gameObject.GetComponent<GridLayoutGroup>();
            RectTransform rtrans_scroll = scroll.gameObject.GetComponent<RectTransform>();
            ScrollRect srect = scroll.gameObject.GetComponent<ScrollRect>();
            if (srect != null)
            {
                vertical = srect.vertical;
            }

            if (vertical)
            {
                // Length along the scroll axis is cells * cellSize + (cells - 1) * spacing, with
                // no spacing for zero children; childCount includes inactive children. Example: 5
                // children, cell 100, spacing 10 gives 540.
                float spacingy = gridContent.childCount == 0 ? 0 : (gridContent.childCount - 1) * glayout.spacing.y;
                float newy = glayout.cellSize.y * gridContent.childCount + spacingy;
                // Unless contentRealSize is set, content shorter than the viewport is stretched to
                // the viewport size. Example: 540 with a 600-high scroll becomes 600.
                if (newy < rtrans_scroll.sizeDelta.y && (!contentRealSize))
                {
                    rtrans_content.sizeDelta = new Vector2(rtrans_content.sizeDelta.x, rtrans_scroll.sizeDelta.y);
                }
                else
                {
                    rtrans_content.sizeDelta = new Vector2(rtrans_content.sizeDelta.x, newy);
                }
            }
            else
            {
                float spacingx = gridContent.childCount == 0 ? 0 : (gridContent.childCount - 1) * glayout.spacing.x;
                float newx = glayout.cellSize.x * gridContent.childCount + spacingx;
                if (newx < rtrans_scroll.sizeDelta.x && (!contentRealSize))
                {
                    rtrans_content.sizeDelta = new Vector2(rtrans_scroll.sizeDelta.x, rtrans_content.sizeDelta.y);
                }
                else
                {
                    rtrans_content.sizeDelta = new Vector2(newx, rtrans_content.sizeDelta.y);
                }
            }


        }

        /// <summary>
        /// True only in the welcome scene with the local player's current level id equal to 1001;
        /// false when there is no scene.
        /// </summary>
        public static bool IsNoXiulianLvl()
        {
            if (Scene.Get() == null)
            {
                return false;
            }
            if (Scene.Get().m_SceneType == ESceneType.WelecomeScene)
            {
                if (Player.GetLocalPlayer().m_DupScene.m_CurLevelId == 1001)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shrinks one side so the result is 16:9 and fits inside w by h. Example: 1280x1024 is too
        /// narrow, so the height becomes (int)(1280/1.778) = 720; 2560x1080 is too wide, so the
        /// width becomes 1920.
        /// </summary>
        public static Vector2 GetFixedResolution(int w, int h)
        {
            Vector2 ret = new Vector2(w, h);
            float expectwh = 16f / 9;
            float rt = (float)w / (float)h;
            if (expectwh > rt)//过窄了//回调高度
            {
                ret.y = (int)(ret.x / expectwh);
            }
            else//过宽了//回调宽度
            {
                ret.x = (int)(ret.y * expectwh);
            }
            return ret;
        }

        /// <summary>
        /// Built once and cached; later calls return the same list even if the display changes.
        /// </summary>
        public static List<UnityEngine.Vector2> GetScreenResolutions()
        {
            if (s_FixedResolutions != null)
            {
                return s_FixedResolutions;
            }
            s_FixedResolutions = new List<Vector2>();
            //遍历全部分辨率，比例为宽高16:9，放入队列
            Resolution[] rs = Screen.resolutions;
            //分辨率太高会造成机器发烫, 项目暂时不实现自适应分辨率, 
            //取出符合要求的分辨率，最好是1920x1080, 让玩家选择自行根据电脑配置选择分辨率
            foreach (Resolution res in rs)
            {
                // Integer test for an exact 16:9 ratio, avoiding float division. Example: 1920*9
                // and 1080*16 are both 17280. Entries from this pass are not deduplicated.
                if (res.width * 9 == res.height * 16)//宽高比为16:9
                {
                    UnityEngine.Vector2 entry = new UnityEngine.Vector2(res.width, res.height);
                    s_FixedResolutions.Add(entry);
                }
            }
            if (s_FixedResolutions.Count > 0)
            {
                return s_FixedResolutions;
            }
            //没有符合要求的分辨率就自己算一个
            foreach (Resolution res in rs)
            {
                // Fallback path: every mode is cut down to 16:9, and entries are treated as
                // duplicates when their widths match.
                Vector2 entryf = GetFixedResolution(res.width, res.height);
                //检测是否重复
                bool fix = false;
                foreach (Vector2 fixedres in s_FixedResolutions)
                {
                    if (entryf.x == fixedres.x)
                    {
                        fix = true;
                        break;
                    }
                }
                if (fix == false)
                {
                    s_FixedResolutions.Add(entryf);
                }
            }
            // Only reached when Screen.resolutions is empty, leaving 1920x1080 as the single
            // choice.
            if (s_FixedResolutions.Count == 0)
            {
                UnityEngine.Vector2 entryhd = new UnityEngine.Vector2(1920, 1080);
                s_FixedResolutions.Add(entryhd);
            }
   
            return s_FixedResolutions;
        }

        /// <summary>
        /// Lowercase hex MD5 of raw bytes; any failure is rethrown as a new exception carrying only
        /// the original message.
        /// </summary>
        public static string GetMD5Hash(byte[] bytes)
        {
            try
            {
                byte[] dataMd5 = new MD5CryptoServiceProvider().ComputeHash(bytes);

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                for (int i = 0; i < dataMd5.Length; i++)
                    sb.Append(dataMd5[i].ToString("x2"));

                return sb.ToString();
            }
            catch (System.Exception e)
            {
                throw new System.Exception("GetMD5HashFromFile() fail,error:" + e.Message);
            }
        }
        /// <summary>
        /// Writes six fields in a fixed order (platform id, device id, model, OS, memory size, GPU
        /// name), so the reader of the packet must read them in the same order and types.
        /// </summary>
        public static void WriteSystemInfo(Packet packet)
        {
            int platformint = (int)Application.platform;
            packet.Write((int)platformint);
            packet.Write(SystemInfo.deviceUniqueIdentifier);//设备唯一ID
            packet.Write(SystemInfo.deviceModel);//设备型号 如果是模拟器的化可以认定是外挂
            packet.Write(SystemInfo.operatingSystem);//操作系统信息
            packet.Write(SystemInfo.systemMemorySize);//设备内存大小 如果模拟器的话会很小
            packet.Write(SystemInfo.graphicsDeviceName);//显卡型号
        }
        public static string GetPlayerLadderLvlString(ELadderType ladderType)
        {
            return GetPlayerLadderLvlString(ladderType, (int)Player.m_LocalPlayer.GetLadderLvl(), (uint)Player.m_LocalPlayer.GetLadderStar());
        }

        /// <summary>
        /// Levels 10 and above show only the level text; 0 to 9 append the raw star count and a
        /// star sign; negative levels give an empty string. Example: level 3 with 2 stars gives the
        /// "LadderLvl_3" text followed by "2★".
        /// </summary>
        public static string GetPlayerLadderLvlString(ELadderType ladderType, int ladderLvl, uint ladderstar)
        {
            if (ladderLvl >= 10)
            {
                return GetString("LadderLvl_" + ladderLvl);
            }
            else if (ladderLvl >= 0)
            {
                return GetString("LadderLvl_" + ladderLvl) + ladderstar + "★";
            }
            else
            {
                return "";
            }
        }

        public static RectTransform SetPlayerLadderLvlShow(Transform trans, bool isTxtMode = true, uint score = 0, int colorId = 0)
        {
            return SetPlayerLadderLvlShow(trans, (int)Player.m_LocalPlayer.GetLadderLvl(),
                      (int)Player.m_LocalPlayer.GetLadderStar(), isTxtMode, score, colorId);
        }

        /// <summary>
        /// Level 0 gets a sub-tier suffix from its stars: up to 2 is _1, up to 5 is _2, up to 10 is
        /// _3, and above 10 has no suffix. Sprite keys are numbered one above the level. At level
        /// 10 and above with stars and withRankNum, the key becomes the next icon index, overriding
        /// isSpr. Example: level 0, 4 stars gives "LadderLvl_0_2"; level 10, 3 stars gives
        /// "xianjie/icon_xj12".
        /// </summary>
        public static string GetLadderLvPartKey(int ladderLvl, int ladderstar, bool isSpr = false, bool withRankNum = true)
        {
            string key = "LadderLvl_" + ladderLvl;
            if (isSpr)
            {
                key = "xianjie/icon_xj" + (ladderLvl + 1);
            }
            if (ladderLvl == 0)
            {
                if (ladderstar <= 2) { key += "_1"; }
                else if (ladderstar <= 5) { key += "_2"; }
                else if (ladderstar <= 10) { key += "_3"; }
            }
            if (ladderLvl >= 10 && ladderstar > 0 && withRankNum)
            {
                key = "xianjie/icon_xj" + (ladderLvl + 2);
            }
            return key;
        }

        /// <summary>
        /// Level 0 splits its stars into tiers of 2, 3 and 5 and returns the position within the
        /// tier, with maxVal set to the tier size. Other levels keep the star count with maxVal 10.
        /// Example: level 0 with 7 stars returns 2 with maxVal 5.
        /// </summary>
        public static int ConvertLadderStarShow(int ladderLvl, int ladderstar, out int maxVal)
        {
            int star = ladderstar;
            maxVal = 10;
            if (ladderLvl == 0)
            {
                if (ladderstar <= 2) { star = ladderstar; maxVal = 2; }
                else if (ladderstar <= 5) { star = ladderstar - 2; maxVal = 3; }
                else if (ladderstar <= 10) { star = ladderstar - 5; maxVal = 5; }
            }
            return star;
        }

        /// <summary>
        /// Builds a label under trans. Text mode shows rank text for level 10 and above, tier text
        /// plus a star count and icon for 0 to 9, and a no-info string for negative levels. Sprite
        /// mode always adds a 60x60 icon, and for level 10 and above with stars adds a white number
        /// over it. The return is null if the label's transform is not a RectTransform.
        /// </summary>
        public static RectTransform SetPlayerLadderLvlShow(Transform trans, int ladderLvl,
                                                           int ladderstar, bool isTxtMode = true, uint score = 0, int colorId = 0)
        {
            CompLabel comp = UiUtil.CreateCompLabelNode(trans, "xj");

            Color myColor = MyColor.brown;
            if (colorId == 1)
            {
                myColor = MyColor.green;
            }
            if (isTxtMode)
            {
                if (ladderLvl >= 10)
                {
                    if (ladderstar > 0)
                        comp.AppendArtText(string.Format(Util.GetString("LadderLvl_Rank"), ladderstar), myColor, 50);
                    else
                        comp.AppendArtText(GetString("LadderLvl_" + ladderLvl), myColor, 50);
                }
                else if (ladderLvl >= 0)
                {
                    string key = GetLadderLvPartKey(ladderLvl, ladderstar);
                    int maxVal = 0;
                    int star = ConvertLadderStarShow(ladderLvl, ladderstar, out maxVal);
                    if (star > 0)
                    {
                        comp.AppendArtText(GetString(key) + star, myColor, 50);
                        comp.AppendSprite(HeadImageMgr.Instance().GetSprite("xianjie/xing2"), 45, 45, 0);
                    }
                    else
                    {
                        comp.AppendArtText(GetString(key), myColor, 50);
                    }
                }
                else
                {
                    comp.AppendArtText(GetString("Friend_State_NoInfo"), myColor, 50);
                }
            }
            else
            {

                string key = GetLadderLvPartKey(ladderLvl, ladderstar, true);
                if (ladderLvl < 10)
                {
                    comp.AppendSprite(HeadImageMgr.Instance().GetSprite(key), 60, 60, 0);
                }
                else if (ladderstar > 0)
                {
                    comp.AppendSprite(HeadImageMgr.Instance().GetSprite(key), 60, 60, 0);
                    RectTransform rt1 = CompLabel.CreateText("" + ladderstar, Color.white, 28, "TextMB");
                    rt1.SetParent(trans);
                    rt1.sizeDelta = new Vector2(60, 50);
                    rt1.localPosition = new Vector3(0, 0, 0);
                }
                else
                {
                    comp.AppendSprite(HeadImageMgr.Instance().GetSprite(key), 60, 60, 0);
                }
            }
            return (comp.transform) as RectTransform;
        }

        /// <summary>
        /// Shared by every DrawLineOrderText call, so only one typewriter effect is tracked at a
        /// time and starting a new one resets the index.
        /// </summary>
        static int m_ShowTextIndex = 0;
        static Coroutine m_Coroutine = null;
        /// <summary>
        /// Reveals str one character per times seconds on the given Text. Example: "abc" at 0.05
        /// finishes after about 0.15 s, then overCell runs. Null text or empty str does nothing.
        /// </summary>
        public static void DrawLineOrderText(Text text, string str, float times = 0.05f, OnDrawLineOverText overCell = null)
        {
            if (text == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(str))
            {
                return;
            }
            m_ShowTextIndex = 0;
            // Text is itself a MonoBehaviour, so this normally returns the Text component, which
            // hosts the coroutine; the coroutine then stops if that object is deactivated.
            MonoBehaviour monoBehaviour = text.transform.GetComponent<MonoBehaviour>();
            if (monoBehaviour == null)
            {
                monoBehaviour = text.gameObject.AddComponent<MyMonoBehaviour>();
            }
            if (m_Coroutine != null)
            {
                monoBehaviour.StopCoroutine(m_Coroutine);
            }
            if (monoBehaviour.gameObject.activeInHierarchy == false)//如果对象不能被激活，播放动画会报错
            {
                LogUtil.LogError("DrawLineOrderText gameObject.activeInHierarchy == false ");
            }
            m_Coroutine = monoBehaviour.StartCoroutine(CoroutineText(text, str, times, overCell));
        }
        static IEnumerator CoroutineText(Text text, string str, float times, OnDrawLineOverText overCell)
        {
            while (m_ShowTextIndex < str.Length)
            {
                yield return new WaitForSeconds(times);
                // The text is assigned from the shared index each step, so the Substring length
                // always grows by one from the previous frame's reveal.
                text.text = "";
                text.text = str.Substring(0, ++m_ShowTextIndex);
            }
            if (overCell != null)
            {
                overCell();
            }

        }

        /// <summary>
        /// Delays at or below 0.002 s wait a single frame instead of using a timer.
        /// </summary>
        static IEnumerator DelayCoroutine(float delayTime, UnityAction call)
        {
            if (delayTime <= 0.002f)//1frame
            {
                yield return 0;
            }
            else
            {
                yield return new WaitForSeconds(delayTime);
            }
            call();
        }

        /// <summary>
        /// A negative repeat count repeats until stopped, zero never calls, and n calls n times
        /// with the delay before each call. Example: 3 gives three calls spaced by the delay.
        /// </summary>
        static IEnumerator RepeatDelayCoroutine(float delayTime, int repeatTimes, UnityAction call)
        {
            bool isForever = repeatTimes < 0;
            while (isForever || repeatTimes > 0)
            {
                if (delayTime <= 0.002f)//1frame
                {
                    yield return 0;
                }
                else
                {
                    yield return new WaitForSeconds(delayTime);
                }
                call();
                --repeatTimes;
            }
        }

        /// <summary>
        /// A null obj runs the routine on the global MainMonoBehaviour. Otherwise the routine is
        /// hosted on a MyMonoBehaviour, added if missing, so it lives and dies with that object; an
        /// inactive object is only logged.
        /// </summary>
        public static Coroutine StartCoroutineEx(GameObject obj, IEnumerator routine)
        {
            if (obj == null)
            {
                return MainMonoBehaviour.Instance.StartCoroutine(routine);
            }
            MyMonoBehaviour monoBehaviour = obj.GetComponent<MyMonoBehaviour>();
            if (monoBehaviour == null)
            {
                monoBehaviour = obj.AddComponent<MyMonoBehaviour>();
            }
            if (monoBehaviour.gameObject.activeInHierarchy == false)//如果对象不能被激活，播放动画会报错
            {
                LogUtil.LogError("StartCoroutineEx gameObject.activeInHierarchy == false ");
            }
            return monoBehaviour.StartCoroutine(routine);
        }
        /// <summary>
        /// Looks only for MyMonoBehaviour, so it stops routines started by StartCoroutineEx with
        /// the same obj. A null obj must mirror a null obj at start.
        /// </summary>
        public static void StopCoroutineEx(GameObject obj, Coroutine routine)
        {
            if (routine == null)
            {
                return;
            }

            if (obj == null)
            {
                MainMonoBehaviour.Instance.StopCoroutine(routine);
                return;
            }
            MyMonoBehaviour monoBehaviour = obj.GetComponent<MyMonoBehaviour>();
            if (monoBehaviour == null)
            {
                return;
            }
            monoBehaviour.StopCoroutine(routine);
        }

        /// <summary>
        /// after delaytime call the call
        /// </summary>
        /// <param name="delayTime"></param>
        /// <param name="call"></param>
        public static Coroutine DelayCall(float delayTime, GameObject obj, UnityAction call)
        {
            // Null obj uses the global behaviour. Otherwise the first MonoBehaviour of any type on
            // obj hosts the timer, so stopping it later needs that same component.
            if (obj == null)
            {
                return MainMonoBehaviour.Instance.StartCoroutine(DelayCoroutine(delayTime, call));
            }
            MonoBehaviour monoBehaviour = obj.GetComponent<MonoBehaviour>();
            if (monoBehaviour == null)
            {
                monoBehaviour = obj.AddComponent<MyMonoBehaviour>();
            }
            if (monoBehaviour.gameObject.activeInHierarchy == false)//如果对象不能被激活，播放动画会报错
            {
                LogUtil.LogError("DelayCall gameObject.activeInHierarchy == false ");
            }
            return monoBehaviour.StartCoroutine(DelayCoroutine(delayTime, call));

        }

        /// <summary>
        /// Unlike DelayCall, a null obj returns null and schedules nothing.
        /// </summary>
        public static Coroutine RepeatDelayCall(float delayTime, int repeattimes, GameObject obj, UnityAction call)
        {
            if (obj == null)
            {
                return null;
            }
            MonoBehaviour monoBehaviour = obj.GetComponent<MonoBehaviour>();
            if (monoBehaviour == null)
            {
                monoBehaviour = obj.AddComponent<MyMonoBehaviour>();
            }
            if (monoBehaviour.gameObject.activeInHierarchy == false)//如果对象不能被激活，播放动画会报错
            {
                LogUtil.LogError("RepeatDelayCall gameObject.activeInHierarchy == false ");
            }
            return monoBehaviour.StartCoroutine(RepeatDelayCoroutine(delayTime, repeattimes, call));
        }

        /// <summary>
        /// Stops coroutines only on the first MonoBehaviour found on obj; routines hosted by other
        /// components keep running.
        /// </summary>
        public static void StopAllCoroutines(GameObject obj)
        {
            if (obj == null)
            {
                return;
            }
            MonoBehaviour monoBehaviour = obj.GetComponent<MonoBehaviour>();
            if (monoBehaviour == null)
            {
                return;
            }
            monoBehaviour.StopAllCoroutines();
        }

        /// <summary>
        /// Returns the delegate held by the matching MonoBehaviourFrame, or null when the transform
        /// or frame is missing.
        /// </summary>
        public static MonoBehaviourDelegate GetComponentDelegate(Transform trans, string keyName = null)
        {
            if (trans == null)
            {
                return null;
            }
            MonoBehaviourFrame mbf = GetComponentFrameByName(trans, keyName);
            if (mbf == null)
            {
                return null;
            }
            return mbf.m_Delegate;
        }

        /// <summary>
        /// Reuses a frame with the same key or adds a new one. It links frame and delegate both
        /// ways and calls Start at once so the delegate is set up without waiting for Unity's own
        /// Start. Assigning again replaces the previous delegate on that frame.
        /// </summary>
        public static bool AddComponentDelegate(Transform trans, MonoBehaviourDelegate dgate, string keyName = null)
        {
            if (trans == null)
            {
                return false;
            }
            MonoBehaviourFrame mbf = GetComponentFrameByName(trans, keyName);
            if (mbf == null)
            {
                mbf = trans.gameObject.AddComponent<MonoBehaviourFrame>();
                mbf.m_KeyName = keyName;
            }
            mbf.m_Delegate = dgate;
            dgate.m_Instance = mbf;
            mbf.Start();
            return true;
        }
        /// <summary>
        /// Unlinks the delegate in both directions but leaves the frame component in place for
        /// reuse; the frame must currently hold a delegate.
        /// </summary>
        public static void DelComponentDelegate(Transform trans, string keyName = null)
        {
            if (trans == null)
            {
                return;
            }
            MonoBehaviourFrame mbf = GetComponentFrameByName(trans, keyName);
            if (mbf == null)
            {
                return;
            }

            mbf.m_Delegate.m_Instance = null;
            mbf.m_Delegate = null;
        }
        /// <summary>
        /// Finds the frame through the delegate's back reference and clears only the frame's side
        /// of the link.
        /// </summary>
        public static void DelComponentDelegate(MonoBehaviourDelegate dgate)
        {
            if (dgate == null)
            {
                return;
            }
            MonoBehaviourFrame mbf = dgate.m_Instance as MonoBehaviourFrame;
            mbf.m_Delegate = null;
        }

        /// <summary>
        /// A null key matches the first frame regardless of its own key; a non-null key needs an
        /// exact key match, else null.
        /// </summary>
        private static MonoBehaviourFrame GetComponentFrameByName(Transform trans, string keyName = null)
        {
            if (keyName == null)
            {
                return trans.GetComponent<MonoBehaviourFrame>();
            }
            MonoBehaviourFrame[] dlist = trans.GetComponents<MonoBehaviourFrame>();
            foreach (MonoBehaviourFrame dg in dlist)
            {
                if (dg.m_KeyName == keyName)
                {
                    return dg;
                }
            }
            return null;
        }

        /// <summary>
        /// Get-or-add, so repeated calls never stack duplicate components of T.
        /// </summary>
        public static T AddComponent<T>(GameObject obj) where T : MonoBehaviour
        {
            if (obj.GetComponent<T>() == null)
            {
                return obj.AddComponent<T>();
            }
            else
            {
                return obj.GetComponent<T>();
            }
        }
        /// <summary>
        /// Thin PlayerPrefs wrappers; missing keys read as 0 or an empty string, as PlayerPrefs
        /// does.
        /// </summary>
        public static bool PlayerPrefsHasKey(string val)
        {
            return PlayerPrefs.HasKey(val);
        }
        public static int PlayerPrefsGetInt(string val)
        {
            return PlayerPrefs.GetInt(val);
        }
        public static string PlayerPrefsGetString(string val)
        {
            return PlayerPrefs.GetString(val);
        }
        public static void PlayerPrefsSetInt(string key, int val)
        {
            PlayerPrefs.SetInt(key, val);
        }
        public static void PlayerPrefsSetString(string key, string val)
        {
            PlayerPrefs.SetString(key, val);
        }
        public static void PlayerPrefsDeleteKey(string val)
        {
            PlayerPrefs.DeleteKey(val);
        }


        public static JsonData CreateJsData(string js)
        {
            return JsonMapper.ToObject(js);
        }
        /// <summary>
        /// Returns "" both for a missing key and when the lookup throws, so callers cannot tell an
        /// empty value from an absent one.
        /// </summary>
        public static string GetJsonVal(JsonData jd, string val)
        {
            try
            {
                if (jd.Keys.Contains(val))
                {
                    return jd[val].ToString();
                }
                return "";
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Returns null for a missing key instead of letting the indexer fail.
        /// </summary>
        public static JsonData GetJsData(JsonData jd, string key)
        {
            if (!jd.Keys.Contains(key))
            {
                return null;
            }
            return jd[key];
        }
        /// <summary>
        /// Stores the value as a JSON string, adding or replacing the key.
        /// </summary>
        public static void SetJsonVal(JsonData jd, string key, string val)
        {
            jd[key] = val;
        }

        public static JsonData SetJsData(JsonData jd, string key, JsonData subJs)
        {
            if (!jd.Keys.Contains(key))
            {
                RemoveJsDataKey(jd, key);
            }
            jd[key] = subJs;
            return jd;
        }

        /// <summary>
        /// Removes through the IDictionary view of JsonData; absent keys leave jd unchanged.
        /// Returns the same object for chaining.
        /// </summary>
        public static JsonData RemoveJsDataKey(JsonData jd, string key)
        {
            if (jd.Keys.Contains(key))
            {
                ((IDictionary)jd).Remove(key);
            }
            return jd;
        }
        public static string JsDataAsString(JsonData jd)
        {
            return JsonMapper.ToJson(jd);
        }
        public static string[] GetJsDataKeys(JsonData jd)
        {
            return jd.Keys.ToArray();
        }

        /// <summary>
        /// Same lowercase hex as Md5Sum for the same input, but on failure it logs and returns "X".
        /// </summary>
        public static string GetMD5HashForString(string str)
        {
            try
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                byte[] data = System.Text.Encoding.ASCII.GetBytes(str);
                byte[] md5Data = md5.ComputeHash(data);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < md5Data.Length; i++)
                    sb.Append(md5Data[i].ToString("x2"));
                return sb.ToString();
            }
            catch (Exception of_ex)
            {
                Debug.Log(of_ex.ToString());
                return "X";
            }
        }

        /// <summary>
        /// Parse errors are logged with the full text and turned into a null return, so callers
        /// must check for null.
        /// </summary>
        public static XmlDocument CreateXml(string txt)
        {
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(txt);
                return xdoc;
            }
            catch (Exception e)
            {
                LogUtil.LogError("LoadXmlError :" + e.Message);
                LogUtil.Log("LoadXmlError :" + txt);
                return null;
            }


        }
        /// <summary>
        /// Searches only direct children and returns the first node with the given name, or null.
        /// </summary>
        public static XmlElement GetXmlFirstElement(XmlElement root, string name)
        {

            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name == name)
                {
                    return (XmlElement)node;
                }
            }

            return null;
        }

        /// <summary>
        /// Direct child elements with the given name in document order; comments and text nodes are
        /// skipped, and no match gives an empty array.
        /// </summary>
        public static XmlElement[] GetXmlElements(XmlElement root, string name)
        {
            List<XmlElement> list = new List<XmlElement>();
            foreach (XmlNode node in root)
            {
                if (node is XmlElement && node.Name == name)
                {
                    list.Add((XmlElement)node);

                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// True when bit pos of the decimal number in flags is set. Example: "5" with pos 2 gives
        /// mask 4, and 5 &amp; 4 == 4, so true. Non-numeric flags make long.Parse throw.
        /// </summary>
        public static bool HasFlagMask(string flags, int pos)
        {
            long val = long.Parse(flags);
            long mask = (1L << pos);
            if ((val & mask) == mask)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when any bit of the mask is set in flags, not all of them. Example: "6" with "3"
        /// shares bit 2, so true.
        /// </summary>
        public static bool HasFlag(string flags, string maskStr)
        {
            long val = long.Parse(flags);
            long mask = long.Parse(maskStr);
            return ((val & mask) != 0);
        }


        /// <summary>
        /// Moves in world space after the delay and calls call on completion; call must be non-null
        /// because the completion lambda invokes it directly.
        /// </summary>
        public static Tweener DOMove(Transform trans, Vector3 pos, float time, Ease ease, float delaytime, UnityAction call)
        {
            return trans.DOMove(pos, time).SetEase(ease).SetDelay(delaytime).OnComplete(() => { call(); });

        }

        public static Tweener DOLocalMove(Transform trans, Vector3 pos, float time, Ease ease, float delaytime, UnityAction call)
        {
            return trans.DOLocalMove(pos, time).SetEase(ease).SetDelay(delaytime).OnComplete(() => { call(); });

        }
        /// <summary>
        /// Splits an int into its upper and lower 16 bits. Example: 0x00030005 gives high 3 and low
        /// 5, and AssembleUint16(3, 5) returns 196613. A high half of 0x8000 or more assembles to a
        /// negative int, and GetUint16High still recovers it.
        /// </summary>
        public static ushort GetUint16High(int val)
        {
            return (ushort)(val >> 16);
        }
        public static ushort GetUint16Low(int val)
        {
            return (ushort)(val & 0xffff);
        }
        public static int AssembleUint16(ushort high, ushort low)
        {
            return high << 16 | low;
        }

        /// <summary>
        /// Flags a string as unsupported when any character is a surrogate (a code point beyond the
        /// BMP, four bytes in UTF-8) or when converting that single character from the default
        /// encoding to UTF-8 yields no bytes or four or more.
        /// </summary>
        public static bool HasNotSupportString(string str)
        {
            //确保UTF8码 最多只有3位
            for (int i = 0; i < str.Length; ++i)
            {
                if (char.IsSurrogate(str[i]))
                {
                    LogUtil.LogError("utf8 4 :" + str[i]);
                    return true;
                }
                byte[] oParam = System.Text.Encoding.Default.GetBytes(str.Substring(i, 1));
                byte[] oRet = System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.UTF8, oParam);
                if (oRet.Length == 0)
                {
                    LogUtil.LogError("utf8 0 :" + str[i]);
                    return true;
                }
                if (oRet.Length >= 4)
                {
                    LogUtil.LogError("utf8 4 :" + str[i]);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears previously added runtime listeners so repeated registration does not stack calls.
        /// act runs only when the toggle turns on, not when it turns off.
        /// </summary>
        public static void RegToggleEvent(Toggle tg, OnClickHandlerParameter act)
        {
            tg.onValueChanged.RemoveAllListeners();
            tg.onValueChanged.AddListener((bool isChecked) =>
            {
                if (isChecked)
                {
                    act(tg.gameObject);
                }
            });
        }

        /// <summary>
        /// For each Outline, including inactive ones, on an object that also has a Text: while the
        /// outline is enabled, its colour is copied into a MeshModTextGlow. That component and the
        /// outline material are added only when the "commonui" asset is loaded. The outline is then
        /// switched to enabled, so the glow setup happens only for outlines that were on before the
        /// call.
        /// </summary>
        public static void SetShadowComopnentsEnable(Transform trans, bool enabled)
        {
            Outline[] outlines = trans.GetComponentsInChildren<Outline>(true);
            if (outlines != null)
            {
                Asset asset = AssetMgr.Instance().GetAsset("commonui", "");
                foreach (Outline blur in outlines)
                {
                    Text txt = blur.transform.GetComponent<Text>();
                    if (txt != null)
                    {
                        if (blur.enabled)
                        {
                            MeshModTextGlow modttextmesh = blur.transform.GetComponent<MeshModTextGlow>();
                            if (asset != null && modttextmesh == null)
                            {
                                modttextmesh = blur.transform.gameObject.AddComponent<MeshModTextGlow>();
                                modttextmesh.m_glowColor = blur.effectColor;
                                txt.material = asset.GetObjectByName("TextOutline") as Material;
                            }
                            if (modttextmesh != null)
                            {
                                modttextmesh.m_glowColor = blur.effectColor;
                            }
                        }
                        blur.enabled = enabled;
                    }
                }
            }
        }
    }

}
