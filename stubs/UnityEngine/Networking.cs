// Unity engine stand-in: UnityWebRequest making a real HTTP request, which a coroutine waits on.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Sends the request on a thread-pool task through one shared HttpClient; the task sets the
    /// status and error fields and then isDone, which a coroutine polls.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        volatile bool done;

        public bool isDone
        {
            get { return done; }
            internal set { done = value; }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly HttpRequestMessage message;
        string contentType;

        public UploadHandler uploadHandler;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            message = new HttpRequestMessage(new HttpMethod(method), url);
        }

        public void SetRequestHeader(string name, string value)
        {
            // Every header other than Content-Type is dropped in this stub, unlike Unity, which
            // sends each header with the request.
            if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                if (contentType != null) message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            }
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(message))
                    {
                        responseCode = (long)response.StatusCode;
                        if (!response.IsSuccessStatusCode)
                        {
                            isHttpError = true;
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e.InnerException != null ? e.InnerException.Message : e.Message;
                }
                op.isDone = true;
            });
            return op;
        }

        // Releases the request and the content it carried.
        public void Dispose()
        {
            message.Dispose();
        }
    }
}
