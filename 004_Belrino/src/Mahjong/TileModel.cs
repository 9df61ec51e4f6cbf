/*
 * Board-tile logic: an abstract model keeps a list of neighbouring tiles for each of six
 * directions and derives its covered, covering, blocked and stone flags from them. Every
 * AddNeighbour or RemoveNeighbour call recomputes those flags through UpdateStatus. Links have to
 * be added on both tiles, because Clear walks this tile's lists and removes itself from the
 * opposite list of each neighbour, collecting the neighbours that were blocked beforehand. Static
 * factories map TileData's type and special type to concrete subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Belrino.Mahjong.Sampling;

namespace Belrino.Mahjong
{
	public abstract class TileModel
	{
		private TileBounds bounds;

		/// <summary>
		/// Keyed by single direction flags; ResetNeighbours creates all six keys, and HasNeighbour
		/// and Clear index them without checking.
		/// </summary>
		public Dictionary<NeighbourFlags, List<TileModel>> Neighbours;

		public abstract TileData GetTileData();

		/// <summary>
		/// Bounds goes through the virtual setter, so a subclass override such as the trunk's runs
		/// before the subclass constructor body. HasStoneProperty is only a first guess:
		/// ResetNeighbours calls UpdateStatus, which for a Normal stone with no neighbours sets it
		/// back to false.
		/// </summary>
		protected TileModel( TileData tileData )
		{
			Assert.IsTrue( tileData != null, "tileData != null" );
			this.Bounds = tileData.Bounds;
			this.StoneType = tileData.StoneType;
			this.HasStoneProperty = tileData.StoneType != StoneType.None;
			this.IsCleared = false;
			this.ResetNeighbours();
		}

		/// <summary>
		/// Special tiles are resolved by a second factory; any type not listed here yields null,
		/// which callers must handle.
		/// </summary>
		public static TileModel Create( TileData data )
		{
			Assert.IsTrue( data != null, "data != null" );
			switch ( data.Type )
			{
				case TileType.Face:
					return new FaceTileModel( data );
				case TileType.Special:
					return SpecialTileModel.Create( data );
				case TileType.Golden:
					return new GoldenTileModel( data );
				case TileType.Teddy:
					return new TeddyTileModel( data );
				case TileType.Block:
					return new BlockTileModel( data );
				case TileType.Trunk:
					return new TrunkTileModel( data );
				case TileType.Luggage:
					return new LuggageTileModel( data );
			}
			return null;
		}

		#region Properties

		public bool HasStoneProperty { get; set; }

		public bool IsBlocked { get; private set; }

		public bool IsCovered { get; private set; }

		public bool IsCovering { get; private set; }

		public bool IsCleared { get; private set; }

		public StoneType StoneType { get; private set; }

		public virtual TileBounds Bounds
		{
			get { return BaseBounds; } set { BaseBounds = value; }
		}

		public TileBounds BaseBounds { get; set; }

		/// <summary>
		/// ORs together the keys whose lists are non-empty; one tile on the left and one above
		/// gives Left | UpperLayer.
		/// </summary>
		public NeighbourFlags NeighbourFlags
		{
			get
			{
				NeighbourFlags result = NeighbourFlags.None;
				foreach ( var neighbour in this.Neighbours )
				{
					if ( neighbour.Value.Count > 0 ) result |= neighbour.Key;
				}
				return result;
			}
		}

		#endregion

		#region Utility

		public override string ToString()
		{
			return "TileModel " + this.Bounds;
		}

		/// <summary>
		/// Tests each direction bit in the mask and returns true as soon as one has a neighbour, so
		/// a mask is an any-of test: Left | Right is true with only a left neighbour. UpdateStatus
		/// makes two separate calls when it needs both sides.
		/// </summary>
		public bool HasNeighbour( NeighbourFlags flags )
		{
			NeighbourFlags flag;
			// LEFT
			flag = NeighbourFlags.Left;
			if ( ( flags & flag ) == flag )
			{
				if ( this.Neighbours[ flag ].Count > 0 ) return true;
			}
			// RIGHT
			flag = NeighbourFlags.Right;
			if ( ( flags & flag ) == flag )
			{
				if ( this.Neighbours[ flag ].Count > 0 ) return true;
			}
			// UPPER
			flag = NeighbourFlags.UpperLayer;
			if ( ( flags & flag ) == flag )
			{
				if ( this.Neighbours[ flag ].Count > 0 ) return true;
			}
			// LOWER
			flag = NeighbourFlags.LowerLayer;
			if ( ( flags & flag ) == flag )
			{
				if ( this.Neighbours[ flag ].Count > 0 ) return true;
			}
			// TOP
			flag = NeighbourFlags.Top;
			if ( ( flags & flag ) == flag )
			{
				if ( this.Neighbours[ flag ].Count > 0 ) return true;
			}
			// BOTTOM
			flag = NeighbourFlags.Bottom;
			if ( ( flags & flag ) == flag )
			{
				if ( this.Neighbours[ flag ].Count > 0 ) return true;
			}
			return false;
		}

		public bool BlocksNeighbour( NeighbourFlags flags )
		{
			Debug.Log( "BlocksNeighbour not implemented yet" );
			return this.HasNeighbour( flags );
		}

		/// <summary>
		/// UpdateStatus runs once per added tile.
		/// </summary>
		public void AddNeighbours( NeighbourFlags type, List<TileModel> tiles )
		{
			tiles.ForEach( t => this.AddNeighbour( type, t ) );
		}

		/// <summary>
		/// Only this tile's side is linked; the other tile needs the matching opposite link for
		/// Clear to undo both. The duplicate check is skipped while sampling, and a duplicate is
		/// then simply stored twice.
		/// </summary>
		public void AddNeighbour( NeighbourFlags type, TileModel tile )
		{
			if ( !Sampler.isSampling )
			{
				Assert.IsTrue( !this.Neighbours[ type ].Contains( tile ), "!Neighbors[type].Contains(model)" );
			}
			this.Neighbours[ type ].Add( tile );
			this.UpdateStatus();
		}

		/// <summary>
		/// IsBlocked is read after the list removal but before UpdateStatus, so it still holds the
		/// pre-removal value. The result is true when the tile was blocked before the removal, even
		/// if it is still blocked afterwards, and is always false for LowerLayer removals.
		/// </summary>
		public bool RemoveNeighbour( NeighbourFlags type, TileModel tile )
		{
			if ( !Sampler.isSampling )
			{
				Assert.IsTrue( this.Neighbours[ type ].Contains( tile ), "Neighbors[type].Contains(model)" );
			}
			this.Neighbours[ type ].Remove( tile );
			bool wasBlocked = this.IsBlocked;
			this.UpdateStatus();
			return (wasBlocked && type != NeighbourFlags.LowerLayer);
		}

		/// <summary>
		/// Upper-layer tiles always count. A Friendly stone stops there, other tiles add both Left
		/// and Right lists, and super-envelope stone types also add Top and Bottom. A single side
		/// neighbour is included even though IsBlocked needs both sides for non-stone tiles.
		/// </summary>
		public List<TileModel> GetNeighborsBlockingThisTile()
		{
			List<TileModel> blockingNeighbors = new List<TileModel>();

			blockingNeighbors.AddRange( this.Neighbours[ NeighbourFlags.UpperLayer ] );

			if ( StoneType == StoneType.Friendly )
			{
				return blockingNeighbors;
			}

			blockingNeighbors.AddRange( this.Neighbours[ NeighbourFlags.Left ] );
			blockingNeighbors.AddRange( this.Neighbours[ NeighbourFlags.Right ] );

			if ( TileData.IsSuperEnvelopeStoneType( StoneType ) )
			{
				blockingNeighbors.AddRange( this.Neighbours[ NeighbourFlags.Top ] );
				blockingNeighbors.AddRange( this.Neighbours[ NeighbourFlags.Bottom ] );
			}
			return blockingNeighbors;
		}

		/// <summary>
		/// Only the neighbours' lists are changed while this tile's lists are iterated, so the
		/// iteration stays valid. Tiles above report through their LowerLayer list and are
		/// therefore never returned; tiles to the sides and below are returned when they were
		/// blocked before. This tile's own lists are left as they are.
		/// </summary>
		public List<TileModel> Clear()
		{
			List<TileModel> unblockedTiles = new List<TileModel>();

			this.Neighbours[ NeighbourFlags.Left ].ForEach( t =>
			{
				if ( t.RemoveNeighbour( NeighbourFlags.Right, this ) )
				{
					unblockedTiles.Add( t );
				}
			} );
			this.Neighbours[ NeighbourFlags.Right ].ForEach( t =>
			{
				if ( t.RemoveNeighbour( NeighbourFlags.Left, this ) )
				{
					unblockedTiles.Add( t );
				}
			} );
			this.Neighbours[ NeighbourFlags.LowerLayer ].ForEach( t =>
			{
				if ( t.RemoveNeighbour( NeighbourFlags.UpperLayer, this ) )
				{
					unblockedTiles.Add( t );
				}
			} );
			this.Neighbours[ NeighbourFlags.UpperLayer ].ForEach( t =>
			{
				if ( t.RemoveNeighbour( NeighbourFlags.LowerLayer, this ) )
				{
					unblockedTiles.Add( t );
				}
			} );
			this.Neighbours[ NeighbourFlags.Top ].ForEach( t =>
			{
				if ( t.RemoveNeighbour( NeighbourFlags.Bottom, this ) )
				{
					unblockedTiles.Add( t );
				}
			} );
			this.Neighbours[ NeighbourFlags.Bottom ].ForEach( t =>
			{
				if ( t.RemoveNeighbour( NeighbourFlags.Top, this ) )
				{
					unblockedTiles.Add( t );
				}
			} );
			IsCleared = true;

			return unblockedTiles;
		}

		/// <summary>
		/// Only the cleared flag is restored; neighbour links stay, and ResetNeighbours is needed
		/// to drop them.
		/// </summary>
		public void Reset()
		{
			this.IsCleared = false;
		}

		/// <summary>
		/// The capacity of 4 is only the initial list size, not a limit.
		/// </summary>
		public void ResetNeighbours()
		{
			this.Neighbours = new Dictionary<NeighbourFlags, List<TileModel>>();
			this.Neighbours.Add( NeighbourFlags.Left, new List<TileModel>( 4 ) );
			this.Neighbours.Add( NeighbourFlags.Right, new List<TileModel>( 4 ) );
			this.Neighbours.Add( NeighbourFlags.UpperLayer, new List<TileModel>( 4 ) );
			this.Neighbours.Add( NeighbourFlags.LowerLayer, new List<TileModel>( 4 ) );
			this.Neighbours.Add( NeighbourFlags.Top, new List<TileModel>( 4 ) );
			this.Neighbours.Add( NeighbourFlags.Bottom, new List<TileModel>( 4 ) );

			this.UpdateStatus();
		}

		#endregion

		#region Helper

		/// <summary>
		/// Covered means any tile above. Blocked is covered, or for non-Friendly tiles a neighbour
		/// on both the left and the right. Normal stones also become blocked with any side
		/// neighbour: a Normal tile with only a left neighbour is blocked, while a plain tile in
		/// the same spot is not. Super stones also count Top and Bottom. Friendly stones always
		/// have the property, and only covering blocks them.
		/// </summary>
		private void UpdateStatus()
		{
			this.IsCovered = this.HasNeighbour( NeighbourFlags.UpperLayer );
			this.IsCovering = this.HasNeighbour( NeighbourFlags.LowerLayer );

			IsBlocked = IsCovered;
			IsBlocked |= StoneType != StoneType.Friendly && HasNeighbour( NeighbourFlags.Left ) &&
			   HasNeighbour( NeighbourFlags.Right );

			switch ( StoneType )
			{
				case StoneType.Normal:
				case StoneType.OpaqueNormal:
					HasStoneProperty = IsCovered ||
					   HasNeighbour( NeighbourFlags.Left | NeighbourFlags.Right );
					IsBlocked |= HasStoneProperty;
					break;
				case StoneType.Super:
				case StoneType.OpaqueSuper:
					HasStoneProperty = IsCovered || HasNeighbour( NeighbourFlags.Left | NeighbourFlags.Right |
																									 NeighbourFlags.Top | NeighbourFlags.Bottom );
					IsBlocked |= HasStoneProperty;
					break;
				case StoneType.Friendly:
					HasStoneProperty = true;
					break;
				default:
					HasStoneProperty = false;
					break;
			}
		}

		#endregion
	}

	public abstract class SpecialTileModel : TileModel
	{
		protected SpecialTileModel( TileData tileData ) : base( tileData )
		{
			this.SpecialType = tileData.SpecialType;
		}

		public SpecialType SpecialType { get; set; }

		/// <summary>
		/// Maps Bomb, Hint and Time to their models; any other special type yields null.
		/// </summary>
		public static SpecialTileModel Create( TileData data )
		{
			Assert.IsTrue( data != null, "data != null" );
			switch ( data.SpecialType )
			{
				case SpecialType.Bomb:
					return new BombSpecialTileModel( data );
				case SpecialType.Hint:
					return new HintSpecialTileModel( data );
				case SpecialType.Time:
					return new TimeSpecialTileModel( data );
			}
			return null;
		}

		public override string ToString()
		{
			return base.ToString() + " SpecialTile: " + this.SpecialType;
		}
	}
}
