/*
 * Displays one reward of a special offer. The amount and text elements start hidden and appear
 * only once their setters assign a value, while the icon setter just swaps the sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class SpecialOfferReward : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text text;

        [SerializeField]
        private TMP_Text amountText;

        [SerializeField]
        private GameObject amountObject;

        [SerializeField]
        private SpriteRenderer icon;

        private void Awake()
        {
            Assert.IsTrue(amountText != null);
            Assert.IsTrue(amountObject != null);
            // Hidden here so a reward with no amount or text shows only its icon.
            amountObject.SetActive(false);
            text.gameObject.SetActive(false);
        }

        public int Amount
        {
            set
            {
                amountText.text = value.ToString();
                amountObject.SetActive(true);
            }
        }

        public string Text
        {
            set 
            {
                text.text = value;
                text.gameObject.SetActive(true);
            }
        }

        public Sprite Icon
        {
            set
            {
                icon.sprite = value;
            }
        }
    }
}
