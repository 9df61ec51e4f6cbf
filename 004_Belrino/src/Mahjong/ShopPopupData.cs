/*
 * Data handed to the shop popup when it opens: a hidePreviousPus flag and a permanentOnClose
 * callback.
 */
using System;

namespace Belrino.Mahjong
{
	public class ShopPopupData : PopupBase.PopupDataBase
	{
		public bool hidePreviousPus;
		public Action permanentOnClose;
	}
}
