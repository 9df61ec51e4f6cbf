/*
 * An integer box for a tile, made of a TilePosition and a TileSize, compared by value and tested
 * for overlap. All constructors lead to the x, y, z form, which asserts a positive width and
 * height and defaults to 2 by 2 with depth 0. RightX, BottomY and TopZ add the size to the
 * position, and Intersects uses them to test overlap within a single layer.
 */
using System;
using UnityEngine.Assertions;
using UnityEngine;

namespace Belrino.Mahjong {

    [System.Serializable]
    public struct TileBounds : IEquatable<TileBounds> {
	    [SerializeField] private TilePosition position;
	    [SerializeField] private TileSize size;

	    public TileBounds(TilePosition position, TileSize size) : this(
		    position.X, position.Y, position.Z, size.Width, size.Height, size.Depth) { }
	    
	    public TileBounds(TilePosition position, int width = 2, int height = 2, int depth = 0) : this(
		    position.X, position.Y, position.Z, width, height, depth) { }

	    /// <summary>
	    /// Depth is not asserted, so 0 is allowed and then TopZ equals Z.
	    /// </summary>
	    public TileBounds(int x, int y, int z, int width = 2, int height = 2, int depth = 0) {
		    Assert.IsTrue(width > 0, "width > 0");
		    Assert.IsTrue(height > 0, "height > 0");

		    this.position = new TilePosition(x, y, z);
		    this.size = new TileSize(width, height, depth);
	    }

	    public static bool operator ==(TileBounds c1, TileBounds c2) {
		    return c1.Equals(c2);
	    }

	    public static bool operator !=(TileBounds c1, TileBounds c2) {
		    return !c1.Equals(c2);
	    }

	    public override bool Equals(object obj) {
		    if (obj is TileBounds) {
			    var tileBounds = (TileBounds) obj;
			    return Equals(tileBounds);
		    }
		    return false;
	    }

	    /// <summary>
	    /// Hashes the same Position and Size that Equals compares, so equal bounds hash alike.
	    /// </summary>
	    public override int GetHashCode() {
		    return new { Position, Size }.GetHashCode();
	    }

	    public bool Equals(TileBounds other) {
		    return this.position == other.Position && this.size == other.Size;
	    }

	    public TilePosition Position {
		    get { return position; }
		    set { position = value; }
	    }

	    public TileSize Size {
		    get { return size; }
		    set { size = value; }
	    }

	    public int RightX {
		    get { return Position.X + Size.Width; }
	    }

	    public int TopZ {
		    get { return Position.Z + Size.Depth; }
	    }

	    public int BottomY {
		    get { return Position.Y + Size.Height; }
	    }

	    /// <summary>
	    /// Tiles on the same depth are considered intersecting if
	    /// they overlap on both the x-axis and the y-axis.
	    /// Tiles that are on different depths do not intersect.
	    /// </summary>
	    /// <returns>True if the tiles intersect, false otherwise.</returns>
	    public bool Intersects(TileBounds other) {
		    // Edges are exclusive: a 2-wide tile at x 0 (RightX 2) and one at x 2 fail 2 > 2 and
		    // don't intersect, while one at x 1 passes 0 < 3 and 2 > 1 and does.
		    bool intersects =
			    (Position.Z == other.Position.Z &&
				    Position.X < other.RightX && RightX > other.Position.X &&
				    Position.Y < other.BottomY && BottomY > other.Position.Y);

		    return intersects;
	    }

	    public override string ToString() {
		    return "TileBounds: [" + Position + "] [" + Size + "]";
	    }
    }
}
