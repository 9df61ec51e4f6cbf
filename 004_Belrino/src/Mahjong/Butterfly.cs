/*
 * Animates a butterfly. Init places it at a random point on the edge of a fixed rectangle and
 * starts a flap loop that squashes and restores a child transform, while Update turns that child
 * to face its direction of travel. FlytoTarget moves the object to TargetTransform with a sideways
 * sine wiggle on the child. FlyUpAndOut spirals the child outward, calls an optional callback,
 * flies to another edge point and destroys the object. Both flights run as command queues on
 * coroutines, and the shared flapSpeed field sets how long each half-flap takes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommandLibrary;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class Butterfly : MonoBehaviour
	{
		[SerializeField] private Transform subMovementTrans;

		private bool isFlapping;
		private Vector3 lastPos;
		private bool isFlyingOut;
		private Coroutine flyToTargetRoutine;
		/// <summary>
		/// Seconds for each half of a flap, so larger values flap slower; FlapCommands reads it on
		/// every pass, so the flight methods can change it mid-loop.
		/// </summary>
		private float flapSpeed = 0.2f;

		public Transform TargetTransform { get; set; }

		private void Awake()
		{
			Assert.IsTrue(subMovementTrans != null);
		}

		private IEnumerator<CommandDelegate> ButterflyUICOmmands(System.Action callback)
		{
			// With no callback the command sequence ends at once.
			if(callback == null) { yield break;	}

			yield return Commands.Do(() =>
			{
				callback();
			});
		}

		private IEnumerator<CommandDelegate> FlapCommands()
		{
			var normal = Vector3.one;
			var flapped = new Vector3(0.3f, 1, 0);

			// Loops until StopFlapping clears the flag; the flag is read only between full flaps,
			// so the current squash-and-restore pair finishes first.
			while(this.isFlapping)
			{
				yield return Commands.ScaleTo(subMovementTrans, flapped, this.flapSpeed, Ease.InOutSin());
				yield return Commands.ScaleTo(subMovementTrans, normal, this.flapSpeed, Ease.InOutSin());
			}
		}

		private void Update()
		{
			// Both positions are scaled by the same factor, so only the direction matters to the
			// later Atan of x/y.
			Vector3 direction = (subMovementTrans.position * 1000.1f - this.lastPos * 1000.1f);

			// A zero y would divide by zero in x/y, so it is nudged; purely sideways travel then
			// gives a ratio large enough for roughly plus or minus 90 degrees.
			if(Mathf.Approximately(direction.y, 0))
			{
				direction += new Vector3(0, 0.1f, 0);
			}

			// lastPos only advances after more than 0.1 units of travel, so tiny moves accumulate
			// and the heading is not recomputed every frame.
			if(Vector3.Distance(this.lastPos, subMovementTrans.position) > 0.1f)
			{
				// Atan gives -90 to 90 degrees and the sign is flipped so positive x turns
				// clockwise; when y is below zero, 180 is added to cover the lower half. Example:
				// direction (1, 1) gives -45, straight up gives 0 and straight down gives 180.
				var rotation = Mathf.Atan(direction.x / direction.y) * -180 / Mathf.PI;
				if(direction.y < 0)
				{
					rotation += 180f;
				}

				subMovementTrans.localRotation = Quaternion.Euler(new Vector3(0, 0, rotation));

				this.lastPos = subMovementTrans.position;
			}
		}

		public void FlytoTarget(System.Action cb)
		{
			// A new call replaces an earlier flight, so two queues never move the object at once.
			if(this.flyToTargetRoutine != null)
			{
				StopCoroutine(this.flyToTargetRoutine);
			}

			var queue = new CommandQueue("ButterflyFlyToTarget");
			// The target position is read once here, so the flight ends where the target was at
			// call time; TargetTransform must be set before this call.
			var position = this.TargetTransform.position;
			var subMovX = Random.value > 0.5 ? 1 : -1;
			var distance = 1.0f;
			// The Ref lets ChangeTo drive the local distance from 1 to 0 over two seconds while
			// SinePosition reads the same value each frame.
			var refDis = new Ref<float>(() => distance, value => distance = value);

			queue.Enqueue(Commands.Parallel(
				Commands.ChangeTo(refDis, 0, 2, Ease.InOutSin()),
				Commands.MoveTo(this.gameObject, position, 2, Ease.InOutSin()),
				Commands.Coroutine(() => SinePosition(refDis, subMovX, 2))
			));

			queue.Enqueue(
				Commands.Do(() =>
				{
					// After arrival the flap slows to 1.5 seconds per half-flap, and the handle is
					// cleared so FlyUpAndOut will not stop a finished queue.
					flapSpeed = 1.5f;

					if(cb != null) { cb(); }

					this.flyToTargetRoutine = null;
				})
			);

			this.flyToTargetRoutine = StartCoroutine(queue.WaitTillFinished());
		}

		/// <summary>
		/// Offsets the child sideways by sin(value * fullWaveCount * 2) * PI * amplitude each frame
		/// while the value is above 0. Example with fullWaveCount 2 and amplitude 1: value 0.5
		/// gives sin(2) * PI, about 2.86, and the offset shrinks toward 0 as the value falls.
		/// </summary>
		private IEnumerator<CommandDelegate> SinePosition(Ref<float> refValue, float amplitude, int fullWaveCount)
		{
			while(refValue.Value > 0)
			{
				yield return Commands.Do(() =>
				{
					subMovementTrans.localPosition = new Vector3(Mathf.Sin(refValue.Value * fullWaveCount * 2f) * Mathf.PI * amplitude, 0, 0);
				});

				yield return Commands.WaitForFrames(1);
			}
		}

		/// <summary>
		/// Places the child on a spiral starting at its current z rotation: as the value rises from
		/// 0 to 1, the angle grows by 2 * PI * circles and the radius by circles. Both are scaled
		/// by factor and by a random sign that turns the whole spiral half a turn. With circles 2
		/// and factor 1, the child ends about 2 units out after two turns.
		/// </summary>
		private IEnumerator<CommandDelegate> SpiralPosition(Ref<float> refValue, float factor, int circles)
		{
			var startAngle = this.subMovementTrans.localRotation.eulerAngles.z * Mathf.PI / 180;

			var direction = Random.value > 0.5f ? 1 : -1;
			while(refValue.Value < 1)
			{
				yield return Commands.Do(() =>
				{
					subMovementTrans.localPosition = new Vector3(Mathf.Cos(startAngle + refValue.Value * Mathf.PI * 2 * circles) * refValue.Value * circles, Mathf.Sin(startAngle + refValue.Value * Mathf.PI * 2 * circles) * refValue.Value * circles, 0) * factor * direction;
				});

				yield return Commands.WaitForFrames(1);
			}
		}

		public void FlyUpAndOut(System.Action coinCallback = null)
		{
			// The flag is never reset, so only the first call takes effect.
			if(this.isFlyingOut) { return; }

			this.isFlyingOut = true;

			// Cancels a flight to the target so it does not fight the spiral and exit move.
			if(this.flyToTargetRoutine != null)
			{
				this.StopCoroutine(this.flyToTargetRoutine);
				this.flyToTargetRoutine = null;
			}

			var queue = new CommandQueue("ButterflyFlyUpAndOut");

			// Fast flapping during take-off, eased to 0.15 after one second.
			this.flapSpeed = 0.1f;

			var spiralRefValue = 0f;
			var spiralRef = new Ref<float>(() => spiralRefValue, (value) => spiralRefValue = value);

			// All branches start together: the scale to 1 and the spiral each run for two seconds.
			// After a one-second wait, the callback fires and the object starts moving to a random
			// edge point, then the child is moved back to zero.
			queue.Enqueue(
					Commands.Parallel(
						Commands.ScaleTo(transform, 1, 2, Ease.InSin()),
						Commands.ChangeTo(spiralRef, 1f, 2, Ease.OutSin()),
						Commands.Coroutine(() => SpiralPosition(spiralRef, 1, 2)),
						Commands.Sequence(
							Commands.WaitForSeconds(1),
							Commands.Coroutine(() => ButterflyUICOmmands(coinCallback))
						),
						Commands.Sequence(
							Commands.WaitForSeconds(1),
							Commands.Do(() => this.flapSpeed = .15f),
							Commands.MoveTo(this.gameObject, GetRandomBoardSidePositon(), 1, Ease.InSin(), true),
							Commands.MoveTo(this.subMovementTrans, Vector3.zero, 1, Ease.InSin(), true)
						)
					)
				);

			queue.Enqueue(
				Commands.Do(() =>
				{
					// Destruction comes only after the whole parallel step has finished.
					Destroy(this.gameObject);
				})
			);

			StartCoroutine(queue.WaitTillFinished());
		}

		private void StartFlapping()
		{
			this.isFlapping = true;

			var queue = new CommandQueue("ButterflyFlapping");
			queue.Enqueue(
				Commands.Coroutine(FlapCommands)
			);
			StartCoroutine(queue.WaitTillFinished());
		}

		private void StopFlapping()
		{
			this.isFlapping = false;
		}

		public void Init()
		{
			// Starts at a random edge point, the same kind of point FlyUpAndOut exits to.
			transform.localPosition = GetRandomBoardSidePositon();

			StartFlapping();
		}

		private Vector3 GetRandomBoardSidePositon()
		{
			var side = Vector3.zero;

			// Integer Random.Range excludes the upper bound, so the result is 0 to 3 and each case
			// is reachable; the points lie on the edges of a rectangle spanning roughly x -5 to 14
			// and y -20 to 5.
			switch(Random.Range(0, 4))
			{
				case 0:// top
					{
						side += new Vector3(Random.Range(-4f, 14f), 5, 0);
						break;
					}
				case 1:// right
					{
						side += new Vector3(14, Random.Range(-20f, 5f), 0);
						break;
					}
				case 2:// bottom
					{
						side += new Vector3(Random.Range(-4f, 14f), -20, 0);
						break;
					}
				case 3:// left
					{
						side += new Vector3(-5, Random.Range(-20f, 5f), 0);
						break;
					}
			}

			return side;
		}
	}
}
