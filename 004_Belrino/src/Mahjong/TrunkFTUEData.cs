/*
 * Carries the trunk goal and play button objects for an FTUE step.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public class TrunkFTUEData : FTUEBaseData
	{
		public GameObject trunkGoal;
		public GameObject playButton;
	}
}
