/*
 * Moves its transform in world space by speed units per second; for example, (1,0,0) shifts it one
 * unit right each second. It can restore the local position it had when enabled.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    
    public class AutoMover : MonoBehaviour
    {
        [SerializeField]
        private bool resetPositionOnDisable;

        [SerializeField]
        private Vector3 speed;

        private Vector3 basePos;

        #region unit flow

        private void OnEnable()
        {
            basePos = this.transform.localPosition;
        }

        private void Update()
        {
            transform.position += speed * Time.deltaTime;
        }

        private void OnDisable()
        {
            if (resetPositionOnDisable)
            {
                transform.localPosition = basePos;
            }
        }

        #endregion
    }
}
