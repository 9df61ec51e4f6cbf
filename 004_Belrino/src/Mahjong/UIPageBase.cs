/*
 * Base class for scrollable UI pages. The Width setter resizes the page rect, scales and re-tiles
 * the optional background quad, and matches the scroll content width. It then calls the
 * OnWidthChanged hook. Awake blocks the page behind an overlay until the player's highest progress
 * reaches an absolute level index of MinAbsLevel - 1, subscribing to ProgressChanged to unblock
 * later. Start stretches the scroll view height when the canvas scale factor is below 1. Static
 * accessors forward to DataFramework and the singleton managers, while subclasses override
 * MinAbsLevel, BlockText and the scroll hooks.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class UIPageBase : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] MeshRenderer bgQuad;
        [SerializeField] protected RectTransform scrollContent;
        [SerializeField] protected RectTransform scrollView;

        [SerializeField] protected GameObject blockObject;
        [SerializeField] protected TMPro.TMP_Text blockText;

        /// <summary>
        /// Backing value for Width, changed only by its setter.
        /// </summary>
        float width;

        protected static AnalyticsDataDispatching.AnalyticsDataDispatcher Analytics
        {
            get { return DataFramework.Instance.AnalyticsDataDispatcher; }
        }

        protected static GameConfigBehaviour GameConfig
        {
            get { return DataFramework.Instance.GameConfig; }
        }

        protected static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }

        protected static AutoPopupLogic AutoPopupLogic
        {
            get { return Mahjong.DataFramework.Instance.AutoPopupLogic; }
        }

        protected PopupManager PopupManager
        {
            get { return Mahjong.PopupManager.Instance; }
        }

        protected FTUEManager FTUEManager
        {
            get { return Mahjong.FTUEManager.Instance; }
        }

        /// <summary>
        /// With the default 0, the page is blocked only when the absolute level index is below -1.
        /// </summary>
        protected virtual int MinAbsLevel
        {
            get { return 0; }
        }

        protected virtual string BlockText
        {
            get { return string.Empty; }
        }

        #region Instance Methods
        public RectTransform Rect
        {
            get
            {
                return transform as RectTransform;
            }
        }

        public float Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
                var height = (transform as RectTransform).sizeDelta.y;
                (transform as RectTransform).sizeDelta = new Vector2(value, height);
                if (bgQuad != null)
                {
                    this.bgQuad.transform.localScale = new Vector3(value, bgQuad.transform.localScale.y, 0);
                    // Texture size in pixels, used to tile the texture proportionally to width:
                    // width 1024 on a 512-pixel-wide texture gives (1024 / 512) * 2.5 = 5 repeats
                    // horizontally. The z scale is set to 0.
                    var quadSize = new Vector2(bgQuad.material.mainTexture.width, bgQuad.material.mainTexture.height);

                    this.bgQuad.material.mainTextureScale = new Vector2((value / quadSize.x) * 2.5f, (this.bgQuad.transform.localScale.y / quadSize.y) * 2.5f);
                }
                // Uses the width just stored above.
                if (scrollContent != null)
                {
                    (scrollContent.transform as RectTransform).sizeDelta = new Vector2(this.Width, (scrollContent.transform as RectTransform).sizeDelta.y);
                }
                this.OnWidthChanged();
            }
        }

        protected virtual void Awake()
        {
            // Example: MinAbsLevel 10 keeps the page blocked until the highest progress reaches
            // absolute index 9.
            if (GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max) < MinAbsLevel-1)
            {
                // The subscription is made only in the blocked case, and OnProgressChanged removes
                // it on unlock.
                UserData.ProgressChanged += OnProgressChanged;
                blockObject.SetActive(true);
                // The blocked branch needs scrollContent and blockText assigned; the unblocked
                // branch only needs blockObject.
                scrollContent.gameObject.SetActive(false);
                // BlockText is read once here and is not refreshed while the page stays blocked.
                blockText.text = this.BlockText;
            }
            else
            {
                blockObject.SetActive(false);
            }
        }


        // we use the difference between the device resolution and our reference resolution to set the scroll view settings
        // each device ratio has its own scroll view setting

        protected virtual void Start()
        {
            // Example: ScaleFactor 0.8 gives diff 0.2, so the height becomes height *
            // (MagicHeightFactor + 0.2) - 22; at 1 or above, nothing changes.
            float diff = 1f - CanvasScalerInitializer.ScaleFactor;
            if (diff > 0 && scrollView != null)
            {
                // we add a margin of 22 each device
                scrollView.sizeDelta = new Vector2(scrollView.sizeDelta.x, (scrollView.sizeDelta.y) * (CanvasScalerInitializer.MagicHeightFactor + diff) - 22);
            }
        }

        void OnProgressChanged(System.Collections.Generic.Dictionary<string, string> dict)
        {
            // The dictionary argument is ignored; the same threshold as in Awake is checked again.
            if (GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max) >= MinAbsLevel-1)
            {
                // Unsubscribing here means the page unblocks once and stops listening.
                UserData.ProgressChanged -= OnProgressChanged;
                blockObject.SetActive(false);
                scrollContent.gameObject.SetActive(true);
            }
        }

        protected virtual void OnDestroy()
        {
            // Skipped when DataFramework is gone, for example during teardown, so UserData is not
            // touched then; removing a handler that was never added is a no-op for a plain C#
            // event.
            if (!DataFramework.IsNull)
            {
                UserData.ProgressChanged -= OnProgressChanged;
            }
        }

        /// <summary>
        /// Called at the end of every Width assignment; empty by default.
        /// </summary>
        protected virtual void OnWidthChanged()
        {
        }

        public virtual void OnScreenScrolledIn()
        {
        }

        public virtual void OnScreenScrolledOut()
        {
        }

        public void Show()
        {
        }

        public void Hide()
        {
        }
        #endregion
    }
}
