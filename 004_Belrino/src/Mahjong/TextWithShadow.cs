/*
 * Keeps a text and its shadow copy in step by writing the same string to both and copying this
 * object's RectTransform size to the shadow whenever Height is set. In the editor, OnValidate
 * finds the two TMP_Text components: this object's own and the first one found on a child object.
 */
using System.Linq;
using TMPro;
using UnityEngine;

namespace Belrino.Mahjong
{
    public class TextWithShadow : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text text;

        [SerializeField]
        private TMP_Text shadow;

        public string Text
        {
            get { return text.text; }
            set
            {
                text.text = value;
                shadow.text = value;
            }
        }

        public float Height
        {
            // Both accessors require a RectTransform on this object.
            get { return (transform as RectTransform).sizeDelta.y; }
            set
            {
                (transform as RectTransform).sizeDelta = new Vector2()
                {
                    x = (transform as RectTransform).sizeDelta.x,
                    y = value,
                };

                (shadow.transform as RectTransform).sizeDelta = (transform as RectTransform).sizeDelta;
            }
        }

        private void OnValidate()
        {
            text = GetComponent<TMP_Text>();
            shadow = GetComponentsInChildren<TMP_Text>().FirstOrDefault(c => c.gameObject != gameObject);

            // When this object's component is a TextMeshProUGUI, the references are swapped, so
            // the child's component becomes text and this object's becomes shadow.
            if (text as TextMeshProUGUI)
            {
                var t = shadow;
                shadow = text;
                text = t;
            }

            // Assigning through Text copies the main string into the shadow as well.
            Text = text.text;
            shadow.margin = text.margin;
        }
    }
}
