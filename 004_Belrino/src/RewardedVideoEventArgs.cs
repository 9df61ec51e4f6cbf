/*
 * Event data pairing a rewarded video type with wrapped base EventArgs.
 */
using System;

namespace Belrino
{
	public class RewardedVideoEventArgs : EventArgs
	{
		public Mahjong.RewardedVideoType RewardedVideoType { get; set; }
		public EventArgs BaseEventArgs { get; set; }
	}
}
