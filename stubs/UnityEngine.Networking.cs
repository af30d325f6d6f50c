// Stand-in for the engine's UnityEngine.Networking namespace: web requests sent as real HTTP, and
// textures read from files. The environment variable STANDIN_REDIRECT, "FROM TO", sends requests
// whose URL starts with FROM (a scheme and host) to TO instead, such as a loopback address.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        static readonly HttpClient client = new HttpClient();

        HttpRequestMessage request;
        internal string filePath;
        internal Texture2D texture;

        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            string[] redirect = (System.Environment.GetEnvironmentVariable("STANDIN_REDIRECT") ?? "").Split(' ');
            if (redirect.Length == 2 && uri.StartsWith(redirect[0])) uri = redirect[1] + uri.Substring(redirect[0].Length);
            var request = new HttpRequestMessage(HttpMethod.Post, uri) { Content = new FormUrlEncodedContent(formFields) };
            return new UnityWebRequest { request = request };
        }

        public void SetRequestHeader(string name, string value)
        {
            request.Headers.TryAddWithoutValidation(name, value);
        }

        /// <summary>
        /// Sends the request and waits for the answer, so the coroutine that yields it goes on
        /// with the result set.
        /// </summary>
        public UnityWebRequest SendWebRequest()
        {
            try
            {
                if (filePath != null)
                {
                    ReadTexture(File.ReadAllBytes(filePath));
                    return this;
                }
                // Blocks here until the answer arrives; Unity's SendWebRequest returns an async
                // operation at once and completes on later frames.
                HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult();
                downloadHandler.text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode) error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception exception) when (exception is IOException || exception is HttpRequestException || exception is UnauthorizedAccessException)
            {
                result = Result.ConnectionError;
                error = exception.Message;
            }
            return this;
        }

        void ReadTexture(byte[] bytes)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (bytes.Length < 24 || !new ReadOnlySpan<byte>(bytes, 0, 8).SequenceEqual(signature))
            {
                result = Result.DataProcessingError;
                error = "Not a PNG image";
                return;
            }
            // Only the width and height are read from the header and no pixels are decoded;
            // Unity's texture download decodes the image and also accepts JPEG.
            texture = new Texture2D(BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20)));
            result = Result.Success;
        }

        public void Dispose()
        {
            request?.Dispose();
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            return www.texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            // The string is read as a local file path; Unity fetches it as a URI.
            return new UnityWebRequest { filePath = uri };
        }
    }
}
