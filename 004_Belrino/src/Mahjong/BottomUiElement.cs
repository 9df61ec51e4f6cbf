/*
 * A menu-bar button element that can be resized and repositioned, and can switch between a
 * selected and an unselected look either at once or as a tween. Selection raises the icon by a
 * fixed offset above the rest height captured in Awake. It also fades in the text and glow and
 * fades out the outline, while an optional event container fades the opposite way. SetBaseWidth
 * and the animated SetSize share one layout: the two end caps sit just inside each half-width edge
 * and the rect width matches. The animated methods only build CommandDelegates, so nothing moves
 * until the caller runs them.
 */
using System;
using CommandLibrary;
using UnityEngine;

namespace Belrino.Mahjong
{
    public class DragEventArgs : EventArgs
    {
        /// <summary>
        /// Payload for drag events: the phase, the direction and a float amount.
        /// </summary>
        public DragPhase phase;
        public DragDirection direction;
        public float amount;
    }

    public class BottomUiElement : MonoBehaviour
    {
        #region Serialized Variables
        [SerializeField] private Transform iconTrans;
        [SerializeField] private SpriteRenderer outline;
        [SerializeField] private SpriteRenderer glow;
        [SerializeField] private SpriteRenderer left;
        [SerializeField] private SpriteRenderer right;

        [SerializeField] private TMPro.TMP_Text text;
        [SerializeField] private BottomUiEventContainer eventContainer;

        [SerializeField]
        private UI.Button button;
        #endregion

        #region Instance Variables
        /// <summary>
        /// Last applied width, read by the SetSize tween as its start value.
        /// </summary>
        private float width;
        /// <summary>
        /// Resting local y of the icon, captured in Awake, so Awake must run before either
        /// SetSelected overload.
        /// </summary>
        private float basePos;
        #endregion

        #region Constants/Statics
        static readonly float SelectionOffset = 0.4f;
        #endregion

        #region Instance Methods

        public void SetBaseWidth(float value)
        {
            width = value;
            // Example: width 2 puts the left cap at x = -0.98 and the right cap at 0.98, each 0.02
            // inside its edge; the object initializer leaves y and z at 0.
            left.transform.localPosition = new Vector3 {x = -value*0.5f+0.02f};
            right.transform.localPosition = new Vector3 { x = value*0.5f-0.02f };

            (transform as RectTransform).sizeDelta = new Vector2(value, (transform as RectTransform).sizeDelta.y);
        }

        private void Awake()
        {
            basePos = iconTrans.localPosition.y;
            button.Tag = UI.ButtonTag.MenuBar;
        }

        public CommandDelegate SetSize(float size, float time, float xPos)
        {
            // Wrapping width in a Ref routes every tween step through the same cap and rect layout
            // as SetBaseWidth.
            var width = new Ref<float>(() => this.width, (val) => 
            {
                this.width = val;
                left.transform.localPosition = new Vector3 { x = -val * 0.5f + 0.02f };
                right.transform.localPosition = new Vector3 { x = val * 0.5f - 0.02f };
                (transform as RectTransform).sizeDelta = new Vector2(val, (transform as RectTransform).sizeDelta.y);
            });

            // Width and x position tween together with the same duration and ease; y and z are
            // taken when the command is built, not when it runs.
            return Commands.Parallel(
            Commands.ChangeTo(width, size, time, Ease.OutPolynomial(5)),
            Commands.MoveTo(transform, new Vector3(xPos, transform.localPosition.y, transform.localPosition.z), time, Ease.OutPolynomial(5))
            );
        }

        public CommandDelegate SetSelected(bool selected, float time)
        {
            // Example: basePos 1.0 gives 1.4 when selected and 1.0 when not.
            float newPosY = selected ? basePos + SelectionOffset : basePos;

            var iconPos = new Ref<float>(() => iconTrans.localPosition.y, (val) => iconTrans.localPosition = new Vector3(iconTrans.localPosition.x, val, iconTrans.localPosition.z));
            var textAlpha = new Ref<float>(() => text.alpha, (val) => text.alpha = val);

            var commands = new System.Collections.Generic.List<CommandDelegate>();


            commands.Add(Commands.ChangeTo(textAlpha, selected ? 1 : 0, time, Ease.OutPolynomial(5)));
            commands.Add(Commands.ChangeTo(iconPos, newPosY, time, Ease.OutPolynomial(5)));
            commands.Add(Commands.AlphaTo(glow, selected ? 1 : 0, time, Ease.OutPolynomial(5)));
            commands.Add(Commands.AlphaTo(outline, selected ? 0 : 1, time, Ease.OutPolynomial(5)));
            // The container is optional; when present it fades out on selection and back in on
            // deselection, using a gentler ease power of 3.
            if (eventContainer != null)
            {
                var alpha = new Ref<float>(()=> eventContainer.Alpha, (val) => eventContainer.Alpha = val);
                commands.Add(Commands.ChangeTo(alpha, selected ? 0f : 1f, time, Ease.OutPolynomial(3)));
            }

            return Commands.Parallel(commands.ToArray());
        }

        /// <summary>
        /// Instant counterpart of the animated overload; it leaves the event container's alpha
        /// untouched.
        /// </summary>
        public void SetSelected(bool selected)
        {
            float newPosY = selected ? this.basePos + SelectionOffset : this.basePos;

            // The Vector4 converts implicitly to Vector3, dropping w.
            iconTrans.localPosition = new Vector4(iconTrans.localPosition.x, newPosY, iconTrans.localPosition.z);
            this.glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, selected ? 1 : 0);
            this.outline.color = new Color(outline.color.r, outline.color.g, outline.color.b, selected ? 0 : 1);

            this.text.alpha = selected ? 1 : 0;
        }
        #endregion
    }

}
