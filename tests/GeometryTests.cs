/*
 * The screen-geometry types POINT and Rect, which load no WPF type and so run under Mono.
 */
using System.Drawing;
using BrokenBot.define;
using Xunit;

namespace Tests
{
    public sealed class GeometryTests
    {
        [Fact]
        public void PointAndRectConvertFromDrawingTypes()
        {
            // POINT converts implicitly from and back to Point, and the round trip must keep the
            // negative coordinate.
            POINT point = new Point(3, -4);
            Point back = point;
            Assert.Equal(new Point(3, -4), back);
            // Right and Bottom come from adding size to position: 10 + 30 = 40 and 20 + 40 = 60.
            Rect rect = new Rect(new Rectangle(10, 20, 30, 40));
            Assert.Equal(new[] { 10, 20, 40, 60 }, new[] { rect.Left, rect.Top, rect.Right, rect.Bottom });
        }

        [Fact]
        public void PointComparesWithPointsOfBothTypes()
        {
            POINT point = new POINT(3, -4);
            // Each operator is checked with equal points and with points differing in X, then in
            // Y, so a comparison that skips one coordinate fails.
            Assert.True(point == new POINT(3, -4));
            Assert.False(point != new POINT(3, -4));
            Assert.False(point == new POINT(2, -4));
            Assert.True(point != new POINT(2, -4));
            Assert.True(point != new POINT(3, 5));
            Assert.True(point == new Point(3, -4));
            Assert.False(point != new Point(3, -4));
            Assert.True(point != new Point(3, 5));
            Assert.True(POINT.IsPointEqual(new Point(3, -4), point));
            Assert.False(POINT.IsPointEqual(new Point(3, 5), point));
            Assert.True(point.Equals((object) new POINT(3, -4)));
            Assert.False(point.Equals((object) new POINT(3, 5)));
            // Unlike ==, Equals(object) rejects a Point even with the same coordinates.
            Assert.False(point.Equals((object) new Point(3, -4)));
            Assert.False(point.Equals(null));
            Assert.Equal(point.GetHashCode(), new POINT(3, -4).GetHashCode());
        }

        [Fact]
        public void PointIsEmptyAtOriginAndShowsBothCoordinates()
        {
            // The points are built from Origin, and moving either coordinate by one must clear
            // IsEmpty.
            Assert.True(new POINT(POINT.Origin.X, POINT.Origin.Y).IsEmpty);
            Assert.False(new POINT(POINT.Origin.X, POINT.Origin.Y + 1).IsEmpty);
            Assert.False(new POINT(POINT.Origin.X + 1, POINT.Origin.Y).IsEmpty);
            // Only the presence of both numbers is asserted, not the exact format.
            string text = new POINT(37, -51).ToString();
            Assert.Contains("37", text);
            Assert.Contains("-51", text);
        }
    }
}
