/*
 * Carries one Distance value as event data, fixed at construction and read-only.
 */
using System;

namespace Dradetro.TorveLin
{
	public sealed class DistanceEventArgs : EventArgs
	{
		private Distance _Distance;

		public DistanceEventArgs(Distance value)
		{
			_Distance = value;
		}

		public Distance Distance
		{
			get { return _Distance; }
		}
	}
}
