/*
 * Opens the tile sets popup, with no flags and no data, when invoked.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class InterfaceTileSetButton : MonoBehaviour
    {


        public void OpenTilesetPU()
        {
            PopupManager.Instance.ShowPU(PopupType.TileSets, OpenFlags.None, null);
        }
    }

}
