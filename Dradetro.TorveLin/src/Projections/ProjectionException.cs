/*
 * Exception type for projection failures; the parameterless form supplies a generic message, and
 * the others pass a message and inner exception to Exception.
 */
using System;

namespace Dradetro.TorveLin.Projections
{
	public class ProjectionException : Exception
	{
		#region Constructors

		public ProjectionException()
			: base("Internal projection error occured") {}

		public ProjectionException(string message)
			: base(message) {}

		public ProjectionException(string message, Exception innerException)
			: base(message, innerException) {}

		#endregion Constructors
	}
}
