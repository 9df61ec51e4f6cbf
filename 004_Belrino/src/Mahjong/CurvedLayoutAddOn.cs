/*
 * Whenever inspector values change (OnValidate), lays out the listed objects whose parents are
 * active along an arc. Each object's offset from the center sets a downward y shift of |offset| ×
 * yOffset and a z rotation of −offset × curveFactor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class CurvedLayoutAddOn : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] objects;
		[SerializeField]
		private float curveFactor;
		[SerializeField]
		private float yOffset;

		public void OnValidate()
		{
			List<GameObject> result = new List<GameObject>();
			Array.ForEach(objects, o =>
			{
				// The filter tests the parent's own active flag, not the object's.
				if (o.transform.parent.gameObject.activeSelf) {
					result.Add(o);
				}
			});

			// For 3 items the center is 2 and the offsets are 1, 0, -1; for 4 items the center is
			// 3 and the offsets are 2, 1, 0, -1.
			float center = result.Count / 2f + 0.5f;
			for (int i = 0; i < result.Count; i++) {
				float num = center - i - 1;
				result[i].transform.localPosition = new Vector3 {x = 0, y = Math.Abs(num) * -yOffset, z = 0};
				result[i].transform.localRotation = Quaternion.Euler(new Vector3 {z = -num*curveFactor});
			}
		}
	}
}
