using UnityEngine;

namespace com.quaretra.project.app.view.ingame
{
    /// <summary>
    /// One card on the in-game screen: its image, its frame in the tier colour and its star.
    /// </summary>
    [System.Serializable]
    public class IngameCardObject
    {
        public UICache Parent;
        public UICache Image;
        public UICache Frame;
        public UICache Star;

        public void Rebuild()
        {
            this.Parent.Rebuild( true );
            this.Image.Rebuild( true );
            this.Frame.Rebuild( true );
            this.Star.Rebuild( true );
        }

        /// <summary>
        /// card indexes the renderer's loaded card sprites, tier (from -1) its tier colours and
        /// star its star sprites.
        /// </summary>
        public void Refresh( IngameRenderer renderer, int card, int tier, int star )
        {
            this.Image.sprite.sprite = renderer.CardAtlasSprites[ card ];
            this.Frame.sprite.color = renderer.CardTierColors[ tier + 1 ];
            this.Star.sprite.sprite = renderer.CardStarSprites[ star ];
        }
    }
}
