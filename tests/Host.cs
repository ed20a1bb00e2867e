/*
 * Provides the tests' Unity-side host. It sets a per-process data folder, starts servers on free
 * ports, pumps frames through PlayerLoop, and offers helpers that find, press and type into the
 * controls recorded by GUIPass. A small HTTP image server is included as well. Parallel runs are
 * turned off for the assembly because tests share Client's static endpoint and handler, the
 * GUIPass control list and the player loop. The UI helpers queue input on a control's number and
 * then run two frames, while Until pumps frames against a five-second deadline.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Does Unity's part in the tests: frames, the OnGUI controls and the stand-in server.</summary>
    public static class Host
    {
        /// <summary>
        /// Runs once when the test assembly loads, before any test, so every persistent-data path
        /// resolves under a temp folder named after the process id. The process removes that folder
        /// when it exits.
        /// </summary>
        [ModuleInitializer]
        internal static void PointAtTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "unity-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            };
        }

        public static StandInServer StartServer(int port = StandInServer.DefaultPort)
        {
            // The server loads data.json from the test output folder.
            var server = new StandInServer(port, Path.Combine(AppContext.BaseDirectory, "data.json"));
            server.Start();
            return server;
        }

        public static int FreePort()
        {
            // Binding to port 0 makes the OS pick a free loopback port. The helper reads that
            // port, releases it and returns it for the caller to use.
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public static void Frames(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoop.Step();
            }
        }

        /// <summary>Pumps frames until, after a frame, the condition holds; fails after five seconds.</summary>
        public static void Until(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(5);
            // The deadline is checked before each frame, so at least one frame always runs even
            // when the condition already holds. On timeout the message lists the recorded
            // controls.
            do
            {
                Assert.True(DateTime.UtcNow < deadline, "still waiting; the screen shows:\n" + Screen);
                Thread.Sleep(2);
                Frames();
            }
            while (!condition());
        }

        public static string Screen
        {
            // Puts each recorded control on its own line; the failure messages below use this
            // text.
            get { return String.Join("\n", GUIPass.Controls); }
        }

        public static bool Shows(string caption)
        {
            // Matches a control's caption or its value, so text shown inside fields counts as
            // well.
            return GUIPass.Controls.Any(c => c.Caption == caption || c.Value == caption);
        }

        /// <summary>Presses the control with this caption, then draws the pass that shows what the press did.</summary>
        public static void Press(string caption)
        {
            var control = GUIPass.Controls.FirstOrDefault(c => c.Caption == caption);
            Assert.True(control != null, "no control \"" + caption + "\" in:\n" + Screen);
            GUIPass.Queue(control.Number);
            Frames(2);
        }

        /// <summary>Types into the field that follows the label with this caption.</summary>
        public static void Type(string label, string text)
        {
            // SkipWhile passes over the controls before the label, Skip(1) drops the label, and
            // First takes the control after it. First throws if the label is missing or is the
            // last control.
            var field = GUIPass.Controls.SkipWhile(c => c.Caption != label).Skip(1).First();
            GUIPass.Queue(field.Number, text);
            Frames(2);
        }

        /// <summary>Picks Local, changes server, then Real: NO goes back, YES enters. The tool starts on its server list.</summary>
        public static void PicksAServerAndChangesIt(Action enterLocal)
        {
            enterLocal();
            Assert.Equal("http://localhost:52580/api", Client.endpoint);
            Press("Change Server");
            Assert.True(Shows("Select Server"));

            Press("Real");
            Assert.True(Shows("[サーバ選択]"));
            Press("NO");
            Assert.True(Shows("Select Server"));
            Press("Real");
            Press("YES");
            Assert.Equal("https://real-manage.example/api", Client.endpoint);
        }

        public static void Select(int tab)
        {
            // The tab index goes as text to the first Toolbar control among those recorded.
            GUIPass.Queue(GUIPass.Controls.First(c => c.Kind == "Toolbar").Number, tab.ToString());
            Frames(2);
        }
    }

    /// <summary>Serves 20 px tall PNGs on a free port: 30 wide where the name holds "wide", else 10; "missing" gives 404, "slow" comes late.</summary>
    public sealed class ImageServer : IDisposable
    {
        private readonly HttpListener files = new HttpListener();

        public ImageServer()
        {
            // The listener prefix uses a port that FreePort has just released.
            Root = "http://localhost:" + Host.FreePort() + "/";
            files.Prefixes.Add(Root);
            files.Start();
            // The accept loop runs in the background and gives each request its own task, so a
            // slow reply does not hold up the others.
            Task.Run(async () =>
            {
                while (files.IsListening)
                {
                    var context = await files.GetContextAsync();
                    _ = Task.Run(async () =>
                    {
                        // The name is the request path with its slashes trimmed. For example,
                        // /wide-slow.png becomes wide-slow.png, which is answered after 200 ms
                        // with the wide size.
                        string name = context.Request.Url.AbsolutePath.Trim('/');
                        // Served is locked because several request tasks add to it at the same
                        // time.
                        lock (Served)
                        {
                            Served.Add(name);
                        }
                        await Task.Delay(name.Contains("slow") ? 200 : 0);
                        var png = new byte[24];
                        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
                        // Bytes 19 and 23 carry the sizes given in the class summary. Apart from
                        // those two bytes, the body after the copied prefix stays zero.
                        png[19] = (byte)(name.Contains("wide") ? 30 : 10);
                        png[23] = 20;
                        // The status is set before the body is written, so a missing name gets the
                        // same body with a 404.
                        context.Response.StatusCode = name.Contains("missing") ? 404 : 200;
                        context.Response.OutputStream.Write(png, 0, png.Length);
                        context.Response.Close();
                    });
                }
            });
        }

        public string Root { get; private set; }

        public List<string> Served { get; } = new List<string>();

        public void Dispose()
        {
            // Closing the listener stops the accept loop and any further requests.
            files.Close();
        }
    }
}
