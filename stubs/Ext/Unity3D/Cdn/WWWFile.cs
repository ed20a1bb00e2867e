// Stand-in for the Ext framework's CDN file loader. Installed files live under one folder of
// Application.persistentDataPath, each beside a version file.
using System;
using System.IO;
using UnityEngine;

namespace Ext.Unity3D.Cdn
{
    public partial class WWWFile
    {
        public static string InstallRoot { get { return Path.Combine(Application.persistentDataPath, "cdn"); } }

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

    /// <summary>Reads a DownloadPath; a null path reads as null.</summary>
    public static class WWWFile_DownloadPathExternalInterface
    {
        public static string Url(this WWWFile.DownloadPath path)
        {
            return path == null ? null : path.Url;
        }
    }
}
