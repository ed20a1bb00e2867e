using UnityEngine;

namespace com.quaretra.project.app.view
{
    /// <summary>
    /// A set of sprites to pick from by index, such as one per league.
    /// </summary>
    public class SpritesComponent : MonoBehaviour
    {
        public Sprite[] Sprites;

        public Sprite GetSprite(int index)
        {
            return this.Sprites[index];
        }
    }
}
