/*
 * Builds small boards by hand and reads the board rules from them. Tile places a tile at a given x
 * on layer z, and Link and Stack wire neighbours in both directions. The tests then read the
 * blocked, covered and covering flags, what Clear returns, and which neighbours each kind of stone
 * counts as blocking. A last test checks when TileBounds overlap.
 */
using System.Linq;
using Belrino.Mahjong;
using Xunit;

namespace Belrino.Tests.Library
{
    /// <summary>
    /// The board rules of the TileModel family: which tiles are blocked or covered, what the
    /// stones change, and what clearing a tile frees.
    /// </summary>
    public class TileBoardTests
    {
        private static TileModel Tile(int x, int z = 0, StoneType stone = StoneType.None)
        {
            // The y coordinate is always 0 here; z sets the layer, so Tile(2, 1) sits above
            // Tile(2).
            return TileModel.Create(new TileData(new TileBounds(x, 0, z), FaceType.Random, stone));
        }

        private static void Link(TileModel left, TileModel right)
        {
            left.AddNeighbour(NeighbourFlags.Right, right);
            right.AddNeighbour(NeighbourFlags.Left, left);
        }

        private static void Stack(TileModel lower, TileModel upper)
        {
            lower.AddNeighbour(NeighbourFlags.UpperLayer, upper);
            upper.AddNeighbour(NeighbourFlags.LowerLayer, lower);
        }

        [Fact]
        public void SidesAndLayersBlockAndClearingFreesTheNeighbours()
        {
            var left = Tile(0);
            var middle = Tile(2);
            var right = Tile(4);
            var top = Tile(2, 1);
            Link(left, middle);
            Link(middle, right);
            Stack(middle, top);

            // The left tile has a single side neighbour and is free, while the middle one is held
            // from both sides and covered by the top tile.
            Assert.False(left.IsBlocked);
            Assert.True(middle.IsBlocked);
            Assert.True(middle.IsCovered);
            Assert.True(top.IsCovering);
            Assert.False(top.IsBlocked);

            // Clearing the top tile uncovers the middle one, which stays held from both sides.
            Assert.Equal(new[] { middle }, top.Clear());
            Assert.True(top.IsCleared);
            Assert.False(middle.IsCovered);
            Assert.True(middle.IsBlocked);

            // Clearing one side frees it.
            Assert.Equal(new[] { middle }, left.Clear());
            Assert.False(middle.IsBlocked);
            // Clear returns only the tiles it uncovers or frees; the middle tile is already free,
            // so clearing the right one returns nothing.
            Assert.Empty(right.Clear());
        }

        [Fact]
        public void StonesChangeWhatBlocks()
        {
            // A Normal stone is blocked by a single side neighbour, where a plain tile, like the
            // left one above, would still be free.
            var normal = Tile(2, 0, StoneType.Normal);
            Link(Tile(0), normal);
            Assert.True(normal.IsBlocked);
            Assert.True(normal.HasStoneProperty);

            var friendly = Tile(2, 0, StoneType.Friendly);
            Link(Tile(0), friendly);
            Link(friendly, Tile(4));
            // A Friendly stone between two side neighbours is free; only the tile stacked above
            // blocks it, and that tile is the one listed.
            Assert.False(friendly.IsBlocked);
            Stack(friendly, Tile(2, 1));
            Assert.True(friendly.IsBlocked);
            Assert.Single(friendly.GetNeighborsBlockingThisTile());

            var super = Tile(2, 0, StoneType.Super);
            var below = Tile(2);
            // A Super stone counts a neighbour linked through Bottom as blocking, and that tile is
            // the only one reported.
            below.AddNeighbour(NeighbourFlags.Top, super);
            super.AddNeighbour(NeighbourFlags.Bottom, below);
            Assert.True(super.IsBlocked);
            Assert.Equal(new[] { below }, super.GetNeighborsBlockingThisTile());
        }

        [Fact]
        public void BoundsIntersectOnlyWhenOverlappingOnOneLayer()
        {
            var bounds = new TileBounds(new TilePosition(4, 4, 1));

            // An offset of 1 on both axes overlaps, an offset of 2 on either axis does not, and a
            // different layer never intersects.
            Assert.True(bounds.Intersects(new TileBounds(5, 5, 1)));
            Assert.False(bounds.Intersects(new TileBounds(6, 4, 1)));
            Assert.False(bounds.Intersects(new TileBounds(4, 6, 1)));
            Assert.False(bounds.Intersects(new TileBounds(4, 4, 0)));
        }
    }
}
