using System;

namespace Dradetro.TorveLin
{
	/// <summary>
	/// Contains the <see cref="DateTime"/> argument used by several events in this library.
	/// </summary>
	/// <remarks>
	/// This EventArgs class is created to handle events coming from the .NET Framework class libraries
	/// which do not provide a decent datetime argument EventArgs.
	/// </remarks>
	public sealed class DateTimeEventArgs : EventArgs
	{
		/// <summary>
		/// Set only by the constructor and exposed read-only, so every handler sees the value the
		/// event was raised with.
		/// </summary>
		private DateTime _DateTime;

		/// <summary>
		/// A new DateTimeEventArgs instance
		/// </summary>
		/// <param name="dateTime">The datetime object to keep</param>
		public DateTimeEventArgs(DateTime dateTime)
		{
			_DateTime = dateTime;
		}

		/// <summary>
		/// The DateTime object
		/// </summary>
		public DateTime DateTime
		{
			get { return _DateTime; }
		}
	}
}
