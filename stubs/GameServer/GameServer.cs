// Stand-in for the platform's game server: not the real server. A plain HTTP server bound to 127.0.0.1
// that answers each POST in the envelope the game parses, [{"code":C}, data, unixTimeStamp]: by default
// status 200, code 0 and the posted form fields as the data. A test can set the answer for a path and read
// what was posted. A GET answers 200 (the game's connection check).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace GameServerStandIn
{
    public class GameServer : IDisposable
    {
        private class Reply
        {
            public int Status;
            public int Code;
            public string Data;
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Reply> _replies = new Dictionary<string, Reply>();
        private readonly Dictionary<string, List<Dictionary<string, string>>> _posted = new Dictionary<string, List<Dictionary<string, string>>>();

        // port 0 takes a free one; the setting BIGTIME_SERVER_PORT chooses it for the start.
        public GameServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        public string Url { get; private set; }

        // The User-Agent header of the last POST.
        public string UserAgent { get; private set; }

        public static int PortSetting
        {
            get
            {
                int port;
                return int.TryParse(Environment.GetEnvironmentVariable("BIGTIME_SERVER_PORT"), out port) ? port : 0;
            }
        }

        // data is raw JSON (a number, a string in quotes, an object...); null answers the posted fields.
        public void Answer(string path, int status, int code, string data = null)
        {
            lock (_replies)
                _replies[path.Trim('/')] = new Reply { Status = status, Code = code, Data = data };
        }

        public List<Dictionary<string, string>> Posted(string path)
        {
            lock (_replies)
            {
                List<Dictionary<string, string>> forms;
                return _posted.TryGetValue(path.Trim('/'), out forms) ? new List<Dictionary<string, string>>(forms) : new List<Dictionary<string, string>>();
            }
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }

            string path = context.Request.Url.AbsolutePath.Trim('/');
            string body = "OK";
            int status = 200;
            if (context.Request.HttpMethod == "POST")
            {
                UserAgent = context.Request.UserAgent;
                Dictionary<string, string> form;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    form = ParseForm(reader.ReadToEnd());

                Reply reply;
                lock (_replies)
                {
                    if (!_posted.ContainsKey(path))
                        _posted[path] = new List<Dictionary<string, string>>();
                    _posted[path].Add(form);
                    if (!_replies.TryGetValue(path, out reply))
                        reply = new Reply { Status = 200, Code = 0 };
                }
                status = reply.Status;
                body = "[{\"code\":" + reply.Code + "}," + (reply.Data ?? JsonSerializer.Serialize(form)) + "," + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + "]";
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return form;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
