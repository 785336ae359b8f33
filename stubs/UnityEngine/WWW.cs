// Stand-in for UnityEngine.WWW/WWWForm: real HTTP through HttpClient; hosts under `.example` go to $TRIANGLE_SERVER
// (path and query kept, original host in X-Original-Host). Yielding a WWW blocks until it is done (10 s timeout).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        byte[] body = new byte[0];
        string err;
        readonly string url;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    string server = Environment.GetEnvironmentVariable("TRIANGLE_SERVER");
                    if (req.RequestUri.Host.EndsWith(".example") && !string.IsNullOrEmpty(server))
                    {
                        req.Headers.Add("X-Original-Host", req.RequestUri.Host);
                        req.RequestUri = new Uri(server.TrimEnd('/') + req.RequestUri.PathAndQuery);
                    }
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                        foreach (KeyValuePair<string, string> h in headers)
                            if (!h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            else if (req.Content != null) req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                    using HttpResponseMessage res = await client.SendAsync(req);
                    body = await res.Content.ReadAsByteArrayAsync();
                    if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
                catch (TaskCanceledException) { err = "Request timeout"; }
                catch (Exception e) { err = (e.InnerException ?? e).Message; }
            });
        }

        void Wait() => task.Wait();
        public override bool keepWaiting { get { Wait(); return false; } }
        public bool isDone => task.IsCompleted;
        /// <summary>
        /// These accessors block the caller until the request finishes, while Unity's WWW never
        /// waits for the download when read.
        /// </summary>
        public string error { get { Wait(); return err; } }
        public byte[] bytes { get { Wait(); return body; } }
        public string text { get { Wait(); return Encoding.UTF8.GetString(body).TrimStart('\uFEFF'); } }
        /// <summary>
        /// Unity's Dispose aborts a download still in progress, but here the request runs on to its
        /// end.
        /// </summary>
        public void Dispose() { }   // nothing is held open: the response is read whole

        // A blank texture; a PNG body gives it its size, anything else Unity's 8x8 placeholder.
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                bool png = b.Length > 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                return new Texture2D { name = url, width = png ? Int(b, 16) : 8, height = png ? Int(b, 20) : 8 };
            }
        }
        static int Int(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
    }

    public class WWWForm
    {
        readonly StringBuilder sb = new StringBuilder();
        public void AddField(string fieldName, string value)
        {
            if (sb.Length > 0) sb.Append('&');
            sb.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
        }
        public byte[] data => Encoding.UTF8.GetBytes(sb.ToString());
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
    }
}
