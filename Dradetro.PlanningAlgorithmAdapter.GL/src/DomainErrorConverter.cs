/*
 * A one-way WPF converter that shows a ValidationError as text: a null value gives an empty
 * string. Otherwise the first non-empty comma-separated part of ErrorContent is used as a resource
 * key, returning the application's resource or a "not found" message.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dradetro.PlanningAlgorithmAdapter.GL
{

	/// <summary>
	/// <para>
	/// This converter is used for displaying a domain error.
	/// </para>
	/// </summary>
	[ValueConversion(typeof(ValidationError), typeof(string))]
	public class DomainErrorConverter : IValueConverter
	{
		#region Public Methods

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return string.Empty;
			}

			if (!(value is ValidationError))
			{
				throw new Exception("Type is not valid.");
			}

			var _value = ((ValidationError)value).ErrorContent;

			var errorMessages = _value.ToString();
			object errorMessage = string.Empty;

			if (!string.IsNullOrEmpty(errorMessages))
			{
				// Only the first part is looked up, since the loop breaks after it: "a,b" resolves
				// "a" alone.
				var elementErrors = errorMessages.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

				foreach (string message in elementErrors)
				{
					if (message == string.Empty)
					{
						continue;
					}
					if (Application.Current.Resources.Contains(message))
					{
						errorMessage = Application.Current.Resources[message];
					}
					else
					{
						errorMessage = string.Format("ERROR MESSAGE NOT FOUND: {0}", message);
					}

					break;
				}
			}

			return errorMessage;
		}

		/// <summary>
		/// Non-string values throw Exception; strings throw NotSupportedException.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value.GetType() != typeof(string))
			{
				throw new Exception("Type is not valid.");
			}
			throw new NotSupportedException();
		}

		#endregion Public Methods
	}
}
