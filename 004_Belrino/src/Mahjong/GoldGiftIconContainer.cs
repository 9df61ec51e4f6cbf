/*
 * Initializes a gold gift icon by reusing the sprite already on the serialized icon, asserting
 * both are set.
 */
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class GoldGiftIconContainer : GiftIconContainer
    {
        public override void Init()
        {
            Assert.IsTrue(icon != null, "icon != null");
            Assert.IsTrue(icon.sprite != null, "icon.sprite != null");

            SetIcon(icon.sprite, IconType.Gold);
        }
    }
}
