using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Drawing;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Stateless geometry helpers over System.Drawing.PointF; the timing methods call the Windows
    /// performance counter through kernel32.
    /// </summary>
    public static class PolyMath
    {
        [DllImport("kernel32")]
        public static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("kernel32")]
        public static extern bool QueryPerformanceFrequency(out long lpFrequency);

        /// <summary>
        /// Determines if three points are coincident by checking whether the
        /// orientation of the points is zero.
        /// </summary>
        public static bool Coincident(PointF left, PointF right, PointF point)
        {
            float length = Orientation(left, right, point);
            
            // The lower bound is a tiny negative and the upper is float.Epsilon, so only an
            // orientation of exactly zero, or a denormal just above it, counts as coincident.
            return length > -float.Epsilon / 100.0 && length < float.Epsilon;
        }

        public static float Determinant(PointF u, PointF v)
        {
            return (u.X * v.Y) - (u.Y * v.X);
        }

        public static float Distance(PointF left, PointF right, PointF point)
        {
            // This is the signed cross product of the segment direction with the vector to the
            // point, so the result is a signed perpendicular distance and a zero-length segment
            // divides by zero.
            double numerator = ((right.X - left.X) * (left.Y - point.Y)) - ((left.X - point.X) * (right.Y - left.Y));
            double denominator = ProjectorMath.Hypotenuse(right.X - left.X, right.Y - left.Y);

            return (float)(numerator / denominator);
        }

        public static float Dot(PointF u, PointF v)
        {
            return (u.X * v.X) + (u.Y * v.Y);
        }

        public static bool EdgeContains(PointF[] points, PointF testPoint, bool close, float tolerance)
        {
            int count = points.Length;

            // A single vertex is matched exactly and tolerance is ignored; an empty array fails at
            // points[count - 1] or points[0] below.
            if (count == 1)
                return points[0].Equals(testPoint);

            // Calculate starting index and prime the point container
            int start = close ? 0 : 1;

            // For a closed ring the first edge runs from the last vertex back to the first; for an
            // open one the loop starts at index 1 with vertex 0 as the start.
            PointF startPoint = close ? points[count - 1] : points[0];

            // Tolerance returns a squared distance, so the bound is squared too; for example
            // tolerance 2 compares against 4.
            float sqrTolerance = tolerance * tolerance;

            for (int i = start; i < count; i++)
            {
                PointF endPoint = points[i];

                // First determine if the point is within the tolerance of the
                // infinite line defined by the two end points.  If not, the point
                // is absolutely not within the tolerance of the shape's coordinates
                if (Tolerance(startPoint, endPoint, testPoint) <= sqrTolerance)
                {
                    // The point was within the tolerance of the infinite line defined
                    // by the two end points.  So now that we know the point is close
                    // to the infinite line defined by the end points, we then proceed
                    // to determine if the test point falls between the end points or
                    // is within a default tolerance

                    // Both values project the vectors from the test point to the end points onto
                    // the edge direction, and the edge counts when their signs differ or either is
                    // zero.
                    float startOrientation = Dot(new PointF(startPoint.X - testPoint.X, startPoint.Y - testPoint.Y), new PointF(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y));

                    float endOrientation = Dot(new PointF(endPoint.X - testPoint.X, endPoint.Y - testPoint.Y), new PointF(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y));

                    // Determine if there is an edge interesect
                    if (startOrientation >= 0 && endOrientation <= 0)
                        return true;
                    else if (startOrientation <= 0 && endOrientation >= 0)
                        return true;
                }

                // The end point becomes the next start, so each edge is tested once in vertex
                // order.
                startPoint = points[i];
            }

            return false;
        }

        private static List<SegmentF> Enqueue(PointF[] left, bool closeLeft, PointF[] right, bool closeRight)
        {
            // If we just enqueue all lines from each shape and sort the queue, we will
            // be doing a lot of unnecessary comparisions, so we first create a buffer
            // to hold information on which shape the lines belong too so we will know
            // which queue they should be put in
            int left_count = left.Length, right_count = right.Length;
            // The extra slot is room for closing edges; each shape adds at most n-1 open edges
            // plus one closing edge.
            int capacity = left_count + right_count + 1;

            List<SegmentF> queue = new List<SegmentF>(capacity);

            // Loop through longest line container to keep all points on both lines.
            if (--left_count > --right_count)
            {
                for (int i = 0; i <= left_count; i++)
                {
                    if (i < left_count)
                        queue.Add(new SegmentF(left[i], left[i + 1], 0));

                    if (i < right_count)
                        queue.Add(new SegmentF(right[i], right[i + 1], 1));
                }
            }
            else
            {
                for (int i = 0; i <= right_count; i++)
                {
                    if (i < left_count)
                        queue.Add(new SegmentF(left[i], left[i + 1], 0));

                    if (i < right_count)
                        queue.Add(new SegmentF(right[i], right[i + 1], 1));
                }
            }

            // Close the open shapes
            if (closeLeft)
                queue.Add(new SegmentF(left[0], left[left_count], 0));

            if (closeRight)
                queue.Add(new SegmentF(right[0], right[right_count], 1));

            // The sort relies on SegmentF ordering, which the sweep in IntersectionOf and
            // IsSelfIntersecting needs so it can stop at the first segment lying wholly to the
            // right.
            queue.Sort();

            return queue;
        }

        /// <summary>
        /// Calculates the number of microseconds from the system timer.
        /// </summary><returns>Integral value derived from the system timer with microsecond accuracy.</returns>
        public static long GetCountedMicroseconds()
        {
            long freq;

            QueryPerformanceFrequency(out freq);

            // Integer division truncates, and a counter frequency under 1,000,000 makes the
            // divisor zero and throws DivideByZeroException; for example a 10 MHz counter gives a
            // divisor of 10.
            return GetCountedSystemTicks() / (freq / 1000000L);
        }

        /// <summary>
        /// Calculates the number of milliseconds from the system timer.
        /// </summary><returns>Integral value derived from the system timer with millisecond accuracy.</returns>
        public static long GetCountedMilliseconds()
        {
            long freq;

            QueryPerformanceFrequency(out freq);

            // A frequency of 3,579,545 gives a divisor of 3579, so the result drifts a little from
            // true milliseconds because of the truncation.
            return GetCountedSystemTicks() / (freq / 1000L);
        }

        /// <summary>
        /// Calculates the number of seconds from the system timer.
        /// </summary><returns>Integral value derived from the system timer with second accuracy.</returns>
        public static long GetCountedSeconds()
        {
            long freq;

            QueryPerformanceFrequency(out freq);

            return GetCountedSystemTicks() / freq;
        }

        /// <summary>Gets ticks from the system.</summary>
        public static long GetCountedSystemTicks()
        {
            long returnValue;

            QueryPerformanceCounter(out returnValue);

            return returnValue;
        }

        /// <summary>
        /// Consumes the queue it is given, removing the front segment after each pass, so the
        /// caller's list ends with at most one entry.
        /// </summary>
        private static List<PointF> IntersectionOf(List<SegmentF> queue)
        {
            List<PointF> points = new List<PointF>();

            // Process queue until we only have one line segment left
            while (queue.Count > 1)
            {
                // Grab the line segment at the front of the queue. This line segment
                // should have the farthest most coordinate to the left amongst all
                // the other entries in the queue
                SegmentF tempLine = queue[0];
                // Count is read once before the inner loop; Remove happens only after the loop, so
                // the captured count stays valid.
                int count = queue.Count;

                // Compare every line segment in the queue until there are no more segments
                // to compare against the current line segment
                for (int i = 1; i < count; i++)
                {
                    // Move to the next segment in the line segment queue
                    SegmentF segment = queue[i];

                    // Make sure that we haven't moved to the right of our current line
                    if (IsForward(tempLine.Right, segment.Left))
                        break;

                    // Make sure that compared line segments don't belong to the same shape
                    if (tempLine.ParentIndex != segment.ParentIndex)
                    {
                        // Now test for an intersection between the comparing line segments
                        IntersectionOf(tempLine.Left, tempLine.Right, segment.Left, segment.Right, points);
                    }
                }

                // We are done processing this line segment.  Remove it from consideration.
                queue.Remove(tempLine);
            }

            return points;
        }

        public static List<PointF> IntersectionOf(PointF[] left, PointF[] right)
        {
            // Both shapes are treated as closed rings.
            return IntersectionOf(left, true, right, true);
        }

        public static List<PointF> IntersectionOf(PointF[] left, bool closeLeft, PointF[] right, bool closeRight)
        {
            return IntersectionOf(Enqueue(left, closeLeft, right, closeRight));
        }

        public static PointF[] IntersectionOf(PointF s1, PointF e1, PointF s2, PointF e2)
        {
            List<PointF> points = new List<PointF>(2);

            IntersectionOf(s1, e1, s2, e2, points);

            return points.ToArray();
        }

        public static void IntersectionOf(PointF s1, PointF e1, PointF s2, PointF e2, IList<PointF> points)
        {
            // a and b are the cross products that give the crossing parameters and c is the cross
            // product of the two directions; c of zero means parallel.
            float a = (e1.X - s1.X) * (s1.Y - s2.Y) - (e1.Y - s1.Y) * (s1.X - s2.X);
            float b = (e2.X - s2.X) * (s1.Y - s2.Y) - (e2.Y - s2.Y) * (s1.X - s2.X);
            float c = (e2.Y - s2.Y) * (e1.X - s1.X) - (e2.X - s2.X) * (e1.Y - s1.Y);

            // When everything is zero the segments are collinear and the shared endpoints are
            // added, but the code still goes on to divide by c below.
            if (c == 0 && a == 0 && b == 0)
            {
                if (IsEnclosing(s1, e1, s2))
                    points.Add(s2);

                if (IsEnclosing(s1, e1, e2))
                    points.Add(e2);

                if (IsEnclosing(s2, e2, s1))
                    points.Add(s1);

                if (IsEnclosing(s2, e2, e1))
                    points.Add(e1);
            }

            // u2, the parameter along the first segment, places the point, while u is tested
            // alongside it to keep the crossing inside both segments.
            float u = a / c;
            float u2 = b / c;

            if (u >= 0 && u <= 1 && u2 >= 0 && u2 <= 1)
                points.Add(new PointF(s1.X + u2 * (e1.X - s1.X), s1.Y + u2 * (e1.Y - s1.Y)));
        }

        public static bool IsEnclosing(PointF[] points, PointF testPoint)
        {
            // Definition:  A curve encloses a point P in a plane, if for ANY
            // ray from P passes through the curve an ODD number of times
            // -- or -- connect to P and a point P` that is outside the bounding box.
            //
            // If we draw the horizontal ray that passes through the point P, the
            // curve intersects this ray an odd number of times (even if P is inside a hole).
            bool isEnclosing = false;

            // An empty array throws here, and the last vertex starts the edge so the ring closes
            // without a repeated point.
            int upper = points.GetUpperBound(0);
            PointF vertexLast = points[upper];

            //
            // Define an imaginary ray from the testPoint to infinity.  Determine the amount
            // of times the imaginary ray crosses the perimeter of the polygon: 
            //
            // if odd, the testPoint is inside the polygon
            //
            // if even, the testPoint is outside the polygon
            //
            for (int i = 0; i <= upper; i++)
            {
                PointF vertex = points[i];
                // The sign says on which side of the edge from vertex to vertexLast the test point
                // lies; it is used with the Y tests below to count crossings on upward and
                // downward edges.
                float orientation = Orientation(vertex, vertexLast, testPoint);

                // If the point is above vertex
                if (testPoint.Y < vertexLast.Y)
                {
                    // If streching vertical line is under the polygon perimeter
                    // and testPoint falls in the polygon perimeter
                    if (vertex.Y <= testPoint.Y && orientation > 0)
                        isEnclosing = !isEnclosing;
                }
                // If the point is below vertex
                else if ((testPoint.Y < vertex.Y) && (orientation < 0))
                    isEnclosing = !isEnclosing;

                vertexLast = vertex;
            }

            return isEnclosing;
        }

        public static bool IsEnclosing(PointF[] left, PointF[] right)
        {
            return IsEnclosing(left, false, right, false);
        }

        public static bool IsEnclosing(PointF left, PointF right, PointF point)
        {
            if (!Coincident(left, right, point))
                return false;

            // A collinear point lies on the segment when it is no farther from either end than
            // the segment is long.
            return Length(left, point) <= Length(left, right) &&
                Length(right, point) <= Length(left, right);
        }

        public static bool IsEnclosing(PointF[] left, bool closeLeft, PointF right)
        {
            if (closeLeft)
                return IsEnclosing(left, right);

            // An open polyline encloses nothing, so this falls back to an exact on-edge test with
            // zero tolerance.
            return EdgeContains(left, right, false, 0);
        }

        /// <summary>
        /// Edges that cross mean overlap rather than containment, so intersection is tested first;
        /// without a crossing, one vertex inside the other shape is enough.
        /// </summary>
        public static bool IsEnclosing(PointF[] left, bool closeLeft, PointF[] right, bool closeRight)
        {
            // Make a intersection test
            if (IsIntersecting(left, closeLeft, right, closeRight))
                return false;

            // Check an arbitrary vertex of a shape against the other shape.
            // If the given vertex is enclosed, but no other vertices are
            // intersecting there can is no overlap, so enclosing is true
            return IsEnclosing(left, right[0]) || IsEnclosing(right, left[0]);
        }

        public static bool IsForward(PointF p1, PointF p2)
        {
            // A lexicographic order on X and then Y, which matches the sweep's stop test.
            return ((p1.X < p2.X) || ((p1.X == p2.X) && (p1.Y < p2.Y)));
        }

        public static bool IsIntersecting(PointF[] left, PointF[] right)
        {
            return IsIntersecting(left, true, right, true);
        }

        public static bool IsIntersecting(PointF[] left, bool closeLeft, PointF[] right, bool closeRight)
        {
            int left_count = left.Length;
            int right_count = right.Length;

            // Calculate starting index and prime the point container
            int i_rightSide = closeRight ? 0 : 1;
            int i_leftSide = closeLeft ? 0 : 1;

            PointF leftStart = closeLeft ? left[left_count - 1] : left[0];

            // Loop through each line over left shape
            for (int i = i_leftSide; i < left_count; i++)
            {
                PointF leftEnd = left[i];
                // The right shape's start is reset for each left edge so every left edge is
                // compared with the whole right shape.
                PointF rightStart = closeRight ? right[right_count - 1] : right[0];

                // Loop through each line over right shape
                for (int j = i_rightSide; j < right_count; j++)
                {
                    PointF rightEnd = right[j];

                    // Check for line segment intersection
                    if (IsIntersecting(leftStart, leftEnd, rightStart, rightEnd))
                        return true;

                    rightStart = rightEnd;
                }

                leftStart = leftEnd;
            }

            return false;
        }

        public static bool IsIntersecting(PointF s1, PointF e1, PointF s2, PointF e2)
        {
            // Definition:  Two distinct planar lines intersect if and only if 
            // Orientation(s1, e1, s2) != Orientation(s1, e1, e2) && Orientation(s2, e2, s1) != Orientation(s2, e2, e1)
            //
            //    Edge 2   -   Line instersect 
            //      *                            e1
            //        e2         s1             *
            //        *         *              *
            // -------*--------*--------*------*-------
            //       *       *         *
            //      *     s2            e1
            //     *        
            //    *          Lines do not intersect   * e2
            //   *                                    *
            //  *                                  *
            // *                                 *
            // s2                               s1
            //
            float o1 = Orientation(s1, e1, s2);
            float o2 = Orientation(s1, e1, e2);

            if (o1 == 0 && o2 == 0)
                return IsEnclosing(s1, e1, s2) || IsEnclosing(s1, e1, e2) || IsEnclosing(s2, e2, s1);

            // Both endpoints strictly on the same side rule out a crossing; a zero product, where
            // an endpoint touches the line, still counts.
            if ((o1 * o2) > 0)
                return false;

            float o3 = Orientation(s2, e2, s1);
            float o4 = Orientation(s2, e2, e1);

            if ((o3 * o4) > 0)
                return false;

            return true;
        }

        public static bool IsLeftEnclosing(PointF[] left, PointF[] right)
        {
            return IsLeftEnclosing(left, false, right, false);
        }

        public static bool IsLeftEnclosing(PointF[] left, bool closeLeft, PointF[] right, bool closeRight)
        {
            // Only the first vertex of right is tested; the close flags are ignored and both
            // shapes are treated as closed.
            if (!IsEnclosing(left, right[0]))
                return false;

            return !IsIntersecting(left, right);
        }

        public static bool IsOverlapping(PointF[] left, PointF[] right)
        {
            return IsOverlapping(left, false, right, false);
        }

        public static bool IsOverlapping(PointF[] left, bool closeLeft, PointF[] right, bool closeRight)
        {
            // Two open polylines can only overlap by crossing, since neither has an inside.
            if (!closeLeft && !closeRight)
                return IsIntersecting(left, closeLeft, right, closeRight);

            if (!closeLeft)
                return IsEnclosing(right, left[0]) || IsIntersecting(left, closeLeft, right, closeRight);

            if (!closeRight)
                return IsEnclosing(left, right[0]) || IsIntersecting(left, closeLeft, right, closeRight);

            return IsEnclosing(left, right[0]) || IsEnclosing(right, left[0]) || IsIntersecting(left, closeLeft, right, closeRight);
        }

        private static bool IsSelfIntersecting(List<SegmentF> queue)
        {
            while (queue.Count > 1)
            {
                // The same sweep as IntersectionOf, but it stops at the first crossing and
                // consumes the queue.
                SegmentF temp = queue[0];
                int count = queue.Count;

                for (int i = 1; i < count; i++)
                {
                    SegmentF segment = queue[i];

                    // Arbitrary comparison did not pass left test
                    if (IsForward(temp.Right, segment.Left))
                        break;

                    // Skip shared end points
                    if (temp.Left.Equals(segment.Left) || temp.Left.Equals(segment.Right) ||
                        temp.Right.Equals(segment.Left) || temp.Right.Equals(segment.Right))
                        continue;

                    if (IsIntersecting(temp.Left, temp.Right, segment.Left, segment.Right))
                        return true;
                }

                queue.Remove(temp);
            }

            return false;
        }

        public static bool IsSelfIntersecting(PointF[] left, bool closeLeft)
        {
            // An empty second shape makes Enqueue produce only this shape's edges, all with parent
            // index 0.
            return IsSelfIntersecting(Enqueue(left, closeLeft, new PointF[] { }, false));
        }

        /// <summary>
        /// Calculates the euclidean distance between two points.
        /// </summary>
        /// <param name="left">Delta origin point</param>
        /// <returns>Length between <paramref name="left"/> and <paramref name="right"/>.</returns>
        public static float Length(PointF left, PointF right)
        {
            return (float)ProjectorMath.Hypotenuse(right.X - left.X, right.Y - left.Y);
        }

        /// <summary>
        /// Evaluates a point to determine if it is positioned to the left,
        /// right, or in line with a given line segment.
        /// </summary>
        /// <remarks>
        ///         >0 for <paramref name="point"/> left of the line through left and right
        ///         =0 for <paramref name="point"/> on the line through left and right
        ///         &lt;0 for <paramref name="point"/> right of the line through left and right
        /// </remarks>
        public static float Orientation(PointF left, PointF right, PointF point)
        {
            return ((right.X - left.X) * (point.Y - left.Y)) - ((point.X - left.X) * (right.Y - left.Y));
        }

        public static bool Parallel(PointF u, PointF v)
        {
            float determinant = Math.Abs(Determinant(u, v));

            // Math.Abs makes the negative bound have no effect; only an exactly zero determinant,
            // or a denormal one, counts as parallel.
            return determinant > -float.Epsilon / 100.0 && determinant < float.Epsilon;
        }

        public static bool Perpendicular(PointF u, PointF v)
        {
            float dot = Math.Abs(Dot(u, v));

            return dot < float.Epsilon;
        }

        public static float Tolerance(PointF left, PointF right, PointF point)
        {
            double numerator = Math.Pow(((right.X - left.X) * (left.Y - point.Y)) -
                ((left.X - point.X) * (right.Y - left.Y)), 2);

            // This is the squared distance from the point to the infinite line; a zero-length
            // segment gives 0/0, which is NaN.
            double denominator = Math.Pow(right.X - left.X, 2) + Math.Pow(right.Y - left.Y, 2);

            return (float)(numerator / denominator);
        }
    }
}
