/*
 * Rebuilds a horizontal row of souvenir indicators for the current world. UpdateCollectables
 * removes the previous row, then handles each collectable number in the list. For each one it
 * instantiates an indicator and gives it the souvenir asset from the current world's assets. It
 * shows the indicator's claimed marker from the player's progress for that world, and places it
 * 135 units to the right of the previous one. Finally the container's width is set to span the
 * row.
 */
using System.Collections.Generic;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class CollectableIndicators : MonoBehaviour
	{
		private const float DistanceBetweenItems = 135f;

		[SerializeField]
		private CollectableIndicator indicatorPrefab;
		[SerializeField]
		private RectTransform rectTransform;

		private List<CollectableIndicator> currentIndicators = new List<CollectableIndicator>();

		private static UIContextManager UIContext {
			get { return DataFramework.Instance.UiContextManager; }
		}

		private static UserDataBehaviour UserData {
			get { return DataFramework.Instance.UserData; }
		}

		public void UpdateCollectables(List<int> obtainableCollectables)
		{
			// Children are cleared only when earlier indicators were recorded, and the list is
			// emptied together with them.
			if (!currentIndicators.IsEmpty()) {
				gameObject.ClearChildren();
				currentIndicators.Clear();
			}

			// A null or empty list leaves the row empty and the width unchanged.
			if (!obtainableCollectables.IsNullOrEmpty()) {
				for (int i = 0; i < obtainableCollectables.Count; i++) {
					int collNum = obtainableCollectables[i];
					SouvenirAssets souvenirAsset = UIContext.CurrentWorldAssets.GetSouvenier((uint)collNum);

					CollectableIndicator indicator = Instantiate(indicatorPrefab);
					indicator.UpdateIndicator(souvenirAsset);

					// collNum is used directly as an index into the world's collectables, and the
					// same number is cast to uint for the asset lookup.
					indicator.ClaimedObject.SetActive(UserData.Progress.Worlds[UIContext.CurrentWorldIndex].Collection.Collectables[collNum].Claimed);

					indicator.RectTransform.SetParent(transform, false);
					indicator.RectTransform.anchoredPosition = new Vector2 { x = DistanceBetweenItems*i };
					currentIndicators.Add(indicator);
				}
				Vector2 sizeDelta = rectTransform.sizeDelta;
				// Width runs from the first item to the last; e.g. 3 items give 270, and a single
				// item gives 0.
				sizeDelta.x = DistanceBetweenItems * (obtainableCollectables.Count-1);
				rectTransform.sizeDelta = sizeDelta;
			}
		}

		protected void Awake()
		{
			Assert.IsTrue(indicatorPrefab != null, "indicatorPrefab != null");
			Assert.IsTrue(rectTransform != null, "rectTransform != null");
		}
	}
}
