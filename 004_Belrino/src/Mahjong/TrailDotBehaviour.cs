/*
 * Flies a dot sprite to a target with scaling, a glow fade-in and a trail, then plays a hit effect
 * and removes itself. FlyToTarget runs the parallel animation from GetFlyAnimation, which uses one
 * of two bezier paths. It then detaches both particle systems so they outlive the dot.
 */
using UnityEngine;
using UnityEngine.Assertions;

using Random = UnityEngine.Random;
using CommandLibrary;

namespace Belrino.Mahjong
{
	public class TrailDotBehaviour : MonoBehaviour
	{
		private const float FlyDuration = 0.3f;
		private const float FlyDotScale = 0.8f;
		private const float FlyDotEndScale = 0.15f;
		private const int SortingOrder = 90;

		[SerializeField] private ParticleSystem trailParticles;
		[SerializeField] private ParticleSystem hitParticles;

		private SpriteRenderer dotRenderer;
		private SpriteRenderer glowRenderer;

		private void Awake()
		{
			Assert.IsTrue(trailParticles != null, "trailParticles != null");
			Assert.IsTrue(hitParticles != null, "hitParticles != null");

			dotRenderer = GetComponentInChildren<SpriteRenderer>();
			Assert.IsTrue(dotRenderer != null, "dotRenderer != null");

			glowRenderer = transform.Find("Glow")
				.GetComponent<SpriteRenderer>();
			Assert.IsTrue(glowRenderer != null, "glowRenderer != null");
		}

		public System.Collections.Generic.IEnumerator<
			CommandDelegate> FlyToTarget(
			Vector3 targetPosition,
			Transform specialFace = null)
		{
			trailParticles.Play();

			dotRenderer.sortingOrder = SortingOrder;
			// The glow draws one order above the dot: 91 over 90.
			glowRenderer.sortingOrder = SortingOrder + 1;

			yield return GetFlyAnimation(targetPosition, specialFace);

			PlayDotHitParticles();

			// PlayDotHitParticles must run first because it unparents both particle systems.
			// Destroying the dot then leaves them to finish, and they are removed after 5 s and 10
			// s.
			Destroy(gameObject);
			Destroy(trailParticles.gameObject, 5f);
			Destroy(hitParticles.gameObject, 10f);
		}

		private CommandDelegate GetFlyAnimation(Vector3 targetPosition,
			Transform specialFace = null)
		{
			var list = new System.Collections.Generic.List<CommandDelegate>();

			// The scale rises to 0.8 in 0.12 s, then falls to 0.15 in 0.18 s, matching the 0.3 s
			// flight.
			list.Add(Commands.Sequence(
				Commands.ScaleTo(transform, FlyDotScale, 0.4f * FlyDuration,
					Ease.InOutSin()),
				Commands.ScaleTo(transform, FlyDotEndScale, 0.6f * FlyDuration,
					Ease.InOutSin())));

			list.Add(Commands.AlphaTo(glowRenderer, 1f, 0.4f * FlyDuration,
				Ease.InSin()));

			if (specialFace)
			{
				list.Add(
					Commands.Coroutine(() =>
						GetDotMovementForSpecial(targetPosition, specialFace)));
			}
			else
			{
				list.Add(Commands.Coroutine(() =>
					GetDotMovement(targetPosition)));
			}

			return Commands.Parallel(list.ToArray());
		}

		private System.Collections.Generic.IEnumerator<
			CommandDelegate> GetDotMovement(Vector3 targetPosition)
		{
			// set sorting position to move in front of the target
			targetPosition.z -= 1;
			var pos = transform.position;
			pos.z = targetPosition.z;
			transform.position = pos;

			// Both control points sit at the start's x and the target's y, so the dot first moves
			// mostly toward the target's height and then sideways.
			var midPosition = new Vector3(transform.position.x,
				targetPosition.y, targetPosition.z);

			yield return Commands.MoveAlongBezier(transform, midPosition,
				midPosition, targetPosition, FlyDuration, Ease.InSin());
		}

		private System.Collections.Generic.IEnumerator<
			CommandDelegate> GetDotMovementForSpecial(Vector3 targetPosition,
			Transform specialFace)
		{
			// set sorting position to move in front of the target
			targetPosition.z -= 1;
			var pos = transform.position;
			pos.z = targetPosition.z;
			transform.position = pos;

			var delta = targetPosition - pos;
			var normalized = delta.normalized;
			// The length of the bend is the upward part of the direction, but never less than 0.5,
			// so flat or downward flights still curve.
			var dot = Mathf.Max(Vector3.Dot(Vector3.up, normalized), .5f);
			var perpendicular = (dot * new Vector3(-normalized.y, normalized.x));
			var objDelta = (specialFace.position - transform.position);
			var firstTwoPoints = 1f;

			// Points the bend away from specialFace. Example: start (0,0), target (4,0) and face
			// (2,1) give a perpendicular of (0,0.5), which points toward the face. The sign
			// becomes -1, so the control points are (0,-0.5) and (1.2,-0.5).
			if (Vector3.Dot(perpendicular, objDelta) > 0)
			{
				firstTwoPoints = -1f;
			}

			var midPosition = pos + FlyDuration * delta + firstTwoPoints * perpendicular;

			yield return Commands.MoveAlongBezier(transform,
				pos + firstTwoPoints * perpendicular, midPosition,
				targetPosition, FlyDuration, Ease.InSin());
		}

		private void PlayDotHitParticles()
		{
			hitParticles.Play();
			trailParticles.transform.parent = null;
			hitParticles.transform.parent = null;
		}
	}
}
