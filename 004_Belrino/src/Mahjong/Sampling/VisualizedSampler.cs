/*
 * Sampler that also keeps the GameController it was given; it passes true as the base Sampler's
 * third argument and asserts that the controller is not null.
 */
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

namespace Belrino.Mahjong.Sampling
{
	public class VisualizedSampler : Sampler
	{
		private readonly GameController controller;

		public VisualizedSampler(GameController controller, LevelData levelData, SamplerLogic samplerLgic) : base(levelData, samplerLgic, true)
		{
			Assert.IsTrue(controller != null, "controller != null");

			this.controller = controller;
		}
	}
}
