/*
 * Event arguments that carry a Screens value for screen-change events.
 */
using System;

namespace Belrino.Mahjong
{
	public class ScreenChangedEventArgs : EventArgs
	{
		public Screens Screen { get; set; }
	}
}
