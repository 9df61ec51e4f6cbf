/*
 * Shows souvenir progress toward the next unclaimed gate ticket of the current world and lets the
 * player claim it. OnProcessChanged finds the first of three gates not yet claimed and picks its
 * ticket sprite. It decides whether that gate is claimable and sums the required and held
 * collectable counts into the bar. It runs on progress changes, when the level map becomes ready,
 * on enable and when transition mode is switched off; while in transition it does nothing.
 * Animator events call IncreaseSouvenirCount to count souvenirs up one at a time. Pressing the
 * button either claims the gate or opens the collection.
 */
using System;
using CommandLibrary;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class InterfaceTicketUi : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private Image processBar;
        [SerializeField] private TMP_Text processText;
        [SerializeField] private LevelMapBehaviour levelMap;
        [SerializeField] private Image ticket;
        [SerializeField] private Sprite[] ticketSprites;
        [SerializeField] private Transform background;
        [SerializeField] private Transform openButton;
        [SerializeField] private ButtonScaleEffect buttonScaler;
        [SerializeField] private Image ticketShadow;
        [SerializeField] private Text clickTarget;

        private int amount;
        private int goal;
        /// <summary>
        /// Set by SetActiveTicketAnimationMode; while true, OnProcessChanged returns at once.
        /// </summary>
        private bool inTransition;

        /// <summary>
        /// Animator integer that holds how many souvenirs are still to be counted up.
        /// </summary>
        private const string AnimationSouvenirCount = "SouvenirCount";

        protected static GameConfigBehaviour GameConfig   { get { return DataFramework.Instance.GameConfig; } }
        protected static UserDataBehaviour UserData       { get { return DataFramework.Instance.UserData; } }
        protected static WorldData CurrentWorld           { get { return DataFramework.Instance.AssetBundleManager.CurrentWorldData; } }
        protected static CollectionSetting CurrentCollectionSetting { get { return UserData.Progress.CurrentWorld.Collection; } }
        private static UIContextManager UIContext { get { return DataFramework.Instance.UiContextManager; } }
        private static WorldSetting CurrentWorldProgress { get { return UserData.Progress.Worlds[UIContext.CurrentWorldIndex]; } }
        /// <summary>
        /// Returns the UI context manager, whose CurrentWorldData feeds the gate claim checks.
        /// </summary>
        private static UIContextManager AssetBundleManager{ get { return DataFramework.Instance.UiContextManager; } }

        /// <summary>
        /// -1 when all three gates are claimed, otherwise the first unclaimed gate from 0 to 2.
        /// </summary>
        public int CurrentTicketIndex { get; private set; }

        public bool TicketOpenable { get; private set; }

        public void HideShadow()
        {
            ticketShadow.enabled = false;
        }

        private int Amount
        {
            get
            {
                return amount;
            }

            set
            {
                // Clamps to goal, so with a goal of 8, setting 10 shows "8/8" and a full bar.
                amount = Math.Min(value, goal);
                processText.text = amount + "/" + goal;
                processBar.fillAmount = (float)amount / goal;
            }
        }

        public Image Ticket { get { return ticket; } }

        /// <summary>
        /// Turning the mode off refreshes at once from the current progress.
        /// </summary>
        public void SetActiveTicketAnimationMode(bool active)
        {
            inTransition = active;
            if (!active)
                OnProcessChanged(null);
        }

        private void Awake()
        {
            Assert.IsTrue(processBar != null);
            Assert.IsTrue(processText != null);

            // Without a level map, the first subscription and refresh happen right away in Awake.
            if (levelMap != null)
                levelMap.LevelMapReady += OnLevelMapLoaded;
            else
                OnLevelMapLoaded(null, null);
        }

        private void OnEnable()
        {
            if ((levelMap == null) || levelMap.IsLevelMapReady)
            {
                // Removing before adding keeps a single subscription when OnEnable and
                // OnLevelMapLoaded both run.
                UserData.Progress.Changed -= OnProcessChanged;
                UserData.Progress.Changed += OnProcessChanged;
                OnProcessChanged(null);
            }
        }

        private void OnDisable()
        {
            if (!DataFramework.IsNull)
                UserData.Progress.Changed -= OnProcessChanged;
        }

        private void OnLevelMapLoaded(object sender, EventArgs e)
        {
            UserData.Progress.Changed -= OnProcessChanged;
            UserData.Progress.Changed += OnProcessChanged;
            OnProcessChanged(null);
        }

        /// <summary>
        /// Remove the given count of souvenirs from the current count of progress.
        /// </summary>
        public void SetReducedSouvenireAmount(int countToReduce)
        {
            animator.SetBool("TicketOpenable", false);
            // Goes through the Amount setter, so the text and the bar follow the new value.
            Amount -= countToReduce;
        }

        /// <summary>
        /// Starts the animation that adds the given count of souvenirs to the progress.
        /// </summary>
        public void AddSouvenire(int souvenirsToAdd)
        {
            // Stores how many to count, then fires the trigger; each IncreaseSouvenirCount call
            // counts one down.
            animator.SetInteger(AnimationSouvenirCount, souvenirsToAdd);
            animator.SetTrigger("NewSouvenire");
        }

        /// <summary>
        /// After AddSouvenire(3) the first call here adds one and lowers the counter to 2 and
        /// re-fires the trigger, and the third call reaches 0 and stops.
        /// </summary>
        public void IncreaseSouvenirCount()
        {
            Amount++;

            var animationSouvenirCount = animator.GetInteger(AnimationSouvenirCount) - 1;

            animator.SetInteger(AnimationSouvenirCount, animationSouvenirCount);
            if (animationSouvenirCount > 0)
                animator.SetTrigger("NewSouvenire");

            // Once the goal is reached and an open button exists, a full refresh updates the
            // openable state.
            if ((openButton != null) && (amount >= goal)) // Move the ticket
                OnProcessChanged(null);
        }

        public void OnProcessChanged(Setting setting)
        {
            if (!gameObject.activeInHierarchy)
                return;

            if (inTransition)
                return;

            if (background != null)
            {
                // The background shows only when the UI's world is the player's current progress
                // world; otherwise the rest of the refresh is skipped.
                var isCurrentBackground = UserData.Progress.CurrentWorld.Index == GameConfig.Worlds.GetWorldIndex(UIContext.CurrentWorldData);
                background.gameObject.SetActive(isCurrentBackground);
                if (!background.gameObject.activeSelf)
                    return;
            }

            if (ticketShadow != null)
                ticketShadow.enabled = true;

            CurrentTicketIndex = -1;

            // Takes the first of gates 0, 1 and 2 that is not yet claimed.
            for (uint i = 0; i < 3; ++i)
            {
                if (!CurrentCollectionSetting.GateIndexClaimed(i))
                {
                    CurrentTicketIndex = (int)i;
                    break;
                }
            }

            if (CurrentTicketIndex == -1)
            {
                if (animator != null)
                    animator.SetBool("ShowButton", false);
                if (clickTarget != null)
                    clickTarget.raycastTarget = false;
            }
            else
            {
                if (clickTarget != null)
                    clickTarget.raycastTarget = true;
                if (ticket != null)
                {
                    ticket.sprite = ticketSprites[CurrentTicketIndex];
                    ticket.transform.localScale = Vector3.one;
                    ticket.rectTransform.anchoredPosition = Vector2.one * -1f;
                }

                // Decides the openable animation state and which transform the button scale effect
                // targets.
                TicketOpenable = CurrentCollectionSetting.GateClaimable(AssetBundleManager.CurrentWorldData, (uint)CurrentTicketIndex);

                if (animator != null)
                {
                    animator.SetBool("ShowButton", true);
                    animator.SetBool("TicketOpenable", TicketOpenable);
                    openButton.transform.localScale = Vector3.one;
                }

                if (buttonScaler != null)
                    buttonScaler.OverrideTarget = (TicketOpenable && !inTransition) ? openButton : background;


                // calculate amount
                goal = 0;
                int has = 0;
                // Goal sums the required counts over this gate's collectables and has sums the
                // held amounts, so needs of 3 and 5 with 2 and 5 held give "7/8".
                BarrierCollection barrierCollection = CurrentWorld.BarrierCollections[CurrentTicketIndex];
                for (int i = 0; i < barrierCollection.collectibleCount; i++)
                {
                    goal += barrierCollection.collectables[i].count;
                    has  += CurrentCollectionSetting.Collectables[barrierCollection.collectables[i].index].Amount;
                }
                Amount = has;
            }
        }

        public void ShowOpenAnimation()
        {
            animator.SetTrigger("TicketOpen");
        }

        /// <summary>
        /// Points the scale effect back at the background and shrinks the open button to zero over
        /// 0.35 seconds.
        /// </summary>
        private void RemoveOpenButton()
        {
            buttonScaler.OverrideTarget = background;
            CommandLibrary.CommandQueue commandQueue = new CommandLibrary.CommandQueue();
            commandQueue.Enqueue(CommandLibrary.Commands.ScaleTo(openButton, 0f, 0.35f, CommandLibrary.Ease.OutSin()));
            StartCoroutine(commandQueue.WaitTillFinished());
        }

        public void OnButtonPressed()
        {
            Assert.IsTrue(CurrentTicketIndex >= 0);
            // Rechecks claimability at press time instead of reading TicketOpenable.
            if (CurrentCollectionSetting.GateClaimable(AssetBundleManager.CurrentWorldData, (uint)CurrentTicketIndex))
            {
                // Read before the claim and used for the collectables upload afterwards.
                var worldIndex = UserData.Progress.MaxWorld;
                var souvenirIndex = CurrentTicketIndex;

                // Transition mode comes first, so any progress change raised by the claim is
                // ignored until the mode is switched off.
                SetActiveTicketAnimationMode(true);
                UserProgress.ProgressStruct progress = CurrentCollectionSetting.ClaimGateIndex((uint)souvenirIndex);
                RemoveOpenButton();
                levelMap.ApplyProgress(progress, LeaveLevelType.None);

                UserData.UploadCollectablesSpecific(worldIndex);
            }
            else
            {
                // Not claimable yet, so the collection view is opened instead.
                levelMap.ShowCollection();
            }
        }
    }
}
