using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using UnityEngine;

namespace Launcher
{
    /// <summary>
    /// Resumable download of one patch file on a background thread. The bytes go into
    /// savePath + subPath + fname + EXTENNAME; a temp file left by an earlier try is resumed with a
    /// Range request, and the finished file is renamed to fname. m_HasComplete turns true when the
    /// thread ends, finished, failed or closed; the caller then checks the saved file's sign.
    /// </summary>
    public class RegetHttp
    {
        public const string EXTENNAME = ".tmp";

        private static readonly HttpClient s_Client = new HttpClient();

        public string m_SubPath;
        public string m_Fname;
        public int m_Length;
        public string m_Url = string.Empty;
        public string m_SavePath = string.Empty;
        public volatile bool m_HasComplete = false;
        public volatile float m_Progress = 0.0f; //0..100

        private Thread m_Thread;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();

        public RegetHttp(string subPath, string fname, int length)
        {
            m_SubPath = subPath;
            m_Fname = fname;
            m_Length = length;
        }

        public void Download(string url, string savePath, string fname)
        {
            m_Url = url;
            m_SavePath = savePath;
            m_Fname = fname;
            m_Thread = new Thread(DownloadThread);
            m_Thread.IsBackground = true;
            m_Thread.Start();
        }

        /// <summary>
        /// Stops the download; the temp file stays for the next try, and m_HasComplete turns true
        /// once the thread has ended.
        /// </summary>
        public void Close()
        {
            m_Cancel.Cancel();
        }

        private void DownloadThread()
        {
            string saveFileName = m_SavePath + m_SubPath + m_Fname;
            string tempFileName = saveFileName + EXTENNAME;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(tempFileName)));
                long loaded = File.Exists(tempFileName) ? new FileInfo(tempFileName).Length : 0;
                if (m_Length > 0 && loaded > m_Length)
                {
                    File.Delete(tempFileName);
                    loaded = 0;
                }
                SetProgress(loaded);
                if (m_Length <= 0 || loaded < m_Length)
                {
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, m_Url))
                    {
                        if (loaded > 0)
                        {
                            request.Headers.Range = new RangeHeaderValue(loaded, null);
                        }
                        using (HttpResponseMessage response = s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token).GetAwaiter().GetResult())
                        {
                            response.EnsureSuccessStatusCode();
                            // A server that ignores the range sends the whole file again.
                            if (response.StatusCode != HttpStatusCode.PartialContent)
                            {
                                loaded = 0;
                            }
                            using (Stream input = response.Content.ReadAsStream(m_Cancel.Token))
                            using (FileStream output = new FileStream(tempFileName, loaded > 0 ? FileMode.Append : FileMode.Create))
                            {
                                byte[] buffer = new byte[64 * 1024];
                                int read;
                                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    m_Cancel.Token.ThrowIfCancellationRequested();
                                    output.Write(buffer, 0, read);
                                    loaded += read;
                                    SetProgress(loaded);
                                }
                            }
                        }
                    }
                }
                if (File.Exists(saveFileName))
                {
                    File.Delete(saveFileName);
                }
                File.Move(tempFileName, saveFileName);
                m_Progress = 100.0f;
            }
            catch (Exception e)
            {
                Debug.Log("RegetHttp " + m_Url + " stopped: " + e.Message);
            }
            finally
            {
                m_HasComplete = true;
            }
        }

        private void SetProgress(long loaded)
        {
            if (m_Length > 0)
            {
                m_Progress = Math.Min(100.0f, loaded * 100.0f / m_Length);
            }
        }
    }
}
