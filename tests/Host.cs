using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Does Unity's part in the tests: frames, the OnGUI controls and the stand-in server.</summary>
    public static class Host
    {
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
            var server = new StandInServer(port, Path.Combine(AppContext.BaseDirectory, "data.json"));
            server.Start();
            return server;
        }

        public static int FreePort()
        {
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
            get { return String.Join("\n", GUIPass.Controls); }
        }

        public static bool Shows(string caption)
        {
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
            var field = GUIPass.Controls.SkipWhile(c => c.Caption != label).Skip(1).First();
            GUIPass.Queue(field.Number, text);
            Frames(2);
        }

        public static void Select(int tab)
        {
            GUIPass.Queue(GUIPass.Controls.First(c => c.Kind == "Toolbar").Number, tab.ToString());
            Frames(2);
        }
    }
}
