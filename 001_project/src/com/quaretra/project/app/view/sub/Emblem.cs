using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.Cdn;

namespace com.quaretra.project.app.view.sub
{
    /// <summary>
    /// A league emblem, downloaded into the RawImage on its object. The art faces right; Left mirrors it.
    /// </summary>
    [RequireComponent(typeof(RawImage))]
    public class Emblem : MonoBehaviour
    {
        public enum DIRECTION
        {
            Left,
            Right
        }

        /// <summary>
        /// The emblem stays disabled from here until its image has arrived or failed, so a view can wait for it.
        /// </summary>
        public void UpdateEmblem(WWWFile.DownloadPath path, DIRECTION direction)
        {
            Vector3 scale = this.transform.localScale;
            scale.x = direction == DIRECTION.Left ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
            this.transform.localScale = scale;

            this.enabled = false;

            this.GetComponent<RawImage>().SetCdnTexture(path, delegate(bool isSucceed)
            {
                this.enabled = true;
            });
        }
    }
}
