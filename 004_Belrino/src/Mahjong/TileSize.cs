/*
 * Serializable width, height and depth triple with component-wise addition and subtraction.
 * Equality through ==, != and both Equals overloads compares only Width and Height, and
 * GetHashCode hashes the same two. Sizes that differ only in depth are therefore equal and hash
 * alike; for example, (2,1,0) == (2,1,3) is true.
 */
using System;

namespace Belrino.Mahjong
{
	[Serializable]
	public struct TileSize : IEquatable<TileSize>
	{
		[UnityEngine.SerializeField]
		private int width;
		[UnityEngine.SerializeField]
		private int height;
		[UnityEngine.SerializeField]
		private int depth;

		public TileSize(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int Width
		{
			get { return width; }
			set { width = value; }
		}

		public int Height
		{
			get { return height; }
			set { height = value; }
		}

		public int Depth
		{
			get { return depth; }
			set { depth = value; }
		}

		public static bool operator ==(TileSize c1, TileSize c2)
		{
			return c1.Equals(c2);
		}

		public static bool operator !=(TileSize c1, TileSize c2)
		{
			return !c1.Equals(c2);
		}

		public static TileSize operator +(TileSize c1, TileSize c2)
		{
			return new TileSize
			{
				width = c1.Width + c2.Width,
				height = c1.height + c2.height,
				depth = c1.depth + c2.depth
			};
		}

		public static TileSize operator -(TileSize c1, TileSize c2)
		{
			// Example: (3,2,1) - (1,1,1) gives (2,1,0), and components can go negative.
			return new TileSize
			{
				width = c1.Width - c2.Width,
				height = c1.height - c2.height,
				depth = c1.depth - c2.depth
			};
		}

		public override bool Equals(object obj)
		{
			if (obj is TileSize)
			{
				var other = (TileSize)obj;
				return Equals(other);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Hashes an anonymous pair of Width and Height, which matches the fields that Equals
			// compares.
			return new { this.Width, this.Height }.GetHashCode();
		}

		public bool Equals(TileSize other)
		{
			return width == other.Width && height == other.Height;
		}

		public override string ToString()
		{
			return "TileSize: Width:" + width + " Height:" + height + " Depth:" + depth;
		}
	}
}
