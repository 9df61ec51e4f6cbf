/*
 * Places star animators along a horizontal meter by score threshold, and switches each star
 * between its shown and not-shown animations.
 */
using TMPro;
using UnityEngine;

using UnityEngine.UI;

using DataFramework = Belrino.Mahjong.DataFramework;
using UI = UnityEngine.UI;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class StarMeter : MonoBehaviour
	{
		[SerializeField] private Animator[] stars;
		[SerializeField] private float startOffset;
		[SerializeField] private float endOffset;

		public static float MaxFillForLastStar = 0.951f;

		public int StarCount
		{
			get { return stars.Length; }
		}

		public void SetPositionsForScores(float[] scores)
		{
			Assert.IsTrue(scores.Length == stars.Length,
				"scores.Length == stars.Length");

			var rangeMax = scores[scores.Length - 1];
			var transform = this.transform as RectTransform;
			// Gives pixels per score unit over the width left after both offsets. Example: width
			// 500, offsets 20 and 30, scores 100, 200 and 300 give a range of 1.5. Star 0 then
			// sits at x 170, and star 2 at 300·1.5·0.951+20 = 447.95.
			var range = (transform.sizeDelta.x - startOffset - endOffset) / rangeMax;

			for (var i = 0; i < scores.Length; i++)
			{
				var currentPos =
					(this.stars[i].transform as RectTransform).anchoredPosition;
				var fill = i == 2 ? MaxFillForLastStar : 1;
				(this.stars[i].transform as RectTransform).anchoredPosition =
					new Vector2(
						scores[i] * range * fill + startOffset,
						currentPos.y);
			}
		}

		public void PositionForScore()
		{
		}

		public void DisableStar(int index)
		{
			Assert.IsTrue(index < stars.Length, "index <= stars.Length");
			stars[index].SetTrigger("ShowNoStar");
		}

		public void EnableStar(int index)
		{
			Assert.IsTrue(index < stars.Length,
				$"index ({index})<= stars.Length({stars.Length})");
			stars[index].SetTrigger("ShowStar");
		}
	}
}
