/*
 * Shows two overlapping trips of a driver duty, with a draggable marker on a canvas whose
 * horizontal position maps linearly onto the range from a start time to an end time, giving a
 * chosen break time. The parameterless constructor runs first and builds the marker and its
 * bindings; the parameterized constructor then stores the time range and fills the labels.
 * Dragging the marker or clicking the canvas changes the marker's Canvas.Left. Bindings make the
 * preview lines and break-time labels follow that position, and UpdateCurrentBreakTime rewrites
 * the label text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.GUI.Forms.Trips
{
    public partial class OverlappingTripControl
    {
        /// <summary>
        /// Range the canvas width stands for: the left edge maps to _startTime and the full width
        /// maps to _endTime.
        /// </summary>
        private readonly int _startTime;
        private readonly int _endTime;

        /// <summary>
        /// Its Canvas.Left is the one source that both bindings read.
        /// </summary>
        private Thumb _lineThumb;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlappingTripControl"/> class. 
        /// </summary>
        public OverlappingTripControl(string trip1Name, string trip2Name, string driverDutyName, int startTime, int endTime, bool hightlightTrip1)
            : this()
        {


            // These must be set before the UpdateCurrentBreakTime call below; otherwise that call
            // works with a range of zero.
            _startTime = startTime;
            _endTime = endTime;

            var converter = new IntTimeConverter();

            string startTimeString = converter.ConvertIntToTime(startTime, "hh:mm");
            string endTimeString = converter.ConvertIntToTime(endTime, "hh:mm");

            lblStartTime.Content = startTimeString;
            lblStartTimePreview.Content = startTimeString;
            lblEndTime.Content = endTimeString;
            lblEndTimePreview.Content = endTimeString;
            // Matches the marker's starting centre position. For example, with width 200, start
            // 100 and end 300, position 100 gives 200.
            UpdateCurrentBreakTime(canvasAreaCurrent.Width / 2);
            lblTrip1.Content = trip1Name;
            lblTrip2.Content = trip2Name;
            lblDriverDuty.Content = driverDutyName;

            // Only one trip is bolded: trip 1 when the flag is true, trip 2 otherwise.
            if (hightlightTrip1)
            {
                lblTrip1.FontWeight = FontWeights.Bold;
            }
            else
            {
                lblTrip2.FontWeight = FontWeights.Bold;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OverlappingTripControl"/> class. 
        /// </summary>
        public OverlappingTripControl()
        {
            InitializeComponent();

            // Must follow InitializeComponent, since the marker reads Resources["lineTemplate"]
            // and canvasAreaCurrent.Width.
            _lineThumb = GetLineThumb("drag");
            canvasAreaCurrent.Children.Add(_lineThumb);

            // Binds both preview lines' X2 to the marker's Canvas.Left, so the lines end wherever
            // the marker is.
            var binding = new Binding
                          {
                              UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                              Mode = BindingMode.TwoWay,
                              Source = _lineThumb,
                              Path = new PropertyPath(Canvas.LeftProperty),
                          };


            linePreviewLeft.SetBinding(Line.X2Property, binding);
            linePreviewRight.SetBinding(Line.X2Property, binding);

            // Same source as above, but BreakTimeConverter shifts the labels 19 units left of the
            // marker.
            var binding2 = new Binding
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay,
                Source = _lineThumb,
                Path = new PropertyPath(Canvas.LeftProperty),
                Converter = new BreakTimeConverter()
            };

            lblCurrentBreakTime.SetBinding(Canvas.LeftProperty, binding2);
            lblCurrentBreakTimePreview.SetBinding(Canvas.LeftProperty, binding2);
        }

        /// <summary>
        /// Get marker
        /// </summary>
        private Thumb GetLineThumb(string markToolTip)
        {

            var thumb = new Thumb { Template = (ControlTemplate)Resources["lineTemplate"], ToolTip = markToolTip };

            thumb.MouseEnter += LineThumbMouseEnter;
            thumb.MouseLeave += LineThumbMouseLeave;

            thumb.DragDelta += LineThumbDragDelta;
            thumb.DragCompleted += LineThumbDragCompleted;

            // Starts the marker centred, based on the canvas's declared Width.
            thumb.SetValue(Canvas.LeftProperty, canvasAreaCurrent.Width / 2);
            thumb.SetValue(Canvas.TopProperty, 0.0);

            return thumb;
        }

        private void LineThumbMouseLeave(object sender, MouseEventArgs e)
        {
            // Clears both the local cursor and the global override set on mouse enter.
            Cursor = null;

            Mouse.OverrideCursor = null;
        }

        private void LineThumbMouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;

            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void LineThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
        }

        private void LineThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;

            double horizontal = e.HorizontalChange;
            // Adds this drag step's horizontal change to the marker's current position.
            double left = Canvas.GetLeft(thumb) + horizontal;

            // Clamps the position to the range 0 to Width - 1. With width 200, a value of 250
            // becomes 199 and a value of -5 becomes 0.
            if (left <= 0)
            {
                left = 0;
            }
            else if (left >= canvasAreaCurrent.Width - 1)
            {
                left = canvasAreaCurrent.Width - 1;

            }

            Canvas.SetLeft(thumb, left);
            UpdateCurrentBreakTime(left);

        }

        private void UpdateCurrentBreakTime(double newPosition)
        {
            // Linear interpolation. With start 100, end 300, width 200 and position 50: 100 + 50 *
            // 200 / 200 = 150; the int cast then truncates any fraction.
            double time = _startTime + (newPosition * (_endTime - _startTime) / canvasAreaCurrent.Width);

            string t = new IntTimeConverter().ConvertIntToTime((int)time, "hh:mm");
            lblCurrentBreakTime.Content = t;
            lblCurrentBreakTimePreview.Content = t;
        }

        private void canvasAreaCurrent_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Moves the marker to the clicked X on the canvas and refreshes the label to match.
            double mousePosition = e.GetPosition((Canvas)sender).X;
            Canvas.SetLeft(_lineThumb, mousePosition);

            UpdateCurrentBreakTime(mousePosition);
        }
    }

    /// <summary>
    /// Offsets a bound position by a fixed 19; ConvertBack undoes Convert, so the two-way binding
    /// round-trips.
    /// </summary>
    public class BreakTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value - 19;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (double)value + 19;
        }
    }
}
