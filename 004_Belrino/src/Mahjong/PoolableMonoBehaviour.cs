/*
 * Abstract MonoBehaviour base for IPoolable components, leaving CleanUp to each subclass.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public abstract class PoolableMonoBehaviour : MonoBehaviour, IPoolable
	{
		public abstract void CleanUp();
	}
}
