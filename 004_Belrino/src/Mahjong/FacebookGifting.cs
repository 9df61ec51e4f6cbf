using System;
using System.Collections.Generic;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Hearts between Facebook friends: asking, sending, the inbox of requests and invitations.
	/// </summary>
	public class FacebookGifting
	{
		public delegate void RequestsReceivedHandler(Dictionary<string, string> sent, Dictionary<string, string> askedFor, Dictionary<string, UnclaimedRequest> unclaimed);

		public static event RequestsReceivedHandler OnRequestsReceivedEvent;

		public static event Action<string> OnRequestHandledEvent;

		public void InviteFriends(string[] ids, string message, string title)
		{
		}

		public void FetchAllRequest()
		{
		}

		public void AcceptHeart(string requestId, Action<ErrorType> onDone)
		{
		}

		public void SendHeart(string facebookId, Action<ErrorType> onDone)
		{
		}

		public void AskFriends(string[] ids, Action<ErrorType> onDone)
		{
		}

		public void SendHearts(string[] ids, Action<ErrorType> onDone)
		{
		}
	}
}
