using System;
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;
using UnityEngine;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Hearts between Facebook friends: asking, sending, the inbox of requests and invitations.
	/// The server keeps the inbox (GetInbox) and sends hearts and asks (SendHeart, AskFriends);
	/// a handled request is deleted from Facebook.
	/// </summary>
	public class FacebookGifting
	{
		public delegate void RequestsReceivedHandler(Dictionary<string, string> sent, Dictionary<string, string> askedFor, Dictionary<string, UnclaimedRequest> unclaimed);

		private const string SentKey = "sent";
		private const string AskedForKey = "askFor";
		private const string UnclaimedKey = "unclaimed";

		private readonly FBHandler fbHandler;
		private readonly AWSCognitoLambda lambda;
		private readonly UserDataBehaviour userData;

		/// <summary>
		/// The last inbox: request ids by the Facebook id of the friend who sent a heart or asked
		/// for one.
		/// </summary>
		private Dictionary<string, string> sent = new Dictionary<string, string>();
		private Dictionary<string, string> askedFor = new Dictionary<string, string>();

		public static event RequestsReceivedHandler OnRequestsReceivedEvent;

		public static event Action<string> OnRequestHandledEvent;

		public FacebookGifting(FBHandler fbHandler, AWSCognitoLambda lambda, UserDataBehaviour userData)
		{
			this.fbHandler = fbHandler;
			this.lambda = lambda;
			this.userData = userData;
		}

		private string MyId { get { return fbHandler.Me.FacebookID; } }

		public void InviteFriends(string[] ids, string message, string title)
		{
			FB.AppRequest(message, ids, null, null, null, string.Empty, title, result =>
			{
				if (!string.IsNullOrEmpty(result.Error))
				{
					Debug.LogWarning("Invite failed: " + result.Error);
				}
			});
		}

		/// <summary>
		/// Unclaimed gifts are in the inbox logged in or not; Facebook requests only while logged
		/// in.
		/// </summary>
		public void FetchAllRequest()
		{
			var token = FB.IsLoggedIn ? AccessToken.CurrentAccessToken.TokenString : null;
			// A call that cannot be made (no function name) fails through the error log, not into the caller.
			try
			{
			lambda.GetInbox(token, result =>
			{
				sent = ReadRequests(result, SentKey);
				askedFor = ReadRequests(result, AskedForKey);
				var unclaimed = result.IsObject && result.ContainsKey(UnclaimedKey) && result[UnclaimedKey] != null
					? JsonMapper.ToObject<Dictionary<string, UnclaimedRequest>>(result[UnclaimedKey].ToJson())
					: new Dictionary<string, UnclaimedRequest>();
				if (OnRequestsReceivedEvent != null)
				{
					OnRequestsReceivedEvent(new Dictionary<string, string>(sent), new Dictionary<string, string>(askedFor), unclaimed);
				}
			},
			error => Logger.Log(Logger.LogCode.AWSLambdaError, "GetInbox failed", error.ToJson()));
			}
			catch (Exception exception)
			{
				Logger.Log(Logger.LogCode.AWSLambdaError, "GetInbox failed", exception.Message);
			}
		}

		/// <summary>
		/// Takes the heart a friend sent.
		/// </summary>
		public void AcceptHeart(string facebookId, Action<ErrorType> onDone)
		{
			string requestId;
			if (!sent.TryGetValue(facebookId, out requestId))
			{
				onDone(ErrorType.Unknown);
				return;
			}

			DeleteRequest(requestId, () =>
			{
				sent.Remove(facebookId);
				userData.Consumables.AddHeartGift();
				onDone(ErrorType.None);
			}, onDone);
		}

		/// <summary>
		/// Answers a friend's ask with a heart.
		/// </summary>
		public void SendHeart(string facebookId, Action<ErrorType> onDone)
		{
			string requestId;
			if (!askedFor.TryGetValue(facebookId, out requestId))
			{
				onDone(ErrorType.Unknown);
				return;
			}

			lambda.SendHeartAsync(facebookId, MyId,
				result => DeleteRequest(requestId, () =>
				{
					askedFor.Remove(facebookId);
					onDone(ErrorType.None);
				}, onDone),
				error => onDone(ErrorType.LambdaError),
				exception => onDone(ErrorType.LambdaException));
		}

		public void AskFriends(string[] ids, Action<ErrorType> onDone)
		{
			lambda.AskFriendsAsync(ids, MyId, result => onDone(ErrorType.None), error => onDone(ErrorType.LambdaError), exception => onDone(ErrorType.LambdaException));
		}

		public void SendHearts(string[] ids, Action<ErrorType> onDone)
		{
			lambda.SendHeartsAsync(ids, MyId, result => onDone(ErrorType.None), error => onDone(ErrorType.LambdaError), exception => onDone(ErrorType.LambdaException));
		}

		private void DeleteRequest(string requestId, Action onDeleted, Action<ErrorType> onDone)
		{
			fbHandler.FBAPICall(requestId, HttpMethod.DELETE, null, raw =>
			{
				onDeleted();
				if (OnRequestHandledEvent != null)
				{
					OnRequestHandledEvent(requestId);
				}
			}, error => onDone(ErrorType.NoInternetConnection));
		}

		private static Dictionary<string, string> ReadRequests(JsonData inbox, string key)
		{
			return inbox.IsObject && inbox.ContainsKey(key) && inbox[key] != null
				? JsonMapper.ToObject<Dictionary<string, string>>(inbox[key].ToJson())
				: new Dictionary<string, string>();
		}
	}
}
