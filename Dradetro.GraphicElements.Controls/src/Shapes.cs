using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dradetro.GraphicElements.Controls
{
	public class Shapes
	{
		/// <summary>
		/// Creates a path between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <param name="lineColor">Color of the path.</param>
		/// <returns>Created path.</returns>
		internal static Path GetPath(double x1, double x2, double y1, double height, Brush lineColor)
		{
			// -1 as maxX is passed on when the caller gives no right border.
			return GetPath(x1, x2, y1, height, lineColor, -1);
		}

		/// <summary>
		/// Creates a path between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <param name="lineColor">Color of the path.</param>
		/// <param name="maxX">Max(right) border of the canas.</param>
		/// <returns>Created path.</returns>
		internal static Path GetPath(double x1, double x2, double y1, double height, Brush lineColor,
			double maxX)
		{
			// Start and end share one height, so the arc joins two points on the same line.
			return GetPath( x1, x2, y1, y1, height, lineColor, maxX);
		}

		/// <summary>
		/// Creates a path between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="y2">Y-Position of end point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <param name="lineColor">Color of the path.</param>
		/// <returns>Created path.</returns>
		internal static Path GetPath(double x1, double x2, double y1, double y2, double height, Brush lineColor)
		{
			return GetPath(x1, x2, y1, y2, height, lineColor, -1);
		}

		/// <summary>
		/// Creates a path between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="y2">Y-Position of end point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <param name="lineColor">Color of the path.</param>
		/// <param name="maxX">Max(right) border of the canas.</param>
		/// <returns>Created path.</returns>
		internal static Path GetPath(double x1, double x2, double y1, double y2, double height, Brush lineColor,
			 double maxX)
		{

			// Undashed path with no dash array.
			return GetPath(x1, x2, y1, y2, height, lineColor, false, null, maxX) ;
		}

		/// <summary>
		/// Creates a (dashed) path between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <param name="lineColor">Color of the path.</param>
		/// <param name="dashed">If true, stroke is dashed.</param>
		/// <param name="dragStrokeDashArray">StrokeDashArray of the dashed line.</param>
		/// <returns>Created path.</returns>
		internal static Path GetPath(double x1, double x2, double y1, double height, Brush lineColor,
			bool dashed, DoubleCollection dragStrokeDashArray)
		{
			return GetPath(x1, x2, y1, height, lineColor, dashed, dragStrokeDashArray, -1);
		}

		/// <summary>
		/// Creates a (dashed) path between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <param name="lineColor">Color of the path.</param>
		/// <param name="dashed">If true, stroke is dashed.</param>
		/// <param name="dragStrokeDashArray">StrokeDashArray of the dashed line.</param>
		/// <param name="maxX">Max(right) border of the canas.</param>
		/// <returns>Created path.</returns>
		internal static Path GetPath(double x1, double x2, double y1, double height, Brush lineColor,
			bool dashed, DoubleCollection dragStrokeDashArray, double maxX)
		{
			return GetPath( x1, x2, y1, y1, height, lineColor, dashed, dragStrokeDashArray, maxX);
		}

		/// <summary>
		/// Creates a (dashed) path between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="y2">Y-Position of end point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <param name="lineColor">Color of the path.</param>
		/// <param name="dashed">If true, stroke is dashed.</param>
		/// <param name="dragStrokeDashArray">StrokeDashArray of the dashed line.</param>
		/// <param name="maxX">Max(right) border of the canas.</param>
		/// <returns>Created path.</returns>
		internal static Path GetPath(double x1, double x2, double y1, double y2, double height, Brush lineColor,
			bool dashed, DoubleCollection dragStrokeDashArray, double maxX)
		{
			// lineColor is passed by ref, so the stroke uses whatever brush comes back from the
			// geometry call.
			PathGeometry g = GetPathGeometry(x1, x2, y1, y2, height, ref lineColor, dashed, dragStrokeDashArray, maxX);

			Path previewDrag = new Path()
			{
				Data = g,
				Stroke = lineColor,
			};

			// The dash array is only applied when dashed is set; otherwise any given array is
			// ignored.
			if (dashed)
			{
				previewDrag.StrokeDashArray = dragStrokeDashArray;
			}

			return previewDrag;
		}

		/// <summary>
		/// Creates a (dashed) pathgeometry between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="y2">Y-Position of end point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <param name="lineColor">Color of the path.</param>
		/// <param name="dashed">If true, stroke is dashed.</param>
		/// <param name="dragStrokeDashArray">StrokeDashArray of the dashed line.</param>
		/// <param name="maxX">Max(right) border of the canas.</param>
		/// <returns>Created path geometry.</returns>
		internal static PathGeometry GetPathGeometry(double x1, double x2, double y1, double y2, double height, ref Brush lineColor,
			bool dashed, DoubleCollection dragStrokeDashArray, double maxX)
		{
			// Create geometry of the path.
			PathGeometry geometry = new PathGeometry();

			// Create figure of the path.
			PathFigure figure = GetPathFigure(x1, x2, y1, y2, height);
			geometry.Figures.Add(figure);

			return geometry;
		}

		/// <summary>
		/// Creates a (dashed) pathfigure between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <returns>Created pathfigure.</returns>
		internal static PathFigure GetPathFigure(double x1, double x2, double y1, double height)
		{
			return GetPathFigure( x1, x2, y1, y1, height);
		}

		/// <summary>
		/// Creates a (dashed) pathfigure between 2 points.
		/// </summary>
		/// <param name="x1">X-Position of start point in the canvas.</param>
		/// <param name="x2">X-Position of end point in the canvas.</param>
		/// <param name="y1">Y-Position of start point in the canvas.</param>
		/// <param name="y2">Y-Position of end point in the canvas.</param>
		/// <param name="height">Height of the upper part of the ellipse arc.</param>
		/// <returns>Created pathfigure.</returns>
		internal static PathFigure GetPathFigure(double x1, double x2, double y1, double y2, double height)
		{

			// Define position of start and end node.
			double pos1 = x1 < x2 ? x1 : x2;
			// Points are ordered so the arc always runs left to right, whichever x is larger; y1
			// and y2 are swapped along with the xs so each height stays with its point.
			double pos2 = x2 > x1 ? x2 : x1;
			if (x1 > x2)
			{
				double tmpY = y1;
				y1 = y2;
				y2 = tmpY;
			}

			// A negative height is clamped to zero, giving a flat arc.
			if (height < 0)
			{
				height = 0;
			}

			// Create figure of the path.
			PathFigure figure = new PathFigure()
			{
				StartPoint = new Point(pos1, y1),
				IsClosed = false
			};

			// Theapth is an elipse arc. Create the arc.
			ArcSegment segment = new ArcSegment()
			{
				Size = new Size((pos2 - pos1), height * 3.5),
				Point = new Point(pos2, y2),
				IsLargeArc = false,
				SweepDirection = SweepDirection.Clockwise
			};

			// Add the segment to the path.
			figure.Segments.Add(segment);

			// Return the figure.
			return figure;
		}
	}
}
