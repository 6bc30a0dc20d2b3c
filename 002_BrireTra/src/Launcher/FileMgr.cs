/*
 * Keeps a file manifest as a LitJson tree with Size, VerNum and a Files array, and uses it to
 * decide which files need downloading. Each entry in Files holds a name, subdirectory, MD5 sign,
 * state and size. A manifest is loaded from JSON text or built by hashing every file under a
 * folder. FileMgrCompare then marks local entries NeedUpdate where the server's sign differs or
 * the entry is missing, and GetUpdateFilePath yields the next such entry. Downloaded bytes go
 * through the SaveToLocalFile methods, and per-entry state, sign and size are updated before
 * FlushConfig writes the manifest back through createConfigFile. Removed entries stay as null
 * slots in Files, and every loop over the array skips them.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using LitJson;
using UnityEngine;
namespace Launcher
{
    public class FileMgr
    {
        /// <summary>
        /// Plain record used by InitWithPath only to serialize each scanned file: NM gets the file
        /// name, SD the subdirectory between root and name, SZ the byte length, SI the MD5 hex
        /// string, and ST stays 0 (None).
        /// </summary>
        public class FileData {
            public string NM = string.Empty;
            public string SI = string.Empty;
            public string SD = string.Empty;
            public long SZ = 0L;
            public int ST = 0;
        }
        /// <summary>
        /// Values are stored as ints in each entry's ST; GetUpdateFilePath,
        /// DeleteNeedUpdateLocalFiles and createConfigFile test the literal 1 rather than the enum.
        /// </summary>
        public enum FileState
        {
            None = 0,//文件已同步
            NeedUpdate = 1,//文件未下载
            NeedDel = 2,//不需要该文件
        }
        /// <summary>
        /// Root manifest object; the instance methods expect it to have been set by InitWithString
        /// or InitWithPath first.
        /// </summary>
        public JsonData config;

        public FileMgr()
        {
        }
        public bool InitWithString(string jsonStr)
        {
            // An empty string becomes a manifest with zero size, no files and version 0, so later
            // lookups find an empty Files array instead of failing.
            if (jsonStr == string.Empty) {
				jsonStr = "{'Size':0,'Files':[],'VerNum':0}";
			}
            // On parse failure config keeps its previous value (null on a fresh instance) and
            // false is returned, so callers must check the result.
            try{
                config = JsonMapper.ToObject(jsonStr);
            }catch(Exception e){
                Debug.LogError("InitWithString Error: jsonStr=" + jsonStr);
                Debug.LogError("InitWithString exp=" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the manifest from the files on disk, recursing through all subdirectories; VerNum
        /// is not set here, so it reads and writes as 0 until SetVerNum is called.
        /// </summary>
        public void InitWithPath(string root)
        {
            config = new JsonData();

            int index = 0;
            long bytes = 0;
            string[] paths = Directory.GetFiles(root, "*.*", SearchOption.AllDirectories);
            // Sized for every path, but skipped .meta and files.ini paths leave trailing null
            // slots that serialize as null entries; every loop over Files skips them.
            FileData[] infoArray = new FileData[paths.Length];
            for (int i = 0; i < paths.Length; i++)
            {
                string path = paths[i];
                if (path.EndsWith(".meta")) continue;
                // files.ini is the manifest file itself (see GetLocalSavePathOfFilesIni), so it is
                // kept out of its own list.
                if (path.EndsWith("files.ini")) continue;

                string name = Path.GetFileName(path);

                // Cuts the root off the front and the name off the back. With root "/game/res" and
                // path "/game/res/ui/a.png", "/ui/a.png" becomes "/ui/", keeping both separators;
                // this is the form SaveToLocalFileEx concatenates between path and name.
                string subDir = path.Substring(root.Length);
                subDir = subDir.Substring(0, subDir.Length - name.Length);

                FileInfo fileInfo = new FileInfo(path);

                FileData info = new FileData();
                info.NM = name;
                info.SD = subDir;
                info.SZ = fileInfo.Length;
                info.SI = GetMD5HashFromFile(path);
                infoArray[index] = info;
                bytes = bytes + fileInfo.Length;
                ++index;
            }

            // Round-trips the typed array through JSON text so Files becomes a JsonData array in
            // the same shape as one loaded by InitWithString.
            string str = JsonMapper.ToJson(infoArray);
            Debug.Log(str);
            JsonData infos = JsonMapper.ToObject(str);
            config["Files"] = infos;
			// Total of all hashed file lengths, written back out as the manifest's Size.
			config["Size"] = bytes;
        }
        public int GetVerNum()
        {
            if (config.Keys.Contains("VerNum") == false) return 0;
            // A missing key gives 0; a present value is parsed from its text, so it must hold an
            // integer.
            return int.Parse(config["VerNum"].ToString());
        }
        public int GetLauncherVerNum()
        {
            if (config.Keys.Contains("LauncherVerNum") == false) return 0;
            return int.Parse(config["LauncherVerNum"].ToString());
        }
        public void SetVerNum(int ver)
        {
            config["VerNum"] = ver;
        }
        public void FlushConfig(string path)
        {
            // Overwrites the file at path with the current manifest; see createConfigFile for
            // which keys are kept.
            createConfigFile(path, string.Empty);
        }
        public void SetStateForAll(FileState state)
        {
            // Resets ST on each live entry; FileMgrCompare calls this first so that entries the
            // server no longer lists end up as None.
            JsonData datas = config["Files"];
            if (datas == null) return;
            for (int i = 0; i < datas.Count; ++i)
            {
                if (datas[i] == null) continue;
                datas[i]["ST"] = (int)state;
            }
        }

        public void SetFileState(string subdir,string fname,FileState state)
        {
            JsonData info = GetFile(subdir,fname);
            if (info != null) {
                info["ST"] = (int)state;
            }            
        }
        /// <summary>
        /// Records the server's sign for this file as DLSI on the local entry. Returns false when
        /// either manifest lacks the file, or when the local entry already holds a DLSI comparing
        /// equal to the server's SI. Returns true after storing a new one. createConfigFile writes
        /// DLSI only while ST is 1.
        /// </summary>
        public bool SetFileDownLoadSign(string subdir,string fname,FileMgr fmg)
        {
            JsonData infoserver = fmg.GetFile(subdir, fname);
            JsonData infolocal = this.GetFile(subdir,fname);
            if (infolocal != null && infoserver != null)
            {
                if (infolocal.Keys.Contains("DLSI") == true &&infolocal["DLSI"] == infoserver["SI"])
                {
                    return false;
                }
                infolocal["DLSI"] = infoserver["SI"];
                return true;
            }
            return false; 
        }

        /// <summary>
        /// Copies the server's sign and size into the local entry when both exist. ST is left as it
        /// is, so a finished download still needs SetFileState to mark it None.
        /// </summary>
        public void UpdateFileInfor(string subdir,string fname,FileMgr fmg)
        {
            JsonData infoserver = fmg.GetFile(subdir, fname);
            JsonData infolocal = this.GetFile(subdir, fname);
            if (infolocal != null && infoserver != null)
            {
                infolocal["SI"] = infoserver["SI"];
                infolocal["SZ"] = infoserver["SZ"];
            }
        }
        public bool HasFile(string subdir,string filename)
        {
            JsonData data = GetFile(subdir, filename);
            if (data == null) return false;
            return true;
        }
        /// <summary>
        /// Linear scan returning the first live entry whose NM and SD both match. SD must match
        /// exactly, separators included, e.g. "/ui/" and not "ui". Returns null when nothing
        /// matches.
        /// </summary>
        public JsonData GetFile(string subdir,string filename)
        {
            JsonData datas = config["Files"];            
            for (int i = 0; i < datas.Count; ++i)
            {
                if (datas[i] == null) continue;
                if (datas[i]["NM"].ToString().CompareTo(filename) == 0 && subdir.CompareTo(datas[i]["SD"].ToString()) == 0)
                {
                    return datas[i];
                }
            }
            return null;
        }
        public void DelFile(string subdir,string filename)
        {
            JsonData datas = config["Files"];

            for (int i = 0; i < datas.Count; ++i)
            {
                if (datas[i] == null) continue;
                if (datas[i]["NM"].ToString() == filename && subdir == datas[i]["SD"].ToString())
                {
                    // The slot is emptied and set to null rather than removed, so the indices of
                    // other entries stay put; the loop keeps going and so removes every duplicate
                    // match.
                    datas[i].Clear();
                    datas[i] = null;
                }
            }
        }
        /// <summary>
        /// Appends without checking for an existing entry with the same name and subdirectory, so
        /// calling it twice yields two entries and GetFile returns the first.
        /// </summary>
        public void AddFile(string subdir,string filename, long size, string sign, int state)
        {
            JsonData info = new JsonData();
            info["NM"] = filename;
            info["SD"] = subdir;
            info["SI"] = sign;
            info["ST"] = state;
            info["SZ"] = size;

            JsonData datas = config["Files"];
            // Creates the Files array when it is null, so AddFile also works on a manifest with no
            // entries yet.
            if (datas == null) config["Files"] = datas = new JsonData();
            datas.Add(info);
        }

        /// <summary>
        /// Returns the name of the first entry, in array order, whose ST is 1 and puts its SD in
        /// subDir. It keeps returning that same entry until its ST changes; with none left it
        /// returns null and an empty subDir.
        /// </summary>
        public string GetUpdateFilePath(out string subDir)
        {
            JsonData datas = config["Files"];
            for (int i = 0; i < datas.Count; ++i)
            {
                if (datas[i] == null) continue;
                if (int.Parse(datas[i]["ST"].ToString()) == 1)
                {
                    subDir = datas[i]["SD"].ToString();
                    string filename = datas[i]["NM"].ToString();  
                    return filename;
                }
            }
            subDir = string.Empty;
            return null;
        }

        public void DeleteNeedUpdateLocalFiles(string savepath)
        {
            JsonData datas = config["Files"];
            for (int i = 0; i < datas.Count; ++i)
            {
                if (datas[i] == null) continue;
                if (int.Parse(datas[i]["ST"].ToString()) == 1)
                {
                    string filename = datas[i]["NM"].ToString();
                    // Only NM is joined to savepath; SD is not part of this path.
                    string strpath = savepath + "/" + filename;
                    // Names that resolve outside savepath, such as ones climbing out with "..",
                    // are skipped rather than deleted.
                    if (!IsUnderFolder(savepath, strpath)) continue;
                    var fileinfo = new FileInfo(strpath);
                    if (fileinfo.Exists)
                    {
                        fileinfo.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// Same as DeleteNeedUpdateLocalFiles, but for every live entry regardless of ST.
        /// </summary>
        public void DeleteAllTheLocalFiles(string savepath)
        {
            JsonData datas = config["Files"];
            for (int i = 0; i < datas.Count; ++i)
            {
                if (datas[i] == null) continue;
                string filename = datas[i]["NM"].ToString();
                string strpath = savepath + "/" + filename;
                if (!IsUnderFolder(savepath, strpath)) continue;
                var fileinfo = new FileInfo(strpath);
                if (fileinfo.Exists)
                {
                    fileinfo.Delete();
                }
            }
        }

        public int GetFileSizeFromConfig(string subDir, string fileName)
        {
            JsonData datas = config["Files"];
            for (int i = 0; i < datas.Count; ++i)
            {
                if (datas[i] == null) continue;
                if (datas[i]["NM"].ToString() == fileName && datas[i]["SD"].ToString() == subDir)
                {
                    // Returns 0 when the file is not listed.
                    return int.Parse(datas[i]["SZ"].ToString());
                }
            }
            return 0;
        }
        public bool IsNeedDownloadPatch()
        {
            string subdir;
            string path = GetUpdateFilePath(out subdir);
            if (path == null)
                return false;
            return true;
        }
        public static FileMgr CreateWithPath(string root)
        {
            FileMgr fmg = new FileMgr();
            fmg.InitWithPath(root);
            return fmg;
        }
        /// <summary>
        /// A missing file makes Length throw FileNotFoundException, and the catch turns that into
        /// 0.
        /// </summary>
        public static long GetFileSize(string path)
        {
            try
            {               
                var file  = new System.IO.FileInfo(path);
                if (file == null)
                {
                    return 0;
                }
                return file.Length;               
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                return 0;
            }
        }
        /// <summary>
        /// MD5 of the file content as lowercase hex, two characters per byte, so 32 characters for
        /// the 16-byte hash.
        /// </summary>
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                FileStream file = new FileStream (fileName, FileMode.Open);
                System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();                
                byte[] retVal = md5.ComputeHash(file);
                file.Close();
               
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
                // Any failure, such as a missing file, yields "X", which never equals a
                // 32-character hex sign, so the file compares as changed.
                return "X";
            }
        }
        /// <summary>
        /// Writes the manifest as JSON text by string building rather than through LitJson: Size,
        /// then VerNum (0 when absent), then the Files array. No other top-level keys are written.
        /// </summary>
        private void createConfigFile(string path, string info)
        {
            StreamWriter sw;

            int index = path.LastIndexOf("/");
            // Creates the parent directory when the path has a '/' past index 1.
            if (index > 1)
            {
                string dirpath = path.Substring(0, index);
                DirectoryInfo dirinfo = new DirectoryInfo(dirpath);
                if (dirinfo.Exists == false)
                {
                    dirinfo.Create();
                }
            }

            FileInfo t = new FileInfo(path);

            if (t.Exists == false)
            {
                sw = t.CreateText();
            }
            else
            {
                sw = t.CreateText();
            }
            // 以行的形式写入信息
            sw.WriteLine("{");
            sw.WriteLine("\"Size\":" + config["Size"] + ",");
            int vernum = 0;
            if (config.Keys.Contains("VerNum") == true)
            {
                vernum = int.Parse(config["VerNum"].ToString());
            }
            sw.WriteLine("\"VerNum\":" + vernum + ",");
            sw.WriteLine("\"Files\":[");
            JsonData fileInfos = config["Files"];
            string buf = string.Empty;
            for (int i = 0; i < fileInfos.Count; i++)
            {
                // Null slots left by DelFile or InitWithPath, and entries without NM, are left out
                // of the output.
                if (fileInfos[i] == null) continue;
                if (fileInfos[i]["NM"] == null) continue;
                string NM = EscapeJsonString(fileInfos[i]["NM"].ToString());
                string SD = EscapeJsonString(fileInfos[i]["SD"].ToString());
                string SI = EscapeJsonString(fileInfos[i]["SI"].ToString());
                long SZ = long.Parse(fileInfos[i]["SZ"].ToString());
                string strBuf = string.Empty;
                int ST = int.Parse(fileInfos[i]["ST"].ToString());

                // DLSI is written only while the entry still needs updating; once ST is no longer
                // 1 it is left out.
                if (ST == 1 && fileInfos[i].Keys.Contains("DLSI") == true)
                {
                   
                    string DLSI = EscapeJsonString(fileInfos[i]["DLSI"].ToString());
                    // Each entry is emitted as a newline plus one object followed by a comma; the
                    // comma after the last one is removed below.
                    strBuf = "\n{\"NM\":\"" + NM + "\",\"SD\":\"" + SD
                            + "\",\"DLSI\":\"" + DLSI
                            + "\",\"SI\":\"" + SI
                            + "\",\"ST\":" + ST
                            + ",\"SZ\":" + SZ + "},";
                }
                else
                {
                    strBuf = "\n{\"NM\":\"" + NM + "\",\"SD\":\"" + SD
                           + "\",\"SI\":\"" + SI
                           + "\",\"ST\":" + ST
                           + ",\"SZ\":" + SZ + "},";
                }
                 buf = buf + strBuf;
            }
            // Drops the final comma. With no entries buf stays empty and the array is written
            // empty.
            if (buf.Length > 1) {
                buf = buf.Substring(0, buf.Length - 1);
            }
            sw.WriteLine(buf);
            sw.WriteLine("]}");
            //关闭流
            sw.Close();
            sw.Dispose();
        }
        private static string EscapeJsonString(string s)
        {
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                if (c == '\\') sb.Append("\\\\");
                else if (c == '"') sb.Append("\\\"");
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns only the first line of path//name, null for an empty file, or the text "error"
        /// when the file does not exist.
        /// </summary>
        private string LoadFile(string path, string name)
        {
            FileInfo t = new FileInfo(path + "//" + name);
            if (t.Exists == false)
            {
                return "error";
            }
            StreamReader sr = null;
            sr = File.OpenText(path + "//" + name);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                break;
            }
            sr.Close();
            sr.Dispose();
            return line;
        }
        /// <summary>
        /// Marks local entries against the server manifest, returns how many need downloading, and
        /// sums their server sizes into totalBytes. Example: the server lists a (100 bytes), b
        /// (200) and c (300); locally a has the same SI, b a different SI, and c is absent. Then a
        /// becomes None, b becomes NeedUpdate, and c is added as NeedUpdate, giving a result of 2
        /// with totalBytes 500. Local entries the server does not list stay None.
        /// </summary>
        public static int FileMgrCompare(FileMgr local, FileMgr server,ref int totalBytes)
        {
            int ret = 0;
            totalBytes = 0;
            local.SetStateForAll(FileState.None);

            JsonData serverinfo = server.config["Files"];
            for (int i = 0; i < serverinfo.Count; ++i)
            {
                if (serverinfo[i] == null) continue;
                string filename = serverinfo[i]["NM"].ToString();
                string subdir = serverinfo[i]["SD"].ToString();
                int fs = int.Parse(serverinfo[i]["SZ"].ToString());
                string sign = serverinfo[i]["SI"].ToString();

                JsonData localInfo = local.GetFile(subdir,filename);
                if (localInfo == null)
                { 
                    // New entries start with size 0 and an empty sign; UpdateFileInfor later
                    // copies the server's values in.
                    local.AddFile(subdir, filename, 0, string.Empty, (int)FileState.NeedUpdate);
                    ret++;
                    totalBytes = totalBytes + fs;
                    continue;
                }

                string signLocal = localInfo["SI"].ToString();
                if (signLocal == sign)
                {
                    localInfo["ST"] = (int)FileState.None;
                    continue;
                }
                localInfo["ST"] = (int)FileState.NeedUpdate;
                ret++;
                totalBytes = totalBytes + fs;
            }
            return ret;
        }

        public static void FileMgrDelUnUsedForLocal(FileMgr local, FileMgr server,string subDirName)
        {
        }
        /// <summary>
        /// Writes the first length bytes of info to path/name, replacing any existing file; subDir
        /// is only logged. name may carry its own folders: for "ui/icons/a.png" the folder
        /// path/ui/icons is created first, as long as the last '/' is past index 1.
        /// </summary>
        public static void SaveToLocalFile(string path,string subDir, string name, byte[] info, int length)
        {
            string fullstr = string.Empty;
            fullstr =  path + "/" +  name;
            Debug.Log("SaveToLocalFile fullpath=" + fullstr+ " subDir=" + subDir+" name=" + name+ " length=" + length);
            // Throws IOException before creating anything when name resolves outside path.
            if (!IsUnderFolder(path, fullstr))
            {
                throw new IOException("File path is outside the save folder: " + fullstr);
            }
            DirectoryInfo diro = new DirectoryInfo(path);
            if (diro.Exists == false)
            {
                diro.Create();
            }
            FileInfo t = new FileInfo(fullstr);
            string subname = name;
            int index = name.LastIndexOf("/");
            if (index > 1)
            {
                subname = name.Substring(0, index);
                string newdir = path + "/" + subname;
                DirectoryInfo infoNew = new DirectoryInfo(newdir);
                if (infoNew.Exists == false)
                {
                    infoNew.Create();
                }
            }
            if (t.Exists == true)
            {
                t.Delete();
            }
            Stream s = t.Create();

            s.Write(info, 0, length);
            s.Close();
            s.Dispose();
        }

        /// <summary>
        /// Like SaveToLocalFile, but the target is path, subDir and name joined with no separators
        /// added. subDir must therefore carry its own separators, as the "/ui/" form built by
        /// InitWithPath does. path+subDir is created when missing.
        /// </summary>
        public static void SaveToLocalFileEx(string path,string subDir,  string name, byte[] info, int length)
        {
            string fullstr = string.Empty;
            fullstr = path +subDir+ name;
            Debug.Log("SaveToLocalFileEx fullpath=" + fullstr + " subDir=" + subDir + " name=" + name + " length=" + length);
            if (!IsUnderFolder(path, fullstr))
            {
                throw new IOException("File path is outside the save folder: " + fullstr);
            }
            DirectoryInfo diro = new DirectoryInfo(path);
            if (diro.Exists == false)
            {
                diro.Create();
            }
            FileInfo t = new FileInfo(fullstr);
            DirectoryInfo infoDir = new DirectoryInfo(path+subDir);
            if (infoDir.Exists == false) {
                infoDir.Create();
            }
            if (t.Exists == true)
            {
                t.Delete();
            }
            Stream s = t.Create();
            s.Write(info, 0, length);
            s.Close();
            s.Dispose();
        }

        /// <summary>
        /// Both paths are normalized with GetFullPath, and the folder gets exactly one trailing
        /// separator. So "/data/db" accepts "/data/db/x" but not "/data/dbx/y" or "/data/db/../x".
        /// The comparison is ordinal and case-sensitive.
        /// </summary>
        private static bool IsUnderFolder(string folder, string fullPath)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(fullPath).StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// "LauncherUpdate" and "Launcher" get their own folders relative to the data folder; every
        /// other name maps to BundleDB.
        /// </summary>
        public static string GetLocalSavePath(string subDirName)
        {
            if (subDirName == "LauncherUpdate")
            {
                return Application.dataPath + "/../LauncherUpdate/windows";
            }
            else if (subDirName == "Launcher")
            {
                return Application.dataPath + "/..";
            }
            return  Application.dataPath+"/../BundleDB";
        }

        public static string GetStreamingAssetsPath(string filename)
        {
            string temp = "file:///"+ Application.dataPath + "/StreamingAssets/" + filename;
            return temp;    
        }

        public static string GetLocalSavePathOfFilesIni(string subDirName)
        {
            return GetLocalSavePath(subDirName) + "/files.ini";
        }
        /// <summary>
        /// Recursively deletes the files and subdirectories of dirs, but keeps dirs itself when
        /// isRoot is true. Subdirectories whose full path contains "SaveData" are not entered at
        /// all. Because the whole path is tested, if dirs itself sits under a SaveData path, no
        /// subdirectory is entered.
        /// </summary>
        public static void DeleteDirs(DirectoryInfo dirs,bool isRoot=true)
        {
            if (dirs == null || dirs.Exists == false) return;
            DirectoryInfo[] infovalues = dirs.GetDirectories();
            if (infovalues != null)
            {
                for (int i = 0; i < infovalues.Length; ++i)
                {
                    if (infovalues[i] == null) continue;       
                    if(infovalues[i].FullName.Contains("SaveData")==false)
                        DeleteDirs(infovalues[i],false);
                }
                infovalues = null;
            }
            FileInfo[] sinfos = dirs.GetFiles();
            if (sinfos != null)
            {

                for (int i = 0; i < sinfos.Length; ++i)
                {
                    if (sinfos[i] == null) continue;
                    Debug.Log("删除文件:"+sinfos[i].FullName + "__over");
                    sinfos[i].Delete();
                    sinfos[i] = null;
                }
                sinfos = null;
            }
            if (isRoot == false)
            {
                Debug.Log("删除文件夹:"+dirs.FullName + "__over");
                // Reached only in nested calls, after this folder's files and non-SaveData
                // children have been handled; this Delete is not recursive.
                dirs.Delete();
            }            
        }
    }
}
