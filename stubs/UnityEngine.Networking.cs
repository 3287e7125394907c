// Working replacement of the engine's web requests: UnityWebRequest and WWWForm, sent through
// System.Net.Http.HttpClient. SendWebRequest returns an AsyncOperation a coroutine can yield on.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private readonly Task _task;

        internal UnityWebRequestAsyncOperation(Task task)
        {
            _task = task;
        }

        public override bool isDone => _task.IsCompleted;
    }

    public class UnityWebRequest
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly HttpMethod _method;
        private readonly WWWForm _form;

        private UnityWebRequest(string url, HttpMethod method, WWWForm form)
        {
            this.url = url;
            _method = method;
            _form = form;
        }

        public string url { get; }
        public bool chunkedTransfer { get; set; } = true;
        /// <summary>The transport error; null when a response arrived, whatever its status.</summary>
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, HttpMethod.Get, null);
        }

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            return new UnityWebRequest(url, HttpMethod.Post, form);
        }

        public void SetRequestHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>The response is released as soon as it is read; nothing else is held.</summary>
        public void Dispose()
        {
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation(Send());
        }

        private async Task Send()
        {
            try
            {
                using (var message = new HttpRequestMessage(_method, url))
                {
                    if (_form != null)
                    {
                        message.Content = new FormUrlEncodedContent(_form.fields);
                        message.Headers.TransferEncodingChunked = chunkedTransfer;
                    }
                    foreach (KeyValuePair<string, string> header in _headers)
                    {
                        if (message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                            continue;
                        // A content header, such as Content-Type, goes on the body; a GET has an empty one.
                        message.Content ??= new ByteArrayContent(Array.Empty<byte>());
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    using (HttpResponseMessage response = await Client.SendAsync(message).ConfigureAwait(false))
                    {
                        downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        // An error status such as 404 sets only responseCode here and leaves error
                        // null. Unity differs: it also fills error for a 4xx or 5xx response.
                        responseCode = (long)response.StatusCode;
                    }
                }
            }
            catch (Exception e)
            {
                // error holds the .NET exception's message, not Unity's own wording for transport
                // failures, so code that matches Unity's error strings will not match here.
                error = e.Message;
            }
        }
    }
}
