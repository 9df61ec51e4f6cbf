/*
 * Shows the level's goal icons by cloning a template Goal once per active goal type, laying the
 * clones out centred on zero, and driving the timed goal's text and low-time animation.
 * SetActiveGoal adds or destroys clones and raises a flag that the next Update consumes to
 * reposition them, so layout changes settle one frame later. UpdateGoalValue only reaches goals
 * already present and is ignored for inactive types.
 */
using System;
using System.Collections.Generic;
using TMPro;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// This has to remain a MonoBehaviour because it needs to be able to steal the goalPrefab from ourself, when we instantiate new one
    /// </summary>
    public class GoalUI : MonoBehaviour
    {
        /// <summary>
        /// Holds one clone per goal type. Its count picks the spacing in Update, and its
        /// enumeration order gives the left-to-right placement.
        /// </summary>
        private readonly Dictionary<GoalDefinitions, Goal> goals = new Dictionary<GoalDefinitions, Goal>();

        private bool updateUI;

        /// <summary>
        /// Mirrors the last IsLow value sent, so the animator is only touched when the time crosses
        /// timeLowEffectTrigger.
        /// </summary>
        private bool showsLowEffect = false;

        [SerializeField] private Sprite goldGoalSprite;
        [SerializeField] private Sprite goldOutlineGoalSprite;
        [SerializeField] private Sprite teddyGoalSprite;
        [SerializeField] private Sprite teddyOutlineGoalSprite;
        [SerializeField] private Sprite tilesGoalSprite;
        [SerializeField] private Sprite tilesOutlineGoalSprite;
        [SerializeField] private Sprite timedGoalSprite;
        [SerializeField] private Sprite timedOutlineGoalSprite;
        [SerializeField] private Sprite trunkGoalSprite;
        [SerializeField] private Sprite trunkOutlineGoalSprite;

        /// <summary>
        /// Template cloned for each goal type under its own parent; Awake asserts it is assigned.
        /// </summary>
        [SerializeField] private Goal goalPrefab;

        [SerializeField] private float timeLowEffectTrigger;

        /// <summary>
        /// Spacing for any count other than three, including a lone goal, where it is multiplied by
        /// zero.
        /// </summary>
        [SerializeField] private float distanceBetweenGoals2;
        [SerializeField] private float distanceBetweenGoals3;

        private float lastUpdatedSecs = 0;

        /// <summary>
        /// Both accessors return null while no timed goal is active, so callers must check.
        /// </summary>
        public Transform TimeGoal => goals.ContainsKey(GoalDefinitions.Timed) ? goals[GoalDefinitions.Timed].GoalEffectTarget : null;
        public Animator TimeGoalAnimator => goals.ContainsKey(GoalDefinitions.Timed) ? goals[GoalDefinitions.Timed].GoalAnimator : null;    

        public void ClearAssets()
        {
            // Goals created after this get null sprites; existing clones keep the sprites already
            // assigned to their images.
            goldGoalSprite = goldOutlineGoalSprite = teddyGoalSprite = teddyOutlineGoalSprite = tilesGoalSprite = tilesOutlineGoalSprite = timedGoalSprite = timedOutlineGoalSprite = trunkGoalSprite = trunkOutlineGoalSprite = null;
        }

        void Awake()
        {
            Assert.IsTrue(goalPrefab != null, "goalPrefab != null");
        }

        public void UpdateTime(TimeSpan span)
        {
            // Uses only the minutes and seconds components, zero-padded: 95 seconds gives "01:35",
            // and the hour of a 1:05:07 span is dropped.
            string displayString = string.Format("{0}:{1}", span.Minutes.ToString("00"), span.Seconds.ToString("00"));

            float secs = (float) span.TotalSeconds;

            // The text refreshes only when the time did not rise since the last call. 30 then 29.5
            // updates it, while 30 then 45, or a first call of 45 after the initial 0, only stores
            // the new value.
            if (secs <= lastUpdatedSecs)
            {
                lastUpdatedSecs = secs;
                UpdateGoalValue(GoalDefinitions.Timed, displayString);
            }

            lastUpdatedSecs = secs;

            // The threshold is inclusive: with a trigger of 10, 10.0 seconds turns IsLow on and a
            // later 10.1 turns it off again.
            if (!showsLowEffect && secs <= timeLowEffectTrigger)
            {
                showsLowEffect = true;
                ActivateLowEffect();
            }
            else if (showsLowEffect && secs > timeLowEffectTrigger)
            {
                showsLowEffect = false;
                DeactivateLowEffect();
            }
        }

        private void ActivateLowEffect()
        {
            if(TimeGoalAnimator != null)
                TimeGoalAnimator.SetBool("IsLow", true);
        }

        private void DeactivateLowEffect()
        {
            if(TimeGoalAnimator != null)
                TimeGoalAnimator.SetBool("IsLow", false);
        }

        private void OnEnable()
        {
            if(TimeGoalAnimator != null && TimeGoalAnimator.isInitialized)
                DeactivateLowEffect();
        }

        void Update()
        {
            if (updateUI)
            {
                updateUI = false;

                // With three goals at spacing 100 they span 200, start at -100 and sit at -100, 0
                // and 100; two goals at spacing 120 sit at -60 and 60; a single goal sits at 0.
                float activeGoalsDistance = goals.Count == 3 ? distanceBetweenGoals3 : distanceBetweenGoals2;

                // Total width spanned by the goals, from the first to the last
                float totalSize = activeGoalsDistance * (goals.Count - 1);

                // Find the new middle postion as the goal count changes
                float middlePosition = -(totalSize / 2f);

                int i = 0;

                foreach (var goal in goals.Values)
                {
                    float posx = (activeGoalsDistance * i++);

                    // No extra effect when single goal is active
                    goal.UpdateInnerPosition(goals.Count == 1);
                    // Positions for the relative offset
                    goal.transform.SetLocalX(middlePosition + posx);
                }
            }
        }

        private Sprite GetOutlineImage(GoalDefinitions type)
        {
            switch (type)
            {
                case GoalDefinitions.Gold: return goldOutlineGoalSprite;
                case GoalDefinitions.Teddy: return teddyOutlineGoalSprite;
                case GoalDefinitions.Tiles: return tilesOutlineGoalSprite;
                case GoalDefinitions.Timed: return timedOutlineGoalSprite;
                case GoalDefinitions.Trunk: return trunkOutlineGoalSprite;
                default:
                    // Any type without a sprite pair throws here, so SetActiveGoal fails before
                    // the goal is added.
                    throw new NotImplementedException(type.ToString());
            }
        }

        private Sprite GetImage(GoalDefinitions type)
        {
            switch (type)
            {
                case GoalDefinitions.Gold: return goldGoalSprite;
                case GoalDefinitions.Teddy: return teddyGoalSprite;
                case GoalDefinitions.Tiles: return tilesGoalSprite;
                case GoalDefinitions.Timed: return timedGoalSprite;
                case GoalDefinitions.Trunk: return trunkGoalSprite;
                default:
                    throw new NotImplementedException(type.ToString());
            }
        }

        /// <summary>
        /// String values are for the timed goal only; the int overload asserts the opposite.
        /// </summary>
        public void UpdateGoalValue(GoalDefinitions type, string value)
        {
            Assert.IsTrue(type == GoalDefinitions.Timed, "type == GoalDefinitions.Timed");
            if (goals.ContainsKey(type))
                goals[type].SetGoalValue(value);
        }

        public void UpdateGoalValue(GoalDefinitions type, int value)
        {
            Assert.IsTrue(type != GoalDefinitions.Timed, "type != GoalDefinitions.Timed");
            if (goals.ContainsKey(type))
                goals[type].SetGoalValue(value);
        }

        public void SetActiveGoal(GoalDefinitions type, bool active)
        {
            if (active)
            {
                if (!goals.ContainsKey(type))
                {
                    // Create the new goal from the prefab
                    Goal goal = Instantiate(goalPrefab, goalPrefab.transform.parent);
                    // Only the timed goal animates, which TimeGoalAnimator and the IsLow bool rely
                    // on.
                    goal.GoalAnimator.enabled = type == GoalDefinitions.Timed;

                    goal.GoalOutlineImage.sprite = GetOutlineImage(type);
                    goal.GoalOutlineImage.SetNativeSize();

                    goal.GoalImage.sprite = GetImage(type);
                    goal.gameObject.SetActive(true);

                    // Add goal type
                    goals.Add(type, goal);

                    updateUI = true;
                }
            }
            else if (goals.ContainsKey(type))
            {
                // The dictionary entry is removed at once, while Unity destroys the object at the
                // end of the frame; Update then re-centres the remaining goals.
                Destroy(goals[type].gameObject);
                goals.Remove(type);

                updateUI = true;
            }
        }



    }
}
