/*
 * Lets a coroutine wait on a CommandQueue by advancing it with each frame's delta time until
 * Update returns true.
 */
using System.Collections;
using UnityEngine;

namespace CommandLibrary
{
	public static class CommandQueueExtensions
	{
		public static IEnumerator WaitTillFinished(this CommandQueue queue, bool shouldUpdateDeltaTime = true)
		{
			var finished = false;

			while (!finished)
			{
				finished = queue.Update(Time.deltaTime);
				yield return null;
			}
		}
	}
}
