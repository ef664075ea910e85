// Stand-in for Unity's WWW, WWWForm and AssetBundle: real HTTP through System.Net.Http, redirected by GAME_HTTP_HOST.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

        // application/x-www-form-urlencoded body, UTF-8, escaped as WWW.EscapeURL does
        internal byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> kv in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WWW.EscapeURL(kv.Key)).Append('=').Append(WWW.EscapeURL(kv.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public sealed class AssetBundle : Object
    {
        /// <summary>
        /// Unload does nothing in this stub, whereas Unity's AssetBundle.Unload frees the bundle
        /// and, when passed true, also the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, AllowAutoRedirect = false })
        { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<Task> s_Unwaited = new List<Task>();

        readonly string m_Url;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        AssetBundle m_Bundle;

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data) { }

        WWW(string url, byte[] postData)
        {
            m_Url = url;
            string error;
            Uri target = Target(url, out error);
            Task task;
            if (target == null) { Finish(new byte[0], error); return; }
            if (target.IsFile) task = Task.Run(() => ReadFile(target.LocalPath));
            else task = Task.Run(() => Fetch(target, postData, m_Cancel.Token));
            lock (s_Unwaited) s_Unwaited.Add(task);
        }

        // Where the request goes: file:// paths as they are; http(s) URLs need a host, which GAME_HTTP_HOST (host:port) replaces.
        static Uri Target(string url, out string error)
        {
            error = null;
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.Substring(7);
                if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
                return new Uri(Path.GetFullPath(path));
            }
            Uri uri;
            if (url == null || url.IndexOf("://", StringComparison.Ordinal) < 0 || !Uri.TryCreate(url, UriKind.Absolute, out uri)
                || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) || uri.Host.Length == 0)
            {
                error = "Couldn't resolve host name: malformed URL '" + url + "'";
                return null;
            }
            string host = Environment.GetEnvironmentVariable("GAME_HTTP_HOST");
            if (string.IsNullOrEmpty(host)) return uri;
            Uri to = new Uri("http://" + host);
            return new UriBuilder(uri) { Scheme = Uri.UriSchemeHttp, Host = to.Host, Port = to.Port }.Uri;
        }

        async Task Fetch(Uri uri, byte[] postData, CancellationToken ct)
        {
            try
            {
                using (HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri))
                {
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    using (HttpResponseMessage resp = await s_Client.SendAsync(req, ct).ConfigureAwait(false))
                    {
                        byte[] body = await resp.Content.ReadAsByteArrayAsync(ct).ConfigureAwait(false);
                        int code = (int)resp.StatusCode;
                        Finish(body, code >= 200 && code < 300 ? null : code + " " + resp.ReasonPhrase);
                    }
                }
            }
            catch (Exception e) { Finish(new byte[0], e.Message); }
        }

        void ReadFile(string path)
        {
            try { Finish(File.ReadAllBytes(path), null); }
            catch (Exception e) { Finish(new byte[0], "Couldn't open file " + path + ": " + e.Message); }
        }

        void Finish(byte[] body, string error)
        {
            m_Bytes = body;
            m_Error = error;
            m_Done = true;
        }

        // For the frame driver: waits (at most once per request, up to the timeout) until the requests started so far are done,
        // so that a reply on loopback arrives by the next frame whatever the machine's speed.
        internal static void WaitPending(int millisecondsTimeout)
        {
            Task[] tasks;
            lock (s_Unwaited) { tasks = s_Unwaited.ToArray(); s_Unwaited.Clear(); }
            if (tasks.Length > 0) Task.WaitAll(tasks, millisecondsTimeout);
        }

        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// In this stub progress is only 0 or 1, unlike Unity's WWW, which reports the fraction
        /// downloaded so far.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }

        public string text
        {
            get
            {
                if (!m_Done) return string.Empty;
                byte[] b = m_Bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public string url { get { return m_Url; } }

        public Texture2D texture
        {
            get
            {
                Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                if (m_Done) tex.LoadImage(m_Bytes);
                return tex;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                // The bundle here is an empty object whatever the downloaded bytes hold, while
                // Unity's WWW builds it from that data.
                if (!m_Done || m_Error != null) return null;
                if (m_Bundle == null) m_Bundle = new AssetBundle();
                return m_Bundle;
            }
        }

        public void Dispose() { m_Cancel.Cancel(); }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e) { return HttpUtility.UrlEncode(s, e); }
        public static string UnEscapeURL(string s) { return HttpUtility.UrlDecode(s, Encoding.UTF8); }

        // No cache: a file:// URL is read from disk, anything else is fetched.
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
    }
}
