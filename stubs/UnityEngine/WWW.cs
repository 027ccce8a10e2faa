// Stand-in for the Unity engine (UnityEngine), written for this game's calls.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // A real HTTP request made in the background; a coroutine yielding it waits until it is done.
    public class WWW : CustomYieldInstruction
    {
        /// <summary>
        /// Requests stop after 30 seconds with an error; Unity's WWW sets no time limit.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        volatile bool done;
        byte[] data = new byte[0];
        string errorText;

        public WWW(string url)
        {
            Begin(() => new HttpRequestMessage(HttpMethod.Get, url));
        }

        public WWW(string url, WWWForm form)
        {
            Begin(() =>
            {
                HttpRequestMessage m = new HttpRequestMessage(HttpMethod.Post, url);
                m.Content = form.BuildContent();
                return m;
            });
        }

        void Begin(Func<HttpRequestMessage> makeRequest)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (HttpRequestMessage request = makeRequest())
                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode)
                        {
                            errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    // The error is the .NET exception's message (the inner one if present), worded
                    // unlike the engine's own messages.
                    Exception inner = e.InnerException ?? e;
                    errorText = inner.Message;
                }
                finally
                {
                    done = true;
                }
            });
        }

        public override bool keepWaiting
        {
            get { return !done; }
        }

        public string error
        {
            get { return done ? errorText : null; }
        }

        public string text
        {
            // Always decoded as UTF-8 here; Unity's WWW uses the charset named in the response's
            // Content-Type.
            get { return done ? Encoding.UTF8.GetString(data) : ""; }
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string field, byte[] data, string fileName, string mimeType)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        internal HttpContent BuildContent()
        {
            if (files.Count == 0)
            {
                return new FormUrlEncodedContent(fields);
            }
            MultipartFormDataContent content = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in fields)
            {
                content.Add(new StringContent(f.Value), f.Key);
            }
            foreach ((string field, byte[] data, string fileName, string mimeType) in files)
            {
                ByteArrayContent part = new ByteArrayContent(data);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
                content.Add(part, field, fileName);
            }
            return content;
        }
    }
}
