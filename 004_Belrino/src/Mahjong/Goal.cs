/*
 * Displays one level goal as an icon with a count or a completed mark. UpdateInnerPosition
 * switches the outline, value area position, scale and text alignment between the serialized
 * single-goal and multiple-goal layouts. The SetGoalValue overloads write the value text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class Goal : MonoBehaviour
    {
        [SerializeField]
        private Vector2 singleGoalOutlineImagePos = Vector2.zero;
        [SerializeField]
        private Vector2 singleGoalTextPos = Vector2.zero;
        [SerializeField]
        private float singleGoalTextScale;

        [SerializeField]
        private Vector2 multipleGoalsOutlineImagePos = Vector2.zero;
        [SerializeField]
        private Vector2 multipleGoalsTextPos = Vector2.zero;
        [SerializeField]
        private float multipleGoalsTextScale;
        
        [SerializeField]
        private Animator goalAnimator = null;

        [SerializeField]
        private Image goalOutlineImage = null;
        [SerializeField]
        private Image goalImage = null;
        [SerializeField]
        private Image goalCompletedImage = null;
        [SerializeField]
        private TMP_Text goalText = null;

        [SerializeField]
        private Transform goalEffectTarget = null;

        [SerializeField]
        private RectTransform goalValueArea = null;
        public Animator GoalAnimator => goalAnimator;
        public Image GoalOutlineImage => goalOutlineImage;
        public Image GoalImage => goalImage;
        public Transform GoalEffectTarget => goalEffectTarget;

        /// <summary>
        /// Only writes the text. It does not touch the visibility of the text or the completed
        /// image.
        /// </summary>
        public void SetGoalValue(string value)
        {
            goalText.text = value;
        }

        /// <summary>
        /// For example, 5 shows "x5". A value of 0 or less hides the text and shows the completed
        /// image, and the text keeps its previous string while hidden.
        /// </summary>
        public void SetGoalValue(int value)
        {
            if (value > 0)
            {
                goalText.text = "x" + value;
            }

            goalCompletedImage.gameObject.SetActive(value <= 0);
            goalText.gameObject.SetActive(value > 0);
        }

        public void UpdateInnerPosition(bool isSingleGoal)
        {
            GoalOutlineImage.rectTransform.anchoredPosition = isSingleGoal ? singleGoalOutlineImagePos : multipleGoalsOutlineImagePos;
            goalValueArea.anchoredPosition = isSingleGoal ? singleGoalTextPos : multipleGoalsTextPos;
            // One scale factor is applied to both axes of the value area.
            goalValueArea.localScale = ((isSingleGoal ? singleGoalTextScale : multipleGoalsTextScale)) * Vector2.one;
            // A single goal has its text left-aligned beside the icon, while multiple goals centre
            // it.
            goalText.alignment = isSingleGoal ? TextAlignmentOptions.MidlineLeft : TextAlignmentOptions.Center;
        }
    }
}
