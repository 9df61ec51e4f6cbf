/*
 * Relays its two public calls to the actions stored by InjectActions, which must run first because
 * each call invokes its action directly.
 */
using System;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class StampEffectAnimation : MonoBehaviour
	{
		private Action movedInAction;
		private Action movedOutAction;

		public void InjectActions(Action moveIn, Action moveOut)
		{
			movedInAction = moveIn;
			movedOutAction = moveOut;
		}

		public void SignMovedIn()
		{
			movedInAction();
		}

		public void OnSignMovedOut()
		{
			movedOutAction();
		}
	}
}
