using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Opens, stacks and closes the popups, and plays the screen transitions. Each popup type is
    /// the prefab "Popups/&lt;PopupType&gt;" under Resources, instantiated once on first use.
    /// </summary>
    public class PopupManager : MonoBehaviour, IBackButtonListener
    {
        #region Constants
        private const string PrefabFolder = "Popups/";
        private const int BaseSortingOrder = 100;
        private const int SortingStep = 10;
        private const float TransitionDuration = 0.5f;
        private const string TransitionInTrigger = "TransitionIn";
        private const string TransitionOutTrigger = "TransitionOut";
        #endregion

        #region Serialized Variables
        #pragma warning disable 0649
        [SerializeField]
        private FBFriendsRanking fbFriendsRanking;
        [SerializeField]
        private Canvas backgroundCanvas;
        [SerializeField]
        private Image background;
        [SerializeField]
        private GameObject backgroundRays;
        [SerializeField]
        private PUBackgroundEffect backgroundEffect;
        [SerializeField]
        private GameObject spinner;
        [SerializeField]
        private Canvas transitionCanvas;
        [SerializeField]
        private Animator planeTransition;
        [SerializeField]
        private Animator bushesTransition;
        #pragma warning restore 0649
        #endregion

        #region Private Variables
        private static PopupManager instance;

        private readonly Dictionary<PopupType, PopupBase> popups = new Dictionary<PopupType, PopupBase>();
        private readonly List<PopupBase> stack = new List<PopupBase>();
        private readonly Dictionary<PopupBase, OpenFlags> openFlags = new Dictionary<PopupBase, OpenFlags>();
        private readonly HashSet<UiBlocker> blockers = new HashSet<UiBlocker>();
        private readonly Queue<IEnumerator<CommandDelegate>> uiBlockingCommands = new Queue<IEnumerator<CommandDelegate>>();
        private readonly CommandQueue uiBlockingQueue = new CommandQueue();

        private Animator currentTransition;
        private int transitionSortingOrder;
        private bool backgroundEffectShown;
        private AutoPopupManager autoPopupManager;
        #endregion

        #region Properties
        /// <summary>
        /// Lazily creates the manager from the "PopupManager" resource prefab on first use and keeps
        /// it across scene loads.
        /// </summary>
        public static PopupManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var prefab = Resources.Load("PopupManager") as GameObject;
                    instance = Instantiate(prefab).GetComponent<PopupManager>();
                    DontDestroyOnLoad(instance);
                    instance.gameObject.name = "PopupManager";
                }
                return instance;
            }
        }

        /// <summary>
        /// True while a screen transition moves in or out; the back button waits for it.
        /// </summary>
        public static bool IsAnimating { get; private set; }

        public FBFriendsRanking FBFriendsRanking
        {
            get { return fbFriendsRanking; }
        }

        public AutoPopupManager AutoPopupManager
        {
            get { return autoPopupManager; }
        }

        /// <summary>
        /// The spinner holds back the UI-blocking commands while it shows.
        /// </summary>
        public bool ShowSpinner
        {
            set
            {
                spinner.SetActive(value);
                AddCommandBlocker(value, UiBlocker.Spinner);
            }
        }

        private static ScreenObserver ScreenObserver
        {
            get { return DataFramework.Instance.ScreenObserver; }
        }

        private PopupBase Top
        {
            get { return stack.Count > 0 ? stack[stack.Count - 1] : null; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Touching Instance creates the manager; nothing else is needed.
        /// </summary>
        public void Spawn()
        {
        }

        /// <summary>
        /// Shows the popup of the given type on top of the stack. Returns null when the popup's open
        /// conditions refuse it (an error popup is shown instead, unless the error is silent).
        /// </summary>
        public PopupBase ShowPU(PopupType type, OpenFlags flags = OpenFlags.None, PopupBase.PopupDataBase data = null)
        {
            var popup = GetPopup(type);

            var error = popup.CheckOpenConditions(data);
            if (error != ErrorType.None)
            {
                if (error != ErrorType.Silent && error != ErrorType.NoShow)
                {
                    ShowErrorPU(error);
                }
                return null;
            }

            if (flags.HasFlag(OpenFlags.ClearStack))
            {
                ClearStack();
            }

            if (flags.HasFlag(OpenFlags.HideSpinner))
            {
                ShowSpinner = false;
            }

            // A popup that is already open is closed first and opened again on top.
            if (stack.Contains(popup))
            {
                RemoveFromStack(popup);
            }
            else if (popup.gameObject.activeSelf)
            {
                // Closed this frame: its close ends before it opens again.
                popup.Hide();
            }

            var previous = Top;
            if (previous != null)
            {
                previous.SetButtonsInteractable(false);
            }

            popup.PreparePopup(type, data, flags);
            stack.Add(popup);
            openFlags[popup] = flags;

            UpdateLayers();
            // Interactable before Show, so what the popup sets up when enabled wins.
            popup.SetButtonsInteractable(true);
            popup.Show(ScreenObserver.Current);
            UpdateBackground();

            return popup;
        }

        /// <summary>
        /// Shows the message popup for the error; a silent error shows nothing.
        /// </summary>
        public void ShowErrorPU(ErrorType errorType = ErrorType.Unknown)
        {
            if (errorType == ErrorType.Silent)
            {
                return;
            }

            ShowPU(PopupType.Message, OpenFlags.None, new MessageData
            {
                messageType = PopupMessageType.Error,
                errorType = errorType
            });
        }

        public void ClosePU(bool playSound = true)
        {
            ClosePU(playSound, null);
        }

        public void ClosePU(Action after)
        {
            ClosePU(true, after);
        }

        /// <summary>
        /// Closes the top popup; it is hidden at the frame's end (its close animation), so the caller's
        /// lines after ClosePU still see it open. Its OnClose runs as it is hidden, then the after action.
        /// </summary>
        public void ClosePU(bool playSound, Action after)
        {
            var popup = Top;
            if (popup != null)
            {
                if (playSound)
                {
                    AudioController.Instance.PlayAudio(SoundEffectType.UIButton);
                }

                RemoveFromStack(popup, false);

                var top = Top;
                if (top != null)
                {
                    top.SetButtonsInteractable(true);
                }
                UpdateLayers();
                UpdateBackground();
                StartCoroutine(HideAtFrameEnd(popup, after));
                return;
            }

            if (after != null)
            {
                after();
            }
        }

        /// <summary>
        /// The stacked popup types from bottom to top, e.g. "Play,Shop".
        /// </summary>
        public string GetStackedPopupNames()
        {
            return string.Join(",", stack.Select(p => p.GetType().Name).ToArray());
        }

        /// <summary>
        /// Gives every stacked popup its sorting order again, each above the one below it; a popup
        /// that hides the previous ones leaves only itself and the ones above it visible.
        /// </summary>
        public void UpdateLayers()
        {
            int firstVisible = 0;
            for (int i = 0; i < stack.Count; i++)
            {
                stack[i].SetSorting(BaseSortingOrder + i * SortingStep);
                if (stack[i].HidesPreviousPus)
                {
                    firstVisible = i;
                }
            }

            for (int i = 0; i < stack.Count; i++)
            {
                SetVisible(stack[i], i >= firstVisible);
            }

            if (stack.Count > 0)
            {
                backgroundCanvas.sortingOrder = BaseSortingOrder + (stack.Count - 1) * SortingStep - 2;
            }
        }

        /// <summary>
        /// Puts the transition canvas above the top popup, or back to its own order.
        /// </summary>
        public void SetPlaneLayerToPu(bool onTop)
        {
            transitionCanvas.sortingOrder = onTop ? BaseSortingOrder + stack.Count * SortingStep : transitionSortingOrder;
        }

        /// <summary>
        /// Covers the screen with the transition of the given type.
        /// </summary>
        public IEnumerator<CommandDelegate> WaitForTransitionIn(TransitionType type)
        {
            IsAnimating = true;
            currentTransition = type == TransitionType.Plane ? planeTransition : bushesTransition;
            currentTransition.gameObject.SetActive(true);
            currentTransition.SetTrigger(TransitionInTrigger);

            yield return Commands.WaitForSeconds(TransitionDuration);

            IsAnimating = false;
        }

        /// <summary>
        /// Uncovers the screen; does nothing when no transition covers it.
        /// </summary>
        public IEnumerator<CommandDelegate> WaitForTransitionOut()
        {
            if (currentTransition == null)
            {
                yield break;
            }

            IsAnimating = true;
            currentTransition.SetTrigger(TransitionOutTrigger);

            yield return Commands.WaitForSeconds(TransitionDuration);

            currentTransition.gameObject.SetActive(false);
            currentTransition = null;
            IsAnimating = false;
        }

        public void TransitionOut(Action onFinished = null)
        {
            var queue = new CommandQueue();
            queue.Enqueue(Commands.Coroutine(WaitForTransitionOut));
            if (onFinished != null)
            {
                queue.Enqueue(Commands.Do(() => onFinished()));
            }
            StartCoroutine(queue.WaitTillFinished());
        }

        /// <summary>
        /// Runs the commands once no blocker is set (no popup, tutorial, game screen, ...). Queued
        /// commands run one after another.
        /// </summary>
        public void EnqueueUiBlockingCommands(IEnumerator<CommandDelegate> commands)
        {
            uiBlockingCommands.Enqueue(commands);
        }

        public void AddCommandBlocker(bool block, UiBlocker blocker)
        {
            if (block)
            {
                blockers.Add(blocker);
            }
            else
            {
                blockers.Remove(blocker);
            }
        }

        /// <summary>
        /// The back button presses the top popup's close button.
        /// </summary>
        public GoogleBackButtonState OnGoogleBackButtonPressed()
        {
            var top = Top;
            if (top == null)
            {
                return GoogleBackButtonState.Dismissed;
            }

            top.TryBackButtonTrigger();
            return GoogleBackButtonState.Claimed;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The popup of the type, instantiated inactive on first use.
        /// </summary>
        public PopupBase GetPopup(PopupType type)
        {
            PopupBase popup;
            if (!popups.TryGetValue(type, out popup) || popup == null)
            {
                var prefab = Resources.Load<GameObject>(PrefabFolder + type);
                Assert.IsTrue(prefab != null, "prefab " + PrefabFolder + type + " != null");

                // Instantiated inactive, so Awake and OnEnable run on Show, after PreparePopup has
                // handed the popup its data.
                prefab.SetActive(false);
                popup = Instantiate(prefab, transform, false).GetComponent<PopupBase>();
                Assert.IsTrue(popup != null, "popup != null");
                popup.name = type.ToString();
                popups[type] = popup;
            }
            return popup;
        }

        /// <summary>
        /// Closes every popup that was not opened as unclearable, top first.
        /// </summary>
        private void ClearStack()
        {
            for (int i = stack.Count - 1; i >= 0; i--)
            {
                if (i < stack.Count && !stack[i].IsUnclearable)
                {
                    RemoveFromStack(stack[i]);
                }
            }
        }

        private void RemoveFromStack(PopupBase popup, bool hide = true)
        {
            stack.Remove(popup);
            openFlags.Remove(popup);
            SetVisible(popup, true);
            popup.OnCloseAnimationStarted();
            if (hide)
            {
                popup.Hide();
            }
            AddCommandBlocker(stack.Count > 0, UiBlocker.Popup);
        }

        private IEnumerator HideAtFrameEnd(PopupBase popup, Action after)
        {
            yield return new WaitForEndOfFrame();
            if (!stack.Contains(popup))
            {
                popup.Hide();
            }
            if (after != null)
            {
                after();
            }
        }

        /// <summary>
        /// Hides a popup by its canvases; the popup stays active, so its OnDisable (and OnClose) waits
        /// for its own close.
        /// </summary>
        private static void SetVisible(PopupBase popup, bool visible)
        {
            foreach (var popupCanvas in popup.GetComponentsInChildren<Canvas>(true))
            {
                popupCanvas.enabled = visible;
            }
        }

        /// <summary>
        /// The dimmed background, the blur and the rays follow the top popup.
        /// </summary>
        private void UpdateBackground()
        {
            var top = Top;
            AddCommandBlocker(top != null, UiBlocker.Popup);

            background.gameObject.SetActive(top != null);
            backgroundRays.SetActive(top != null && openFlags[top].HasFlag(OpenFlags.ShowBGRays));
            if (top != null)
            {
                var color = background.color;
                color.a = top.BgAlpha;
                background.color = color;
            }

            bool showEffect = top != null && top.HasBGEffect;
            if (showEffect != backgroundEffectShown)
            {
                backgroundEffectShown = showEffect;
                if (showEffect)
                {
                    backgroundEffect.Show();
                }
                else
                {
                    backgroundEffect.Hide();
                }
            }
        }

        /// <summary>
        /// Starts the next queued UI-blocking commands once nothing blocks them; the UiBlockingCommands
        /// blocker holds the others back until they finish.
        /// </summary>
        private void StartUiBlockingCommands()
        {
            if (blockers.Count > 0 || uiBlockingCommands.Count == 0)
            {
                return;
            }

            var commands = uiBlockingCommands.Dequeue();
            AddCommandBlocker(true, UiBlocker.UiBlockingCommands);
            uiBlockingQueue.Enqueue(
                Commands.Coroutine(() => commands),
                Commands.Do(() => AddCommandBlocker(false, UiBlocker.UiBlockingCommands)));
        }
        #endregion

        #region MonoBehaviour Methods
        private void Awake()
        {
            Assert.IsTrue(fbFriendsRanking != null, "fbFriendsRanking != null");
            Assert.IsTrue(backgroundCanvas != null, "backgroundCanvas != null");
            Assert.IsTrue(background != null, "background != null");
            Assert.IsTrue(backgroundRays != null, "backgroundRays != null");
            Assert.IsTrue(backgroundEffect != null, "backgroundEffect != null");
            Assert.IsTrue(spinner != null, "spinner != null");
            Assert.IsTrue(transitionCanvas != null, "transitionCanvas != null");
            Assert.IsTrue(planeTransition != null, "planeTransition != null");
            Assert.IsTrue(bushesTransition != null, "bushesTransition != null");

            autoPopupManager = new AutoPopupManager(this);
            transitionSortingOrder = transitionCanvas.sortingOrder;

            background.gameObject.SetActive(false);
            backgroundRays.SetActive(false);
            spinner.SetActive(false);
            planeTransition.gameObject.SetActive(false);
            bushesTransition.gameObject.SetActive(false);
            fbFriendsRanking.gameObject.SetActive(false);
        }

        private void Start()
        {
            DataFramework.Instance.GoogleBackButtonManager.RegisterListener(this, BackButtonListener.Popupmanager);
        }

        private void Update()
        {
            StartUiBlockingCommands();
            uiBlockingQueue.Update(Time.deltaTime);
        }

        private void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                DataFramework.Instance.GoogleBackButtonManager.RemoveListener(BackButtonListener.Popupmanager);
            }
        }
        #endregion
    }
}
