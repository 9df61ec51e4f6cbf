/*
 * A tile model that copies LuggageType from its source data and writes it back into every
 * Luggage-typed snapshot, so the value survives a round trip through GetTileData.
 */
namespace Belrino.Mahjong
{
	public class LuggageTileModel : TileModel
	{
		public LuggageTileModel(TileData tileData) : base(tileData)
		{
            this.LuggageType = tileData.LuggageType;
		}

        public LuggageType LuggageType { get; private set; }

		public override TileData GetTileData()
		{
			return new TileData(Bounds, TileType.Luggage, StoneType)
            {
                LuggageType = this.LuggageType
            };
		}

		public override string ToString()
		{
			return base.ToString() + " LuggageTile";
		}
	}
}
