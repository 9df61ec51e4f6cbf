/*
 * Trunk tile model whose Bounds reports an enlarged footprint while BaseBounds keeps the size from
 * its data, so GetTileData rebuilds the original bounds with the stone and luggage type.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class TrunkTileModel : TileModel
	{
		public TrunkTileModel( TileData tileData ) : base( tileData )
		{
			LuggageType = tileData.LuggageType;
		}

		public LuggageType LuggageType { get; private set; }
		public bool IsOpen { get; set; }
		private TileBounds trunkBounds;

		/// <summary>
		/// The base setter stores the given value as BaseBounds, and the getter returns only the
		/// enlarged copy: same position, size grown by 4 wide and 2 high, so 2×2 becomes 6×4.
		/// </summary>
		public override TileBounds Bounds
		{
			get { return trunkBounds; }
			set
			{
				base.Bounds = value;
				trunkBounds = new TileBounds( value.Position,
																			value.Size + new TileSize { Width = 4, Height = 2 } );
			}
		}

		#region Utility

		public override TileData GetTileData()
		{
			return new TileData( BaseBounds, TileType.Trunk, StoneType )
			{
				LuggageType = LuggageType
			};
		}

		public override string ToString()
		{
			return base.ToString() + " TrunkTile";
		}

		#endregion
	}
}
