/*
 * Animates a shuffle. Every tile in the effect data moves to the shuffle transform's position over
 * 0.75 seconds, pauses 0.25 seconds, then moves over 0.5 seconds to the position the game view
 * computes for it. All tiles run in parallel. The per-tile coroutines read the stored
 * ShuffleEffectData property at each step, so calling again replaces what any still-running tiles
 * read.
 */
using UnityEngine;
using CommandLibrary;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class ShuffleEffect : MonoBehaviour
	{
		private ShuffleEffectData ShuffleEffectData { get; set; }

		public void ShowShuffleEffectSelf(ShuffleEffectData shuffleEffectData)
		{
			var commandQueue = new CommandQueue("ShuffleQueue");
			commandQueue.Enqueue(Commands.Coroutine(() => ShowShuffleEffect(shuffleEffectData)));
			// Runs the effect on this component's own coroutine through a dedicated command queue.
			StartCoroutine(commandQueue.WaitTillFinished(true));
		}

		public IEnumerator<CommandDelegate> ShowShuffleEffect(ShuffleEffectData shuffleEffectData)
		{
			// Rejects the default struct value, whose transform and controller would be unset.
			Assert.IsFalse(shuffleEffectData.Equals(default(ShuffleEffectData)), "shuffleEffectData.Equals(default(ShuffleEffectData))");

			ShuffleEffectData = shuffleEffectData;
			var effectData = ShuffleEffectData;

			yield return Commands.Parallel(effectData.TilesToShuffle
				.Select(t => Commands.Coroutine(() => ShowShuffleEffect(t)))
				.ToArray()
			);
		}

		private IEnumerator<CommandDelegate> ShowShuffleEffect(TileView tileToShuffle)
		{
			Assert.IsTrue(tileToShuffle != null, "tileToShuffle != null");

			yield return Commands.Coroutine(() => tileToShuffle.GetMoveToPositionCommand(ShuffleEffectData.ShuffleTransform.position, 0.75f, false));
			yield return Commands.WaitForSeconds(0.25f);
			// The return position is computed only when this step runs, after the pause.
			yield return Commands.Coroutine(() => tileToShuffle.GetMoveToPositionCommand(ShuffleEffectData.GameController.View.GetLocalPositionForTile(tileToShuffle), 0.5f, true));
		}
	}
}
