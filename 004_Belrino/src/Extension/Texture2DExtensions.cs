/*
 * Builds a Sprite from a texture, by default over the whole texture with a centred normalised
 * pivot; each overload fills in one default and passes on, and null gives null.
 */
namespace Belrino.Extension
{
    using UnityEngine;

    public static class Texture2DExtensions
    {
        public static Sprite ToSprite(this Texture2D texture)
        {
            return texture != null ? texture.ToSprite(new Vector2(0.5f, 0.5f)) : null;
        }

        public static Sprite ToSprite(this Texture2D texture, Vector2 pivot)
        {
            return texture != null ? texture.ToSprite(new Rect(0, 0, texture.width, texture.height), pivot) : null;
        }

        public static Sprite ToSprite(this Texture2D texture, Rect rect, Vector2 pivot)
        {
            return texture != null ? Sprite.Create(texture, rect, pivot) : null;
        }
    }
}
