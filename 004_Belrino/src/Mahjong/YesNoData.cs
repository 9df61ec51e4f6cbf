/*
 * Popup data for a two-option dialog: localization ids, one callback per option, and optional
 * override text.
 */
using UnityEngine;
using System;

namespace Belrino.Mahjong
{
	public class YesNoData : PopupBase.PopupDataBase
	{
		public Action onOption1;
		public Action onOption2;

	    public string locaIdHeader;
	    public string locaIdText;
	    public string locaIdOption1;
	    public string locaIdOption2;

	    public string localizedOverrideText;
	}
}
