/*
 * A ProjectionException for tolerance conditions, so handlers of ProjectionException also catch
 * it; the parameterless form supplies a fixed default message.
 */
using System;

namespace Dradetro.TorveLin.Projections
{
	public class ToleranceException : ProjectionException
	{
		#region Constructors

		public ToleranceException()
			: base("Tolerance condition met or exceeded") {}

		public ToleranceException(string message)
			: base(message) {}

		public ToleranceException(string message, Exception innerException)
			: base(message, innerException) {}

		#endregion Constructors
	}
}
