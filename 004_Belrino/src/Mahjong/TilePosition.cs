using System;

namespace Belrino.Mahjong
{
	/// <summary>
	/// A tile's place on the board grid: X and Y in half-tile steps, Z the layer. Two positions
	/// are equal when all three match.
	/// </summary>
	[Serializable]
	public struct TilePosition : IEquatable<TilePosition>
	{
		[UnityEngine.SerializeField]
		private int x;
		[UnityEngine.SerializeField]
		private int y;
		[UnityEngine.SerializeField]
		private int z;

		/// <summary>
		/// A position on the bottom layer.
		/// </summary>
		public TilePosition(int x, int y) : this(x, y, 0)
		{
		}

		public TilePosition(int x, int y, int z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public int X
		{
			get { return x; }
		}

		public int Y
		{
			get { return y; }
		}

		public int Z
		{
			get { return z; }
		}

		public static bool operator ==(TilePosition c1, TilePosition c2)
		{
			return c1.Equals(c2);
		}

		public static bool operator !=(TilePosition c1, TilePosition c2)
		{
			return !c1.Equals(c2);
		}

		public override bool Equals(object obj)
		{
			if (obj is TilePosition)
			{
				var other = (TilePosition)obj;
				return Equals(other);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return new { this.X, this.Y, this.Z }.GetHashCode();
		}

		public bool Equals(TilePosition other)
		{
			return x == other.X && y == other.Y && z == other.Z;
		}

		public override string ToString()
		{
			return "TilePosition: X:" + x + " Y:" + y + " Z:" + z;
		}
	}
}
