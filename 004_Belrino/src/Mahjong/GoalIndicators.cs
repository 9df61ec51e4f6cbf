/*
 * Lays out the level's goal indicators in one horizontal row. UpdateGoals reads the goal
 * definition and activates each of the five indicators whose target is positive. It writes all
 * five texts and spaces the active indicators 145 units apart in a fixed order. It then shifts the
 * container so the row is centred, and returns how many indicators are shown.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class GoalIndicators : MonoBehaviour
    {
        private const float DistanceBetweenItems = 145f;
        
        [SerializeField]
        private RectTransform rectTransform;

        [SerializeField]
        private RectTransform normalTilesGoal = null;
        [SerializeField]
        private TMP_Text normalTilesGoalText = null;

        [SerializeField]
        private RectTransform goldenTilesGoal = null;
        [SerializeField]
        private TMP_Text goldenTilesGoalText = null;

        [SerializeField]
        private RectTransform teddyTilesGoal = null;
        [SerializeField]
        private TMP_Text teddyTilesGoalText = null;

        [SerializeField]
        private RectTransform timedGoal = null;
        [SerializeField]
        private TMP_Text timedGoalText = null;
        
        [SerializeField]
        private RectTransform trunkGoal = null;
        [SerializeField]
        private TMP_Text trunkGoalText = null;

        public int UpdateGoals(LevelData level)
        {
            var goalDef = level.GoalDefinition;
            var hasGold = goalDef.GoldenTilesToClear > 0;
            var hasTeddy = goalDef.TeddyTilesToClear > 0;
            var hasTimed = goalDef.TimedSecondsToClear > 0;
            var hasTrunk = goalDef.TrunksToPack > 0;

            // The face-tile goal is hidden whenever a golden, teddy or trunk goal exists. A timed
            // goal does not hide it.
            var hasFaceTile = goalDef.FaceTilesToClear > 0 && !(hasGold || hasTeddy || hasTrunk);

            normalTilesGoal.gameObject.SetActive(hasFaceTile);
            goldenTilesGoal.gameObject.SetActive(hasGold);
            teddyTilesGoal.gameObject.SetActive(hasTeddy);
            timedGoal.gameObject.SetActive(hasTimed);
            trunkGoal.gameObject.SetActive(hasTrunk);

            // Seconds times 1e7 gives 100-nanosecond ticks. For example, 90 seconds becomes
            // 900,000,000 ticks and displays "01:30". Minutes excludes whole hours, so 3725
            // seconds shows "02:05".
            var duration = new TimeSpan((long)(goalDef.TimedSecondsToClear * 1e7f));

            // Texts are written for hidden indicators too, so every label matches the current
            // level.
            normalTilesGoalText.text = string.Format("x{0}", goalDef.FaceTilesToClear);
            goldenTilesGoalText.text = string.Format("x{0}", goalDef.GoldenTilesToClear);
            teddyTilesGoalText.text = string.Format("x{0}", goalDef.TeddyTilesToClear);
            trunkGoalText.text = string.Format("x{0}", goalDef.TrunksToPack);
            timedGoalText.text = string.Format("{0}:{1}", duration.Minutes.ToString("00"), duration.Seconds.ToString("00"));

            // The order of these checks fixes the left-to-right order: face, golden, teddy, timed,
            // trunk.
            var activeGoals = new List<RectTransform>();
            if (hasFaceTile)
            {
                activeGoals.Add(normalTilesGoal);
            }

            if (hasGold)
            {
                activeGoals.Add(goldenTilesGoal);
            }

            if (hasTeddy)
            {
                activeGoals.Add(teddyTilesGoal);
            }

            if (hasTimed)
            {
                activeGoals.Add(timedGoal);
            }

            if (hasTrunk)
            {
                activeGoals.Add(trunkGoal);
            }
            

            for (var i = 0; i < activeGoals.Count; i++)
            {
                // The object initializer leaves y at 0, so all items sit on one line.
                activeGoals[i].anchoredPosition = new Vector2 { x = i * DistanceBetweenItems };
            }

            var pos = rectTransform.anchoredPosition;
            // With three goals the items sit at 0, 145 and 290, and the container moves to -145,
            // which puts the middle item at the original position. With no active goals the result
            // is 72.5.
            pos.x = -DistanceBetweenItems * (activeGoals.Count - 1) / 2f;
            rectTransform.anchoredPosition = pos;

            return activeGoals.Count;
        }


        private void Awake()
        {
            // Every reference is used unconditionally in UpdateGoals, so each must be assigned in
            // the inspector.
            Assert.IsTrue(rectTransform != null, "rectTransform != null");

            Assert.IsTrue(normalTilesGoal != null, "normalTilesGoal != null");
            Assert.IsTrue(normalTilesGoalText != null, "normalTilesGoalText != null");

            Assert.IsTrue(goldenTilesGoal != null, "goldenTilesGoal != null");
            Assert.IsTrue(goldenTilesGoalText != null, "goldenTilesGoalText != null");

            Assert.IsTrue(teddyTilesGoal != null, "teddyTilesGoal != null");
            Assert.IsTrue(teddyTilesGoalText != null, "teddyTilesGoalText != null");

            Assert.IsTrue(timedGoal != null, "timedGoal != null");
            Assert.IsTrue(timedGoalText != null, "timedGoalText != null");

            Assert.IsTrue(trunkGoal != null, "trunkGoal != null");
            Assert.IsTrue(trunkGoalText != null, "trunkGoalText != null");
        }
    }
}
