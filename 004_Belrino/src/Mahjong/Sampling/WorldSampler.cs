/*
 * Declares WorldSampler as an empty class with no members.
 */
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

namespace Belrino.Mahjong.Sampling
{
	public class WorldSampler
	{
	}
}
