using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Button that highlights itself by playing animations (Flashing of scale up and down).
    /// </summary>
    public class HighlightButton : SoundButton
    {
        #region Constants

        private const float DefaultHighlightInterval = 3.0f;

        #endregion

        #region Members

        /// <summary>
        /// Indicates that the button should play Flash Animation when highlighted.
        /// </summary>
        [SerializeField]
        private bool flashEffectWhenHighlighted = false;

        /// <summary>
        /// Indicates whether the button should play Bounce (Scaling up and down) when highlighted.
        /// </summary>
        [SerializeField]
        private bool bounceEffectWhenHighlighted = false;

        #endregion

        #region Members

        /// <summary>
        /// Is set from the presenter when the button is pressed and unpressed.
        /// </summary>
        protected bool isPressed;

        /// <summary>
        /// Animator of this button.
        /// </summary>
        protected Animator animator;

        /// <summary>
        /// Timer for calculating when to highlight the button.
        /// </summary>
        private float highlightTimer;

        #endregion

        #region Properties

        /// <summary>
        /// Interval in which the Highlight event is fired.
        /// Override this if you want to change the value for specific buttons.
        /// </summary>
        protected virtual float HighlightInterval
        {
            get
            {
                return DefaultHighlightInterval;
            }
        }

        /// <summary>
        /// Returns the Animation Layer Index that has to be considered for this button.
        /// This is used to e.g. calculate the length of the animation in this layer.
        /// Override this imeplementation to set a new value.
        /// </summary>
        protected virtual int HighlightAnimationLayer
        {
            get
            {
                return 0;
            }
        }

        #endregion

        #region Methods

        #region Protected

        /// <summary>
        /// Initiates highlighting.
        /// </summary>
        protected virtual void OnHighlight()
        {
            if (this.flashEffectWhenHighlighted)
            {
                // play Flash animation.
                this.animator.SetTrigger("Flash");
            }
            if (this.bounceEffectWhenHighlighted)
            {
                // play Bounce animation.
                this.animator.SetTrigger("Bounce");
            }

            // Updating with a zero delta applies the trigger right away, so the state info read
            // next is for the new highlight animation.
            this.animator.Update(0.0f);

            // set the highlightTimer to the currentAnimation Time (we must wait until the animation is done)!
            this.highlightTimer += this.animator.GetCurrentAnimatorStateInfo(this.HighlightAnimationLayer).length;
        }

        /// <summary>
        /// Resets the highlight timer.
        /// </summary>
        protected void ResetTimer()
        {
            this.highlightTimer = this.HighlightInterval;
        }
        #endregion

        #region Virtual

        /// <summary>
        /// Update this component.
        /// </summary>
        protected virtual void Update()
        {
            // don't do anything if we are currently being pressed or if this component is deactivated
            // do also only play the events, if we want at least one of the events to be played.
            if (this.isActiveAndEnabled && !isPressed && this.HasAnyEffect())
            {
                this.highlightTimer -= Time.deltaTime;

                // A highlight fires once the timer drops below zero. Any overshoot is discarded
                // when the timer resets.
                if (this.highlightTimer < 0.0f)
                {
                    this.ResetTimer();
                    this.OnHighlight();
                }
            }
        }

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Called, when the script instance is being loaded.
        /// </summary>
        protected virtual void Awake()
        {
            this.animator = GetComponentInChildren<Animator>();
            Assert.IsTrue(this.animator != null, "animator != null");

            // The timer starts at the full interval, so the first highlight comes one interval
            // after load.
            this.ResetTimer();
        }

        #endregion

        /// <summary>
        /// Helper Method for checking whether there is any effect to be played at all.
        /// </summary>
        private bool HasAnyEffect()
        {
            return this.flashEffectWhenHighlighted || this.bounceEffectWhenHighlighted;
        }

        #endregion
    }
}
