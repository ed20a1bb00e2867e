// Stand-in for the Ext framework's CDN file loader. Installed files live under one folder of
// Application.persistentDataPath.
using System.IO;
using UnityEngine;

namespace Ext.Unity3D.Cdn
{
    public partial class WWWFile
    {
        public static string InstallRoot { get { return Path.Combine(Application.persistentDataPath, "cdn"); } }
    }
}
