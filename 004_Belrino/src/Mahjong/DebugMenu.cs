/*
 * Debug-build menu whose public methods are UI button and toggle handlers. They edit the saved
 * user data, set the base time scale, pick ad unit ids, show ads and start test levels loaded from
 * Resources. Awake schedules the object's destruction outside debug builds, then fills the level
 * dropdown and the two ad-provider dropdowns and hooks up their change handlers. Chosen ad ids and
 * flags are published through static fields rather than instance state, so other code can read
 * them without a reference to the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opencoding.Console;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.Events;
using Belrino.Mahjong;

namespace Belrino.Mahjong
{
	public class DebugMenu : MonoBehaviour
	{
		public static bool UseDebugAdIds;
		public static string CurrentAdIdInterstitial;
		public static string CurrentAdIdRewarded;

		[SerializeField]
		Toggle deCheatProofToggle;
		[SerializeField]
		GameObject menuUI;
		[SerializeField]
		Text worldText;
		[SerializeField]
		Text levelText;
		[SerializeField]
		Text timeScaleText;
		[SerializeField]
		Dropdown levelDropdown;

		[SerializeField]
		LevelMapBehaviour levelMap;
		[SerializeField]
		WorldMapMenu worldMap;

		[SerializeField]
		Text butterflyInput;

		[SerializeField]
		Dropdown providerDropDownInterstitial;

		[SerializeField]
		Dropdown providerDropDownRewarded;

		[SerializeField]
		Button playAdButton;

		/// <summary>
		/// Loaded once in Awake from the Resources folder "TestLevel". Its order matches the level
		/// dropdown options, so a dropdown value indexes it directly.
		/// </summary>
		LevelData[] levels;

		List<LevelButton> levelButtons;

		/// <summary>
		/// Doubled by each FloodMemory call, so the length grows as 9 times 2 to the power n; after
		/// three taps it holds 72 characters.
		/// </summary>
		string memoryFiller = "wurstbrot";

		/// <summary>
		/// The keys are inserted in AdProviders enum order, which OnAdValueChangedInterstitials
		/// relies on when it casts a dropdown index to the enum.
		/// </summary>
		Dictionary<AdProviders, string> providersInterstitials = new Dictionary<AdProviders, string>()
		{
			{AdProviders.Admob,   "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_ADMOB"},
			{AdProviders.AdColony, "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_ADCOLONY"},
			{AdProviders.Unity, "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_UNITY"},
			{AdProviders.Vungle, "YOUR_ADMOB_INTERSTITIAL_UNIT_ID_VUNGLE"}
		};

		/// <summary>
		/// Holds only two providers, so its dropdown indices are mapped back through Keys.ElementAt
		/// instead of an enum cast.
		/// </summary>
		Dictionary<AdProviders, string> providersRewarded = new Dictionary<AdProviders, string>()
		{
			{AdProviders.AdColony, "YOUR_ADMOB_REWARDED_UNIT_ID_ADCOLONY"},
			{AdProviders.Unity, "YOUR_ADMOB_REWARDED_UNIT_ID_UNITY"}
		};

		public static bool AdvancedMahjongSceneTools { get; private set; }

		private static GameConfigBehaviour GameConfig => DataFramework.Instance.GameConfig;
		private static UserDataBehaviour UserData => DataFramework.Instance.UserData;
		private static AWSCognitoCredentials AwsCredentials => DataFramework.Instance.AwsCredentials;
		private static CredentialsObject CredentialsObject => DataFramework.Instance.CredentialsObject;

		void Start()
		{
			deCheatProofToggle.isOn = UserData.Settings.DeCheatProofTimeSettings;
		}

		public void ToogleDebugMenu()
		{
			menuUI.SetActive(!menuUI.activeInHierarchy);
		}

		public void ResetAllLevels() {
			var maskedObjects = FindObjectsOfType<RectMask2D>().ToList();
			maskedObjects.ForEach(o => o.enabled = !maskedObjects[0].enabled);
		}

		public void SetTimeScale()
		{
			int newTimeScale = 1;
			int.TryParse(timeScaleText.text, out newTimeScale);
			// TimeHelper.BaseScale is the value GoldFTUE and TeddyFTUE restore Time.timeScale to
			// after their pauses.
			TimeHelper.BaseScale = newTimeScale;
		}

		public void FloodMemory()
		{
			Debug.Log("Filling memory. Tap again for exponential growth");
			memoryFiller = memoryFiller + memoryFiller;
		}

		public void UnloadUnusedAssets()
		{
			Debug.Log("UnloadUnusedAssets");
			Resources.UnloadUnusedAssets();
		}

		public void FinishLevelsUntil()
		{
			int worldIndex = 99;
			int levelIndex = 99;
			int.TryParse(worldText.text, out worldIndex);
			int.TryParse(levelText.text, out levelIndex);
			// The text fields take 1-based numbers and the user data gets 0-based ones: world 2,
			// level 5 becomes (1, 4).
			UserData.UnlockAllLevelsUntil(worldIndex - 1, levelIndex - 1);
		}

		public void SetStarsUntil()
		{
			int worldIndex = 99;
			int levelIndex = 99;
			int.TryParse(worldText.text, out worldIndex);
			int.TryParse(levelText.text, out levelIndex);
			// Uses the same 1-based to 0-based conversion as FinishLevelsUntil.
			UserData.SetStarsUntil(worldIndex - 1, levelIndex - 1);
		}

		public void ActivateUnlimitedHearts()
		{
			UserData.Consumables.AddUnlimitedHeartSeconds(30);
		}

		public void IncrementAllCurrentSouveniers()
		{
			int index = 0;
			UIContextManager contextManager = DataFramework.Instance.UiContextManager;
			// The loop value is unused. Index tracks each collectable's position, so
			// IncreaseCollectableAmount is called once for every collectable of the current world.
			foreach (CollectableSetting s in DataFramework.Instance.UserData.Progress.Worlds[contextManager.CurrentWorldIndex].Collection.Collectables)
			{
				DataFramework.Instance.UserData.Progress.Worlds[contextManager.CurrentWorldIndex].Collection.IncreaseCollectableAmount(index, contextManager.CurrentWorldData);
				index++;
			}
		}

		public void SetAdvancedMahjongSceneTools(bool value)
		{
			AdvancedMahjongSceneTools = value;
			// Level buttons are looked up lazily and cached. An empty result is searched again on
			// the next call.
			if (levelButtons == null || levelButtons.Count == 0)
			{
				levelButtons = FindObjectsOfType<LevelButton>().ToList();
			}
			levelButtons.ForEach(o => o.gameObject.SetActive(AdvancedMahjongSceneTools));
		}

		public void SetDeCheatProofTime(bool value)
		{
			UserData.Settings.DeCheatProofTimeSettings = value;
		}

		public void SetAlwaysChacheInterstitials(bool value)
		{
			UseDebugAdIds = value;
		}

		public void ClearIdentity()
		{
			// Wipes every PlayerPrefs key, not only identity ones, along with the AWS Cognito
			// credentials.
			PlayerPrefs.DeleteAll();
			AwsCredentials.Credentials.Clear();
		}

		public void Add1000Gold()
		{
			UserData.Consumables.Gold += 1000;
			UserData.Consumables.SpinTokens += 2;
		}

		public void Add50Butterflies()
		{
			UserData.Progress.TileSetEvent.ButterflyCount += 10;
			Debug.Log("ButterflyCount set to " + UserData.Progress.TileSetEvent.ButterflyCount);
		}

		public void RefillHearts()
		{
			UserData.Consumables.Hearts += 10;
		}

		public void ClearPurchases()
		{
			// Sends the Google Play public key, plus every product store id that is not null or
			// empty, to the Android helper's static clearPurchases.
			object[] arg = new object[] {
				CredentialsObject.Data.GooglePlayPublicKey,
				GameConfig.Products.Where(p=> !string.IsNullOrEmpty(p.price.storeId)).Select(p=>p.price.storeId).ToArray(),
			};

			using (AndroidJavaClass jClass = new AndroidJavaClass("com.melvolor.mahjongcity.PurchaseHelper"))
			{
				jClass.CallStatic("clearPurchases", arg);
			}
		}

		void Awake()
		{
			Assert.IsTrue(worldText != null, "worldText != null");
			Assert.IsTrue(levelText != null, "levelText != null");

			// Destroy takes effect at the end of the frame, so the rest of Awake still runs in
			// non-debug builds.
			if (!Debug.isDebugBuild)
			{
				Destroy(gameObject);
			}

			levels = Resources.LoadAll<LevelData>("TestLevel");
			List<string> levelnames = new List<string>();
			Array.ForEach(levels, l => levelnames.Add(l.name));

			levelDropdown.itemText.resizeTextForBestFit = true;
			levelDropdown.AddOptions(levelnames);

			levelDropdown.value = 0;

			List<string> providerNamesInterstitials = new List<string>();
			providersInterstitials.Keys.ToList().ForEach(k => providerNamesInterstitials.Add(k.ToString()));
			providerDropDownInterstitial.itemText.resizeTextForBestFit = true;
			providerDropDownInterstitial.AddOptions(providerNamesInterstitials);
			providerDropDownInterstitial.value = 0;

			// The listeners are attached after the value is set to 0, so the current ad id stays
			// unset until the user picks a provider.
			providerDropDownInterstitial.onValueChanged.AddListener(OnAdValueChangedInterstitials);

			List<string> providerNamesRewarded = new List<string>();
			providersRewarded.Keys.ToList().ForEach(k => providerNamesRewarded.Add(k.ToString()));
			providerDropDownRewarded.itemText.resizeTextForBestFit = true;
			providerDropDownRewarded.AddOptions(providerNamesRewarded);
			providerDropDownRewarded.value = 0;

			providerDropDownRewarded.onValueChanged.AddListener(OnAdValueChangedRewarded);
		}

		void OnAdValueChangedInterstitials(int arg0)
		{
			// The cast works only because the interstitial options were listed from keys in enum
			// order, Admob 0 through Vungle 3.
			CurrentAdIdInterstitial = providersInterstitials[(AdProviders)arg0];
		}

		void OnAdValueChangedRewarded(int arg0)
		{
			// ElementAt walks Keys in the same order Awake used to build the options, so each
			// index lines up with its provider.
			CurrentAdIdRewarded = providersRewarded[providersRewarded.Keys.ElementAt(arg0)];
		}

		public void OnPlayAdInterstitial()
		{
			DataFramework.Instance.AdMobInterstitial.Show(() => { playAdButton.interactable = true; });
		}

		public void OnPlayAdRewarded()
		{
			DataFramework.Instance.RewardedIntegration.Show(RewardedVideoType.FreeGold);
		}

		public void OnPlayLevel()
		{
			int butterflyInputValue = 0;
			// The same parsed number is used both as the butterfly count and as the butterfly
			// seed.
			int.TryParse(butterflyInput.text, out butterflyInputValue);
			var seed = new Seed {
				seed = butterflyInputValue
			};

			// LevelData comes from Resources.LoadAll, so it is a Unity object reference. The next
			// two writes change the shared loaded instance that ShowPlayPU receives below, and
			// later plays of it also see the changes.
			var levelData = levels[levelDropdown.value];
			//using a reference save to make sure achievements can be properly achieved.
			levelData.AbsoluteLevelNumber = 1337;
			levelData.WorldLevelIndex = new WorldLevelIndex(3, 33);

			var levelContext = new LevelContext {
				butterflyCount = butterflyInputValue,
				debugMenuStart = true,
				butterflySeed = seed
			};
			levelMap.ShowPlayPU(levels[levelDropdown.value], levelContext);
		}

		public void ShowDebugConsole()
		{
			DebugConsole.IsVisible = true;
		}

		public enum AdProviders
		{
			Admob,
			AdColony,
			Unity,
			Vungle
		}
	}
}
