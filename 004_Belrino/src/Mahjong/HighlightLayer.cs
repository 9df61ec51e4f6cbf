/*
 * Highlight overlay that ties an optional render-texture effect to its own enable state and hands
 * a one-shot close callback to the back button. Callers set CloseAction and the explanation text.
 * They can also make the back button's canvas group ignore parent groups, so a faded or
 * non-interactive outer group does not also disable it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Belrino.Mahjong
{
    public class HighlightLayer : MonoBehaviour
    {
        #region var
        [SerializeField]
        RenderTextureEffect renderTextureEffect = null;
        [SerializeField]
        CanvasGroup canvasGroup = null;
        [SerializeField]
        CanvasGroup backButtonGroup = null;
        [SerializeField]
        TMP_Text explaination = null;
        #endregion

        #region function
        public System.Action CloseAction { get; set; }
        public CanvasGroup CanvasGroup { get { return canvasGroup; } }
        public string Explaination { set { explaination.text = value; } }


        #region Unity functions
        protected void OnDisable()
        {
            // The effect is optional; with no reference assigned, enabling and disabling just skip
            // the toggle.
            if (renderTextureEffect != null)
            {
                renderTextureEffect.SetActive(false);
            }
        }

        protected virtual void OnEnable()
        {
            if (renderTextureEffect != null)
            {
                renderTextureEffect.SetActive(true);
            }
        }

        /// <summary>
        /// Sets the back button group's ignore parent groups flag to this parameter
        /// </summary>
        /// <param name="active">If set to <c>true</c> active.</param>
        public void SetAtiveButtonTrigger(bool active)
        {
            backButtonGroup.ignoreParentGroups = active;
        }
        #endregion

        #region Button events
        public void OnBackButtonClicked()
        {
            if (CloseAction != null)
            {
                CloseAction.Invoke();
            }
            // Cleared after invoking, so a second click does nothing until a new CloseAction is
            // assigned.
            CloseAction = null;
        }
        #endregion
        #endregion
    }
}
