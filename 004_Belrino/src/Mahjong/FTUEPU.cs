/*
 * Shows the tutorial popup: a text bubble with a character sprite and either an OK button, a
 * yayNay group of two buttons, or neither. Init reparents it under the anchor, picks one of two
 * background heights and toggles the button groups and raycast blocking. It also fills text and
 * sprite from FTUEPUData. AnimateIn pops the popup in after a short wait, and AnimateOut shrinks
 * it before the base class runs the callback and destroys it. The three buttons are exposed
 * through properties.
 */
using CommandLibrary;
using System;
using TMPro;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class FTUEPU : FTUEElement
    {
        /// <summary>
        /// withButtonHeight is used when either button group is shown, baseHeight otherwise.
        /// </summary>
        [SerializeField] float baseHeight;
        [SerializeField] float withButtonHeight;
        [SerializeField] GameObject okButton;
        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] TMP_Text text;
        [SerializeField] Sprite[] characters;
        [SerializeField] Image character;
        [SerializeField] RectTransform background;
        [SerializeField] Button button;
        [SerializeField] GameObject yayNay;
        [SerializeField] Button yayButton;
        [SerializeField] Button nayButton;

        public Button Button
        {
            get
            {
                return button;
            }
        }

        public Button YayButton
        {
            get
            {
                return yayButton;
            }
        }

        public Button NayButton
        {
            get
            {
                return nayButton;
            }
        }

        #region MonoBehaviour

        void Awake()
        {
            Assert.IsTrue(canvasGroup != null, "canvasGroup != null");
            Assert.IsTrue(background != null, "background != null");
            Assert.IsTrue(okButton != null, "okButton != null");
            Assert.IsTrue(character != null, "character != null");
            Assert.IsTrue(text != null, "text != null");
            Assert.IsTrue(button != null, "button != null");
            Assert.IsTrue(yayNay != null, "yayNay != null");
            Assert.IsTrue(yayButton != null, "yayButton != null");
            Assert.IsTrue(nayButton != null, "nayButton != null");
        }
        #endregion

        #region FTUEElement

        public override void AnimateIn(Action callback = null)
        {
            // Starting invisible and at zero scale hides the popup during the 10-frame wait.
            canvasGroup.alpha = 0;
            transform.localScale = Vector3.zero;
            var bounceOutSoundQueue = new CommandQueue();
            // After 10 frames, alpha and scale rise over 1 s with an elastic ease. The callback
            // fires through base.AnimateIn 0.5 s into that, before the animation settles.
            bounceOutSoundQueue.Enqueue(
                Commands.WaitForFrames(10),
                Commands.Parallel(
                    Commands.AlphaTo(canvasGroup, 1, 1, Ease.OutElastic()),
                    Commands.ScaleTo(transform, 1, 1, Ease.OutElastic()),
                    Commands.Sequence(Commands.WaitForSeconds(0.5f), Commands.Do(() => base.AnimateIn(callback)))
                )
            );
            StartCoroutine(Commands.WaitTillFinishedUnscaled(bounceOutSoundQueue));
        }

        public override void AnimateOut(Action callback = null)
        {
            CommandQueue bounceOutQueue = new CommandQueue();

            // Fade and shrink run together for 0.3 s. The destroy in base.AnimateOut comes after
            // them so the tween is not cut off.
            bounceOutQueue.Enqueue(
                Commands.Parallel(
                    Commands.AlphaTo(canvasGroup, 0, 0.3f, null),
                    Commands.ScaleTo(transform, 0, 0.3f, null)
                ),
                Commands.Do(() => base.AnimateOut(callback))
            );
            StartCoroutine(Commands.WaitTillFinishedUnscaled(bounceOutQueue));
        }

        public override void Init(BaseFTUEElementData data)
        {

            // SetParent keeps the world position, but the next lines replace the local position
            // with the offset and then call SetLocalX(0f).
            transform.SetParent(data.anchor);
            transform.localPosition = data.offset;
            transform.SetLocalX(0f);
            // The cast throws InvalidCastException for a plain BaseFTUEElementData, so callers
            // must pass FTUEPUData.
            var puData = (FTUEPUData)data;

            // The OK button and the yayNay group must not both be shown. This check only reports
            // in builds where Unity assertions are compiled in.
            Assert.IsFalse(puData.showOkButton && puData.showYayNay, "puData.showOkButton && puData.showYayNay");

            // height
            var bgSize = background.sizeDelta;
            var height = puData.showOkButton || puData.showYayNay ? withButtonHeight : baseHeight;
            background.sizeDelta = new Vector2(bgSize.x, height);

            okButton.SetActive(puData.showOkButton);
            yayNay.SetActive(puData.showYayNay);
            // A CanvasGroup with blocksRaycasts off lets no clicks reach its children. Any shown
            // button therefore forces it on, even when blockUi is false.
            canvasGroup.blocksRaycasts = puData.blockUi || puData.showOkButton || puData.showYayNay;
            text.text = puData.text;
            // Regenerates the text mesh now rather than at the next render.
            text.ForceMeshUpdate(true);

            // characterIndex must lie within characters, or the array access throws.
            character.sprite = characters[puData.characterIndex];
        }
        #endregion
    }
}
