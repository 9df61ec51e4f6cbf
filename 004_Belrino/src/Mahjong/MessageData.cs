using System;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Data for the message popup: a notice or error text, or an error type whose text the popup
	/// looks up, and an action run after the popup closes.
	/// </summary>
	public class MessageData : PopupBase.PopupDataBase
	{
		public PopupMessageType messageType;
		public string uniqueMessage;
		public ErrorType errorType;
		public Action afterClose;
	}
}
