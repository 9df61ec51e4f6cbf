/*
 * Maps each slot symbol to an Image whose sprite and size the wheels and price boards copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using Belrino.Extension;
using PWS = Belrino.Mahjong.PopupSlotMachine.WS;

namespace Belrino.Mahjong
{
	public class WSProvider : MonoBehaviour
	{
		// Interface

		[Serializable]
		public class WSImage
		{
			public PWS  ws;
			public Image image;
		}

		/// <summary>
		/// List.Find returns null for a missing symbol, so reading image then throws.
		/// </summary>
		public Image this[PWS ws] => wsImages.Find(wsi => wsi.ws == ws).image;

		//-- Serialized  --------------------------------------------------------
		[SerializeField]
		private List<WSImage> wsImages;

		private void Awake()
		{
			Assert.IsFalse(wsImages.IsNullOrEmpty(), $"{nameof(wsImages)}.IsNullOrEmpty()");
			// Requires every enum value to appear exactly once.
			Assert.IsTrue(Enum.GetValues(typeof(PWS)).Cast<PWS>().All(ws => wsImages.Count(wsi => wsi.ws == ws) == 1), 
				"Enum.GetValues(typeof(WS)).Cast<WS>().All(ws => wsImages.Count(wsi => wsi.ws == ws) == 1)");
		}
	}
}
