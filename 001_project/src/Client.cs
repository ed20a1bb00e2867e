/*
 * Turns each game request into a JSON POST on a thread-pool task and hands the finished result
 * back to the game thread. request builds a Request and a NetworkHandler and starts send. send
 * serializes the Hashtable, posts it to endpoint/controller/action under its own timeout, and
 * turns every transport failure into a Response with a negative NETWORK code. The handler then
 * waits in a shared queue until updateDispose dequeues it, marks it done and picks its callback.
 * Reply state such as isNewMessage reaches the static fields only at that point, on the thread
 * that drains the queue.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Sends each request as a JSON POST to endpoint/controller/action and reads back {"code": n, "result": ...}.
/// A finished request waits until NetworkHandler.updateDispose(), called every frame, runs its callback.
/// </summary>
public class Client
{
    /// <summary>
    /// Prefix of every request URL; send appends "/" + controller + "/" + action to it, so a
    /// trailing slash here would give a double slash.
    /// </summary>
    public static string endpoint = String.Empty;

    public static bool isManage { get; private set; }

    public static long userObjectID;

    public static string accessToken = String.Empty;

    /// <summary>
    /// The stage the server started last (Game.stageStart), sent back when it completes.
    /// </summary>
    public static int sessionID;

    /// <summary>
    /// Messages wait on the server that the player has not fetched: set by a reply that says so
    /// (isNewMessage), cleared by MessageControl.GetMessageList.
    /// </summary>
    public static bool isNewMessage;

    /// <summary>
    /// The timeout of the game's requests, which pass none of their own.
    /// </summary>
    private const float DefaultTimeOut = 30f;

    private static Action<NetworkHandler> exceptionHandler;

    /// <summary>
    /// One client shared by all requests; its own timeout is switched off so that only the
    /// per-request CancellationTokenSource in send decides when a call gives up.
    /// </summary>
    private static readonly HttpClient http = new HttpClient() { Timeout = Timeout.InfiniteTimeSpan };

    public static void setManageFlag()
    {
        isManage = true;
    }

    /// <summary>
    /// Receives every request that failed in transport (refused, timed out, unreadable) and has no
    /// exception callback of its own.
    /// </summary>
    public static void registExceptionHandler(Action<NetworkHandler> handler)
    {
        exceptionHandler = handler;
    }

    /// <summary>
    /// Returns the handle at once, with the POST already running; isDone stays false until a later
    /// updateDispose has run its callback.
    /// </summary>
    public NetworkHandler request(Action<NetworkHandler> callback, Action<NetworkHandler> exceptionCallback, bool flag, string controller, string action, Hashtable param, float timeOut)
    {
        var handle = new NetworkHandler(new Request(callback, exceptionCallback, flag, controller, action, param));
        handle.send(timeOut);
        return handle;
    }

    public NetworkHandler request(Action<NetworkHandler> callback, bool flag, string controller, string action, Hashtable param)
    {
        // Uses DefaultTimeOut, 30 seconds, and no exception callback, so transport failures go to
        // the registered exceptionHandler or, without one, to callback itself.
        return request(callback, null, flag, controller, action, param, DefaultTimeOut);
    }

    public static class RESULT_CODES
    {
        public enum NETWORK
        {
            /// <summary>
            /// NETWORK codes are the only ones this class writes itself, through failure; every
            /// other code is read from the server's reply.
            /// </summary>
            FAILED = -1,
            TIMEOUT = -2,
            BAD_RESPONSE = -3,
        }

        public enum ACCOUNT
        {
            DUPLICATED_NICKNAME = -5000,
            BAD_NICKNAME = -5001,
            NOTFOUND_USER = -5002,
            WRONG_AUTH_STRING = -3002,
        }
    }

    public class Request
    {
        public Action<NetworkHandler> callback { get; private set; }
        public Action<NetworkHandler> exceptionCallback { get; private set; }
        public bool flag { get; private set; }
        public string controller { get; private set; }
        public string action { get; private set; }
        public Hashtable param { get; private set; }

        public Request(Action<NetworkHandler> callback, Action<NetworkHandler> exceptionCallback, bool flag, string controller, string action, Hashtable param)
        {
            this.callback = callback;
            this.exceptionCallback = exceptionCallback;
            this.flag = flag;
            this.controller = controller;
            this.action = action;
            this.param = param;
        }
    }

    public class Response
    {
        public int code { get; set; }
        public object result { get; set; }
        public bool isNewMessage { get; set; }
    }

    public class NetworkHandler
    {
        private static readonly ConcurrentQueue<NetworkHandler> finished = new ConcurrentQueue<NetworkHandler>();

        public Request request { get; private set; }
        public Response response { get; private set; }
        /// <summary>
        /// Reads 0 before a response arrives, which is why isSucceed also checks isDone.
        /// </summary>
        public int code { get { return response == null ? 0 : response.code; } }
        public bool isSucceed { get { return isDone && code == 0; } }
        public bool isDone { get; private set; }
        public bool isException { get; private set; }

        public NetworkHandler(Request request)
        {
            this.request = request;
        }

        /// <summary>
        /// Runs the callbacks of the requests that finished since the last call, on the calling thread.
        /// </summary>
        public static void updateDispose()
        {
            NetworkHandler handle;
            // Drains until the queue is empty, so a request that finishes while these callbacks
            // run is handled in this same call.
            while (finished.TryDequeue(out handle))
            {
                handle.dispose();
            }
        }

        internal void send(float timeOut)
        {
            // The URL and body are built on the calling thread before the task starts, so a later
            // change to endpoint or param does not alter a request already sent.
            string url = endpoint + "/" + request.controller + "/" + request.action;
            string body = JsonConvert.SerializeObject(request.param);
            Task.Run(async () =>
            {
                Response answer;
                // One timer covers both the send and the body read: with timeOut 30 it cancels
                // either await after 30 seconds, which surfaces as OperationCanceledException and
                // so code -2.
                using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(timeOut)))
                {
                    try
                    {
                        var message = await http.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json"), cancel.Token);
                        string text = await message.Content.ReadAsStringAsync(cancel.Token);
                        // A non-2xx status or a body of JSON null leaves answer null and becomes
                        // BAD_RESPONSE (-3); a body that does not parse throws and lands in the
                        // last catch with the same code.
                        answer = message.IsSuccessStatusCode ? JsonConvert.DeserializeObject<Response>(text) : null;
                        if (answer == null)
                        {
                            answer = failure(RESULT_CODES.NETWORK.BAD_RESPONSE);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        answer = failure(RESULT_CODES.NETWORK.TIMEOUT);
                    }
                    catch (HttpRequestException)
                    {
                        // A refused or unreachable host and other transport errors give FAILED
                        // (-1).
                        answer = failure(RESULT_CODES.NETWORK.FAILED);
                    }
                    catch (Exception)
                    {
                        answer = failure(RESULT_CODES.NETWORK.BAD_RESPONSE);
                    }
                }
                // response is set before the handle is queued, so the game thread never dequeues a
                // handle without one.
                response = answer;
                finished.Enqueue(this);
            });
        }

        /// <summary>
        /// Marks the handle as a transport failure; dispose uses isException to route it to an
        /// exception callback.
        /// </summary>
        private Response failure(RESULT_CODES.NETWORK code)
        {
            isException = true;
            return new Response() { code = (int)code };
        }

        private void dispose()
        {
            // Set here, on the thread that drains the queue, rather than in send, so code polling
            // isDone sees true only as the callback is about to run.
            isDone = true;
            if (response.isNewMessage)
            {
                Client.isNewMessage = true;
            }
            Action<NetworkHandler> handler = request.callback;
            if (isException)
            {
                // Fallback order is the request's own exceptionCallback, then the handler from
                // registExceptionHandler, then the normal callback. A reply carrying a nonzero
                // server code is not an exception and goes to callback.
                handler = request.exceptionCallback ?? exceptionHandler ?? handler;
            }
            if (handler != null)
            {
                handler(this);
            }
        }
    }
}
