/*
 * Chooses which automatic popups to show after app start, a win or a fail, and stores per-popup
 * cooldowns and confirmations in PlayerPrefs. Groups come from the popup configuration, reloaded
 * on each ServerConfigurationsLoaded event, plus the game config's auto-popup groups.
 * GetAutoPopups asks each group for at most one popup, which FindPopupInGroup picks by chaining
 * trigger, level, Facebook, cooldown, confirmation and interstitial filters and keeping the top
 * priority. IncreasePopupCooldown and SetPopupConfirmation write the keys those filters later
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Facebook.Unity;
using Belrino.Mahjong;
using Belrino.Extension;

namespace Belrino
{
	public class AutoPopupLogic : MonoBehaviour
	{
		private const string ConfigurationFileName = "popupConfiguration";

		[SerializeField]
		private FBHandler fbHandler;

		[SerializeField]
		private GameConfigBehaviour gameConfig;

		[SerializeField]
		private UserDataBehaviour userData;

		private AutoPopupConfigurationWrapper configuration;

		/// <summary>
		/// Rebuilt on every read: configuration groups first (none until a configuration is
		/// loaded), then the game config's groups, with no merging of duplicates.
		/// </summary>
		private List<GroupWrapper> Groups
		{
			get
			{
				var configGroups = this.configuration == null || this.configuration.groups == null
                    ? new List<GroupWrapper> ()
					: this.configuration.groups;

				var gameConfigGroups = this.gameConfig.OffersConfiguration.AutoPopupGroups;

				return configGroups.Concat (gameConfigGroups).ToList();
			}
		}

		private void Awake()
		{
			Assert.IsTrue(this.fbHandler != null, "fbHandler != null");
			Assert.IsTrue(this.gameConfig != null, "gameConfig != null");
			Assert.IsTrue(this.userData != null, "userData != null");
		}

		/// <summary>
		/// Matches by name across all groups, so a name listed in two groups gets a cooldown under
		/// each group's own key.
		/// </summary>
		public void IncreasePopupCooldown (string popupName)
		{
			List<PopupWrapper> popups = this.Groups
				.SelectMany(g => g.popups)
				.ToList()
				.FindAll(p => p.name == popupName);

			Assert.IsFalse (popups.IsNullOrEmpty (), "popups.IsNullOrEmpty()");

			foreach (var popup in popups)
			{
                if (popup.cooldownLevels != 0)
                {
					// Stores the one-based level at which the popup may show again, e.g. max
					// progress index 9 (level 10) with cooldownLevels 5 stores 15.
					PlayerPrefs.SetInt(popup.CooldownLevelsIdentifier, 
                        this.gameConfig.Worlds.GetAbsoluteLevelIndex(this.userData.Progress.Max) + 1 + popup.cooldownLevels);
                }

				if (popup.cooldownMinutes != 0)
				{
					// Stores the expiry as UTC ticks; a popup with cooldownMinutes 30 stores the
					// tick count 30 minutes from now.
					PlayerPrefs.SetString(popup.CooldownMinutesIdentifier, DateTime.UtcNow.Add(new System.TimeSpan(0, popup.cooldownMinutes, 0)).Ticks.ToString());
				}
			}
		}

        public void SetPopupConfirmation (string popupName, string version)
        {
            // Keyed by popup name alone, so one confirmation covers that name in every group.
            PlayerPrefs.SetString(PopupWrapper.GetConfirmedIdentifier(popupName), version);
        }

		/// <summary>
		/// Check Popup Confirmation
		/// </summary>
		/// <returns><c>true</c> if the Popup is confirmed and should not be shown</returns>
        private bool CheckConfirmation(PopupWrapper popup)
        {
            var popupConfirm = GetPopupConfirmation(popup.name);
            // With reactivateOnNewVersion the popup counts as confirmed only while the stored
            // string equals the running Application.version, so confirming under one build stops
            // counting after an update; otherwise any stored value except the "False" default
            // counts.
            return popup.reactivateOnNewVersion ? popupConfirm == Application.version : popupConfirm != bool.FalseString;
        }

		// Returns a list of all popups found in groups
		// where the groups popup conditions are met
		public List<PopupWrapper> GetAutoPopups(GameStateParameters parameters)
		{
			var popups = new List<PopupWrapper>();

			foreach (var g in this.Groups)
			{
				var popup = this.FindPopupInGroup(g, parameters);
				if (popup != null) popups.Add(popup);
			}

			return popups;
		}

        public string GetPopupConfirmation(string popupName)
        {
            return PlayerPrefs.GetString(PopupWrapper.GetConfirmedIdentifier(popupName), bool.FalseString);
        }

		// Returns the first popup that matches all criteria in a group
		private PopupWrapper FindPopupInGroup(GroupWrapper g, GameStateParameters parameters)
		{
			IEnumerable<PopupWrapper> popups = g.popups;

            // The filters are lazy and run only when GroupBy enumerates them; an unrecognised
            // start condition returns null before any filtering.
            switch (parameters.autoPuCondition)
            {
                case AutoPopupStartCondition.AfterAppStart:
                    popups = popups.Where(p => p.showOnStartup);
                    break;
                case AutoPopupStartCondition.AfterWin:
                    popups = popups.Where(p => p.showAfterWin);
                    break;
                case AutoPopupStartCondition.AfterFail:
                    popups = popups.Where(p => p.showAfterFail);
                    break;
				default:
					return null;
            }

			// One-based level, the same scale IncreasePopupCooldown stores cooldown levels in.
			int currentLevel = this.gameConfig.Worlds.GetAbsoluteLevelIndex(this.userData.Progress.Max) + 1;

			popups = popups.Where(p => p.name != "FBInvite");
			popups = popups.Where(p => currentLevel >= p.minimumLevel); 
			popups = popups.Where(p =>
			{
				return p.FBConnectStatus == FBConnectStatus.Irrelevant ||
					FB.IsLoggedIn && p.FBConnectStatus == FBConnectStatus.Connected ||
					!FB.IsLoggedIn && p.FBConnectStatus == FBConnectStatus.NotConnected;
			});
			// A missing key reads as 0, so a popup never put on cooldown passes; with 15 stored it
			// passes from level 15 on.
			popups = popups.Where(p => p.cooldownLevels == 0 || currentLevel >= PlayerPrefs.GetInt(p.CooldownLevelsIdentifier, 0));

			// A missing key parses as 0 ticks, which the current time always exceeds.
			popups = popups.Where(p => p.cooldownMinutes == 0 || 
				DateTime.UtcNow.Ticks >= Int64.Parse(PlayerPrefs.GetString(p.CooldownMinutesIdentifier, "0")));

			popups = popups.Where(p => !p.ignoreIfConfirmed ||  !CheckConfirmation(p));
            popups = popups.Where(p => !p.onlyShowAfterInterstitials || AdMobIntegrationInterstitial.HasSeenInterstitial);
			// Playing needs FriendsCount above zero, NonPlaying needs HasInvitableFriends.
			popups = popups.Where(p =>
			{
				return p.FBFriendsRequired == FBFriendsRequired.Irrelevant ||
					this.fbHandler.FriendsCount > 0 && p.FBFriendsRequired == FBFriendsRequired.Playing ||
					this.fbHandler.HasInvitableFriends && p.FBFriendsRequired == FBFriendsRequired.NonPlaying;
			});

			// Keeps only the highest-priority bucket: remaining priorities 3, 3 and 1 leave the
			// two priority-3 popups for Random().
			var resultGroup = popups.GroupBy(p => p.priority).OrderByDescending(p => p.Key).FirstOrDefault();
			return resultGroup == null || !resultGroup.Any () ? null : resultGroup.ToList().Random();
		}

		private void Start()
		{
			this.gameConfig.ConfigLoader.ServerConfigurationsLoaded += OnServerConfigurationLoaded;
			// Subscribes first, then runs the handler once so an already loaded configuration is
			// used without waiting for the event.
			this.OnServerConfigurationLoaded(null, null);
		}

		private void OnDestroy()
		{
            if (this.gameConfig != null && this.gameConfig.ConfigLoader != null)
            {
			    this.gameConfig.ConfigLoader.ServerConfigurationsLoaded -= this.OnServerConfigurationLoaded;
            }
		}

		private void OnServerConfigurationLoaded(object sender, EventArgs e)
		{
			this.configuration = this.gameConfig.GameConfiguration.popupConfiguration;
			if (this.configuration != null && this.configuration.groups != null)
			{
				// InitGroup gives each popup its group name and parsed Facebook enums, which the
				// cooldown keys and Facebook filters need; game config groups are not initialised
				// here.
				this.configuration.groups.ForEach(g => g.InitGroup());
			}
		}

		public class PopupWrapper
		{
			public string name;

			public int priority;

			public int weight;

			public int minimumLevel;

			public string fbConnectStatus;

			public int cooldownLevels;

			public int cooldownMinutes;

			public bool showOnStartup;

			public bool showAfterWin;

			public bool showAfterFail;

			public bool ignoreIfConfirmed;

            public bool reactivateOnNewVersion;

            public bool onlyShowAfterInterstitials;

			public string fbFriendsRequired;

			public string data;

			public string GroupName { get; private set; }

			public FBConnectStatus FBConnectStatus { get; private set; }

			public FBFriendsRequired FBFriendsRequired { get; private set; }

            /// <summary>
            /// Group plus popup name: group "Start" and popup "Rate" give "Start-Rate" and cooldown
            /// keys "Start-Rate-CooldownLevels" and "Start-Rate-CooldownMinutes".
            /// </summary>
            public string Identifier { get { return string.Format("{0}-{1}", GroupName, name); } }

            public string CooldownLevelsIdentifier { get { return string.Format("{0}-{1}", Identifier, "CooldownLevels"); } }

			public string CooldownMinutesIdentifier { get { return string.Format("{0}-{1}", Identifier, "CooldownMinutes"); } }

            public static string GetConfirmedIdentifier(string popupName)
            {
                return string.Format("{0}-{1}", popupName, "Confirmed");
            }

			public void InitPopup(GroupWrapper groupWrapper)
			{
				Assert.IsTrue(groupWrapper != null, "groupWrapper != null");
				this.GroupName = groupWrapper.name;
				// Enum.Parse throws if the string matches no member name, which stops the
				// InitGroup loop at that popup.
				this.FBConnectStatus = (FBConnectStatus)Enum.Parse(typeof(FBConnectStatus), this.fbConnectStatus);
				this.FBFriendsRequired = (FBFriendsRequired)Enum.Parse(typeof(FBFriendsRequired), this.fbFriendsRequired);
			}
		}

		public class AutoPopupConfigurationWrapper
		{
			public List<GroupWrapper> groups;
		}

		public class GroupWrapper
		{
			public string name;

			public int order;

			public List<PopupWrapper> popups;

			public void InitGroup()
			{
				if (!this.popups.IsNullOrEmpty())
				{
					this.popups.ForEach(p => p.InitPopup(this));
				}
			}
		}
	}
}
