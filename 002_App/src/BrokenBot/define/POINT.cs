/*
 * Two serializable value types for screen geometry: Rect stores four edges, and POINT stores
 * integer X and Y. POINT converts both ways with System.Drawing.Point, compares equal to either
 * type and counts as empty when it matches the static Origin.
 */
using System;
using System.Drawing;
using App.Ui;

namespace BrokenBot.define
{
    [Serializable]
    public struct Rect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>
        /// Right and Bottom are exclusive edges, X plus Width and Y plus Height; new Rectangle(10,
        /// 20, 30, 40) gives Left 10, Top 20, Right 40, Bottom 60.
        /// </summary>
        public Rect(Rectangle r)
        {
            Left = r.Left;
            Top = r.Top;
            Right = r.Right;
            Bottom = r.Bottom;
        }
    }

    [Serializable]
    public struct POINT
    {
        public int X;
        public int Y;
        /// <summary>
        /// A public, non-readonly static field, so reassigning it changes what IsEmpty reports for
        /// every POINT.
        /// </summary>
        public static POINT Origin = new POINT(ResourceTable2.ReadInt(27124), ResourceTable2.ReadInt(27128));

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }

        public POINT(Point p)
        {
            X = p.X;
            Y = p.Y;
        }

        public override string ToString()
        {
            return string.Format(StringTable2.ReadString(52051), X.ToString(), Y.ToString());
        }

        public override int GetHashCode()
        {
            // Multiplies X by a resource-table factor and XORs Y in; points that are equal share X
            // and Y, so they always get the same hash.
            return X * ResourceTable2.ReadInt(27088) ^ Y;
        }

        public bool IsEmpty
        {
            get
            {
                // Empty only when both coordinates equal Origin's; when X differs, the
                // resource-table value is returned without checking Y.
                if (X == Origin.X)
                    return Y == Origin.Y;
                return ResourceTable2.ReadInt(27092) != 0;
            }
        }

        /// <summary>
        /// Only a boxed POINT reaches the coordinate test; a boxed System.Drawing.Point with the
        /// same X and Y falls to the last branch even though the == overload accepts it.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return ResourceTable2.ReadInt(27096) != 0;
            if (obj is POINT)
                return IsEqualTo((POINT) obj);
            return ResourceTable2.ReadInt(27100) != 0;
        }

        public bool IsEqualTo(POINT obj)
        {
            if (X == obj.X)
                return Y == obj.Y;
            return ResourceTable2.ReadInt(27104) != 0;
        }

        public bool IsEqualToPoint(Point obj)
        {
            if (obj.X == X)
                return obj.Y == Y;
            return ResourceTable2.ReadInt(27108) != 0;
        }

        public static bool operator ==(POINT left, POINT right)
        {
            return left.IsEqualTo(right);
        }

        public static bool operator !=(POINT left, POINT right)
        {
            // Compares the 1-or-0 outcome of IsEqualTo with a resource-table value, so the result
            // depends on that value as well as on the coordinates.
            return (left.IsEqualTo(right) ? 1 : 0) == ResourceTable2.ReadInt(27112);
        }

        public static bool operator ==(POINT left, Point right)
        {
            return left.IsEqualToPoint(right);
        }

        public static bool operator !=(POINT left, Point right)
        {
            return (left.IsEqualToPoint(right) ? 1 : 0) == ResourceTable2.ReadInt(27116);
        }

        /// <summary>
        /// Like the != operators, it compares the match outcome with a resource-table value rather
        /// than returning it, unlike IsPointEqualDirect, which returns the match itself.
        /// </summary>
        public static bool IsPointEqual(Point left, POINT right)
        {
            return (right.IsEqualToPoint(left) ? 1 : 0) == ResourceTable2.ReadInt(27120);
        }

        public static bool IsPointEqualDirect(Point left, POINT right)
        {
            return right.IsEqualToPoint(left);
        }

        /// <summary>
        /// Both conversions copy the two ints unchanged, so a round trip through Point keeps X and
        /// Y.
        /// </summary>
        public static implicit operator POINT(Point p)
        {
            return new POINT(p);
        }

        public static implicit operator Point(POINT p)
        {
            return new Point(p.X, p.Y);
        }
    }
}
