using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.Cdn;

namespace com.quaretra.project.app.view.sub
{
    /// <summary>
    /// A player's profile picture, downloaded into the RawImage on its object.
    /// </summary>
    [RequireComponent(typeof(RawImage))]
    public class Profile : View
    {
        public void UpdateFace(WWWFile.DownloadPath path)
        {
            this.GetComponent<RawImage>().SetCdnTexture(path);
        }
    }
}
