/*
 * Tracks a level's score and forwards only increases to the ScoreBar and Animator on the same
 * object. Each increase fires the add trigger and advances the bar toward the StarScores
 * thresholds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	[RequireComponent(typeof(ScoreBar))]
	[RequireComponent(typeof(Animator))]
	public class ScoreBehaviour : MonoBehaviour
	{
		#region Private Variables
		ScoreBar progress;
		Animator animator;
		uint score;
		#endregion

		#region Properties
		static AudioController AudioController
		{
			get { return AudioController.Instance; }
		}

		static GameConfigBehaviour GameConfig
		{
			get { return DataFramework.Instance.GameConfig; }
		}

		/// <summary>
		/// Must be set before the score rises, because each increase passes it to AddProgress.
		/// </summary>
		public float[] StarScores { get; set; }
		#endregion

		#region Public Properties
		public uint Score
		{
			get { return score; }
			set
			{
				// Only an increase reaches ScoreAdded, so the uint subtraction cannot wrap. For
				// example, 100 to 150 adds 50, while lowering the score is stored silently.
				if (value > score)
				{
					ScoreAdded(value - score);
				}

				score = value;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Uses the passed thresholds only for positioning. It leaves StarScores and score
		/// unchanged and clears the starred animator flag.
		/// </summary>
		public void ResetStars(float[] starScores)
		{
			progress.AdjustStarPositions(starScores);
			progress.Reset();
			animator.SetBool("starred", false);
		}
		#endregion

		#region Private Methods
		private void ScoreAdded(uint deltaScore)
		{
			animator.SetTrigger("add");
			progress.AddProgress(deltaScore, StarScores);
		}
		#endregion

		#region MonoBehaviour Methods
		private void Awake()
		{
			animator = GetComponent<Animator>();
			progress = GetComponent<ScoreBar>();
		}
		#endregion
	}
}
