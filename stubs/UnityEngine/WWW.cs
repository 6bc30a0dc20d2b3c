// Stand-in for the Unity engine's WWW: reads file:// URLs at once and http(s):// URLs with HttpClient on a background
// task. A coroutine that yields it waits until it is done (IWaitable).
using System;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : IDisposable, IWaitable
    {
        static readonly HttpClient s_Http = new HttpClient();

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        volatile float m_Progress;
        volatile string m_Error;
        byte[] m_Bytes;
        AssetBundle m_AssetBundle;
        bool m_AssetBundleRead;

        public WWW(string url)
        {
            this.url = url;
            if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                Task.Run(() => Download(url));
            else
                ReadFile(url);
        }

        public string url { get; }
        public bool isDone { get { return m_Done; } }
        bool IWaitable.IsDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : m_Progress; } }
        /// <summary>Null on success, otherwise what went wrong (an HTTP status line, or the file that could not be opened).</summary>
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
        public string text { get { return TextAsset.Decode(bytes); } }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D();
                t.LoadImage(bytes);
                return t;
            }
        }
        /// <summary>The downloaded bytes read as a stand-in bundle (a zip); null, with Unity's error line, when they are none.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_AssetBundleRead && m_Done && m_Error == null)
                {
                    m_AssetBundleRead = true;
                    m_AssetBundle = AssetBundle.FromBytes(m_Bytes, url);
                }
                return m_AssetBundle;
            }
        }

        void ReadFile(string fileUrl)
        {
            string path = fileUrl ?? string.Empty;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = path.Substring(7);
            while (path.StartsWith("//")) path = path.Substring(1);
            if (Regex.IsMatch(path, "^/[A-Za-z]:")) path = path.Substring(1);   // file:///C:/…
            path = Uri.UnescapeDataString(path);
            try { m_Bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                m_Error = "Couldn't open file " + path;
            }
            m_Done = true;
        }

        async Task Download(string address)
        {
            try
            {
                // A failed or aborted request gives the exception's message, or "Aborted", as
                // error; Unity's error texts for these cases may read differently.
                using (HttpResponseMessage response = await s_Http.GetAsync(address, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token))
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                {
                    long? total = response.Content.Headers.ContentLength;
                    var data = new MemoryStream();
                    var buffer = new byte[81920];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0)
                    {
                        data.Write(buffer, 0, n);
                        if (total > 0) m_Progress = (float)data.Length / total.Value;
                    }
                    m_Bytes = data.ToArray();
                    if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_Error = e is OperationCanceledException ? "Aborted" : e.Message;
            }
            m_Done = true;
        }

        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }
    }
}
