// Stand-in for the Unity engine's UnityWebRequest (UnityEngine.Networking): real HTTP through HttpClient
// on a background task; a coroutine waiting on SendWebRequest() resumes once the exchange is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends the request through one HttpClient shared by all instances, on a pool task that sets
    /// responseCode, error, result and the download bytes from that task's thread; the returned
    /// operation turns done when the exchange ends.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        private static readonly HttpClient client = new HttpClient();

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;

        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public void SetRequestHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// Unlike Unity, which throws when a request is sent a second time, this stub builds and
        /// sends a new message on each call.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            result = Result.InProgress;
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (message.Content != null && header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message))
                    {
                        responseCode = (long)response.StatusCode;
                        byte[] body = await response.Content.ReadAsByteArrayAsync();
                        if (downloadHandler != null)
                        {
                            downloadHandler.data = body;
                        }
                        if (response.IsSuccessStatusCode)
                        {
                            result = Result.Success;
                        }
                        else
                        {
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                            result = Result.ProtocolError;
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                    result = Result.ConnectionError;
                }
                operation.Complete();
            });
            return operation;
        }

        /// <summary>
        /// Does nothing, unlike Unity, where Dispose frees the request's native resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        private volatile bool done;

        public override bool isDone
        {
            get { return done; }
            protected set { done = value; }
        }

        internal void Complete()
        {
            done = true;
        }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }

        public string text
        {
            get { return data == null ? string.Empty : Encoding.UTF8.GetString(data); }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D texture;

        /// <summary>The downloaded image as a Texture2D (null when the bytes are not an image).</summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            DownloadHandlerTexture handler = (DownloadHandlerTexture)www.downloadHandler;
            if (handler.texture == null)
            {
                Texture2D loaded = new Texture2D(2, 2);
                if (loaded.LoadImage(handler.data))
                {
                    handler.texture = loaded;
                }
            }
            return handler.texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
