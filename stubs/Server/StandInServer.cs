// Answers POST .../{controller}/{action} with {"code": n, "result": ...}. Each controller is a class named
// {controller}Controller whose public methods, named after the actions, take the request's JSON values.
// The state is data.json held in memory: reads filter it, writes change it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public sealed class StandInServer : IDisposable
    {
        public const int DefaultPort = 52580;

        private readonly HttpListener listener = new HttpListener();
        private readonly object gate = new object();
        private readonly List<string> log = new List<string>();

        public StandInServer(int port, string dataFile)
        {
            Port = port;
            State = JObject.Parse(File.ReadAllText(dataFile));
            listener.Prefixes.Add(String.Format("http://localhost:{0}/", port));
        }

        public int Port { get; private set; }

        public JObject State { get; private set; }

        /// <summary>A copy of the line logged for each request served, in order.</summary>
        public List<string> Log
        {
            get
            {
                lock (gate)
                {
                    return new List<string>(log);
                }
            }
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            if (listener.IsListening)
            {
                listener.Stop();
            }
            listener.Close();
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Serve(context);
            }
        }

        private void Serve(HttpListenerContext context)
        {
            string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            Reply reply;
            lock (gate)
            {
                reply = path.Length >= 2 ? Dispatch(path[path.Length - 2], path[path.Length - 1], body) : Reply.Fail(Codes.UnknownAction);
            }
            string line = String.Format("{0} {1} -> {2}", context.Request.HttpMethod, context.Request.Url.AbsolutePath, reply.code);
            lock (gate)
            {
                log.Add(line);
            }
            Console.WriteLine(line);
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private Reply Dispatch(string controller, string action, string body)
        {
            var type = typeof(StandInServer).Assembly.GetType("Server." + controller + "Controller");
            var method = type == null ? null : type.GetMethod(action, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
            {
                return Reply.Fail(Codes.UnknownAction);
            }
            JObject request;
            try
            {
                request = String.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            }
            catch (JsonException)
            {
                return Reply.Fail(Codes.BadRequest);
            }
            try
            {
                return (Reply)method.Invoke(Activator.CreateInstance(type, State), new object[] { request });
            }
            catch (TargetInvocationException e) when (e.InnerException is FormatException || e.InnerException is InvalidCastException || e.InnerException is ArgumentException)
            {
                return Reply.Fail(Codes.BadRequest);
            }
        }
    }

    public sealed class Reply
    {
        public int code { get; private set; }
        public object result { get; private set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool isNewMessage { get; internal set; }

        public static Reply Ok(object result = null)
        {
            return new Reply { result = result };
        }

        public static Reply Fail(int code)
        {
            return new Reply { code = code };
        }
    }

    public static class Codes
    {
        public const int BadRequest = -9000;
        public const int UnknownAction = -9001;
        public const int NoData = -9002;
        public const int NotFinished = -9003;
        public const int DuplicatedNickname = -5000;
        public const int BadNickname = -5001;
        public const int UnknownUser = -5002;
        public const int NotStarted = -9004;
        public const int WrongAccessToken = -3002;
    }
}
