// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm do real HTTP with HttpClient (and read
// file:// URLs). Host names may be pointed at this machine by the setting HostMap ("name" -> "host:port"),
// filled from the environment variable STANDIN_HOSTS ("name=host:port,...").
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public partial class WWW : IDisposable
    {
        public static Dictionary<string, string> HostMap = LoadHostMap();
        static HttpClient s_Client = CreateClient();

        volatile bool m_Done;
        string m_Error;
        byte[] m_Bytes = new byte[0];
        long m_Received;
        long m_Length = -1;
        Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public string url { get; private set; }
        /// <summary>
        /// The value is stored but never read, so the request runs on a thread-pool task at
        /// whatever priority that gives.
        /// </summary>
        public ThreadPriority threadPriority { get; set; }
        public bool isDone { get { return m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
        // The bytes received over the length that the answer announced (0 until it announced one).
        public float progress { get { return m_Done ? 1f : (m_Length > 0 ? (float)m_Received / m_Length : 0f); } }
        public Dictionary<string, string> responseHeaders { get { return m_Headers; } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(m_Bytes);
                return t;
            }
        }

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Run(url, postData, headers));
        }

        static Dictionary<string, string> LoadHostMap()
        {
            Dictionary<string, string> map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string env = Environment.GetEnvironmentVariable("STANDIN_HOSTS") ?? "";
            foreach (string pair in env.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=');
                if (kv.Length == 2)
                {
                    map[kv[0].Trim()] = kv[1].Trim();
                }
            }
            return map;
        }

        static HttpClient CreateClient()
        {
            SocketsHttpHandler handler = new SocketsHttpHandler { AllowAutoRedirect = false };
            handler.ConnectCallback = async (ctx, token) =>
            {
                string host = ctx.DnsEndPoint.Host;
                int port = ctx.DnsEndPoint.Port;
                string target;
                // The name is looked up alone first, then as host:port. A target with no colon,
                // such as "localhost", keeps the request's port, so "api=localhost" sends api:443
                // to localhost:443.
                if (HostMap.TryGetValue(host, out target) || HostMap.TryGetValue(host + ":" + port, out target))
                {
                    int colon = target.LastIndexOf(':');
                    if (colon > 0)
                    {
                        port = int.Parse(target.Substring(colon + 1));
                        target = target.Substring(0, colon);
                    }
                    host = target;
                }
                Socket s = new Socket(SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    await s.ConnectAsync(host, port, token);
                    return new NetworkStream(s, true);
                }
                catch
                {
                    s.Dispose();
                    throw;
                }
            };
            return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) };
        }

        async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    using (FileStream file = File.OpenRead(new Uri(url).LocalPath))
                    {
                        m_Length = file.Length;
                        m_Bytes = await Receive(file);
                    }
                    return;
                }
                HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                }
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                }
                using (HttpResponseMessage resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
                {
                    m_Headers["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers)
                    {
                        m_Headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers)
                    {
                        m_Headers[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
                    }
                    m_Length = resp.Content.Headers.ContentLength ?? -1;
                    m_Bytes = await Receive(await resp.Content.ReadAsStreamAsync());
                    if (!resp.IsSuccessStatusCode)
                    {
                        m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        // Reads the answer to its end, counting the bytes received for progress.
        async Task<byte[]> Receive(Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            byte[] buffer = new byte[16384];
            int n;
            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, n);
                m_Received += n;
            }
            return ms.ToArray();
        }

        /// <summary>
        /// The body is empty, so the request started by the constructor keeps running, while
        /// Unity's Dispose aborts a download in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class WWWForm
    {
        List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        List<Tuple<string, byte[], string, string>> m_Files = new List<Tuple<string, byte[], string, string>>();
        string m_Boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public void AddBinaryData(string fieldName, byte[] contents)
        {
            AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            AddBinaryData(fieldName, contents, fileName, "application/octet-stream");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add(Tuple.Create(fieldName, contents, fileName, mimeType));
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + m_Boundary + "\"";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (m_Files.Count == 0)
                {
                    List<string> parts = m_Fields.ConvertAll(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
                    return Encoding.UTF8.GetBytes(string.Join("&", parts));
                }
                MemoryStream ms = new MemoryStream();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    Write(ms, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                }
                foreach (Tuple<string, byte[], string, string> f in m_Files)
                {
                    Write(ms, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
                    ms.Write(f.Item2, 0, f.Item2.Length);
                    Write(ms, "\r\n");
                }
                Write(ms, "--" + m_Boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        static void Write(MemoryStream ms, string s)
        {
            byte[] b = Encoding.UTF8.GetBytes(s);
            ms.Write(b, 0, b.Length);
        }
    }
}
