using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace Belrino.Mahjong
{
	/// <summary>
	/// The game's side of Facebook: login state, the player and friends, pictures and graph calls.
	/// </summary>
	public class FBHandler : MonoBehaviour
	{
		public delegate void LoggedInChangedHandler(bool loggedIn, bool onInit);

		public event LoggedInChangedHandler LoggedInChanged;

		public event Action<List<FBUser>> FriendsUpdated;

		public FBUser Me { get; private set; }

		public List<FBUser> Friends { get; private set; } = new List<FBUser>();

		public int FriendsCount { get { return Friends.Count; } }

		public bool HasInvitableFriends { get; private set; }

		public FacebookGifting Gifting { get; private set; }

		public void FireFriendsUpdated()
		{
			if (FriendsUpdated != null)
			{
				FriendsUpdated(Friends);
			}
		}

		public void Login(Action onSuccess = null, Action onError = null, Action onCancel = null)
		{
		}

		public void Logout(Action onError)
		{
		}

		public void GetPicture(string facebookId, Action<Sprite> onSuccess, Action<string> onError)
		{
		}

		public void GetPicture(string key, Dictionary<string, object> data, Action<Sprite> onSuccess)
		{
		}

		public void GetFirstName(string facebookId, Action<string> onSuccess, Action<string> onError)
		{
		}

		public void FBAPICall(string query, HttpMethod method, IDictionary<string, string> formData, Action<string> onResult, Action<string> onError)
		{
		}

		public void UpdateInvitableFriends(Action<Dictionary<string, object>> onResult, int limit)
		{
		}

		public static void ParseId(IFBFriendItem item, Dictionary<string, object> data)
		{
			item.FbID = (string)data["id"];
		}

		public static void ParseFirstName(IFBFriendItem item, Dictionary<string, object> data)
		{
			item.UserName = (string)data["first_name"];
		}

		void FireLoggedInChanged(bool loggedIn, bool onInit)
		{
			if (LoggedInChanged != null)
			{
				LoggedInChanged(loggedIn, onInit);
			}
		}
	}
}
