// Stand-in for the Ext framework's CDN file loader. A load is answered from memory, else from the installed file
// when its version matches, else downloaded from the URL (then each location) and installed; installed files live
// under one folder of Application.persistentDataPath, each beside a version file. Callbacks run on the main thread,
// from a frame after the load ends.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Ext.Unity3D.Cdn
{
    public partial class WWWFile
    {
        public enum TYPE
        {
            Texture,
        }

        public enum ORDER
        {
            Default,
        }

        public delegate void OnResultCallback(Result result);

        /// <summary>Another place to download a file from when its URL fails.</summary>
        public class Location
        {
            public Location(string url)
            {
                Url = url;
            }

            public string Url { get; private set; }
        }

        /// <summary>The handle of one load: its WWWFile, until it is cancelled.</summary>
        public class Result
        {
            internal Result(WWWFile value)
            {
                Value = value;
            }

            public WWWFile Value { get; private set; }

            internal bool IsCancelled { get; private set; }

            public void Cancel()
            {
                IsCancelled = true;
            }
        }

        private static readonly HttpClient http = new HttpClient();
        private static readonly Dictionary<string, Texture2D> ram = new Dictionary<string, Texture2D>();
        private static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();
        private static Dispatcher dispatcher;

        public static string InstallRoot { get { return Path.Combine(Application.persistentDataPath, "cdn"); } }

        public bool IsDone { get; private set; }

        public bool IsSucceed { get; private set; }

        public Texture2D Texture { get; private set; }

        /// <summary>Where the version of the file installed at <paramref name="filePath"/> is kept.</summary>
        public static string MakeVersionPath(string filePath)
        {
            return Path.Combine(InstallRoot, filePath + ".version");
        }

        /// <summary>The version kept in a version file; empty when none is installed.</summary>
        public static string ReadVersion(string versionPath)
        {
            return File.Exists(versionPath) ? File.ReadAllText(versionPath).Trim() : "";
        }

        public static Result LoadFrom_Ram_or_File_or_Location(TYPE type, string url, string filePath, string version, Location[] locations, int priority, ORDER order, OnResultCallback callback)
        {
            var result = new Result(new WWWFile());
            if (dispatcher == null)
            {
                dispatcher = new GameObject("WWWFile").AddComponent<Dispatcher>();
            }
            Texture2D cached;
            if (ram.TryGetValue(filePath, out cached))
            {
                finished.Enqueue(() => result.Value.Finish(result, cached, callback));
                return result;
            }
            Task.Run(async () =>
            {
                byte[] data = await Fetch(url, filePath, version, locations);
                finished.Enqueue(() =>
                {
                    Texture2D texture = null;
                    if (data != null)
                    {
                        texture = new Texture2D(0, 0);
                        if (texture.LoadImage(data))
                        {
                            ram[filePath] = texture;
                        }
                        else
                        {
                            texture = null;
                        }
                    }
                    result.Value.Finish(result, texture, callback);
                });
            });
            return result;
        }

        private static async Task<byte[]> Fetch(string url, string filePath, string version, Location[] locations)
        {
            string installed = Path.Combine(InstallRoot, filePath);
            if (File.Exists(installed) && ReadVersion(MakeVersionPath(filePath)) == (version ?? ""))
            {
                return File.ReadAllBytes(installed);
            }
            var urls = new List<string> { url };
            foreach (var location in locations ?? new Location[0])
            {
                urls.Add(location.Url);
            }
            foreach (string from in urls)
            {
                try
                {
                    var response = await http.GetAsync(from);
                    if (response.IsSuccessStatusCode)
                    {
                        byte[] data = await response.Content.ReadAsByteArrayAsync();
                        Directory.CreateDirectory(Path.GetDirectoryName(installed));
                        File.WriteAllBytes(installed, data);
                        File.WriteAllText(MakeVersionPath(filePath), version ?? "");
                        return data;
                    }
                }
                catch (HttpRequestException)
                {
                }
                catch (InvalidOperationException)
                {
                }
            }
            return null;
        }

        private void Finish(Result result, Texture2D texture, OnResultCallback callback)
        {
            Texture = texture;
            IsSucceed = texture != null;
            IsDone = true;
            if (!result.IsCancelled && callback != null)
            {
                callback(result);
            }
        }

        private sealed class Dispatcher : MonoBehaviour
        {
            private void Update()
            {
                Action done;
                while (finished.TryDequeue(out done))
                {
                    done();
                }
            }

            private void OnDestroy()
            {
                dispatcher = null;
            }
        }

        /// <summary>A file to fetch from a URL and install at a path under the install folder, with its version.</summary>
        public class DownloadPath
        {
            public DownloadPath(string url, string filePath, string version, bool isLinked)
            {
                Url = url;
                FilePath = filePath;
                Version = version;
                IsLinked = isLinked;
            }

            internal string Url { get; private set; }

            internal string FilePath { get; private set; }

            internal string Version { get; private set; }

            internal bool IsLinked { get; private set; }

            public static string GetFileInstalledUri(DownloadPath path)
            {
                return path == null ? null : new Uri(Path.Combine(InstallRoot, path.FilePath)).AbsoluteUri;
            }

            public override string ToString()
            {
                return string.Format("{0} -> {1} ({2})", Url, FilePath, Version);
            }
        }
    }

    /// <summary>Reads a DownloadPath; a null path reads as null, false or no locations. A path without a URL is built in.</summary>
    public static class WWWFile_DownloadPathExternalInterface
    {
        public static string Url(this WWWFile.DownloadPath path)
        {
            return path == null ? null : path.Url;
        }

        public static string FilePath(WWWFile.DownloadPath path)
        {
            return path == null ? null : path.FilePath;
        }

        public static string Version(WWWFile.DownloadPath path)
        {
            return path == null ? null : path.Version;
        }

        public static bool IsBuiltIn(WWWFile.DownloadPath path)
        {
            return path != null && string.IsNullOrEmpty(path.Url);
        }

        public static bool IsLinked(WWWFile.DownloadPath path)
        {
            return path != null && path.IsLinked;
        }

        public static WWWFile.Location[] Locations(WWWFile.DownloadPath path)
        {
            return new WWWFile.Location[0];
        }
    }
}
