using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Dradetro.GraphicElements.Controls
{
	/// <summary>
	/// Interaction logic for HourLines.xaml
	/// </summary>
	public partial class HourLines : UserControl
	{
		#region Properties(private)

		/// <summary>
		/// Contains all the lines that should be drawn.
		/// </summary>
		private Polyline _polyline;

		#endregion

		#region Properties

		public int DefaultColumnWidth
		{
			get;
			set;
		}

		/// <summary>
		/// Number of all hours visible.
		/// </summary>
		public int HourLineNumber { get; set; }

		/// <summary>
		/// Canvas of the hour lines.
		/// </summary>
		public DrawingCanvas CanvasHourLines
		{
			get { return canvasHourLines; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Construstor.
		/// </summary>
		public HourLines()
		{
			InitializeComponent();

			canvasHourLines.Style = (Style)Resources["CanvasHourLines"];

			_polyline = new Polyline()
			{
				Style = (Style)Resources["SeparatorPolylineColor"]
			};

			canvasHourLines.AddVisual(_polyline);
		}

		/// <summary>
		/// Draws the main lines in the canvas.
		/// </summary>
		private void DrawLines()
		{
			// Add hour text.
			DrawingVisual drawVisualHourText = CreateDrawingVisualText(string.Format("{0}h", HourLineNumber.ToString("00")), 0, 5);
			canvasHourLines.AddVisual(drawVisualHourText);

			// A header no wider than one column only gets the single half-hour tick after the hour
			// label.
			if (ActualWidth <= DefaultColumnWidth)
			{
				AddMiddleHourLine();
				return;
			}

			// Example: width 250 and column width 100 give 2, so ticks every 10 minutes and a "30"
			// label at the middle.
			int halfHourLinesToInsert = (int)Math.Floor(ActualWidth / DefaultColumnWidth);

			switch (halfHourLinesToInsert)
			{
				// With 15-minute steps the loop adds the half-hour tick three times at the same
				// place, because AddMiddleHourLine ignores x.
				case 1:
					DrawLinesByIncrement(15);
					break;
				case 2:
				case 3:
					DrawLinesByIncrement(10);
					AddTimeText("30", 1, 2);
					break;
				case 4:
				case 5:
				case 6:
				case 7:
					// Draw 5 minute lines.
					DrawLinesByIncrement(5);
					AddTimeText("15", 1, 4);
					AddTimeText("30", 2, 4);
					AddTimeText("45", 3, 4);
					break;
				default:
					DrawLinesByIncrement(1);
					AddTimeText("10", 1, 6);
					AddTimeText("20", 2, 6);
					AddTimeText("30", 3, 6);
					AddTimeText("40", 4, 6);
					AddTimeText("50", 5, 6);
					break;
			}
		}

		private void AddTimeText(string time, short part, short numberParts)
		{
			// Label is shifted left by the font size so its end sits near the tick; with width
			// 400, part 1 of 4 and font size 12, x is 88.
			double xPos = canvasHourLines.ActualWidth / numberParts * part - FontSize;
			DrawingVisual timeText10 = CreateDrawingVisualText(time, xPos, 5);
			canvasHourLines.AddVisual(timeText10);
		}

		private DrawingVisual CreateDrawingVisualText(string text, double x, double y)
		{
			DrawingVisualFx drawingVisual = new DrawingVisualFx();
			// The "Hour" tag marks the visual as header text on the canvas.
			drawingVisual.SetValue(FrameworkElement.TagProperty, "Hour");

			using (DrawingContext dc = drawingVisual.RenderOpen())
			{
				// Fixed culture, font and size keep labels the same whatever the user's locale.
				dc.DrawText(new FormattedText(text, System.Globalization.CultureInfo.GetCultureInfo("en-us"),
					FlowDirection.LeftToRight, new Typeface("Verdana"), 11, Brushes.Black),
					new Point(x, y));
			}

			return drawingVisual;
		}

		/// <summary>
		/// Draws the lines with a given increment in minutes.
		/// </summary>
		/// <param name="increment">Increment in minutes.</param>
		private void DrawLinesByIncrement(int increment)
		{
			int counter = increment;

			// Stops before 60 so no tick is drawn on the next hour's border; increment 10 gives
			// ticks at 10 to 50.
			while (counter < 60)
			{
				double x = counter / 60.0;

				// Draw different lines for different increments
				if (increment < 15)
				{
					AddSmallHourLine(x);
				}
				else
				{
					AddMiddleHourLine();
				}

				counter += increment;
			}
		}

		/// <summary>
		/// Draws a line for the half hour border.
		/// </summary>
		private void AddMiddleHourLine()
		{
			AddHourLine(0.5, 0.75);
		}

		/// <summary>
		/// Adds a small hour line onto the polyline.
		/// </summary>
		/// <param name="x">X-Position for the small hour line (relative [0..1])</param>
		private void AddSmallHourLine(double x)
		{
			AddHourLine(x, 0.875);
		}

		/// <summary>
		/// Adds a hour line onto the polyline.
		/// </summary>
		/// <param name="x">X-Position for the small hour line (relative[0..1])</param>
		/// <param name="height">Start-Height (relative[0..1])</param>
		private void AddHourLine(double x, double height)
		{
			// Going down, up and back down to the bottom lets one polyline carry many separate
			// vertical ticks joined along the bottom edge.
			Point a = new Point(ActualWidth * x, ActualHeight);
			Point b = new Point(ActualWidth * x, ActualHeight * height);
			Point c = new Point(ActualWidth * x, ActualHeight);

			_polyline.Points.Add(a);
			_polyline.Points.Add(b);
			_polyline.Points.Add(c);
		}

		/// <summary>
		/// Creates a drawingVisual to redner the line at the correct position.
		/// </summary>
		/// <param name="x">X-Position of the line (~percentage).</param>
		/// <returns>DrawingVisual with the line.</returns>
		private DrawingVisual CreateHourLine(double x, double y)
		{
			// Create a new drawing visual and a contextObejct, which you'll need later to draw on the rect.
			DrawingVisual result = new DrawingVisual();

			using (DrawingContext dc = result.RenderOpen())
			{
				result.SetValue(FrameworkElement.TagProperty, "Hour");

				Pen p = new Pen(new SolidColorBrush(Colors.Gray), 2);
				Point start = new Point(ActualWidth * x, ActualHeight);
				Point end = new Point(ActualWidth * x, ActualHeight * y);
				dc.DrawLine(p, start, end);
			}
			return result;
		}

		/// <summary>
		/// Called when size of the rectangle changed.
		/// </summary>
		/// <param name="sizeInfo"></param>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			// Everything is rebuilt from the new size; the polyline is cleared and added back
			// after the text so ticks are not appended to old points.
			base.OnRenderSizeChanged(sizeInfo);
			// Remove lines.
			canvasHourLines.ClearChildrenFast();
			// Remove polyline.
			_polyline.Points.Clear();
			DrawLines();
			canvasHourLines.AddVisual(_polyline);
		}

		internal void SetResource(string colorScheme)
		{
			// Resource dic

			ResourceDictionary allResources = Resources.MergedDictionaries[0];
			ResourceDictionary colorSchemeDic = allResources.MergedDictionaries[0];
			colorSchemeDic.Source = ColorSchemeUtils.GetURIForColorScheme(colorScheme);
			UpdateLayout();
		}
		#endregion
	}
}
