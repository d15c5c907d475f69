using System;
using System.Drawing;

namespace Dradetro.TorveLin.Shapes
{
    // A line segment between two points. The end points are stored in forward order,
    // so a segment and its reverse are stored the same way.
    internal struct SegmentF : IComparable<SegmentF>, IEquatable<SegmentF>
    {
        #region Fields
        /// <summary>
        /// Segments sharing a ParentIndex are never tested against each other; SanityCheck rejects
        /// such pairs, so neighbouring edges of one shape do not count as intersecting.
        /// </summary>
        public int ParentIndex;
        public PointF Left;
        public PointF Right;
        public static readonly SegmentF Empty = new SegmentF();
        #endregion

        #region Constructors
        public SegmentF(PointF p1, PointF p2) :
            this(p1, p2, 0)
        {
        }

        public SegmentF(PointF p1, PointF p2, int index)
        {
            ParentIndex = index;
            // Only sort this once.
            Left = p1;
            Right = p2;
            // Swapping here makes a segment and its reverse store identical Left and Right, which
            // Equals, GetHashCode and CompareTo all depend on.
            if (!PolyMath.IsForward(p1, p2))
            {
                Right = p1;
                Left = p2;
            }
        }
        #endregion

        #region Properties
        // Determines whether both end points are empty.
        public bool IsEmpty
        {
            // A segment from the origin to the origin counts as empty, so it never intersects
            // anything.
            get { return Left.IsEmpty && Right.IsEmpty; }
        }
        #endregion

        #region Methods
        // For all intents and purposes the segments are considered identical, even if they are reversed.
        public override bool Equals(object obj)
        {
            return (obj is SegmentF) && Equals((SegmentF) obj);
        }

        public override int GetHashCode()
        {
            // The hash uses the same three fields as Equals, so equal segments hash alike.
            return ParentIndex.GetHashCode() ^ Left.GetHashCode() ^ Right.GetHashCode();
        }

        public override string ToString() { return string.Format("{0} -> {1}", Left, Right); }

        // Determines if the two segments intersect.
        public static bool IsIntersecting(SegmentF left, SegmentF right)
        {
            // Empty segments and segments from the same parent return false before any geometry is
            // done.
            if (SanityCheck(left, right) == false) return false;
            return PolyMath.IsIntersecting(left.Left, left.Right, right.Left, right.Right);
        }

        // Gets the point of intersection if known. If the segments are parallel, then this may have 
        // several solutions.
        public static PointF[] IntersectionOf(SegmentF left, SegmentF right)
        {
            // Rejected pairs give an empty array rather than null, so callers can always check
            // Length.
            if (SanityCheck(left, right) == false) return new PointF[0];
            return PolyMath.IntersectionOf(left.Left, left.Right, right.Left, right.Right);
        }
        #endregion

        private static bool SanityCheck(SegmentF left, SegmentF right)
        {
            if (left.IsEmpty || right.IsEmpty) return false;
            if (left.ParentIndex == right.ParentIndex) return false;
            return true;
        }

        #region IComparable<SegmentF> Members
        /// <summary>
        /// Orders by the left end point only, X first and then Y; segments that share a left point
        /// compare as 0 even when their right points differ.
        /// </summary>
        public int CompareTo(SegmentF other)
        {
            if (Left.X > other.Left.X) return 1;
            if (Left.X < other.Left.X) return -1;
            if (Left.Y > other.Left.Y) return 1;
            if (Left.Y < other.Left.Y) return -1;
            return 0;
        }
        #endregion
        #region IEquatable<SegmentF> Members
        public bool Equals(SegmentF other)
        {
            // Reversed segments match only because the constructor already put their end points in
            // order.
            return (ParentIndex.Equals(other.ParentIndex) &&
                Left.Equals(other.Left) && Right.Equals(other.Right));
        }

        #endregion
    }
}
