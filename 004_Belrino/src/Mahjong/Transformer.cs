/*
 * While isOn is set, pins this object's world position to position every frame.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
  public class Transformer : MonoBehaviour
  {
    public Vector3 position;
    public bool isOn;


    private void Update()
    {
      if (!isOn)
      {
        return;
      }

      transform.position = position;
    }
  }
}
