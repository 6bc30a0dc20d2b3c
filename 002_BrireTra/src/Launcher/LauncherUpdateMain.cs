/*
 * Runs a self-update for a launcher before starting the main executable. A JSON config next to the
 * data folder supplies the CDN base URL. Per-frame Update then drives a state machine: it fetches
 * the server and local files.ini through FileMgr and compares them, downloads each pending file in
 * turn, checks its MD5 and records it locally. When nothing is left, it starts the configured
 * executable and quits. Coroutines do the network and file work and move `state` forward, while
 * Update polls progress, enforces a stall timeout and retries after error states once their reset
 * time passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Net.Sockets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Launcher
{
    public class LauncherUpdateMain : MonoBehaviour
    {
        /// <summary>
        /// When set, the version check jumps straight to Finished, so the executable starts without
        /// contacting the CDN.
        /// </summary>
        public bool SKIP_UPDATA;
        /// <summary>
        /// Base URL for updates, filled by loadConfig; download URLs append the subdirectory name
        /// and GetPlatformStr, e.g. base + "Launcher" + "/windows" + "/files.ini".
        /// </summary>
        public string m_CdnUrl = string.Empty;
        public string m_LauncherExeName = "bx.exe";

        /// <summary>
        /// Subdirectory on the CDN and under the local save path; the LoadPatchOK and
        /// loadServerFileMgr branches only move on to Finished while it equals "Launcher".
        /// </summary>
        private string m_SubDirName = "Launcher";
        private static JsonData m_ConfigData = null;
        /// <summary>
        /// Seconds left before a download counts as stalled; SwitchToInLoading resets it to 120 and
        /// Update counts it down while progress stays unchanged.
        /// </summary>
        private float m_LoadingTimeOut = 60;
        /// <summary>
        /// Last WWW progress seen by Update; -1 makes the first poll after SwitchToInLoading always
        /// count as a change.
        /// </summary>
        private float m_PreProgress = -1;

        private FileMgr serverFileMgr = null;
        private FileMgr localFileMgr = null;

        //界面相关
        RectTransform m_Tip;
        Transform m_Title;
        Transform m_Text_Error;
        Transform m_Slider_Cur;
        Transform m_Slider_Total;
        Transform m_Text_CurProgress;
        Transform m_Text_TotalProgress;

        //下载相关
        LoadState state;
        int m_TotalPatchCount = 0;
        int m_CurPatchCount = 0;
        int m_TotalBytes = 0;
        int m_CurBytes = 0;
        /// <summary>
        /// Bytes of files already downloaded and verified, so m_CurBytes can be this plus the
        /// fraction of the file in flight.
        /// </summary>
        int m_PreBytes = 0;
        int m_CurPatchSize = 0;
        /// <summary>
        /// Absolute realtimeSinceStartup at which an error state re-runs Init; 0 means no retry is
        /// pending.
        /// </summary>
        float m_ResetTime = 0;
        /// <summary>
        /// Download in flight, set by LoadAssetAndSave so Update can read its progress; cleared in
        /// LoadFiles before a new download starts.
        /// </summary>
        WWW m_CurWWW = null;

        void Start()
        {
            UnityEngine.Debug.Log("Application persistentDataPath Path>>> " + Application.persistentDataPath);
            UnityEngine.Debug.Log("Application dataPath >>> " + Application.dataPath);

            UnityEngine.Debug.Log("cmd=" + System.Environment.CommandLine);
            // GameObject.Find returns null when "LoadingTips" is absent, so the .transform access
            // would throw here before any update work begins.
            UnityEngine.Transform canvas_obj = GameObject.Find("LoadingTips").transform.FindChild("Loading");
            m_Tip = (RectTransform)canvas_obj.FindChild("TipStr");
            m_Title = canvas_obj.FindChild("Text");
            m_Text_Error = canvas_obj.FindChild("Text_Error");
            m_Slider_Cur = canvas_obj.FindChild("Slider_Cur");
            m_Slider_Total = canvas_obj.FindChild("Slider_Total");
            m_Text_CurProgress = canvas_obj.FindChild("Text_CurProgress");
            m_Text_TotalProgress = canvas_obj.FindChild("Text_TotalProgress");

            // Init also runs again from Update after an error state's reset time passes, so it
            // must not depend on Start's lookups being repeated.
            Init();
        }

        private void Init()
        {
            // Idle has no Update case, so nothing happens per frame until loadConfig sets the next
            // state.
            SetState(LoadState.Idle);
            SetTitle("初始化");
            SetError(string.Empty);

            StartCoroutine(loadConfig()); 
        }

        private void SetTip(string str)
        {
            m_Tip.GetComponent<Text>().text = str;
        }

        private void SetTitle(string str)
        {
            m_Title.GetComponent<Text>().text = str;
        }

        private void SetError(string str)
        {
            m_Text_Error.GetComponent<Text>().text = str;
            // An empty string only clears the on-screen text; any non-empty message is also
            // written to the error log.
            if (str.Length > 0)
            {
                UnityEngine.Debug.LogError(str);
            }
        }

        private void SetCurProgress(float progress)
        {
            m_Slider_Cur.GetComponent<Slider>().value = progress;
            // The percentage is truncated, not rounded: 0.999 shows "99%".
            m_Text_CurProgress.GetComponent<Text>().text = ((int)(progress * 100)).ToString() + "%";
        }

        private void SetTotalProgress()
        {
            // Treats an empty patch set (total 0) as complete, which also avoids dividing by zero
            // below.
            if (m_TotalBytes == 0 || m_CurBytes >= m_TotalBytes)
            {
                m_Text_TotalProgress.GetComponent<Text>().text = "100%";
                m_Slider_Total.GetComponent<Slider>().value = 1.0f;
                return;
            }
            // Example: 512 of 2048 bytes gives 0.25, shown as "25%(512B/2K)".
            float progress = (float)m_CurBytes / (float)m_TotalBytes;
            m_Text_TotalProgress.GetComponent<Text>().text = ((int)(progress * 100)).ToString() + "%(" + GetSizeString(m_CurBytes) + "/" + GetSizeString(m_TotalBytes) + ")";
            m_Slider_Total.GetComponent<Slider>().value = progress;
        }

        string GetPlatformStr()
        {
            string platform = "/windows";

            return platform;
        }

        IEnumerator loadConfig()
        {
            string file = "file:///" + Application.dataPath + "/../LauncherUpdateConfig.json";
            UnityEngine.Debug.Log("====== Local LauncherUpdateConfig : " + file);
            using (WWW lcwww = new WWW(file))
            {
                yield return lcwww;
                if (lcwww.isDone && string.IsNullOrEmpty(lcwww.error))
                {
                    string levelConfigStr = lcwww.text;

                    m_ConfigData = JsonMapper.ToObject(levelConfigStr);
                    UnityEngine.Debug.Log("====== Config Str: " + levelConfigStr);

                    if (!m_ConfigData.Keys.Contains("CDN_URL") )
                    {
                        if ( m_ConfigData.Keys.Contains("CDN_URL_LOCAL"))
                        {
                            m_CdnUrl = "file:///" + Application.dataPath + ((object)m_ConfigData["CDN_URL_LOCAL"]).ToString();
                        }
                    }
                    else if ( m_ConfigData.Keys.Contains("CDN_URL"))
                    {
                        m_CdnUrl = ((object)m_ConfigData["CDN_URL"]).ToString();
                    }

                    // A missing URL stays an empty string, which becomes LoadConfigError and a
                    // retry through Init after 5 seconds.
                    if (m_CdnUrl != string.Empty)
                    {
                        SetState(LoadState.CheckLauncherVersion);
                    }
                    else
                    {
                        SetErrorState(LoadState.LoadConfigError, 5);
                        SetError("配置错误 : CDN_URL");
                    }
                }
            }
        }

        public void SetState(LoadState newState)
        {
            UnityEngine.Debug.Log("state: " + state.ToString() + " -> " + newState.ToString());
            state = newState;
        }

        public void SetErrorState(LoadState newErrorState, float resetTime)
        {
            UnityEngine.Debug.Log("state: " + state.ToString() + " -> " + newErrorState.ToString());
            state = newErrorState;
            // Stores an absolute time, e.g. resetTime 5 at realtimeSinceStartup 12.3 retries at
            // 17.3, checked by the error cases in Update.
            m_ResetTime = resetTime + Time.realtimeSinceStartup;
        }

        private void SwitchToInLoading()
        {
            SetState(LoadState.InLoading);
            SetError(string.Empty);

            // A stalled download may sit 120 seconds without progress before Update gives up on
            // it.
            m_LoadingTimeOut = 2.0f * 60.0f;
            m_PreProgress = -1;
        }

        // Update is called once per frame
        void Update()
        {
 
            // Each frame acts on the current state; coroutines and these cases hand control back
            // and forth by calling SetState.
            switch (state)
            {
                case LoadState.CheckLauncherVersion:
                    SetTitle("检测版本");
                    SetError(string.Empty);
                    if (SKIP_UPDATA)
                    {
                        SetTip("跳过更新");
                        SetState(LoadState.Finished);
                    }
                    else
                    {
                        SetTip("检测版本");
                        // Moving to Idle before starting the coroutine keeps this case from firing
                        // again next frame and starting a second check.
                        SetState(LoadState.Idle);
                        serverFileMgr = null;
                        localFileMgr = null;
                        m_SubDirName = "Launcher";
                        StartCoroutine(loadServerFileMgr());
                    }
                    break;
                case LoadState.LoadFiles:
                    {
                        //计算补丁大小
                        m_CurPatchSize = 0;
                        string subPath = null;
                        string filePath = localFileMgr.GetUpdateFilePath(out subPath);
                        if (filePath != null)
                        {
                            m_CurPatchSize = serverFileMgr.GetFileSizeFromConfig(subPath, filePath);
                        }
                        
                        //下载资源包
                        StopAllCoroutines();
                        m_CurWWW = null;
                        // GetUpdateFilePath returning null means no file is left pending, so the
                        // server version is written locally and the totals are forced to 100%.
                        if (filePath == null)
                        {
                            //更新完成
                            localFileMgr.SetVerNum(serverFileMgr.GetVerNum());
                            localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));
                            SetState(LoadState.LoadPatchOK);
                            m_CurPatchCount = m_TotalPatchCount;                            
                            m_CurBytes = m_TotalBytes;
                            m_PreBytes = m_TotalBytes;
                            SetTotalProgress();
                            SetTip("更新完成");
                            SetError(string.Empty);
                        }
                        else
                        {
                            SwitchToInLoading();    //切换状态
                            // Drops any partial progress of an interrupted file, so a retry counts
                            // from the last verified byte total.
                            m_CurBytes = m_PreBytes;
                            SetCurProgress(0);
                            SetTotalProgress();

                            SetTip(m_SubDirName + subPath + filePath + "(" + GetSizeString(m_CurPatchSize) + ")");
                            StartCoroutine(LoadAssetAndSave(m_CdnUrl + m_SubDirName + GetPlatformStr(), subPath, filePath));
                        }
                    }                            
                    break;
                case LoadState.InLoading:
                    {
                        if (m_CurWWW != null)
                        {
                            // Progress unchanged since the last frame drains the timeout; any
                            // change refreshes the byte count and restores the full 120 seconds.
                            if (m_PreProgress == m_CurWWW.progress)
                            {
                                m_LoadingTimeOut -= Time.deltaTime;
                            }
                            else
                            {
                                // Example: 3000 bytes already done, progress 0.5 of a 2000-byte
                                // file gives m_CurBytes 4000.
                                m_CurBytes = m_PreBytes + (int)(m_CurWWW.progress * m_CurPatchSize);
                                SetCurProgress(m_CurWWW.progress);
                                SetTotalProgress();
                                m_LoadingTimeOut = 2.0f * 60.0f;
                            }
                            m_PreProgress = m_CurWWW.progress;
                        }
                        else
                        {
                            // Before LoadAssetAndSave sets m_CurWWW, the time still counts against
                            // the timeout.
                            m_LoadingTimeOut -= Time.deltaTime;

                        }

                        if (m_LoadingTimeOut <= 0)
                        {
                            SetTip("超时");
                            SetError(string.Empty);
                            // Back in LoadFiles, StopAllCoroutines ends the stalled download and
                            // the file still pending is asked for again.
                            SetState(LoadState.LoadFiles);
                        }
                    }
                    break;
                case LoadState.LoadPatchOK:
                    SetTitle("更新完成");
                    SetError(string.Empty);
                    // Removes local files the server no longer lists, then saves the server
                    // version number so the next run sees no new version.
                    FileMgr.FileMgrDelUnUsedForLocal(localFileMgr, serverFileMgr, m_SubDirName);
                    localFileMgr.SetVerNum(serverFileMgr.GetVerNum());
                    localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));

                    if ( m_SubDirName == "Launcher")
                    {
                        SetState(LoadState.Finished);
                    }
                    break;
                case LoadState.Finished:
                    {
                        // Exit has no Update case, so the launch below happens once even though
                        // the following frames still call Update.
                        SetState(LoadState.Exit);
                        SetTitle("启动游戏");
                        SetTip("启动 " + m_LauncherExeName);
                        System.Diagnostics.ProcessStartInfo processInfo = new System.Diagnostics.ProcessStartInfo();
                        string arg_str = string.Empty;
                        string[] args = System.Environment.GetCommandLineArgs();
                        // With extra arguments, every element is joined with a trailing space,
                        // including the first, which is the running program's own path.
                        if ( args.Length > 1 )
                        {
                            for (int i = 0; i < args.Length; ++i)
                            {
                                arg_str += args[i] + " ";
                            }
                        }
                        processInfo.Arguments = arg_str;
                        // The executable is expected three folders above Application.dataPath, and
                        // that folder is also its working directory.
                        processInfo.WorkingDirectory = Application.dataPath + "/../../../";
                        processInfo.FileName = processInfo.WorkingDirectory + m_LauncherExeName;
                        System.Diagnostics.Process.Start(processInfo);
                        Application.Quit();
                    }
                    break;
                case LoadState.LoadConfigError:
                case LoadState.LoadServerFilesIniError:
                case LoadState.LoadPatchError:
                    // All three error states share one retry: once the stored time passes, the
                    // timer is cleared and Init reloads the config from the start.
                    if (m_ResetTime > 0 && Time.realtimeSinceStartup >= m_ResetTime)
                    {
                        UnityEngine.Debug.Log("ResetAfterError state=" + state.ToString());
                        m_ResetTime = 0;
                        Init();
                    }
                    break;
                default:
                    break; 
            }            
        }

        private IEnumerator loadServerFileMgr()
        {
            //远程files.ini
            string file = m_CdnUrl + m_SubDirName + GetPlatformStr() + "/files.ini";
            UnityEngine.Debug.Log("====== Server files.ini url=" + file);
            using (WWW www = new WWW(file))
            {
                yield return www;
                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    string serverFileText = www.text;
                    if (serverFileText == null || serverFileText == string.Empty)
                    {
                        SetErrorState(LoadState.LoadServerFilesIniError, 5.0f);
                        SetError("加载版本文件失败");
                    }

                    // The enum order of LoadState is relied on here: error states set just above
                    // must compare at or after LoadOtherState for parsing to be skipped.
                    if (state < LoadState.LoadOtherState)
                    {
                        serverFileMgr = new FileMgr();
                        if (!serverFileMgr.InitWithString(serverFileText))
                        {
                            SetErrorState(LoadState.LoadServerFilesIniError, 5.0f);
                            SetError("加载版本文件失败");
                        }
                        else
                        {
                            UnityEngine.Debug.Log("======GetServer File Infor Finished m_SubDirName=" + m_SubDirName);
                        }
                    }
                }
                else
                {
                    SetErrorState(LoadState.LoadServerFilesIniError, 5.0f);
                    SetError("加载版本文件失败:" + ((www.error != null) ? www.error : string.Empty));
                }
            }

            if (state < LoadState.LoadOtherState)
            {
                //本地Loca Init
                string localfile = LauncherUpdateMain.GetLocalFileHost() + FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName);

                UnityEngine.Debug.Log("====== Local files.ini path=" + localfile + " Time1=" + Time.realtimeSinceStartup);

                using (WWW lcwww = new WWW(localfile))
                {
                    yield return lcwww;
                    if (lcwww.isDone && string.IsNullOrEmpty(lcwww.error))
                    {
                        string localfileStr = lcwww.text;
                        localFileMgr = new FileMgr();
                        localFileMgr.InitWithString(localfileStr);

                        int ServerFileVer = serverFileMgr.GetVerNum();
                        int LocalFileVer = localFileMgr.GetVerNum();
                        UnityEngine.Debug.Log("======>>>> Local File Version" + LocalFileVer + "  Server File Version  " + ServerFileVer);
                        // FileMgrCompare returns the count of differing files and fills
                        // m_TotalBytes by ref with their total size, which the progress bar uses.
                        m_TotalPatchCount = FileMgr.FileMgrCompare(localFileMgr, serverFileMgr, ref m_TotalBytes);
                        UnityEngine.Debug.Log("m_TotalPatchCount=" + m_TotalPatchCount + " m_TotalBytes=" + m_TotalBytes);

                        m_CurPatchCount = 0;
                        m_CurBytes = 0;
                        // Only a higher server version number triggers downloads; with equal or
                        // lower numbers, files that differ are not fetched.
                        bool hasNewVersion = LocalFileVer < ServerFileVer;

                        if ( m_SubDirName == "Launcher")
                        {
                            if (hasNewVersion)
                            {
                                SetState(LoadState.LoadFiles);
                                SetTitle("下载补丁");
                                SetTip("下载补丁");
                            }
                            else
                            {
                                UnityEngine.Debug.Log("Launcher Not Find A New Version, Skip!");
                                // Even without a new version, files the server no longer lists are
                                // removed locally and the local list is saved before launching.
                                FileMgr.FileMgrDelUnUsedForLocal(localFileMgr, serverFileMgr, m_SubDirName);
                                localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));
                                SetState(LoadState.Finished);
                                SetTip("已是最新版本");
                            }
                        }

                        UnityEngine.Debug.Log("====== Local File Infor Finished m_SubDirName=" + m_SubDirName);
                    }
                    else
                    {
                        // A missing or unreadable local files.ini sets Error, which has no retry
                        // case in Update.
                        SetState(LoadState.Error);
                        SetError("加载本地版本文件失败 Error:" + ((lcwww.error != null) ? lcwww.error : string.Empty));
                    }
                }
            }
        }

        public static string GetLocalFileHost()
        {
            string host = "file:///";
            return host;
        }

        IEnumerator LoadAssetAndSave(string url, string subPath, string fname)
        {
            string furl = url + subPath + fname;
            // Spaces are encoded as %20 so file names with spaces form a valid URL; other
            // characters are passed through unchanged.
            furl = furl.Replace(" ", "%20");
            UnityEngine.Debug.Log("Open URL:  " + furl);
            using (WWW w = new WWW(furl))
            {
                m_CurWWW = w;
                yield return w;

                if (w.isDone && string.IsNullOrEmpty(w.error))
                {
                    try
                    {
                        byte[] bytes = w.bytes;
                        int fileSize = bytes.Length;

                        string saveDir = FileMgr.GetLocalSavePath(m_SubDirName);
                        // Rejects names whose resolved path leaves the save folder, e.g. subPath
                        // "../" would resolve outside it and throws into the catch below.
                        if (!IsInsideFolder(saveDir, saveDir + subPath + fname))
                        {
                            throw new IOException("Invalid file path: " + subPath + fname);
                        }

                        FileMgr.SaveToLocalFileEx(saveDir, subPath, fname, bytes, fileSize);

                        bool isValidFile = false;                        
                        // .pdb files are accepted without a hash check; every other file must
                        // appear in the server list with a matching "SI" MD5.
                        if ( !fname.EndsWith(".pdb"))
                        {
                            JsonData item = serverFileMgr.GetFile(subPath, fname);
                            if (item != null)
                            {
                                string md5 = FileMgr.GetMD5HashFromFile(FileMgr.GetLocalSavePath(m_SubDirName) + subPath + fname);
                                // The strings must match exactly, so the hash format from
                                // GetMD5HashFromFile has to equal the server's "SI" value.
                                if (md5 == ((object)item["SI"]).ToString())
                                {
                                    isValidFile = true;
                                }
                                UnityEngine.Debug.Log(">>>>>>>>>>>>>  File   " + subPath + fname + "   ServerSign: " + ((object)item["SI"]).ToString() + "    LocalSign:" + md5);
                            }
                        }
                        else
                        {
                            isValidFile = true;
                        }
                         

                        if ( isValidFile )
                        {
                            // Marking the file done and flushing files.ini after each file lets an
                            // interrupted update resume with only the remaining files.
                            localFileMgr.SetFileState(subPath, fname, FileMgr.FileState.None);
                            localFileMgr.UpdateFileInfor(subPath, fname, serverFileMgr);
                            localFileMgr.FlushConfig(FileMgr.GetLocalSavePathOfFilesIni(m_SubDirName));
                            m_CurPatchCount = m_CurPatchCount + 1;

                            // The received byte length, not the configured size, is added to the
                            // completed total.
                            m_PreBytes += fileSize;
                            m_CurBytes = m_PreBytes;

                            UnityEngine.Debug.Log("Loaded File " + subPath + fname);
                            SetState(LoadState.LoadFiles);
                        }
                        else
                        {
                            // A hash mismatch, or a file absent from the server list, restarts the
                            // whole check from the server files.ini.
                            SetState(LoadState.CheckLauncherVersion);
                            SetError("签名错误 : " + subPath + fname);
                            UnityEngine.Debug.LogError("<<<<>>>> Loaded File Fail Sign Error " + subPath + fname);                            
                        }
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.LogError("<<<<>>>> Saveing  File  Error " + subPath + fname + "  " + e.ToString());
                        SetError("文件保存失败 : " + subPath + fname + " Exp=" + e.ToString() );
                        SetErrorState(LoadState.LoadPatchError, 5.0f);
                    }
                }
                else
                {
                    UnityEngine.Debug.Log("<<<< OPEN　FAILED >>>> Loaded File " + subPath + fname);
                    SetError("下载失败 : " + subPath + fname );
                    SetErrorState(LoadState.LoadPatchError, 5.0f);
                }
                w.Dispose();
            }
        }

        private static bool IsInsideFolder(string baseDir, string filePath)
        {
            // An empty base directory is treated as the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // Adds a trailing separator so "…/Launcher" does not accept "…/LauncherX/…" as inside.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(filePath);
            // Compares full paths case-insensitively, after GetFullPath has collapsed any ".."
            // segments.
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void DeleteFile(string path, string name)
        {
            // Joins path and name with "//" between them.
            File.Delete(path + "//" + name);
        }

        private string GetSizeString(int bytes)
        {
            // Examples: 500 gives "500B", 2048 gives "2K" (integer division), 1572864 gives
            // "1.5M".
            if ( bytes < 1024 )
            {
                return bytes + "B";
            }
            if ( bytes < 1024 * 1024 )
            {
                return (bytes/1024) + "K";
            }
            return (bytes/ (1024.0f * 1024.0f)).ToString("f1") + "M";
        }
    }

}
