// Stand-in for the community site's gallery API: an HTTP server on 127.0.0.1 that takes POST
// /api/gallery/images from the bearer token it was started with (else 401) and keeps the image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace CommunityStandIn
{
    public class CommunityGallery
    {
        readonly HttpListener listener = new HttpListener();
        readonly string token;

        public readonly string url;
        public readonly string folder;
        public readonly List<Dictionary<string, string>> posts = new List<Dictionary<string, string>>();

        public CommunityGallery(string token, string folder)
        {
            this.token = token;
            this.folder = folder;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    Answer(await listener.GetContextAsync());
                }
            });
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 404;
            string body = "{\"error\":\"not found\"}";
            if (request.Headers["Authorization"] != "Bearer " + token)
            {
                status = 401;
                body = "{\"error\":\"invalid token\"}";
            }
            else if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/api/gallery/images")
            {
                try
                {
                    Dictionary<string, string> form = new StreamReader(request.InputStream).ReadToEnd().Split('&')
                        .Select(pair => pair.Split('=')).ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => WebUtility.UrlDecode(pair[1]));
                    string image = form["image"].Substring(form["image"].IndexOf(',') + 1).Replace('-', '+').Replace('_', '/');
                    byte[] bytes = Convert.FromBase64String(image.PadRight((image.Length + 3) / 4 * 4, '='));
                    int id;
                    lock (posts)
                    {
                        posts.Add(form);
                        id = posts.Count;
                    }
                    string fileName = "image_" + id + ".png";
                    File.WriteAllBytes(Path.Combine(folder, fileName), bytes);
                    status = 201;
                    body = "{\"id\":" + id + ",\"fileName\":\"" + fileName + "\",\"bytes\":" + bytes.Length + "}";
                }
                catch (Exception exception) when (exception is FormatException || exception is KeyNotFoundException || exception is IndexOutOfRangeException)
                {
                    status = 400;
                    body = "{\"error\":\"bad image form\"}";
                }
            }
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            byte[] answer = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }
    }
}
