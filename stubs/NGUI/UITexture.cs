// Stand-in for NGUI's UITexture: a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIWidget
{
    private Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set
        {
            mTexture = value;
            isChanged = true;
        }
    }

    /// <summary>Scales the widget to the texture's size in pixels.</summary>
    public void MakePixelPerfect()
    {
        if (mTexture != null)
        {
            cachedTransform.localScale = new Vector3(mTexture.width, mTexture.height, 1f);
        }
    }
}
