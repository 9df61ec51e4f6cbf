/*
 * Keeps a map button for the current timed offer. Configuration changes and arrival on the level
 * map or world map start a re-check; if offers are not ready yet, the re-check waits for the
 * OffersReady event, subscribed once. UpdateOffer compares the incoming offer with the stored one,
 * creates or removes the button, and records the seconds left. Update counts these down and clears
 * the offer when they run out. Awake adds only the Timed entry to offerData, and every lookup uses
 * the indexer, so each OfferType passed in must have an entry there.
 */
namespace Belrino.Mahjong
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Extension;
	using JetBrains.Annotations;
	using static Belrino.Mahjong.GameConfiguration;
	using UnityEngine;
	using UnityEngine.Assertions;
	using UnityEngine.UI;
	using Logger = Belrino.Logger;

	public class TimedOffersButtonHelper : MonoBehaviour
	{
		private const string ResourcesSubFolder = "TimedOffers/";

		/// <summary>
		/// Prefabs are matched by GameObject name against the offer's timedButtonPrefabName.
		/// </summary>
		[SerializeField, UsedImplicitly]
		private GameObject[] buttonPrefabs;

		[SerializeField, UsedImplicitly]
		private GameObject parentContainer;

		/// <summary>
		/// Per-type state: the spawned button, the seconds left and the offer being shown.
		/// </summary>
		private readonly Dictionary<OfferType, OfferClientData> offerData = new Dictionary<OfferType, OfferClientData> ();

		private static GameConfigBehaviour GameConfig
		{
			get { return DataFramework.Instance.GameConfig; }
		}

		private static ScreenObserver ScreenObserver
		{
			get { return DataFramework.Instance.ScreenObserver; }
		}

		private static PopupManager popupManager
		{
			get { return PopupManager.Instance; }
		}

		//------------------------------

		private void Awake ()
		{
			Assert.IsFalse (this.buttonPrefabs.IsNullOrEmpty (), "buttonPrefabs.IsNullOrEmpty()");
			// The Timed entry exists before any of these handlers can fire; OnDestroy removes the
			// subscriptions.
			ScreenObserver.CurrentScreenChanged += this.OnScreenChanged;
			this.offerData[OfferType.Timed] = new OfferClientData ();
			DataFramework.Instance.GameConfig.ConfigLoader.ConfigurationValueChanged += this.OnConfigurationUpdated;
		}


		private void OnConfigurationUpdated (object sender, EventArgs e)
		{
			this.UpdateOffers ();
		}

		private void UpdateOffers ()
		{
			if (GameConfig.OffersConfiguration.AreOffersReady)
			{
				var offer = GameConfig.OffersConfiguration.TimedOffer;
				this.UpdateOffer (offer, OfferType.Timed);
			}
			else
			{
				// Removing before adding leaves exactly one subscription even when this runs
				// several times before offers are ready.
				GameConfig.OffersConfiguration.OffersReady -= this.OnOffersReady;
				GameConfig.OffersConfiguration.OffersReady += this.OnOffersReady;
			}
		}

		private void OnOffersReady (object sender, EventArgs e)
		{
			this.UpdateOffers ();
			// Unsubscribes after the first ready event, so the handler runs only once per wait.
			GameConfig.OffersConfiguration.OffersReady -= this.OnOffersReady;
		}

		//------------------------------

		private void Update ()
		{
			this.offerData.Foreach (kvp =>
			{
				var typeClientData = kvp.Value;
				// Only entries with positive time tick down. With 0.5 s left and a frame of 0.6 s,
				// the value drops to -0.1, and UpdateOffer with null then removes the stored offer
				// and its button.
				if (typeClientData.remainingSeconds > 0)
				{
					typeClientData.remainingSeconds -= Time.deltaTime;
					if (typeClientData.remainingSeconds <= 0)
					{
						this.UpdateOffer (null, kvp.Key);
					}
				}
			});
		}

		//------------------------------

		private void OnDestroy ()
		{
			// Every event source is reached through DataFramework.Instance, so unsubscribing is
			// skipped when DataFramework.IsNull reports true.
			if (!DataFramework.IsNull)
			{
				GameConfig.OffersConfiguration.OffersReady -= this.OnOffersReady;
				ScreenObserver.CurrentScreenChanged -= this.OnScreenChanged;
				DataFramework.Instance.GameConfig.ConfigLoader.ConfigurationValueChanged -= this.OnConfigurationUpdated;
			}
		}

		private void OnScreenChanged (object sender, ScreenChangedEventArgs e)
		{
			if (e.Screen == Screens.LevelMap || e.Screen == Screens.WorldMap)
			{
				this.UpdateOffers ();
			}
		}

		private void UpdateOffer (OffersConfiguration.OfferWrapper newOffer, OfferType type)
		{
			var oldOffer = this.offerData[type].currentOffer;
			// A different incoming offer is shown only if it has not expired; a null or expired
			// one clears the slot.
			if (oldOffer != newOffer)
			{
				if (newOffer != null && newOffer.IsNotExpired ())
				{
					// New Offer
					this.SetOffer (newOffer, type);

					// First throws when no prefab name matches, before the assert runs.
					var buttonPrefab = this.buttonPrefabs.First (prefab => prefab.name == newOffer.timedButtonPrefabName);
					Assert.IsTrue (buttonPrefab != null, "buttonPrefab != null");
					var button = Instantiate (buttonPrefab);

					var sideButton = button.GetComponent<InterfaceSideButton> ();
					Assert.IsTrue (sideButton != null, "sideButton != null");
					sideButton.transform.SetParent (this.parentContainer.transform, false);
					this.offerData[newOffer.OfferType].SetMapButton (button);

					var b = button.GetComponent<Button> ();
					// The click handler captures the offer's type and reads the offer stored at
					// click time.
					b.onClick.AddListener (() => { this.OnOfferClicked (newOffer.OfferType); });
					this.offerData[newOffer.OfferType].SetOffer (newOffer);
					DataFramework.Instance.AnalyticsDataDispatcher.FireOfferReceived (new AnalyticsDataDispatching.AnalyticsOfferData { ProductId = newOffer.productID});
				}
				else
				{
					// No offer
					this.SetOffer (null, type);
				}
			}
			else if (oldOffer != null)
			{
				// Existing Offer
				if (oldOffer.IsNotExpired ())
				{
					// Still valid
					this.UpdateOfferRemainingTime (oldOffer, type);
				}
				else
				{
					this.SetOffer (null, type);
				}
			}
		}

		private void SetOffer (OffersConfiguration.OfferWrapper offer, OfferType type)
		{
			// The container is shown only while an offer exists, and DestroyImmediate removes the
			// old button at once rather than at the end of the frame.
			this.parentContainer.SetActive (offer != null);
			var button = this.offerData[type].mapButton;
			if (button != null)
			{
				DestroyImmediate (button);
				this.offerData[type].SetMapButton (null);
			}

			this.offerData[type].SetOffer (offer);
			this.UpdateOfferRemainingTime (offer, type);
		}

		private void UpdateOfferRemainingTime (OffersConfiguration.OfferWrapper offer, OfferType type)
		{
			// An expiration 90 s after the current UTC time gives 90 for Update to count down; a
			// null offer gives 0, which Update ignores.
			var remainingSeconds = offer != null ? (offer.ExpirationDate - DateTime.UtcNow).TotalSeconds : 0;
			this.offerData[type].SetRemainingSeconds (remainingSeconds);
		}

		private void OnOfferClicked (OfferType type)
		{
			Assert.IsTrue (this.offerData[type].currentOffer != null, "offerData[type].currentOffer != null");
			// Opens the special offer popup for the clicked offer's product, clearing the popup
			// stack.
			popupManager.ShowPU (PopupType.SpecialOffer, OpenFlags.ClearStack, new TimedOfferPuData
			{
				productId = this.offerData[type].currentOffer.productID
			});
		}

		private class OfferClientData
		{
			public GameObject mapButton;
			public double remainingSeconds;
			public OffersConfiguration.OfferWrapper currentOffer;

			public void SetOffer (OffersConfiguration.OfferWrapper newOffer)
			{
				this.currentOffer = newOffer;
			}

			public void SetRemainingSeconds (double seconds)
			{
				this.remainingSeconds = seconds;
			}

			public void SetMapButton (GameObject button)
			{
				this.mapButton = button;
			}
		}
	}
}
