/*
 * Popup data carrying one text string, set only through its constructor.
 */
using CommandLibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class StageBannerData : PopupBase.PopupDataBase
	{
		public string Text;

		public StageBannerData( string text )
		{
			Text = text;
		}
	}
}
