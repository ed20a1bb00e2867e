using UnityEngine;

namespace com.quaretra.project.ngui
{
    /// <summary>
    /// The frames of a sprite animation, looked up once in the sprite's atlas by name.
    /// </summary>
    public class UISpriteFrame : MonoBehaviour
    {
        public string[] FrameNames = new string[ 0 ];

        UIAtlas.Sprite[] frames;

        public bool IsInited { get; private set; }

        public void Init()
        {
            UISprite sprite = this.GetComponent<UISprite>();
            this.frames = new UIAtlas.Sprite[ this.FrameNames.Length ];
            for ( int loop = 0; loop < this.FrameNames.Length; ++loop )
            {
                this.frames[ loop ] = sprite.atlas.GetSprite( this.FrameNames[ loop ] );
            }
            this.IsInited = true;
        }
    }
}
