/*
 * Result type with no data, only a parameterless constructor.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class SpecialResult
	{
		public SpecialResult()
		{
		}
	}
}
