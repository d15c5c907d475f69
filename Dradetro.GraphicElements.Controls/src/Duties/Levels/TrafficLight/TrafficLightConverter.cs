/*
 * Turns a traffic light state into a solid brush of the matching colour for WPF bindings; the
 * conversion only runs one way.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace Dradetro.GraphicElements.Controls.Duties.Levels.TrafficLight
{
	/// <summary>
	/// Converts the state enum to the corresponding lights.
	/// </summary>
	[ValueConversion(typeof(TrafficLight.States), typeof(Brush))]
	public class TrafficLightConverter : IValueConverter
	{
		public enum Lights
		{
			Green,
			Yellow,
			Red
		}

		public object Convert(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed States value, because the unboxing cast throws on null or
			// on any other type.
			TrafficLight.States state = (TrafficLight.States)value;

			switch (state)
			{
				case TrafficLight.States.Green:
					return new SolidColorBrush(Colors.Green);
				case TrafficLight.States.Yellow:
					return new SolidColorBrush(Colors.Yellow);
				case TrafficLight.States.Red:
					return new SolidColorBrush(Colors.Red);
				// Any other state, such as an integer outside the three named values, falls back
				// to light gray.
				default:
					return new SolidColorBrush(Colors.LightGray);
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			// Nothing converts back from a brush to a state.
			return null;
		}
	}
}
