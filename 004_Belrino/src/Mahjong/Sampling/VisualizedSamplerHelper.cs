/*
 * Scene component holding inspector settings for sampler logic type and sampling amount, plus a
 * CanSample flag other code can set.
 */
using System;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace Belrino.Mahjong.Sampling
{
	public class VisualizedSamplerHelper : MonoBehaviour
	{
		public enum SamplerLogicType
		{
			Dump,
			NotSoDump
		}

		[SerializeField]
		SamplerLogicType logicType;

		[SerializeField]
		int samplingAmount;

		public bool CanSample { get; set; }
	}
}
