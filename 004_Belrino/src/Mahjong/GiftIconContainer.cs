/*
 * Wraps a single Image as an IIconContainer. SetIcon assigns the sprite, sizes the image to the
 * sprite's pixel rect and records the icon type and size. The explicit interface members expose
 * this component's transform and gameObject.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class GiftIconContainer : MonoBehaviour, IIconContainer
    {
        [SerializeField]
        protected Image icon;

        public Transform TargetTransform { get; set; }

        public IconType IconType { get; protected set; }
        public Vector2 Size { get; protected set; }
        /// <summary>
        /// Reads the live RectTransform width, whereas Size changes only when SetIcon is called.
        /// </summary>
        public float Width { get { return (icon.transform as RectTransform).sizeDelta.x; } }
        public Sprite Sprite { get { return icon.sprite; } }

        protected void Awake()
        {
            Assert.IsTrue(icon != null, "icon != null");
        }

        public virtual void Init()
        { }

        public void SetIcon(Sprite sprite, IconType iconType)
        {
            Assert.IsTrue(sprite != null, "sprite != null");

            IconType = iconType;

            icon.sprite = sprite;
            (icon.transform as RectTransform).sizeDelta = sprite.rect.size;
            Size = sprite.rect.size;
        }

        Transform IIconContainer.transform
        {
            get
            {
                return transform;
            }
        }

        GameObject IIconContainer.gameObject
        {
            get
            {
                return gameObject;
            }
        }
    }
}
