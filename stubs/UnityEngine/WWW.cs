// Stand-in for UnityEngine.WWW: an HTTP request made through System.Net.Http in the background; isDone tells when it ended.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true });

        private readonly CancellationTokenSource m_cancel = new CancellationTokenSource();
        private readonly Task m_task;
        private byte[] m_bytes = new byte[0];
        private string m_error;
        private Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();

        public WWW(string url)
        {
            m_task = Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        // A POST of the bytes (a GET when there are none), with the given request headers (x-www-form-urlencoded unless they name a Content-Type).
        public WWW(string url, byte[] postData, Hashtable headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            ByteArrayContent content = new ByteArrayContent(postData ?? new byte[0]);
            string contentType = "application/x-www-form-urlencoded";
            foreach (DictionaryEntry entry in headers)
            {
                string name = entry.Key.ToString();
                string value = entry.Value == null ? "" : entry.Value.ToString();
                if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = value;
                }
                else if (!request.Headers.TryAddWithoutValidation(name, value))
                {
                    content.Headers.TryAddWithoutValidation(name, value);
                }
            }
            content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            if (postData != null)
            {
                request.Content = content;
            }
            m_task = Send(request);
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_client.SendAsync(request, m_cancel.Token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    // Unity names the headers in upper case, with the status line under STATUS.
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                    {
                        headers[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                    {
                        headers[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
                    }
                    m_responseHeaders = headers;
                    m_bytes = body;
                    if (!response.IsSuccessStatusCode)
                    {
                        m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_error = m_cancel.IsCancellationRequested ? "Request aborted" : e.GetBaseException().Message;
            }
        }

        public bool isDone
        {
            get { return m_task.IsCompleted; }
        }

        public string error
        {
            get { return isDone ? m_error : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? m_bytes : new byte[0]; }
        }

        public string text
        {
            get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return isDone ? m_responseHeaders : new Dictionary<string, string>(); }
        }

        // Aborts a request still running.
        public void Dispose()
        {
            if (!m_task.IsCompleted)
            {
                m_cancel.Cancel();
            }
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }
    }
}
