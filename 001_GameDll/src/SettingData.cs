/*
 * Holds the client settings list and moves it between record files and the server. Each
 * SettingCell keeps one setting as a string: a dropdown index, "true"/"false", or float text.
 * LoadConfig reads either a generic record-file key or, for display and sound types, fixed keys in
 * the common save file. Save writes back through the same paths. SettingData builds the fixed cell
 * list, loads every cell, and offers typed getters that log when the UI kind does not match.
 * SaveSetting packs toggles into a uint bitmask sent to the server, and InitServerSetting unpacks
 * such a mask back into the cells.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GamePlugin;
using UnityEngine;


namespace GameDll
{

    /// <summary>
    /// One setting. m_UiType decides how m_Value is read: Dropdown/ToggleGroup as int, Toggle as
    /// "true"/"false", Slider as float.
    /// </summary>
    public class SettingCell
    {
        /// <summary>
        /// True stores the value in the shared common save file; false stores it in the local
        /// player's own record file (see GetRecordFile).
        /// </summary>
        public bool m_IsLocalSave;


        public string m_NdName = "";  //命名路径，格式如  基础/分辨率

        public ESettingType m_Type;

        public string m_Value;
        /// <summary>
        /// Copy of m_Value taken at the end of LoadConfig, after all type-specific overrides.
        /// </summary>
        public string m_PreValue;
        public ESettingUiType m_UiType;


        /// <summary>
        /// Equals m_NdName unless the constructor is given a saveKey.
        /// </summary>
        public string m_SaveKey;
        public string m_DefaultValue;

        /// <summary>
        /// For Resolution, the "WxH" text of the selected option.
        /// </summary>
        public string m_OptionText;
        public Player m_Player;
        /// <summary>
        /// Filled only for Resolution and Graphics; other types leave it null.
        /// </summary>
        public List<string> m_Options;


        /// <summary>
        /// Fixed common-save keys. Resolution, Graphics, FullScreen and the sound types read and
        /// write through these rather than through m_SaveKey.
        /// </summary>
        public const string KEY_FULLSCREENMODE = "Screenmanager Is Fullscreen mode";
        public const string KEY_RESOLUTION_H = "Screenmanager Resolution Height";
        public const string KEY_RESOLUTION_W = "Screenmanager Resolution Width";
        public const string KEY_GRAPHICS = "UnityGraphicsQuality";

        public const string KEY_SOUNDBG = "SoundBgVal";
        public const string KEY_SOUNDEFT = "SoundEftVal";
        public const string KEY_SOUNDPY = "SoundPyVal";


        /// <summary>
        /// A null defaultVal leaves both default and value as ""; a null saveKey makes the name the
        /// save key.
        /// </summary>
        public SettingCell(bool localSave, string name, ESettingType type, ESettingUiType uitype, string defaultVal = null, string saveKey = null)
        {
            m_IsLocalSave = localSave;
            m_SaveKey = m_NdName = name;
            m_Type = type;
            m_UiType = uitype;
            m_DefaultValue = m_Value = "";
            if (defaultVal != null)
            {
                m_DefaultValue = defaultVal;
            }
            if (saveKey != null)
            {
                m_SaveKey = saveKey;
            }

        }


        /// <summary>
        /// Non-local cells always use Player.m_LocalPlayer's file, not m_Player, so a local player
        /// must exist before they load or save.
        /// </summary>
        public RecordFile GetRecordFile()
        {
            if (m_IsLocalSave)
            {
                return MainMonoBehaviour.s_CommonSaveFile;
            }
            else
            {
                return Player.m_LocalPlayer.m_LocalSaveFile;

            }
        }

        /// <summary>
        /// The generic value from m_SaveKey, or the default, is read first. For the special types
        /// it is then overwritten from the common save keys, so their m_SaveKey entry is not what
        /// ends up in m_Value.
        /// </summary>
        public void LoadConfig()
        {
            RecordFile rf = GetRecordFile();

            if (rf.HasKey(m_SaveKey))
            {
                m_Value = rf.GetString(m_SaveKey);
            }
            else
            {
                m_Value = m_DefaultValue;
            }
            if (m_Type == ESettingType.Resolution)
            {
                int defaultW = MainMonoBehaviour.s_CommonSaveFile.GetInt(KEY_RESOLUTION_W);
                int defaultH = MainMonoBehaviour.s_CommonSaveFile.GetInt(KEY_RESOLUTION_H);

                m_Options = new List<string>();

                // Example: stored 1280x720 with resolutions [1920x1080, 1280x720] gives options
                // "1920X1080" and "1280X720", defaultInd 1, and m_Value "1".
                List<Vector2> all = Util.GetScreenResolutions();
                int defaultInd = 0;
                int allInd = 0;
                foreach (var one in all)
                {
                    int oneW = (int)one.x;
                    int oneH = (int)one.y;

                    string oneText = oneW + "X" + oneH;
                    m_Options.Add(oneText);

                    if (oneW == defaultW && oneH == defaultH)
                    {
                        m_OptionText = oneText;
                        defaultInd = allInd;
                    }
                    ++allInd;

                }

            
                // A stored size under 600 wide or 300 high is replaced by the first listed
                // resolution and written back. With no match, defaultInd is still 0, so it points
                // at that same entry. An empty resolution list would throw here.
                if (defaultW < 600 || defaultH < 300)
                {
                    defaultW = (int)all[0].x;
                    defaultH = (int)all[0].y;
                    MainMonoBehaviour.s_CommonSaveFile.SetInt(KEY_RESOLUTION_W, defaultW);
                    MainMonoBehaviour.s_CommonSaveFile.SetInt(KEY_RESOLUTION_H, defaultH);

                    m_OptionText = defaultW + "X" + defaultH;

                }

                m_Value = "" + defaultInd;


            }
            if (m_Type == ESettingType.Graphics)
            {
                string[] gqNames = QualitySettings.names;
                int curQulityLevel = MainMonoBehaviour.s_CommonSaveFile.GetInt(KEY_GRAPHICS);
                // A stored quality index past the end of QualitySettings.names falls back to "0".
                if (curQulityLevel < gqNames.Length)
                {
                    m_Value = "" + curQulityLevel;
                }
                else
                {
                    m_Value = "0";
                }

                m_Options = new List<string>();
                foreach (string one in gqNames)
                {
                    m_Options.Add(one);
                }
            }

            if (m_Type == ESettingType.FullScreen)
            {
                // The encoding is inverted: a stored 0 means "True" and a stored 1 means "False",
                // matching Save.
                var fullscreen = MainMonoBehaviour.s_CommonSaveFile.GetInt(KEY_FULLSCREENMODE) == 0;
                m_Value = "" + fullscreen;

            }

            if (m_Type == ESettingType.SoundBg)
            {          
                m_Value = "" + MainMonoBehaviour.s_CommonSaveFile.GetFloat(KEY_SOUNDBG);
            }
            if (m_Type == ESettingType.SoundEft)
            {
                m_Value = "" + MainMonoBehaviour.s_CommonSaveFile.GetFloat(KEY_SOUNDEFT);
            }
            if (m_Type == ESettingType.Dubbing)
            {                         
                m_Value = "" + MainMonoBehaviour.s_CommonSaveFile.GetFloat(KEY_SOUNDPY);
              
            }
            // Snapshot taken last, so it reflects the overridden value.
            m_PreValue = m_Value;

        }



        /// <summary>
        /// Parses m_Value as an option index and splits its text at "X". Example: "1280X720" gives
        /// IndexOf 4, so the result is (1280, 720). It also updates m_OptionText. A non-Resolution
        /// type or any parse or index exception returns 640x360.
        /// </summary>
        public Vector2 GetResolution()
        {
            try
            {
                if (m_Type == ESettingType.Resolution)
                {
                    int optInd = Int32.Parse(m_Value);
                    m_OptionText = m_Options[optInd];

                    if (m_OptionText != null)
                    {
                        int linePos = m_OptionText.IndexOf("X");
                        int x = Int32.Parse(m_OptionText.Substring(0, linePos));
                        int y = Int32.Parse(m_OptionText.Substring(linePos + 1));
                        return new Vector2(x, y);

                    }
                }
            }
            catch (Exception)
            {

            }
            return new Vector2(640, 360);
        }


        /// <summary>
        /// The special types write to their common-save keys; every other type writes m_Value as a
        /// string under m_SaveKey in its own record file.
        /// </summary>
        public void Save()
        {
            if (m_Type == ESettingType.FullScreen)
            {
                int setVal = 0;
                // Only "false", in any case, stores 1; any other text stores 0, which LoadConfig
                // reads as fullscreen.
                if (m_Value.ToLower().CompareTo("false") == 0)
                {
                    setVal = 1;
                }
                MainMonoBehaviour.s_CommonSaveFile.SetInt(KEY_FULLSCREENMODE, setVal);
            }
            else if (m_Type == ESettingType.Resolution)
            {
                // m_OptionText stays null if LoadConfig found no matching resolution and the
                // fallback branch did not run. In that case nothing is written.
                if (m_OptionText != null)
                {
                    Vector2 res = GetResolution();

                    MainMonoBehaviour.s_CommonSaveFile.SetInt(KEY_RESOLUTION_W, (int)res.x);
                    MainMonoBehaviour.s_CommonSaveFile.SetInt(KEY_RESOLUTION_H, (int)res.y);
                }
            }
            else if (m_Type == ESettingType.Graphics)
            {
                // Throws if m_Value is not an integer; the sound branches below throw likewise on
                // non-float text.
                MainMonoBehaviour.s_CommonSaveFile.SetInt(KEY_GRAPHICS, Int32.Parse(m_Value));
            }
            else if (m_Type == ESettingType.SoundBg)
            {
                MainMonoBehaviour.s_CommonSaveFile.SetFloat(KEY_SOUNDBG, float.Parse(m_Value));
            }
            else if (m_Type == ESettingType.SoundEft)
            {
                MainMonoBehaviour.s_CommonSaveFile.SetFloat(KEY_SOUNDEFT, float.Parse(m_Value));
            }
            else if (m_Type == ESettingType.Dubbing)
            {
                MainMonoBehaviour.s_CommonSaveFile.SetFloat(KEY_SOUNDPY, float.Parse(m_Value));
            }
            else
            {

                GetRecordFile().SetString(m_SaveKey, m_Value);
            }


        }

    }



    /// <summary>
    /// Owns the ordered list of SettingCells for one player; lookups return or act on the first
    /// cell of a type.
    /// </summary>
    public class SettingData
    {
        public Player m_Player;

        public List<SettingCell> m_Settings;
        
        /// <summary>
        /// Static startup step that applies the stored graphics quality and screen resolution
        /// before any SettingData instance exists.
        /// </summary>
        public static void Init()
        {
            SettingUI.SetQulityLevel(MainMonoBehaviour.s_CommonSaveFile.GetInt(SettingCell.KEY_GRAPHICS));
            MainMonoBehaviour.FixScreenResolution();
        }

        /// <summary>
        /// Builds and loads all cells at once, so the local player's record file must be ready
        /// before construction.
        /// </summary>
        public SettingData(Player player)
        {
            m_Player = player;

            InitSetting();
        }


        /// <summary>
        /// A type match with the wrong UI kind logs and keeps scanning. With no usable cell the
        /// result is 0. Int32.Parse throws on non-numeric values.
        /// </summary>
        public int GetSettingValAsInt(ESettingType type)
        {
            foreach (var one in m_Settings)
            {
                if (one.m_Type == type)
                {
                    if (one.m_UiType != ESettingUiType.Dropdown && one.m_UiType != ESettingUiType.ToggleGroup)
                    {
                        LogUtil.LogError("获取设置属性与UI不匹配 " + type + "  UiType " + one.m_UiType);
                    }
                    else
                    {
                        return Int32.Parse(one.m_Value);
                    }

                }
            }
            return 0;
        }


        public SettingCell GetSettingCell(ESettingType type)
        {
            foreach (var one in m_Settings)
            {
                if (one.m_Type == type)
                {
                    return one;
                }
            }
            return null;
        }


        /// <summary>
        /// Case-insensitive "true" gives true; mismatched or missing cells give false.
        /// </summary>
        public bool GetSettingValAsBool(ESettingType type)
        {
            foreach (var one in m_Settings)
            {
                if (one.m_Type == type)
                {
                    if (one.m_UiType != ESettingUiType.Toggle)
                    {
                        LogUtil.LogError("获取设置属性与UI不匹配 " + type + "  UiType " + one.m_UiType);
                    }
                    else
                    {
                        return one.m_Value.ToLower().CompareTo("true") == 0;
                    }

                }
            }
            return false;
        }



        /// <summary>
        /// Copies each listed flag from the server bitmask into its toggle and saves it.
        /// PlayBattleVoice and HiddenResponseTimesBtn have no cell in InitSetting, so their calls
        /// change nothing.
        /// </summary>
        public void InitServerSetting(uint setting)
        {
            ServerSetSettingValAsBool(ESettingType.AllowDeckHelp, setting);
            ServerSetSettingValAsBool(ESettingType.AllowAddFreind, setting);
            ServerSetSettingValAsBool(ESettingType.AllowFreindBattle, setting);
            ServerSetSettingValAsBool(ESettingType.AllowFreindWatch, setting);
            ServerSetSettingValAsBool(ESettingType.AllowAllWatch, setting);
            ServerSetSettingValAsBool(ESettingType.OpenCardFreind, setting);
            ServerSetSettingValAsBool(ESettingType.OpenCardAll, setting);
            ServerSetSettingValAsBool(ESettingType.NoFlashCardSkip, setting);
            ServerSetSettingValAsBool(ESettingType.PlayBattleVoice, setting);
            ServerSetSettingValAsBool(ESettingType.HiddenResponseTimesBtn, setting);
            ServerSetSettingValAsBool(ESettingType.ShowKeyWordsDescp, setting);
            ServerSetSettingValAsBool(ESettingType.ForbidWatch, setting);
            ServerSetSettingValAsBool(ESettingType.OpenCardNone, setting);
            ServerSetSettingValAsBool(ESettingType.OperationWithDrag, setting);

            ServerSetSettingValAsBool(ESettingType.ChatPopTip, setting);
            ServerSetSettingValAsBool(ESettingType.ChatRedTip, setting);

         
        }

        private void ServerSetSettingValAsBool(ESettingType type, uint setting)
        {
            bool flag = false;
            // A flag counts as set only when all bits of the type value are present. Example: type
            // 0x20 with setting 0x30 gives 0x20, so true.
            if ((setting & ((uint)type)) == ((uint)type))
            {
                flag = true;
            }
            foreach (var one in m_Settings)
            {
                if (one.m_Type == type)
                {
                    if (one.m_UiType != ESettingUiType.Toggle)
                    {
                        LogUtil.LogError("获取设置属性与UI不匹配 " + type + "  UiType " + one.m_UiType);
                    }
                    else
                    {
                        // Stored lowercase, matching the toggle defaults, and saved at once
                        // instead of waiting for SaveSetting.
                        one.m_Value = ("" + flag).ToLower();
                        one.Save();
                    }

                }
            }
            return;
        }


        public float GetSettingValAsFloat(ESettingType type)
        {
            foreach (var one in m_Settings)
            {
                if (one.m_Type == type)
                {
                    if (one.m_UiType != ESettingUiType.Slider)
                    {
                        LogUtil.LogError("获取设置属性与UI不匹配 " + type + "  UiType " + one.m_UiType);
                    }
                    else
                    {
                        return float.Parse(one.m_Value);
                    }

                }
            }
            return 0;
        }

        /// <summary>
        /// Changes every cell of the type without type checking or saving; SaveSetting or the
        /// cell's Save must follow to persist it.
        /// </summary>
        public void SetValue(ESettingType type, string val)
        {

            foreach (var one in m_Settings)
            {
                if (one.m_Type == type)
                {
                    one.m_Value = val;

                }
            }
             
        }

        /// <summary>
        /// The list is built only once, but every call reloads every cell from storage and
        /// reassigns m_Player. The default strings must parse the way the matching getters expect.
        /// </summary>
        public void InitSetting()
        {
            if (m_Settings == null)
            {
                m_Settings = new List<SettingCell>();

                m_Settings.Add(new SettingCell(true, "PlHuamian/Resolution3", ESettingType.Resolution, ESettingUiType.Dropdown, "1"));


                // FullScreen exists only on the Windows player, so lookups for it return null or
                // defaults elsewhere.
                if (Application.platform == RuntimePlatform.WindowsPlayer)
                {

                    m_Settings.Add(new SettingCell(true, "PlHuamian/FullScreen", ESettingType.FullScreen, ESettingUiType.Toggle, "false"));
                }


                m_Settings.Add(new SettingCell(true, "PlJichu/SoundEft", ESettingType.SoundEft, ESettingUiType.Slider, "0.5"));
                m_Settings.Add(new SettingCell(true, "PlJichu/SoundBg", ESettingType.SoundBg, ESettingUiType.Slider, "0.5"));
                m_Settings.Add(new SettingCell(true, "PlJichu/Peiyin", ESettingType.Dubbing, ESettingUiType.Slider, "0.8"));


                // The interaction and gameplay toggles save per player (false); the display and
                // sound cells above save to the common file.
                m_Settings.Add(new SettingCell(false, "PlJiaohu/AllowDeckHelp", ESettingType.AllowDeckHelp, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/AllowAddFriends", ESettingType.AllowAddFreind, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/AllowFriendFight", ESettingType.AllowFreindBattle, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/AllowFriendView", ESettingType.AllowFreindWatch, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/AllowAllView", ESettingType.AllowAllWatch, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/HandCardForFriend", ESettingType.OpenCardFreind, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/HandCardForAll", ESettingType.OpenCardAll, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/ForbidView", ESettingType.ForbidWatch, ESettingUiType.Toggle, "false"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/HandCardForNone", ESettingType.OpenCardNone, ESettingUiType.Toggle, "false"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/ChatRedTip", ESettingType.ChatRedTip, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "PlJiaohu/ChatPopTip", ESettingType.ChatPopTip, ESettingUiType.Toggle, "false"));

                m_Settings.Add(new SettingCell(false, "PlJichu/AutoSkipInst", ESettingType.NoFlashCardSkip, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "PlJichu/ShowKeyWordsDescp", ESettingType.ShowKeyWordsDescp, ESettingUiType.Toggle, "true"));
                m_Settings.Add(new SettingCell(false, "Operation", ESettingType.OperationWithDrag, ESettingUiType.Toggle, "true"));
                
            }
            foreach (var one in m_Settings)
            {
                one.m_Player = m_Player;
                one.LoadConfig();
            }

        }


        /// <summary>
        /// Starts from the player's current server mask. It sets or clears the bits of each cell
        /// whose type value is above 16, then saves every cell locally. Example: mask 0x60 with
        /// type 0x20 set to "false" gives 0x60 &amp; (0x20 ^ 0xFFFFFFF) = 0x40.
        /// </summary>
        public void SaveSetting()
        {
            uint serverSetting = Player.GetLocalPlayer().m_Setting;

            foreach (var one in m_Settings)
            {

                if ((int)one.m_Type > 16)
                {
                    if (one.m_Value.ToLower() == "true")
                    {
                        serverSetting |= (uint)one.m_Type;
                    }
                    else
                    {
                        serverSetting &= (uint)(one.m_Type) ^ (0xFFFFFFF);
                    }

                }
                one.Save();
            }

            // The packet is sent only when the mask changed and a connection exists. Without a
            // connection the player's m_Setting keeps its old value.
            if (serverSetting != Player.GetLocalPlayer().m_Setting)
            {

                ClientConnection connection = NetFramework.GetInstance().GetClientConnection();
                if (connection != null)
                {
                    connection.BeginWritePacket((ushort)EDataSyncPacket.C2W_Setting).Write(serverSetting);
                    connection.EndPacket();

                    Player.GetLocalPlayer().m_Setting = serverSetting;
                    // Re-applies the new mask to the player's settings, which rewrites and saves
                    // their toggle cells.
                    Player.GetLocalPlayer().m_SettingData.InitServerSetting(serverSetting);


                }
            }


        }



    }

}
