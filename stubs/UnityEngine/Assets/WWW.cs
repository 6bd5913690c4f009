// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient in the background, file:// read from disk, outside addresses sent to STUBS_SERVER when it is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        volatile bool done;
        byte[] body = new byte[0];
        string failure;

        public string url { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        // A request with postData is a POST, else a GET.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Fetch(postData, headers));
        }

        public bool isDone { get { return done; } }
        /// <summary>
        /// progress jumps straight from 0 to 1, whereas Unity reports intermediate values while the
        /// download runs.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }

        // Null when the request succeeded; "<code> <reason>" for an HTTP error (text still holds the body).
        public string error { get { return done ? failure : null; } }

        public byte[] bytes { get { return body; } }

        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(body);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        // A new texture decoded from the body each time; an 8x8 one when the body is not an image.
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (!t.LoadImage(body)) t.Resize(8, 8);
                return t;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            // The body is always decoded as Ogg Vorbis whatever audioType says, and threeD and
            // stream are ignored, whereas Unity decodes according to the given type.
            return AudioClip.FromOgg(body);
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        /// <summary>
        /// Dispose cancels nothing here, so the request keeps running in the background, whereas
        /// Unity aborts it.
        /// </summary>
        public void Dispose() { }

        void Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                    ReadFile();
                else
                    Send(postData, headers).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                failure = (e.InnerException ?? e).Message;
            }
            done = true;
        }

        void ReadFile()
        {
            // Windows paths may use backslashes; here they are slashes.
            string path = "/" + url.Substring("file:".Length).Replace('\\', '/').TrimStart('/');
            if (!File.Exists(path) && File.Exists(Uri.UnescapeDataString(path))) path = Uri.UnescapeDataString(path);
            if (!File.Exists(path))
            {
                failure = "Couldn't open file " + path;
                return;
            }
            body = File.ReadAllBytes(path);
        }

        async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, Redirect(url));
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(h.Key);
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            using (HttpResponseMessage response = await client.SendAsync(request))
            {
                body = await response.Content.ReadAsByteArrayAsync();
                var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                foreach (var h in response.Headers.Concat(response.Content.Headers))
                    received[h.Key] = string.Join(", ", h.Value);
                responseHeaders = received;
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }

        // An outside address goes to STUBS_SERVER/<host><path><query> when STUBS_SERVER is set; loopback goes direct.
        static string Redirect(string address)
        {
            string server = Environment.GetEnvironmentVariable("STUBS_SERVER");
            var uri = new Uri(address);
            if (string.IsNullOrEmpty(server) || uri.IsLoopback) return address;
            return server.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();
        readonly string boundary = Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        // multipart/form-data once binary data is added, else application/x-www-form-urlencoded.
        public Dictionary<string, string> headers
        {
            get
            {
                string type = files.Count > 0 ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded";
                return new Dictionary<string, string> { { "Content-Type", type } };
            }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
                var stream = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); stream.Write(b, 0, b.Length); }
                foreach (var f in fields)
                    Write("--" + boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in files)
                {
                    Write("--" + boundary + "\r\nContent-Type: " + f.mimeType + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\n\r\n");
                    stream.Write(f.data, 0, f.data.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return stream.ToArray();
            }
        }
    }
}
