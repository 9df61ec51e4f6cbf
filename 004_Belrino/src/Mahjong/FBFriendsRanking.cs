/*
 * Shows a horizontal, scrollable leaderboard for one level that mixes the player's own result,
 * Facebook friends' stored scores and a server ranking. Init bumps callNumber, hides the pooled
 * items and calls PrepareList, which builds rankList from local data and then merges server
 * entries, either cached for the level or fetched through AwsLambda and cached per level. Each
 * asynchronous continuation compares its captured call number with callNumber, so a reply that
 * belongs to an older Init only fills the cache. FillScrollViewWithPlayingFriends lays out pooled
 * items, may slide them in, and scrolls to the player's entry through a CommandQueue that Update
 * advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandLibrary;
using I2.Loc;
using LitJson;
using Belrino.Extension;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class FBFriendsRanking : MonoBehaviour
	{
		/// <summary>
		/// Server entries per level, kept for the lifetime of this component; a level with a
		/// non-empty list skips both the request and the slide-in animation.
		/// </summary>
		private Dictionary<WorldLevelIndex, List<RankingEntry>> temporaryCachedEntries = new Dictionary<WorldLevelIndex, List<RankingEntry>>();
		/// <summary>
		/// Horizontal spacing of items; it also sets the content width in ResizeScrollView.
		/// </summary>
		private static readonly float DistanceBetweenItems = 235.0f;
		/// <summary>
		/// Item pool where index i shows rankList[i]; only GetFBItem grows it, one item at a time
		/// at the end.
		/// </summary>
		private List<InterfaceFBItem> fbItems = new List<InterfaceFBItem>();
		private static readonly float ItemStartOffsetH = 0f;
		[SerializeField]
		private GameObject itemPrefab;
		private static readonly int PreCachedItemCount = 10;
		[SerializeField]
		private RectTransform scrollView;
		/// <summary>
		/// Target size of the combined list, used to work out how many server entries to request.
		/// </summary>
		private static readonly int MaxLevelRankingEntries = 20;
		[SerializeField]
		private ScrollRectExtended scrollRect;
		private FacebookGifting gifting;
		private List<RankingEntry> rankList;
		private LevelResultData levelResult;
		private WorldLevelIndex level;
		private CommandQueue queue;
		private bool animateFriends;
		/// <summary>
		/// Incremented by every Init; callbacks compare their captured copy with it to ignore
		/// results of an earlier Init.
		/// </summary>
		private int callNumber;

		private static FBHandler FBHandler { get { return DataFramework.Instance.FBHandler; } }
		private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
		protected static Belrino.Mahjong.AnalyticsDataDispatching.AnalyticsDataDispatcher Analytics { get { return DataFramework.Instance.AnalyticsDataDispatcher; } }
		private static UIContextManager UIContext { get { return DataFramework.Instance.UiContextManager; } }
		private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
		private static PopupManager popupManager { get { return PopupManager.Instance; } }

		private void Awake()
		{
			Assert.IsTrue(itemPrefab != null, "itemPrefab != null");
			Assert.IsTrue(scrollView != null, "scrollView != null");
			// Prewarms the pool so the first ten rows reuse existing instances.
			for (int index = 0; index < PreCachedItemCount; index++)
			{
				GetFBItem(index);
			}
		}

		private void OpenInvitePu()
		{
			popupManager.ShowPU(PopupType.FBInvite, OpenFlags.KeepLevelUI, null);
		}

		public void OnFbButtonPressed()
		{
			if (Facebook.Unity.FB.IsLoggedIn)
			{
				OpenInvitePu();
			}
			else
			{
				// Logs in first; on success the invite popup opens, on failure a no-internet error
				// popup is shown.
				FBHandler.Login(OpenInvitePu, () => popupManager.ShowErrorPU(ErrorType.NoInternetConnection));
			}
		}

		public void Init(WorldLevelIndex index, LevelResultData result)
		{
			Assert.IsTrue(result != null, "result != null");
			// Must change before the new request starts, so callbacks still pending from the
			// previous Init see a mismatch.
			callNumber++;
			levelResult = result;
			gifting = FBHandler.Gifting;
			level = index;

			ClearScrollView();
			var localCallNumber = callNumber;
			PrepareList(() => FillScrollViewWithPlayingFriends(), localCallNumber);
		}

		private void OnFriendButtonPressed(string id)
		{
			gifting.InviteFriends(new[] { id }, ScriptLocalization.Get("fb_invite_message"), ScriptLocalization.Get("pu_invite_header"));

			var eventData = new AnalyticsFriendInviteData()
			{
				InviteCount = 1,
				InvitePopupStack = popupManager.GetStackedPopupNames(),
				InviteIsAutoPu = false,
				InviteDetails = "Direct highscore invite"
			};
			Analytics.FireFriendsInvited(eventData, AnalyticsFireMode.Instant);
		}


		private void PrepareList(Action onCompletion, int calledAt)
		{
			Action callOnCompletion = () =>
			{
				// The completion step runs only if no newer Init happened in the meantime.
				if (onCompletion != null && calledAt == callNumber)
				{
					onCompletion();
				}
			};

			Action handleCachedList = () =>
			{
				if (calledAt != callNumber)
				{
					return;
				}
				// The level key exists at this point, because either the cache check or the
				// response callback wrote it for this same call.
				if (!temporaryCachedEntries[level].IsNullOrEmpty())
				{
					foreach (var entry in temporaryCachedEntries[level])
					{
						// Skips the server's copy of the player, matched by cached identity id,
						// since the own entry was already built from local data.
						if (entry.userId.Equals(DataFramework.Instance.AwsCredentials.Credentials.GetCachedIdentityId()))
						{
							continue;
						}
						if (entry.facebook != null)
						{
							// Friends already added from FBHandler.Friends are matched by Facebook
							// id and refreshed from the server values instead of being added
							// twice; entries without Facebook data are always appended.
							var knownEntry = rankList.Find(r => r.facebook != null && r.facebook.id.Equals(entry.facebook.id));
							if (knownEntry == null)
							{
								rankList.Add(entry);
							}
							else
							{
								knownEntry.profileBorderSpriteId = entry.profileBorderSpriteId;
								knownEntry.selectedTileSetId = entry.selectedTileSetId;
								knownEntry.score = entry.score;
								knownEntry.goldenStarCount = entry.goldenStarCount;
								knownEntry.blueStarCount = entry.blueStarCount;
							}
						}
						else
						{
							rankList.Add(entry);
						}
					}
					// Sorts again so ranks include the merged entries.
					SortRankList();
				}
				callOnCompletion();
			};

			rankList = new List<RankingEntry>();
			// The player is listed only with a positive score for this level.
			if (levelResult.score > 0)
			{
				rankList.Add(new RankingEntry
				{
					score = Mathf.Max(levelResult.score, 0),
					profileName = UserData.Settings.ProfileName,
					profilePictureSpriteId = UserData.Settings.ProfilePictureSpriteId,
					profileBorderSpriteId = UserData.Settings.ProfileBorderSpriteId,
					selectedTileSetId = UserData.Settings.SelectedTileSetId,
					facebook = FBHandler.Me.FacebookID.IsNullOrEmpty() ? null : new FacebookUserProfile.FacebookUserInformation
					{
						id = FBHandler.Me.FacebookID
					},
					goldenStarCount = UserData.Progress.StarCount(),
					blueStarCount = UserData.Progress.RedStarCount(DataFramework.Instance.Leaderboard.EventId),
					isOwn = true
				});
			}
			GetFriendScores(level);
			SortRankList();

			// A cached list is merged at once and the items appear without animation.
			if (temporaryCachedEntries.ContainsKey(level) && !temporaryCachedEntries[level].IsNullOrEmpty())
			{
				animateFriends = false;
				handleCachedList();
			}
			else
			{
				animateFriends = true;
				var absoluteLevelIndex = DataFramework.Instance.GameConfig.Worlds.GetAbsoluteLevelIndex(level);
				// Copied so the response is cached under the level that was requested, even if
				// level has changed by the time it arrives.
				var requestedLevel = level;
				// Example: own entry plus five friends gives 20 - 6 = 14 entries requested.
				var amount = MaxLevelRankingEntries - rankList.Count;
				DataFramework.Instance.AwsLambda.GetLevelRanking(
				 absoluteLevelIndex,
				 amount,
				 result =>
				 {
					 var list = JsonMapper.ToObject<List<RankingEntry>>(result.ToJson());
					 // Only positive scores are cached; if none remain, the list is empty and the
					 // next Init for this level requests again.
					 temporaryCachedEntries[requestedLevel] = list.Where(e => e.score > 0).ToList();
					 handleCachedList();
				 },
				 error => callOnCompletion(),
				 exception => callOnCompletion()
				);
			}
		}

		private void GetFriendScores(WorldLevelIndex index)
		{
			foreach (FBUser user in FBHandler.Friends)
			{
				int score;
				// Friend scores are keyed by the level index's string form; a missing key or a
				// non-positive score adds nothing.
				if (user.LevelScores != null && user.LevelScores.TryGetValue(index.ToString(), out score))
				{
					var entryScore = Math.Max(0, score);
					if (entryScore > 0)
					{
						rankList.Add(new RankingEntry
						{
							score = entryScore,
							profileName = user.FirstName,
							profilePictureSpriteId = UserProfile.FacebookProfilePictureId,
							profileBorderSpriteId = 0,
							selectedTileSetId = 0,
							facebook = new FacebookUserProfile.FacebookUserInformation
							{
								id = user.FacebookID
							},
							goldenStarCount = user.GoldenStars,
							blueStarCount = user.BlueStars,
							isFriend = true
						});
					}
				}
			}
		}

		private void SortRankList()
		{
			// When CompareTo reports a tie, the player's entry is ordered after the other in this
			// ascending sort, so after Reverse it comes first among equal scores.
			rankList.Sort((x, y) =>
			{
				var i = x.CompareTo(y);

				if (i == 0)
				{
					if (x.facebook != null && x.facebook.id == FBHandler.Me.FacebookID || x.isOwn)
					{
						return 1;
					}
				}
				if (i == 0)
				{
					if (y.facebook != null && y.facebook.id == FBHandler.Me.FacebookID || y.isOwn)
					{
						return -1;
					}
				}
				return i;
			});
			rankList.Reverse();

			for (int index = 0; index < rankList.Count; index++)
			{
				// Ranks are zero-based positions in the final descending list.
				rankList[index].rank = index;
			}
		}

		private void ClearScrollView()
		{
			foreach (InterfaceFBItem item in fbItems)
			{
				item.gameObject.SetActive(false);
			}
		}

		private InterfaceFBItem GetFBItem(int pos)
		{
			// pos may be at most one past the end, so the pool is only ever extended by appending.
			Assert.IsTrue(pos <= fbItems.Count);
			RectTransform rectTransform = null;
			if (pos == fbItems.Count)
			{
				var instantiate = Instantiate(itemPrefab);
				InterfaceFBItem item = instantiate.GetComponent<InterfaceFBItem>();
				item.gameObject.SetActive(false);
				fbItems.Add(item);
				rectTransform = item.transform as RectTransform;
			}
			else
			{
				// Reused items get their picture cleared before new data arrives.
				ClearItem(fbItems[pos]);
				rectTransform = fbItems[pos].transform as RectTransform;
			}

			rectTransform.SetParent(scrollView.transform, false);
			// Only x depends on the index; y keeps the prefab's value.
			rectTransform.anchoredPosition = new Vector2(GetItemPositionX(pos), rectTransform.anchoredPosition.y);
			return fbItems[pos];
		}

		private void FillScrollViewWithPlayingFriends()
		{
			queue = new CommandQueue();

			var sequence = new List<CommandDelegate>();
			var ownEntry = 0;

			for (int i = 0; i < rankList.Count; i++)
			{
				var entry2 = rankList[i];
				// Pool items beyond rankList.Count stay hidden from ClearScrollView.
				var item = GetFBItem(i);
				item.DeactivateInvitableMode();
				item.gameObject.SetActive(true);
				item.UpdateWithData(entry2, level);
				item.SetToFBSize();

				if (entry2.isOwn)
				{
					ownEntry = i;
				}

				if (animateFriends)
				{
					var pos = item.transform.localPosition;
					// Each item starts 1000 units to the right and moves back to its layout
					// position; with a 0.07 s stagger, item 3 starts after 0.22 s.
					item.transform.AddLocalX(1000f);

					CommandDelegate command = Commands.Sequence(
					  Commands.WaitForSeconds(0.01 + 0.07 * i),
					  Commands.MoveTo(item.gameObject, pos, 0.25, Ease.OutSin(), true));
					sequence.Add(command);
				}
			}

			if (animateFriends)
			{
				queue.Enqueue(Commands.Parallel(sequence.ToArray()));
			}

			ResizeScrollView(rankList.Count);

			scrollRect.StopMovement();
			// Disabled so drag and inertia cannot fight the scripted scroll; the last queued
			// command enables it again.
			scrollRect.enabled = false;

			// Setting normalized x to 1 and reading localPosition gives the content x at the far
			// right end, which serves as the lower clamp; x is then reset to the start.
			scrollRect.normalizedPosition = new Vector2(1f, 0f);
			var left = scrollView.localPosition.x;
			scrollRect.normalizedPosition = new Vector2(0f, 0f);


			var realPos = scrollView.localPosition;
			// Aims at the item before the player's so one neighbour stays visible; example:
			// ownEntry 5 shifts by 4 × 235 = 940, and Mathf.Max stops it past the end. Without an
			// own entry ownEntry stays 0 and the view stays at the start.
			realPos.x -= GetItemPositionX(ownEntry == 0 ? ownEntry : ownEntry - 1);
			realPos.x = Mathf.Max(left, realPos.x);

			// Queued after the slide-in when it runs, then waits 0.2 s before scrolling.
			queue.Enqueue(
			  Commands.WaitForSeconds(0.2f));
			queue.Enqueue(
			Commands.MoveTo(scrollView, realPos, 0.8999999761581421, Ease.InOutSin(), true));

			queue.Enqueue(Commands.Do(() => scrollRect.enabled = true));
		}

		private void Update()
		{
			if (queue != null)
			{
				queue.Update((double)Time.deltaTime);
			}
		}

		private void ResizeScrollView(int friendCount)
		{
			// Width is count × 235 + 12 plus twice the start offset; four entries give 952.
			var sizeDelta = (scrollView.transform as RectTransform).sizeDelta;
			(scrollView.transform as RectTransform).sizeDelta = new Vector2(ItemStartOffsetH * 2.0f + friendCount * DistanceBetweenItems + 12f, sizeDelta.y);
		}

		private static void ClearItem(InterfaceFBItem item)
		{
			item.UserPic = null;
		}

		private float GetItemPositionX(int listPos)
		{
			return ItemStartOffsetH + DistanceBetweenItems * listPos;
		}
	}
}
