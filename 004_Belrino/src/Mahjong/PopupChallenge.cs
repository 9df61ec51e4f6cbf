/*
 * A popup listing the player's unclaimed daily challenges. The list is rebuilt on enable and
 * whenever the challenges service raises DailyChallengesChanged. That event is subscribed in Awake
 * and removed in OnDestroy. Each rebuild destroys the existing items and stacks new ones 150 units
 * apart. UpdatePopup stores in the static EnableFind whether the popup was opened from the level
 * map.
 */
using System;
using System.Collections.Generic;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class PopupChallenge : PopupBase
	{
		private static readonly int ChallengeHeight = 150;
		
		[SerializeField] private ChallengeItem challengePrefab;
		[SerializeField] private Transform scrollView;

		private List<ChallengeItem> challenges = new List<ChallengeItem>();

		/// <summary>
		/// Static, so it keeps the value from the most recent open for other code to read.
		/// </summary>
		public static bool EnableFind { get; private set; }

		protected override void UpdatePopup(PopupDataBase newData)
		{
			Assert.IsTrue(newData is PopupChallengeData, "newData is PopupChallengeData");
			EnableFind = ((PopupChallengeData)newData).openedInLevelMap;
		}

		protected void Awake()
		{
			Assert.IsTrue(challengePrefab != null, "challengePrefab != null");
			Assert.IsTrue(scrollView != null, "scrollView != null");
			DataFramework.Instance.Challenges.DailyChallengesChanged += OnChallengesChanged;
		}

		public void OnFindButtonPressed()
		{
			ClosePU(false);
		}

		protected void OnEnable()
		{
			FetchChallenges();
		}

		private void OnChallengesChanged(object sender, EventArgs e)
		{
			FetchChallenges();
		}

		private void OnDestroy()
		{
			if (!DataFramework.IsNull) {
				DataFramework.Instance.Challenges.DailyChallengesChanged -= OnChallengesChanged;
			}
		}

		private void FetchChallenges()
		{
			challenges.ForEach(c => Destroy(c.gameObject));
			challenges.Clear();

				Challenge[] daily = DataFramework.Instance.Challenges.GetDailyChallenges();
				int index = 0;
				for (int i = 0; i < daily.Length; i++)
				if (!daily[i].Claimed) {
					ChallengeItem challengesItem = Instantiate(challengePrefab);
					// Init receives the position in the full daily array, not the display
					// position, so claimed entries leave gaps in these numbers.
					challengesItem.Init(daily[i], i);
					challengesItem.transform.SetParent(scrollView, false);
					// The index counts displayed items only; e.g. the third shown item moves down
					// 5 + 2 × 150 = 305 from its prefab position.
					challengesItem.transform.localPosition -= new Vector3 {y = 5 + index*ChallengeHeight};
					challenges.Add(challengesItem);
					index++;
				}
		}
	}
}
