using System;
using System.Linq;
using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The icon sprites of each icon type; a type may have several, chosen by index.
    /// </summary>
    public class IconProvider : ScriptableObject
    {
        [Serializable]
        public class IconSet
        {
            public IconType type;
            public Sprite[] sprites;
        }

        [SerializeField]
        private IconSet[] iconSets = new IconSet[0];

        /// <summary>
        /// The sprite of the type at the index, clamped to the sprites there are; null when the type
        /// has none.
        /// </summary>
        public Sprite GetIcon(IconType type, int index)
        {
            var set = iconSets.FirstOrDefault(s => s.type == type);
            if (set == null || set.sprites == null || set.sprites.Length == 0)
            {
                return null;
            }

            return set.sprites[Mathf.Clamp(index, 0, set.sprites.Length - 1)];
        }
    }
}
