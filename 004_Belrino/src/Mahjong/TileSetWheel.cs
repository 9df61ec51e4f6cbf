/*
 * Animates one reel as a vertical strip of slots that scrolls down, recycles itself and snaps onto
 * a slot when told to stop. StartSpin accelerates the reel after a per-index delay and waits for
 * StopFlag, which the popup sets. It then settles the strip and records WonIconType. Update moves
 * the strip only while running.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using CommandLibrary;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Assertions;
using Belrino.Extension;
using PWS = Belrino.Mahjong.PopupSlotMachine.WS;

namespace Belrino.Mahjong
{
	//--------------------------------------------------------------------------
	public class TileSetWheel : MonoBehaviour
	{
		//----------------------------------------------------------------------

		//-- Serialized  --------------------------------------------------------
		[SerializeField]
		private TileSetSlot[] slots;
		[SerializeField]
		private RectTransform wheel;

		#region Private Members

		/// <summary>
		/// Distance between neighbouring slots in the strip; one scroll step moves exactly this
		/// far.
		/// </summary>
		private static readonly float slotHeight = 170;

		#endregion

		#region Properties

		public float Speed { get; set; }

		public bool StopFlag { get; set; }

		public PWS WonIconType { get; private set; }

		private List<PWS> Icons { get; set; }

		private PWS RandomWS => Icons[UnityEngine.Random.Range(0, Icons.Count)];

		#endregion

		public void Init(WSProvider wsProvider)
		{
			Assert.IsTrue(wsProvider != null, "slotsIconProvider != null");
			
			Array.ForEach(slots, s => s.Init(wsProvider));
		}

		private bool running;

		public void ReDraw(List<PWS> icons)
		{
			Icons = icons;
			Array.ForEach(slots, s => s.CreateNew(RandomWS));
		}

		private void Update()
		{
			if (running)
			{
				var anchorY = wheel.anchoredPosition.y;

				var nextPos = anchorY + Speed * Time.deltaTime;

				// At -2500 units per second and 60 fps the strip moves about 41.7 per frame, so it
				// passes -170 and flips roughly every fifth frame.
				if (nextPos <= -slotHeight)
				{
					FlipArray();
				}
				else
				{
					wheel.anchoredPosition = new Vector2(0, nextPos);
				}
			}
		}

		/// <summary>
		/// Shifts every symbol one slot down, gives slot 0 a new random symbol and drops the last
		/// slot's symbol. Resetting the position to 0 makes the strip look continuous.
		/// </summary>
		private void FlipArray()
		{
			var swap = PWS.Any;
			for (int i = 0; i < slots.Length; i++)
			{
				var tmp = slots[i].PriceIconType;
				if (i == 0)
				{
					slots[i].CreateNew(RandomWS);
				}
				else
				{
					slots[i].CreateNew(swap);
				}
				swap = tmp;
			}

			wheel.anchoredPosition = Vector2.zero;
		}

		public IEnumerator<CommandDelegate> StartSpin(int index)
		{
			// WonIconType reads Any until the wheel has settled.
			WonIconType = PWS.Any;

			AudioController.Instance.PlayAudio(SoundEffectType.SlotsWheelStarted);

			running = true;
			var refSpeed = new Ref<float>(() => Speed, v => Speed = v);

			// Accelerate
			yield return Commands.WaitForSeconds((index + 1) * 0.45f);
			// The stagger delays wheel 0 by 0.45 s, wheel 1 by 0.9 s and so on; the reel then
			// eases to -2500 over 0.25 s.
			yield return Commands.ChangeTo(refSpeed, -2500, 0.25, Ease.OutSin());

			while(!StopFlag)
			{
				yield return null;
			}

			//Decelerate
			running = false;
			Speed = 0;

			var parallels = new List<CommandDelegate>();
			// The strip settles on the nearer slot: below -85 (half a slot) it goes to -170 and
			// slot 1 wins; otherwise it goes to 0 and slot 2 wins.
			var endPos = wheel.anchoredPosition.y < -slotHeight / 2f ? -slotHeight : 0;			
			var winIndex = wheel.anchoredPosition.y < -slotHeight / 2f ? 1 : 2;

			parallels.Add(Commands.MoveTo(wheel.transform, new Vector3(0, endPos, 0), 0.7f, Ease.OutBounce(), true));
			parallels.Add(Commands.Do(() => { AudioController.Instance.PlayAudio(SoundEffectType.SlotsWheelStopped); }));

			yield return Commands.Parallel(parallels.ToArray());

			WonIconType = slots[winIndex].PriceIconType;
		}
	}
}
