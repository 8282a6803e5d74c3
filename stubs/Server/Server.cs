// Stand-in for the app's web host: serves the landing page from www/ and keeps the devices that
// the app registers through /device/<name>.php, answering with the device's record as JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

namespace WebHost
{
    public class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string root = Path.Combine(AppContext.BaseDirectory, "www");

        /// <summary>Each device's record by uuid: its fields, "actions" from deviceFB and "analytics".</summary>
        public readonly Dictionary<string, Dictionary<string, object>> Devices = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>The line printed for each request, in order.</summary>
        public readonly List<string> Lines = new List<string>();

        public Server(int port)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public static void Main(string[] args)
        {
            using var server = new Server(int.Parse(args[0]));
            Console.WriteLine($"listening on http://127.0.0.1:{args[0]}/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            var body = new StreamReader(request.InputStream).ReadToEnd();
            byte[] answer = null;
            if (request.HttpMethod == "GET")
            {
                var file = Path.Combine(root, path == "/" ? "index.html" : path.TrimStart('/'));
                if (File.Exists(file))
                    answer = File.ReadAllBytes(file);
            }
            else if (request.HttpMethod == "POST" && path.StartsWith("/device/") && path.EndsWith(".php"))
            {
                answer = Encoding.UTF8.GetBytes(Keep(Path.GetFileNameWithoutExtension(path), HttpUtility.ParseQueryString(body)));
            }
            Log($"{request.HttpMethod} {request.Url.PathAndQuery} {body} -> {(answer == null ? 404 : 200)}");
            context.Response.StatusCode = answer == null ? 404 : 200;
            if (answer != null)
                context.Response.OutputStream.Write(answer);
            context.Response.Close();
        }

        string Keep(string name, System.Collections.Specialized.NameValueCollection form)
        {
            lock (Devices)
            {
                var uuid = form["uuid"] ?? "";
                if (!Devices.TryGetValue(uuid, out var device))
                    Devices[uuid] = device = new Dictionary<string, object> { ["actions"] = new List<string>(), ["analytics"] = new List<string[]>() };
                if (name == "deviceFB")
                    ((List<string>)device["actions"]).Add(form["action"]);
                else if (name == "addAnalytics")
                    ((List<string[]>)device["analytics"]).Add(new[] { form["url"], form["time_spend"] });
                else
                    foreach (var key in form.AllKeys)
                        device[key] = form[key];
                return JsonSerializer.Serialize(device);
            }
        }

        void Log(string line)
        {
            lock (Lines)
                Lines.Add(line);
            Console.WriteLine(line);
        }

        public void Dispose() => listener.Close();
    }
}
