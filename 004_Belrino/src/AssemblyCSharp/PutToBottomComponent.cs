/*
 * Whenever enabled, moves its transform to its parent's last sibling slot.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class PutToBottomComponent : MonoBehaviour {

		public PutToBottomComponent ()
		{
		}

		void OnEnable(){
			transform.SetAsLastSibling ();
		}
	}
}
