// Stand-in for NGUI's UISprite: a widget showing one sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
    [SerializeField]
    private UIAtlas mAtlas;

    private UIAtlas.Sprite mSprite;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            mAtlas = value;
            isChanged = true;
        }
    }

    public UIAtlas.Sprite sprite
    {
        get { return mSprite; }
        set
        {
            mSprite = value;
            isChanged = true;
        }
    }
}
