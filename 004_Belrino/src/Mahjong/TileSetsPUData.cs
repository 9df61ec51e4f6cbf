/*
 * Popup data that carries the level starter for the tile sets popup.
 */
namespace Belrino.Mahjong
{
    public class TileSetsPUData : PopupBase.PopupDataBase
    {
        public ILevelStartLocation levelStarter;
    }
}
