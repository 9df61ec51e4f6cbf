using System;
using System.Collections;
using System.Collections.Generic;
using Belrino.Mahjong.AnalyticsDataDispatching;
using CommandLibrary;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Base of every tutorial. FTUEManager adds the component and calls Init; the tutorial then
    /// moves through its steps, by its own click areas and bubbles or by the manager stepping it
    /// from the game's events.
    /// </summary>
    public abstract class FTUEBase : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// The step the tutorial is at; Step raises it after the subclass has handled it.
        /// </summary>
        protected int step;

        protected FTUEBaseData currentData;

        protected FTUEPU currentPu;

        protected FTUEArrow currentArrow;

        GameObject clickArea;

        readonly Dictionary<GameObject, Coroutine> pulses = new Dictionary<GameObject, Coroutine>();

        readonly Dictionary<GameObject, Vector3> pulseScales = new Dictionary<GameObject, Vector3>();

        protected static FTUEManager Manager
        {
            get { return FTUEManager.Instance; }
        }

        /// <summary>
        /// How taps outside the click area step the tutorial.
        /// </summary>
        public FTUEClickStepMode ClickMode { get; set; }

        /// <summary>
        /// The only tile that may be clicked while set.
        /// </summary>
        public TilePosition? CurrentPos { get; protected set; }

        /// <summary>
        /// Whether the power-up bar is blocked while the tutorial runs.
        /// </summary>
        public bool BlocksPowerUps { get; protected set; }

        #region Flow

        public void Init(FTUEBaseData data)
        {
            currentData = data;
            gameObject.name = GetType().Name;
            StartFTUE();
        }

        public virtual void StartFTUE()
        {
        }

        /// <summary>
        /// Reports the step reached and moves on to the next one.
        /// </summary>
        public virtual void Step(FTUEBaseData data = null)
        {
            DataFramework.Instance.AnalyticsDataDispatcher.FireFTUEStep(new AnalyticsFTUEStepData
            {
                FtueName = GetType().Name,
                Step = (uint)step
            });
            step++;
        }

        /// <summary>
        /// By default a tutorial takes its screens' own data; an interaction or the entering of the level (the time
        /// tutorial's play button) steps it only while no click area of its own waits for the tap.
        /// </summary>
        public virtual bool CheckStepData(FTUEBaseData data)
        {
            return data == null || data.gameState == FTUEGameState.None
                || clickArea == null && (data.gameState == FTUEGameState.Interaction || data.gameState == FTUEGameState.EnterLevel);
        }

        /// <summary>
        /// Records the tutorial as played under its class name and uploads it.
        /// </summary>
        protected virtual void SaveAsPlayed()
        {
            var userData = DataFramework.Instance.UserData;
            var played = userData.Progress.PlayedFTUEs;
            if (!played.Contains(GetType().Name))
            {
                played.Add(GetType().Name);
            }
            // The list is parsed anew on every read, so it is stored by assigning it back.
            userData.Progress.PlayedFTUEs = played;
            userData.UploadFTUESpecific();
        }

        protected void EndFTUE()
        {
            Manager.EndFTUE();
        }

        /// <summary>
        /// Removes the tutorial and whatever it still shows.
        /// </summary>
        public void DestroyFTUE()
        {
            RemoveClickArea();
            foreach (var target in new List<GameObject>(pulses.Keys))
            {
                EndPulsing(target);
            }
            if (currentPu != null)
            {
                Destroy(currentPu.gameObject);
            }
            if (currentArrow != null)
            {
                Destroy(currentArrow.gameObject);
            }
            Destroy(gameObject);
        }

        #endregion

        #region Elements

        /// <summary>
        /// Shows a speech bubble; its ok and yes buttons step the tutorial, its no button ends it.
        /// </summary>
        protected void CreatePU(FTUEPUData data, Action onShown = null)
        {
            currentPu = (FTUEPU)Manager.PuPrefab.Create(data, transform);
            currentPu.Button.onClick.AddListener(() => Step());
            currentPu.YayButton.onClick.AddListener(() => Step());
            currentPu.NayButton.onClick.AddListener(() =>
            {
                SaveAsPlayed();
                currentPu.AnimateOut(EndFTUE);
            });
            currentPu.AnimateIn(onShown);
        }

        protected void CreateArrow(BaseFTUEElementData data, Action onShown = null)
        {
            currentArrow = (FTUEArrow)Manager.ArrowPrefab.Create(data, transform);
            currentArrow.AnimateIn(onShown);
        }

        /// <summary>
        /// Puts a clickable area over the target button: a click steps the tutorial, then presses
        /// the button.
        /// </summary>
        protected void CreateClickArea(Button target, Vector2 offset = default(Vector2), Vector2 size = default(Vector2), Vector2? scale = null)
        {
            RemoveClickArea();
            ClickMode = FTUEClickStepMode.Target;
            clickArea = new GameObject("FTUEClickArea", typeof(RectTransform));
            var rectTransform = (RectTransform)clickArea.transform;
            rectTransform.SetParent(target.transform, false);
            rectTransform.localPosition = offset;
            rectTransform.sizeDelta = size;
            rectTransform.localScale = scale.HasValue ? (Vector3)scale.Value : Vector3.one;
            clickArea.AddComponent<Button>().onClick.AddListener(() =>
            {
                Step();
                target.onClick.Invoke();
            });
        }

        protected void RemoveClickArea()
        {
            if (clickArea != null)
            {
                Destroy(clickArea);
                clickArea = null;
            }
        }

        protected void StartPulsing(GameObject target)
        {
            EndPulsing(target);
            var baseScale = target.transform.localScale;
            var queue = new CommandQueue();
            queue.Enqueue(Commands.RepeatForever(
                Commands.ScaleTo(target.transform, baseScale * 1.1f, 0.4f, Ease.InOutSin()),
                Commands.ScaleTo(target.transform, baseScale, 0.4f, Ease.InOutSin())));
            pulseScales[target] = baseScale;
            pulses[target] = StartCoroutine(queue.WaitTillFinished());
        }

        protected void EndPulsing(GameObject target)
        {
            Coroutine pulse;
            if (target != null && pulses.TryGetValue(target, out pulse))
            {
                StopCoroutine(pulse);
                target.transform.localScale = pulseScales[target];
                pulses.Remove(target);
                pulseScales.Remove(target);
            }
        }

        protected void DoAfterSeconds(float seconds, Action action)
        {
            StartCoroutine(After(seconds, action));
        }

        IEnumerator After(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        #endregion

        #region IPointerClickHandler

        /// <summary>
        /// A tap on the tutorial's own bubbles steps it when it waits for a tap anywhere.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (ClickMode == FTUEClickStepMode.Anywhere)
            {
                Step();
            }
        }

        #endregion
    }
}
