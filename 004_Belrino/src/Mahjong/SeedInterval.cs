/*
 * A named, serializable group of Seed entries with one picked as having the fewest average tiles
 * left; constants give 5 as the minimum and 25 as the absolute maximum seeds per interval.
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Belrino.Mahjong {
	[Serializable]
	public class SeedInterval {
		public const int MinSeedsPerInterval = 5;
		public const int AbsoluteMaxSeedsPerInterval = 25;
		[SerializeField]
		public string name;
		[SerializeField]
		public List<Seed> seeds;
		[SerializeField]
		public Seed seedWithFewestAvgTilesLeft;

		public SeedInterval() {
			this.seeds = new List<Seed>();
		}
	}
}
