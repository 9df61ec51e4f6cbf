/*
 * Shows a badge counting claimable items: a claimable daily spin, a free-gold reward once its
 * timeout is over and an ad is loaded, plus spin tokens. The object hides itself when the count is
 * zero or less. Start waits one frame, then subscribes to configuration, consumables, login, spin
 * and ad events, and all but login recount. OnDestroy unsubscribes while DataFramework still
 * exists.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class StoreCountBubble : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text amountText;

		private int count;
		/// <summary>
		/// Set by every recount; Update then recounts once more when the free-gold timeout is zero
		/// or below, catching the moment the timer runs out.
		/// </summary>
		private bool unityUpdateEnabled;

		private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
		private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
		private static FBHandler FBHandler { get { return DataFramework.Instance.FBHandler; } }
		private static Challenges Challenges { get { return DataFramework.Instance.Challenges; } }

		private int Count
		{
			get
			{
				return count;
			}
			set
			{
				count = value;

				if (value <= 0 && gameObject.activeSelf)
				{
					gameObject.SetActive(false);
				}
				else if (value > 0 && !gameObject.activeSelf)
				{
					gameObject.SetActive(true);
				}
				amountText.text = value.ToString();
			}
		}

		private IEnumerator Start()
		{
			Assert.IsTrue(amountText != null, "amountText != null");

			yield return null;

			GameConfig.ConfigLoader.ConfigurationValueChanged += OnConfigurationUpdated;
			UserData.Consumables.Changed += OnConsumablesChanged;
			FBHandler.LoggedInChanged += OnFBLoginChanged;
			Challenges.DailySpinChanged += OnSpinStateChanged;
			DataFramework.Instance.RewardedIntegration.AdLoadingStateChanged += OnAdLoadingStateChanged;

			var gotConfiguration = GameConfig.ConfigLoader.ServerConfigurationsReceived;

			// The first count happens only if server configuration is present and a spin is
			// claimable; otherwise the badge waits for an event.
			if (gotConfiguration && DataFramework.Instance.Challenges.SpinAvailableState == Challenges.SpinState.Claimable)
			{
				UpdateCount();
			}
		}

		private void OnAdLoadingStateChanged(object sender, System.EventArgs e)
		{
			UpdateCount();
		}

		private void OnSpinStateChanged(object sender, System.EventArgs e)
		{
			UpdateCount();
		}

		private void UpdateCount()
		{
			var cnt = 0;

			if (Challenges.SpinAvailableState == Challenges.SpinState.Claimable)
			{
				cnt++;
			}
			// Example: claimable spin, expired timeout with a loaded ad and 2 tokens give a count
			// of 4.
			if (UserData.Settings.FreeGoldTimeoutSecondsLeft <= 0 && DataFramework.Instance.RewardedIntegration.AdState == AdState.Loaded)
			{
				cnt++;
			}

			cnt += UserData.Consumables.SpinTokens;

			Count = cnt;
			unityUpdateEnabled = true;
		}

		private void OnConsumablesChanged(Setting setting)
		{
			UpdateCount();
		}

		private void OnConfigurationUpdated(object sender, System.EventArgs e)
		{
			UpdateCount();
		}

		private void Update()
		{
			if (unityUpdateEnabled && UserData.Settings.FreeGoldTimeoutSecondsLeft <= 0)
			{
				UpdateCount();
				unityUpdateEnabled = false;
			}
		}

		private void OnDestroy()
		{
			if (!DataFramework.IsNull)
			{
				GameConfig.ConfigLoader.ConfigurationValueChanged -= OnConfigurationUpdated;
				UserData.Consumables.Changed -= OnConsumablesChanged;
				FBHandler.LoggedInChanged -= OnFBLoginChanged;
				Challenges.DailySpinChanged -= OnSpinStateChanged;
				DataFramework.Instance.RewardedIntegration.AdLoadingStateChanged -= OnAdLoadingStateChanged;
			}
		}

		private void OnFBLoginChanged(bool isLoggedIn, bool onInit)
		{
			if (isLoggedIn)
			{
				// Logging in sets the count to 0, hiding the badge until another event recounts;
				// logging out changes nothing.
				Count = 0;
			}
		}
	}
}
