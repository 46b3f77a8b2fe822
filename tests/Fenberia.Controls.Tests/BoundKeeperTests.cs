using System;
using System.Windows;
using Fenberia.Controls.Helpers;
using Xunit;

namespace Fenberia.Controls.Tests
{
    public class BoundKeeperTests
    {
        private static readonly Rect Bound = new Rect(0, 0, 100, 100);
        private static readonly Rect Original = new Rect(40, 40, 40, 20);
        private static readonly Size MinSize = new Size(1, 1);
        private static readonly Size MaxSize = new Size(100, 100);

        [Fact]
        public void KeepIn_LeavesAnInsideRectAndMovesAnOutsideOneByTheLeastOffset()
        {
            Assert.Equal(new Rect(10, 10, 20, 20), BoundKeeper.KeepIn(Bound, new Rect(10, 10, 20, 20)));
            Assert.Equal(new Rect(0, 80, 20, 20), BoundKeeper.KeepIn(Bound, new Rect(-10, 95, 20, 20)));
        }

        [Fact]
        public void KeepIn_RejectsARectLargerThanTheBound()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => BoundKeeper.KeepIn(Bound, new Rect(0, 0, 120, 20)));
        }

        [Theory]
        [InlineData(AnchorPoint.LeftTop, -20, -10, 20, 30)]
        [InlineData(AnchorPoint.RightTop, 20, -10, 40, 30)]
        [InlineData(AnchorPoint.LeftBottom, -20, 10, 20, 40)]
        [InlineData(AnchorPoint.RightBottom, 20, 10, 40, 40)]
        public void ResizeKeepingAspectRatio_GrowsFromTheDraggedCornerAndKeepsTheOppositeOne(
            AnchorPoint anchor, double dragX, double dragY, double left, double top)
        {
            var result = BoundKeeper.ResizeKeepingAspectRatio(Original, Bound, MinSize, MaxSize, anchor, new Vector(dragX, dragY));

            // 40x20 grows to 60x30, keeping the ratio 0.5, and the corner opposite the anchor stays.
            Assert.Equal(new Rect(left, top, 60, 30), result);
        }

        [Fact]
        public void ResizeKeepingAspectRatio_TrimsADragThatWouldLeaveTheBound()
        {
            var result = BoundKeeper.ResizeKeepingAspectRatio(Original, Bound, MinSize, MaxSize, AnchorPoint.RightBottom, new Vector(100, 50));

            Assert.Equal(new Rect(40, 40, 60, 30), result);
        }

        [Fact]
        public void ResizeKeepingAspectRatio_RejectsAZeroSizedOriginal()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                BoundKeeper.ResizeKeepingAspectRatio(new Rect(10, 10, 0, 20), Bound, MinSize, MaxSize, AnchorPoint.RightBottom, new Vector(5, 5)));
        }

        [Theory]
        [InlineData(-1, -1, AnchorPoint.LeftTop)]
        [InlineData(1, -1, AnchorPoint.RightTop)]
        [InlineData(-1, 1, AnchorPoint.LeftBottom)]
        [InlineData(1, 1, AnchorPoint.RightBottom)]
        [InlineData(0, 0, AnchorPoint.LeftTop)]
        public void VectorToAnchorPoint_PicksTheQuadrantsCorner(double x, double y, AnchorPoint expected)
        {
            Assert.Equal(expected, BoundKeeper.VectorToAnchorPoint(new Vector(x, y)));
        }
    }

    public class BitmapHelperTests
    {
        [Fact]
        public void GetInt32Rect_TruncatesTowardZero()
        {
            Assert.Equal(new Int32Rect(3, -1, 2, 4), BitmapHelper.GetInt32Rect(3.9, -1.5, 2.7, 4.2));
        }
    }
}
