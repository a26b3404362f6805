using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LORVIVIO.UI
{
    /// <summary>
    /// An image whose sprite is picked by its name in the game's sprite atlases.
    /// </summary>
    public class AtlasImage : Image
    {
        private static readonly Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();

        /// <summary>
        /// The atlas art is not part of this build: each name stands for a blank 1x1 sprite of that
        /// name, so the name can be read back from the sprite.
        /// </summary>
        public void SetSpriteAndMaterialWithName(string spriteName, int atlasIndex = 0)
        {
            Sprite named;
            if (!Sprites.TryGetValue(spriteName, out named))
            {
                named = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
                named.name = spriteName;
                Sprites[spriteName] = named;
            }
            sprite = named;
        }
    }
}
