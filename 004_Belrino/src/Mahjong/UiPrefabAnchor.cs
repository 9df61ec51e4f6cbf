/*
 * Creates buttonPrefab as a child in Awake, keeping its local transform values. When blockButton
 * is set it disables the Button component, which the prefab must have.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
  public class UiPrefabAnchor : MonoBehaviour
  {
    [SerializeField]
    private GameObject buttonPrefab;

    [SerializeField]
    private bool blockButton;


    private GameObject go;


    private void Awake()
    {
      Assert.IsTrue(buttonPrefab != null, "buttonPrefab != null");

      go = Instantiate(buttonPrefab);

      go.transform.SetParent(transform, false);

      if (blockButton)
      {
        go.GetComponent<Button>().enabled = false;
      }
    }
  }
}
