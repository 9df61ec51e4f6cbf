/*
 * Sizes a UI Text's rectangle to the text's preferred size and grows a separate context rectangle
 * around it by a fixed border. New text arrives either through ChangeText or, when a Localize
 * component reports a new term, through OnLocalizationChange, and both paths end in Resize. In the
 * editor, OnValidate links the Localize callback to this component and refits on each inspector
 * change, while the selection gizmos draw the size limits.
 */
using Belrino.Mahjong;

using I2.Loc;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;
using UnityEngine.UI;


namespace Belrino.Mahjong
{
    // NOTE: This ensures this component is attached to the given component.
    [RequireComponent(typeof(Text))]
    public class TextFitter : MonoBehaviour
    {
        //Instance Fields
        [SerializeField] private RectTransform textContext = null;
        /// <summary>
        /// Lower size limit for the context rectangle. Borders are subtracted from this and from
        /// maxSize before the text rectangle is clamped.
        /// </summary>
        [SerializeField] private Vector2 minSize = Vector2.zero;
        [SerializeField] private Vector2 borders;
        [SerializeField] private Vector2 maxSize;
        /// <summary>
        /// Keeps values that were serialized under the old field name.
        /// </summary>
        [FormerlySerializedAs("fixedFontSize")]
        [SerializeField] private int preferredFontSize;

        /// <summary>
        /// Cached on first use by the Text property.
        /// </summary>
        private Text text;

        
        //Properties
        private Text Text
        {
            get
            {
                if (text == null)
                {
                    // Fetched lazily. RequireComponent on the class keeps a Text on this object.
                    text = GetComponent<Text>();
                    Assert.IsTrue(text != null, "text != null");
                }
                return text;
            }
        }


        //Methods
        public void ChangeText(string newText)
        {
            Text.text = newText;
            Resize(newText);
        }

        public void OnLocalizationChange(Localize sender)
        {
            // Takes the translated term from the sender and refits the text to it.
            Resize(LocalizationManager.GetTermTranslation(sender.FinalTerm));
        }

        private void Resize(string newText)
        {
            Text.text = newText;

            // The font starts at preferredFontSize, and best fit may shrink it down to any size
            // but never above that value.
            Text.fontSize = preferredFontSize;
            Text.resizeTextMaxSize = preferredFontSize;
            Text.resizeTextMinSize = 0;
            Text.resizeTextForBestFit = true;

            // Preferred width and height are read after the font settings change, so they reflect
            // those settings.
            Vector2 size = new Vector2(Text.preferredWidth, Text.preferredHeight);
            // Bounds are reduced by borders so that the context rectangle stays between minSize
            // and maxSize once the borders are added back. For example, minSize (100,50) and
            // borders (20,10) give a lower bound of (80,40), and text that small yields a context
            // of (100,50).
            Vector2 clamped = size.Clamp(minSize - borders, maxSize - borders);
            Text.rectTransform.sizeDelta = clamped;
            textContext.sizeDelta = clamped + borders;
        }



        //Unity Callbacks
        private void Awake()
        {
            // Resize writes to textContext without a null check, so it must be assigned.
            Assert.IsTrue(textContext != null, "textContext != null");
        }

        private void OnValidate()
        {
            // Runs only outside play mode, for inspector edits.
            if (!Application.isPlaying)
            {
                Localize sender = GetComponent<Localize>();
                if (sender != null)
                {
                    // Replaces the callback only when it is missing or points elsewhere, so a
                    // matching callback is left untouched.
                    if ((object)sender.LocalizeCallBack == null || sender.LocalizeCallBack.Target != this || sender.LocalizeCallBack.MethodName != "OnLocalizationChange")
                    {
                        EventCallback callback = new EventCallback();
                        callback.Target = this;
                        callback.MethodName = "OnLocalizationChange";
                        sender.LocalizeCallBack = callback;
                    }
                }

                // Preferred sizes are measured from the font, so refitting is skipped until a font
                // is assigned.
                if (Text.font != null)
                {
                    Resize(Text.text);
                }
            }
        }

        private void OnDrawGizmosSelected()
        {
            // NOTE: Draw the rectangle that the text fitter is centered on.
            if (textContext != null)
            {
                // Red rectangle: maxSize centred on textContext, with sizes divided by 100.
                Vector3 position = textContext.position;
                float xOffset = maxSize.x / 2.0f;
                float yOffset = maxSize.y / 2.0f;
                Vector3 topLeft = position + new Vector3(-xOffset, yOffset) / 100;
                Vector3 topRight = position + new Vector3(xOffset, yOffset) / 100;
                Vector3 bottomLeft = position + new Vector3(-xOffset, -yOffset) / 100;
                Vector3 bottomRight = position + new Vector3(xOffset, -yOffset) / 100;

                Gizmos.color = Color.red;
                Gizmos.DrawLine(topLeft, topRight);
                Gizmos.DrawLine(topRight, bottomRight);
                Gizmos.DrawLine(bottomRight, bottomLeft);
                Gizmos.DrawLine(bottomLeft, topLeft);

                Vector3 adjustedPosition = transform.position;
                xOffset = borders.x / 2.0f;
                yOffset = borders.y / 2.0f;
                // Each corner is pulled in by half the border and recentred on this object, giving
                // a green rectangle of maxSize minus borders. For example, maxSize (400,200) and
                // borders (40,20) draw 3.6 by 1.8.
                topLeft -= new Vector3(-xOffset, yOffset) / 100 + position - adjustedPosition;
                topRight -= new Vector3(xOffset, yOffset) / 100 + position - adjustedPosition;
                bottomLeft -= new Vector3(-xOffset, -yOffset) / 100 + position - adjustedPosition;
                bottomRight -= new Vector3(xOffset, -yOffset) / 100 + position - adjustedPosition;

                Gizmos.color = Color.green;
                Gizmos.DrawLine(topLeft, topRight);
                Gizmos.DrawLine(topRight, bottomRight);
                Gizmos.DrawLine(bottomRight, bottomLeft);
                Gizmos.DrawLine(bottomLeft, topLeft);

                // Shows the text rectangle size that Resize actually set.
                Gizmos.DrawWireCube(Text.transform.position, Text.rectTransform.sizeDelta / 100);
            }
        }
    }
}
