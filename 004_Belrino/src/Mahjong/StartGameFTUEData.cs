/*
 * FTUEBaseData variant that carries one UI Button reference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class StartGameFTUEData : FTUEBaseData
	{
		public Button button;
	}
}
