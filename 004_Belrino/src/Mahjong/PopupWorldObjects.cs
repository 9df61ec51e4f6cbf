/*
 * Keeps one instance of a given prefab under the anchor and replaces the previous one on each
 * InitBackground call.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Belrino.Extension;

namespace Belrino.Mahjong
{
	public class PopupWorldObjects : MonoBehaviour
	{
		[SerializeField]
		private RectTransform anchor;

		private GameObject currentObj = null;
        		
		public void InitBackground(GameObject obj) 
		{
			Destroy(currentObj);
			currentObj = Instantiate(obj);
			// Passing false keeps the prefab's local layout under the anchor.
			currentObj.transform.SetParent(anchor, false);
		}
        
		private void Awake()
		{
			Assert.IsTrue(anchor != null, "anchor != null");
		}
	}
}
