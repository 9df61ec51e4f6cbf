/*
 * On each enable, starts the MapTileIdle state at a random point in its cycle, with a random speed
 * between 0.9 and 1.1.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class DelayedAnimatorStart : MonoBehaviour 
{
	private Animator faceAnimator = null;

	void OnEnable () 
	{
		if (faceAnimator == null)
		{
			faceAnimator = GetComponent<Animator>();
		}
		Assert.IsTrue(faceAnimator != null, "faceAnimator != null");
        faceAnimator.Play("MapTileIdle", -1, Random.value);
		faceAnimator.speed = 0.9f + (Random.value * 0.2f);		
	}
}
