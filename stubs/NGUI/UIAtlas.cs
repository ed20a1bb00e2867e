// Stand-in for NGUI's UIAtlas: named sprites, each a rectangle of one texture. Art is a blank placeholder: the
// texture is 1x1, and a sprite the list lacks is added with an empty rectangle.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    [Serializable]
    public class Sprite
    {
        public string name;
        public Rect outer;
    }

    public List<Sprite> spriteList = new List<Sprite>();

    public Texture texture = new Texture2D(1, 1);

    public Sprite GetSprite(string name)
    {
        var sprite = spriteList.Find(s => s.name == name);
        if (sprite == null)
        {
            sprite = new Sprite { name = name };
            spriteList.Add(sprite);
        }
        return sprite;
    }
}
