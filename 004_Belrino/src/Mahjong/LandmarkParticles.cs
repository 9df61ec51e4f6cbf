/*
 * Holds two inspector-assigned particle systems, one for a match and one for a failed match, and
 * emits a requested number of particles from either.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class LandmarkParticles : MonoBehaviour
	{
		#region Serialized Variables
		#pragma warning disable 0649
		[SerializeField]
		private ParticleSystem matchParticles;
		[SerializeField]
		private ParticleSystem matchFailParticles;
		#pragma warning restore 0649
		#endregion

		#region Private Methods
		private void PlayMatchParticles(int emitCount)
		{
			// Emit spawns emitCount particles immediately, independent of the system's own
			// emission rate.
			matchParticles.Emit(emitCount);
		}

		private void PlayMatchFailParticles(int emitCount)
		{
			matchFailParticles.Emit(emitCount);
		}
		#endregion

		private void Awake()
		{
			Assert.IsTrue(matchParticles != null, "matchParticles != null");
			Assert.IsTrue(matchFailParticles != null, "matchFailParticles != null");
		}
	}
}
