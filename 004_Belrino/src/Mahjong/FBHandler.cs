/*
 * Wraps the Facebook SDK for the game and keeps the player's login, profile, friends and pictures.
 * Start initialises the SDK; a session already open at that point, or one the player opens through
 * Login, goes through OnLoggedIn, which links it on the server through the lambda before profile
 * and friends are fetched. Results reach listeners through LoggedInChanged and FriendsUpdated
 * rather than return values, and graph requests other than the invitable-friends query go through
 * FBAPICall. Logout and a refused link both clear the player's id. Pictures fetched by id are
 * cached for the handler's lifetime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belrino.Extension;
using Belrino.Mahjong.AnalyticsDataDispatching;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// The game's side of Facebook: login state, the player and friends, pictures and graph calls.
	/// A login is linked with the player on the server (ThirdPartyLogin), then the player's data,
	/// the playing friends and their progress (GetFriendsProgress) are fetched.
	/// </summary>
	public class FBHandler : MonoBehaviour
	{
		/// <summary>
		/// onInit is true when the change comes from the session check after SDK initialisation
		/// rather than from a Login or Logout call.
		/// </summary>
		public delegate void LoggedInChangedHandler(bool loggedIn, bool onInit);

		private static readonly string[] ReadPermissions = { "public_profile", "user_friends" };

		private const string MeQuery = "/me?fields=id,first_name,gender";
		/// <summary>
		/// One request for up to 5000 friends; no further pages are requested.
		/// </summary>
		private const string FriendsQuery = "/me/friends?fields=id,first_name,gender&limit=5000";
		/// <summary>
		/// Ends with the limit parameter open; UpdateInvitableFriends appends the count.
		/// </summary>
		private const string InvitableFriendsQuery = "/me/invitable_friends?fields=id,first_name,name,picture&limit=";
		/// <summary>
		/// With redirect=false the graph answers JSON whose data.url holds the image address
		/// instead of the image, which GetPicture then downloads.
		/// </summary>
		private const string PictureQuery = "/picture?type=square&width=128&height=128&redirect=false";

		/// <summary>
		/// Used for the server calls: the account link, friends' progress, and the gifting helper
		/// built in Awake.
		/// </summary>
		[SerializeField]
		private AWSCognitoLambda lambda;

		[SerializeField]
		private UserDataBehaviour userData;

		[SerializeField]
		private AnalyticsDataDispatcher analytics;

		/// <summary>
		/// Pictures already loaded, by Facebook id.
		/// </summary>
		private readonly Dictionary<string, Sprite> pictures = new Dictionary<string, Sprite>();

		public event LoggedInChangedHandler LoggedInChanged;

		public event Action<List<FBUser>> FriendsUpdated;

		/// <summary>
		/// The player; never replaced, so listeners stay attached across logins. Its id is empty
		/// while logged out.
		/// </summary>
		public FBUser Me { get; private set; } = new FBUser();

		public List<FBUser> Friends { get; private set; } = new List<FBUser>();

		public int FriendsCount { get { return Friends.Count; } }

		public bool HasInvitableFriends { get; private set; }

		public FacebookGifting Gifting { get; private set; }

		#region MonoBehaviour

		private void Awake()
		{
			Assert.IsTrue(lambda != null, "lambda != null");
			Assert.IsTrue(userData != null, "userData != null");
			Assert.IsTrue(analytics != null, "analytics != null");
			Gifting = new FacebookGifting(this, lambda, userData);
		}

		private void Start()
		{
			FB.Init(OnInitComplete);
		}

		#endregion

		#region Login

		public void Login(Action onSuccess = null, Action onError = null, Action onCancel = null)
		{
			// Offline, only onError runs: no analytics event and no SDK call.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Run(onError);
				return;
			}

			analytics.FireThirdPartyLoginAttempting(LoginData(false, null));
			FB.LogInWithReadPermissions(ReadPermissions, result =>
			{
				if (result.Cancelled)
				{
					analytics.FireThirdPartyLoginCancelled(LoginData(false, null));
					Run(onCancel);
				}
				else if (!string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
				{
					// An SDK error, or a result that leaves no session, counts as a failure.
					analytics.FireThirdPartyLoginFailed(LoginData(false, result.Error));
					Run(onError);
				}
				else
				{
					OnLoggedIn(false, onSuccess, onError, onCancel);
				}
			});
		}

		/// <summary>
		/// onError runs only when offline; otherwise a logout always completes and has no success
		/// callback.
		/// </summary>
		public void Logout(Action onError)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				Run(onError);
				return;
			}

			FB.LogOut();
			Me.FacebookID = null;
			Friends = new List<FBUser>();
			HasInvitableFriends = false;
			// Listeners hear the emptied friends list before they hear the logout.
			FireFriendsUpdated();
			FireLoggedInChanged(false, false);
		}

		private void OnInitComplete()
		{
			if (FB.IsLoggedIn)
			{
				// A session kept from before is linked on the server like a new login, flagged as
				// an auto login in analytics.
				analytics.FireThirdPartyLoginAttempting(LoginData(true, null));
				OnLoggedIn(true, null, null, null);
			}
			else
			{
				FireLoggedInChanged(false, true);
			}
		}

		/// <summary>
		/// Links the Facebook account with the player. A refused account logs out again and is
		/// reported to the user data's account error listeners, which show its popup; other
		/// failures call onError.
		/// </summary>
		private void OnLoggedIn(bool onInit, Action onSuccess, Action onError, Action onCancel)
		{
			var token = AccessToken.CurrentAccessToken;
			// Set before the server answers, and cleared again by OnLoginRefused if it refuses.
			Me.FacebookID = token.UserId;
			lambda.ThirdPartyLogin(ThirdPartyLoginTypes.Facebook, token.UserId, token.TokenString,
				result =>
				{
					analytics.FireThirdPartyLoginSucceeded(LoginData(onInit, null));
					// Progress is synced and profile and friends are requested before listeners
					// hear of the login; those answers arrive later, so a LoggedInChanged handler
					// can still find Me without a name or picture.
					userData.SyncProgress();
					UpdateMe();
					UpdateFriends(token.TokenString);
					FireLoggedInChanged(true, onInit);
					Run(onSuccess);
				},
				error =>
				{
					// A missing error type reads as empty, which takes the onError path.
					string errorType = error.GetStringValueOrDefault(LambdaTags.ErrorType, string.Empty);
					OnLoginRefused(onInit, errorType);
					if (errorType == LambdaTags.AccountError)
					{
						userData.OnSocialAccountError(new SocialAccountErrorEventArgs
						{
							ThirdPartyLoginType = ThirdPartyLoginTypes.Facebook,
							ErrorType = errorType,
							ErrorMessage = error.GetStringValueOrDefault(LambdaTags.ErrorMessage, string.Empty)
						});
						Run(onCancel);
					}
					else
					{
						Run(onError);
					}
				},
				exception =>
				{
					OnLoginRefused(onInit, exception.Message);
					Run(onError);
				});
		}

		private void OnLoginRefused(bool onInit, string error)
		{
			// The SDK session is closed too, so the next start does not find a session for an
			// account the server refused.
			FB.LogOut();
			Me.FacebookID = null;
			analytics.FireThirdPartyLoginFailed(LoginData(onInit, error));
			// At startup nothing else reports the state, so listeners hear logged out here; a
			// Login call reports through its own callbacks instead.
			if (onInit)
			{
				FireLoggedInChanged(false, true);
			}
		}

		private static AnalyticsLoginData LoginData(bool autoLogin, string error)
		{
			var data = new AnalyticsLoginData { ThirdPartyLoginType = ThirdPartyLoginTypes.Facebook.ToString(), AutoLogin = autoLogin };
			// ErrorCode stays unset for the attempt, cancel and success events, which pass null.
			if (error != null)
			{
				data.ErrorCode = error;
			}

			return data;
		}

		#endregion

		#region Player and friends

		public void FireFriendsUpdated()
		{
			if (FriendsUpdated != null)
			{
				FriendsUpdated(Friends);
			}
		}

		private void UpdateMe()
		{
			// Profile fields and picture are requested side by side; missing fields become empty
			// strings and a failed call leaves them as they were.
			FBAPICall(MeQuery, HttpMethod.GET, null, raw =>
			{
				var me = JsonMapper.ToObject(raw);
				Me.Gender = me.GetStringValueOrDefault("gender", string.Empty);
				Me.FirstName = me.GetStringValueOrDefault("first_name", string.Empty);
			}, null);
			GetPicture(Me.FacebookID, sprite => Me.Picture = sprite, null);
		}

		/// <summary>
		/// The friends who play come from Facebook, their progress from the server; friends are
		/// announced once both answered (without progress when the server failed).
		/// </summary>
		private void UpdateFriends(string accessToken)
		{
			FBAPICall(FriendsQuery, HttpMethod.GET, null, raw =>
			{
				var friends = new List<FBUser>();
				var data = JsonMapper.ToObject(raw)["data"];
				for (int i = 0; i < data.Count; i++)
				{
					var friend = new FBUser
					{
						FacebookID = data[i].GetStringValueOrDefault("id", string.Empty),
						Gender = data[i].GetStringValueOrDefault("gender", string.Empty)
					};
					friend.FirstName = data[i].GetStringValueOrDefault("first_name", string.Empty);
					friends.Add(friend);
					var loaded = friend;
					// Each picture is set on its friend whenever its download ends, with no
					// further event.
					GetPicture(friend.FacebookID, sprite => loaded.Picture = sprite, null);
				}

				// Friends is replaced as soon as Facebook answers, but FriendsUpdated fires only
				// after the server replies or fails, so the list can be read early without
				// progress.
				Friends = friends;
				lambda.GetFriendsProgressAsync(accessToken,
					result =>
					{
						SetFriendsProgress(result);
						FireFriendsUpdated();
					},
					error => FireFriendsUpdated(),
					exception => FireFriendsUpdated());
			}, null);
			// A limit of 1 is enough to learn whether anyone can be invited; it runs alongside the
			// friends request.
			UpdateInvitableFriends(null, 1);
		}

		/// <summary>
		/// Each entry names a friend (fbUserId), the furthest level (maxWorld, maxLevel) and the
		/// scores by level ("worlds", keyed as WorldLevelIndex.ToString()).
		/// </summary>
		private void SetFriendsProgress(JsonData result)
		{
			if (!result.IsArray)
			{
				return;
			}

			for (int i = 0; i < result.Count; i++)
			{
				var entry = result[i];
				// Entries are matched by Facebook id against the current Friends; entries for
				// anyone not in it are skipped.
				var friend = Friends.Find(f => f.FacebookID == entry.GetStringValueOrDefault(LambdaTags.FacebookProgressId, null));
				if (friend == null)
				{
					continue;
				}

				// Scores are replaced only when the entry carries a non-null worlds object;
				// otherwise earlier scores stay.
				if (entry.ContainsKey(LambdaTags.FacebookProgressWorlds) && entry[LambdaTags.FacebookProgressWorlds] != null)
				{
					friend.LevelScores = JsonMapper.ToObject<Dictionary<string, int>>(entry[LambdaTags.FacebookProgressWorlds].ToJson());
				}

				// Star counts are optional and left unchanged when absent.
				if (entry.ContainsKey("goldenStarCount"))
				{
					friend.GoldenStars = (int)entry["goldenStarCount"];
				}

				if (entry.ContainsKey("blueStarCount"))
				{
					friend.BlueStars = (int)entry["blueStarCount"];
				}

				friend.ProgressIndices = new WorldLevelIndex((int)entry[LambdaTags.FacebookProgressWorld], (int)entry[LambdaTags.FacebookProgressLevel]);
			}
		}

		/// <summary>
		/// Answers the raw graph result (null on an error) and remembers whether anyone is left to
		/// invite.
		/// </summary>
		public void UpdateInvitableFriends(Action<Dictionary<string, object>> onResult, int limit)
		{
			FB.API(InvitableFriendsQuery + limit, HttpMethod.GET, result =>
			{
				var friends = string.IsNullOrEmpty(result.Error) ? result.ResultDictionary as Dictionary<string, object> : null;
				object data;
				// True only for a successful call whose data is a non-empty list; any error or
				// other shape leaves it false.
				HasInvitableFriends = friends != null && friends.TryGetValue("data", out data) && data is List<object> && ((List<object>)data).Count > 0;
				if (onResult != null)
				{
					onResult(friends);
				}
			});
		}

		/// <summary>
		/// Reads from one entry of the invitable friends' data list; the key must be present and
		/// hold a string.
		/// </summary>
		public static void ParseId(IFBFriendItem item, Dictionary<string, object> data)
		{
			item.FbID = (string)data["id"];
		}

		public static void ParseFirstName(IFBFriendItem item, Dictionary<string, object> data)
		{
			item.UserName = (string)data["first_name"];
		}

		#endregion

		#region Graph

		public void GetFirstName(string facebookId, Action<string> onSuccess, Action<string> onError)
		{
			// onSuccess is called without a null check, so callers must pass one; a missing field
			// answers an empty string.
			FBAPICall("/" + facebookId + "?fields=first_name", HttpMethod.GET, null,
				raw => onSuccess(JsonMapper.ToObject(raw).GetStringValueOrDefault("first_name", string.Empty)), onError);
		}

		/// <summary>
		/// Answers the raw result, or the error text.
		/// </summary>
		public void FBAPICall(string query, HttpMethod method, IDictionary<string, string> formData, Action<string> onResult, Action<string> onError)
		{
			FB.API(query, method, result =>
			{
				// An error goes only to onError; either callback may be null and is then skipped.
				if (!string.IsNullOrEmpty(result.Error))
				{
					if (onError != null)
					{
						onError(result.Error);
					}
				}
				else if (onResult != null)
				{
					onResult(result.RawResult);
				}
			}, formData);
		}

		/// <summary>
		/// The picture's address comes from the graph, the image from that address.
		/// </summary>
		public void GetPicture(string facebookId, Action<Sprite> onSuccess, Action<string> onError)
		{
			Sprite picture;
			// A cached picture answers synchronously; a picture enters the cache only after its
			// download succeeds, so two requests for the same id before then both download it.
			if (pictures.TryGetValue(facebookId, out picture))
			{
				onSuccess(picture);
				return;
			}

			FBAPICall("/" + facebookId + PictureQuery, HttpMethod.GET, null, raw =>
			{
				// The address is read from data.url, where redirect=false puts it.
				var url = JsonMapper.ToObject(raw)["data"].GetStringValueOrDefault("url", string.Empty);
				StartCoroutine(LoadPicture(url, sprite =>
				{
					pictures[facebookId] = sprite;
					onSuccess(sprite);
				}, onError));
			}, onError);
		}

		/// <summary>
		/// For graph entries that carry their picture (invitable friends); key names the entry.
		/// </summary>
		public void GetPicture(string key, Dictionary<string, object> data, Action<Sprite> onSuccess)
		{
			object picture;
			object pictureData;
			object url;
			// Only an entry with picture, data and url all present loads; otherwise onSuccess is
			// never called.
			if (data.TryGetValue("picture", out picture) && ((Dictionary<string, object>)picture).TryGetValue("data", out pictureData)
				&& ((Dictionary<string, object>)pictureData).TryGetValue("url", out url))
			{
				StartCoroutine(LoadPicture((string)url, onSuccess, error => Debug.LogWarningFormat("No picture for {0}: {1}", key, error)));
			}
		}

		private static IEnumerator LoadPicture(string url, Action<Sprite> onSuccess, Action<string> onError)
		{
			var www = new WWW(url);
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				if (onError != null)
				{
					onError(www.error);
				}

				yield break;
			}

			var texture = www.texture;
			// The sprite spans the whole texture with its pivot in the centre.
			onSuccess(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
		}

		#endregion

		/// <summary>
		/// Null-safe invoke for the optional login and logout callbacks.
		/// </summary>
		private static void Run(Action action)
		{
			if (action != null)
			{
				action();
			}
		}

		private void FireLoggedInChanged(bool loggedIn, bool onInit)
		{
			if (LoggedInChanged != null)
			{
				LoggedInChanged(loggedIn, onInit);
			}
		}
	}
}
