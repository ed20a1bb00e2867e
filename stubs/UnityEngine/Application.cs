// Stand-in for UnityEngine.Application. persistentDataPath is the folder named by the UNITY_PERSISTENT_DATA_PATH
// environment variable (a folder of the user's local data when it is not set).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (String.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityHost");
                }
                return path;
            }
        }

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            var handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }
}
