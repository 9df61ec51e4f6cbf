/*
 * Shows a banner for a win, a loss or a stage number, and lets a command sequence wait until the
 * banner has finished playing. Each public trigger wraps Animate. Animate writes the text, waits
 * for the animator's hidden state, fires the trigger, then waits for the animator to leave hidden
 * and come back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using CommandLibrary;

namespace Belrino.Mahjong
{
	public class StageBannerBehaviour : MonoBehaviour
	{
		private Animator animator;
		private Text text;

		private static readonly int HiddenHash = Animator.StringToHash("StageBannerHidden");

		public IEnumerator<CommandDelegate> TriggerWon()
		{
			Action action = () => animator.SetTrigger("win");

			yield return Commands.Coroutine(() => Animate("YOU WON", action));
		}

		public IEnumerator<CommandDelegate> TriggerLost()
		{
			Action action = () => animator.SetTrigger("fail");

			yield return Commands.Coroutine(() => Animate("YOU LOST", action));
		}

		public IEnumerator<CommandDelegate> TriggerIndex(int index)
		{
			// The index is zero-based, so index 0 shows STAGE 1.
			var stageNumber = index + 1;
			var action = new Action(() => animator.SetTrigger("nextStage"));

			yield return Commands.Coroutine(() => Animate("STAGE " + stageNumber, action));
		}

		private void Awake()
		{
			animator = GetComponentInChildren<Animator>();
			text = GetComponentInChildren<Text>();
		}

		private IEnumerator<CommandDelegate> Animate(string str,
			Action action)
		{
			text.text = str;

			// Together, the three waits end the coroutine only after a full cycle from hidden,
			// through showing, and back to hidden.
			while (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != HiddenHash)
			{
				yield return null;
			}

			action();

			while (animator.GetCurrentAnimatorStateInfo(0).shortNameHash == HiddenHash)
			{
				yield return null;
			}

			while (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != HiddenHash)
			{
				yield return null;
			}
		}
	}
}
