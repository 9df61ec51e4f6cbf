/*
 * Read-only bundle of the game controller, the tiles to shuffle and the shuffle transform, handed
 * to a shuffle effect; the constructor asserts that all three are present and that the list has
 * items.
 */
using System;
using System.Collections.Generic;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

using Object = UnityEngine.Object;

namespace Belrino.Mahjong
{
	public struct ShuffleEffectData
	{
		private GameController gameController;
		/// <summary>
		/// The list is kept by reference, so later changes to the caller's list show through
		/// TilesToShuffle.
		/// </summary>
		private List<TileView> tilesToShuffle;
		private Transform shuffleTransform;

		/// <summary>
		/// Being a struct, default(ShuffleEffectData) skips these checks and leaves every field
		/// null.
		/// </summary>
		public ShuffleEffectData(
			GameController gameController,
			List<TileView> tilesToShuffle,
			Transform shuffleTransform)
		{
			Assert.IsTrue(gameController != null, "gameController != null");
			Assert.IsFalse(tilesToShuffle.IsNullOrEmpty(), "tilesToShuffle.IsNullOrEmpty()");
			Assert.IsTrue(shuffleTransform != null, "shuffleTransform != null");

			this.gameController = gameController;
			this.tilesToShuffle = tilesToShuffle;
			this.shuffleTransform = shuffleTransform;
		}

		public GameController GameController { get { return this.gameController; } }
		public List<TileView> TilesToShuffle { get { return this.tilesToShuffle; } }
		public Transform ShuffleTransform { get { return this.shuffleTransform; } }
	}

}
