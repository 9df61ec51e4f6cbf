/*
 * Shows one slot symbol. Init must run first to store the provider. CreateNew then copies the
 * provider's image for the given WS value (sprite, local position and size) onto this slot's
 * image, and shows the power-up background for power-up values.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Belrino.Mahjong
{
  /// <summary>
  /// Controls a slot with mahjong tiles as symbols.
  /// </summary>
  public class TileSetSlot : MonoBehaviour
  {
    [SerializeField]
    private Image powerUpBackgroundImage;

    [SerializeField]
    private Image winningSymbolImage;


    /// <summary>
    /// Holds the value passed to the latest CreateNew.
    /// </summary>
    public PopupSlotMachine.WS PriceIconType
    {
      get;
      private set;
    }

    private WSProvider WSProvider
    {
      get;
      set;
    }


    public void Init(WSProvider wsProvider)
    {
      Assert.IsTrue(wsProvider != null, "slotsIconProvider != null");

      WSProvider = wsProvider;
    }

    public void CreateNew(PopupSlotMachine.WS ws)
    {
      PriceIconType = ws;

      // The background is visible only for PowerUpBomb, PowerUpShuffle and PowerUpTime.
      powerUpBackgroundImage.enabled = ws == PopupSlotMachine.WS.PowerUpBomb || ws == PopupSlotMachine.WS.PowerUpShuffle || ws == PopupSlotMachine.WS.PowerUpTime;

      // Needs Init to have run first, since WSProvider is unset until then.
      var winningSymbol = WSProvider[ws];
      Assert.IsTrue(winningSymbol != null);

      winningSymbolImage.sprite = winningSymbol.sprite;
      winningSymbolImage.rectTransform.localPosition = winningSymbol.rectTransform.localPosition;
      winningSymbolImage.rectTransform.sizeDelta = winningSymbol.rectTransform.sizeDelta;
    }


    private void Awake()
    {
      Assert.IsTrue(powerUpBackgroundImage != null, "powerUpBackgroundImage != null");
      Assert.IsTrue(winningSymbolImage != null, "winningSymbolImage != null");
    }
  }
}
