/*
 * Finds the child objects Stage1, Stage2 and so on, each with an active child, and lights the
 * indicator of the current stage. Stages are counted from the end of the list, so stage 0 uses the
 * last shown stage's indicator. SetStageCount must run before SetCurrentStage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Belrino.Extension;

namespace Belrino.Mahjong
{
    public class UIStageIndicator : MonoBehaviour
    {
        private static string stageName = "Stage";

        private static string activeName = "active";

        [SerializeField]
        private Animator indicatorAnimator;

        private int currentStage;

        private int stageCount;

        private List<GameObject> stages = new List<GameObject>();

        private List<GameObject> indicators = new List<GameObject>();

        public void SetStageCount(int stageCount)
        {
            Assert.IsTrue(stageCount > 0 && stageCount <= stages.Count, "stageCount > 0 && stageCount <= stages.Count");
            this.stageCount = stageCount;

            for (int n = 0; n < stages.Count; ++n)
            {
                // A single stage hides every stage object; otherwise the first stageCount stages
                // are shown with their indicators off.
                if (n < stageCount && stageCount > 1)
                {
                    stages[n].SetActive(true);
                    indicators[n].SetActive(false);
                    continue;
                }
                stages[n].SetActive(false);
            }

            currentStage = 0;
            int index = GetIndex(currentStage);
            indicators[index].SetActive(true);
        }

        public void SetCurrentStage(int newStage)
        {
            // Turns off the previous indicator before lighting the new one, so only one stays
            // active.
            if (currentStage >= 0)
            {
                indicators[GetIndex(currentStage)].SetActive(false);
            }

            Assert.IsTrue(newStage >= 0 && newStage < stageCount, "newStage >= 0 && newStage < stageCount");
            indicators[GetIndex(newStage)].SetActive(true);

            currentStage = newStage;
        }

        public void Bump()
        {
            indicatorAnimator.SetTrigger("Bump");
        }

        /// <summary>
        /// Reverses the order: with stageCount 3, stage 0 maps to index 2 and stage 2 maps to index
        /// 0.
        /// </summary>
        private int GetIndex(int stageNumber)
        {
            return stageCount - stageNumber - 1;
        }

        private void Awake()
        {
            int n = 1;
            // Numbering starts at 1 and stops at the first missing name, so a gap ends the search.
            GameObject stageGO = gameObject.GetChild(stageName + n);
            while (stageGO != null)
            {
                stages.Add(stageGO);
                GameObject indicatorGO = stageGO.GetChild(activeName);
                Assert.IsTrue(indicatorGO != null, "indicatorGO != null");
                indicators.Add(indicatorGO);
                n++;
                stageGO = gameObject.GetChild(stageName + n);
            }

            Assert.IsTrue(stages.Count > 0, "stages.Count > 0");
            Assert.IsTrue(indicatorAnimator != null, "indicatorAnimator != null");
        }

    }
}
