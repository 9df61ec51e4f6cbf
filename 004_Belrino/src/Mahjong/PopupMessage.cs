using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Popup with a header and a text: a notice, an info or an error. The text is the data's own
	/// message, else the localized text of its error type.
	/// </summary>
	public class PopupMessage : PopupBase
	{
		private const string HeaderLocaIdPrefix = "pu_message_header_";
		private const string ErrorLocaIdPrefix = "pu_message_error_";

		/// <summary>
		/// The localization id of each error's text, e.g. "pu_message_error_NoInternetConnection".
		/// </summary>
		public static readonly Dictionary<ErrorType, string> ErrorMessages = Enum.GetValues(typeof(ErrorType))
			.Cast<ErrorType>()
			.ToDictionary(e => e, e => ErrorLocaIdPrefix + e);

		[SerializeField]
		private TMP_Text headerText;

		[SerializeField]
		private TMP_Text messageText;

		protected override void UpdatePopup(PopupDataBase newData)
		{
			Assert.IsTrue(newData is MessageData, "newData is MessageData");
			var data = (MessageData)newData;

			headerText.text = ScriptLocalization.Get(HeaderLocaIdPrefix + data.messageType);
			messageText.text = string.IsNullOrEmpty(data.uniqueMessage)
				? ScriptLocalization.Get(ErrorMessages[data.errorType])
				: data.uniqueMessage;

			// The after-close action runs as the popup closes, after the caller's own close handler.
			Action onClose = data.onClose;
			Action afterClose = data.afterClose;
			OnClose = () =>
			{
				if (onClose != null)
				{
					onClose();
				}
				if (afterClose != null)
				{
					afterClose();
				}
			};
		}

		public void OnOkButtonPressed()
		{
			ClosePU(false);
		}

		private void Awake()
		{
			Assert.IsTrue(headerText != null, "headerText != null");
			Assert.IsTrue(messageText != null, "messageText != null");
		}
	}
}
