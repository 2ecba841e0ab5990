// Stand-in for the Unity engine: WWW and WWWForm (real HTTP through System.Net.Http; requests for hosts that are not on
// this machine go to the server in the environment variable GAME_SERVER, path and query kept).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        internal readonly List<KeyValuePair<string, byte[]>> files = new List<KeyValuePair<string, byte[]>>();

        public WWWForm() { }
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { files.Add(new KeyValuePair<string, byte[]>(fieldName, contents ?? new byte[0])); }

        internal HttpContent ToContent()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            MultipartFormDataContent m = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in fields) m.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
            foreach (KeyValuePair<string, byte[]> f in files)
            {
                ByteArrayContent b = new ByteArrayContent(f.Value);
                b.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
                m.Add(b, f.Key, f.Key + ".dat");
            }
            return m;
        }
    }

    public class WWW : IDisposable
    {
        /// <summary>
        /// A request that runs past 30 seconds ends with the error "Request aborted", because the
        /// timeout surfaces as a cancellation; Unity's WWW sets no such limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly CancellationTokenSource cts = new CancellationTokenSource();
        byte[] m_bytes = new byte[0];
        string m_error;
        volatile bool m_done;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Task.Run(() => Fetch(url, form));
        }

        public string url { get; private set; }
        public bool isDone { get { return m_done; } }
        public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public string error { get { return m_done ? m_error : null; } }
        /// <summary>
        /// Every read of a finished request without an error makes a new AssetBundle that ignores
        /// the downloaded bytes; Unity builds the bundle from the data.
        /// </summary>
        public AssetBundle assetBundle { get { return m_done && m_error == null ? new AssetBundle() : null; } }

        public void Dispose() { cts.Cancel(); }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        async Task Fetch(string url, WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = new Uri(url).LocalPath;
                    if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
                    else m_error = "Couldn't open file " + path;
                    return;
                }
                string target = Route(url);
                if (target == null) { m_error = "Cannot resolve destination host"; return; }
                HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, target);
                if (form != null) req.Content = form.ToContent();
                using (HttpResponseMessage resp = await client.SendAsync(req, cts.Token))
                {
                    m_bytes = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                    int code = (int)resp.StatusCode;
                    if (code >= 400) m_error = code + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                m_error = e is OperationCanceledException ? "Request aborted" : e.Message;
            }
            finally { m_done = true; }
        }

        // Local hosts are reached directly; any other host goes to GAME_SERVER (null when it is not set).
        static string Route(string url)
        {
            int s = url.IndexOf("://", StringComparison.Ordinal);
            if (s < 0) return null;
            int start = s + 3;
            int end = url.IndexOfAny(new[] { '/', '?', '#' }, start);
            string authority = end < 0 ? url.Substring(start) : url.Substring(start, end - start);
            string host = authority.StartsWith("[") ? authority.Substring(0, authority.IndexOf(']') + 1) : authority.Split(':')[0];
            if (host == "127.0.0.1" || host == "localhost" || host == "[::1]") return url;
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            if (string.IsNullOrEmpty(server)) return null;
            return server.TrimEnd('/') + (end < 0 ? "/" : url.Substring(end));
        }
    }
}
