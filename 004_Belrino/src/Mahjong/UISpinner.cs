/*
 * Turns spinObject about its negative z axis by speed degrees per second; a speed of 90 gives a
 * quarter turn each second.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class UISpinner : MonoBehaviour
    {
        [SerializeField]
        private float speed;

        [SerializeField]
        private Transform spinObject;

        private void Awake()
        {
            Assert.IsTrue(spinObject != null, "spinObject != null");
        }

        private void Update()
        {
            spinObject.transform.Rotate(Vector3.back * speed * Time.deltaTime);
        }
    }
}
