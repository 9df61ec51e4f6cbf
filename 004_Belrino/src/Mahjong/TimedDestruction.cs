/*
 * Destroys its GameObject on the first frame that the serialized time, reduced by each frame's
 * delta, reaches zero or below.
 */
using UnityEngine;


namespace Belrino.Mahjong
{
    public class TimedDestruction : MonoBehaviour
    {
        //Variables
        [SerializeField] private float time;



        //Mono
        private void Update()
        {
            time -= Time.deltaTime;

            if (time <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
