/*
 * Spins the object clockwise about its local z axis, speed degrees per second.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class RotatingComponent : MonoBehaviour
	{
		[SerializeField]
		private float speed;

		private void Update()
		{
			transform.Rotate(new Vector3() { z = 1 }, -speed * Time.deltaTime);
		}
	}
}
