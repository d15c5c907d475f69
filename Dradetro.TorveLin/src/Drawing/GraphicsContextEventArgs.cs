/*
 * Wraps one GraphicsContext as event data; the reference is set in the constructor and never
 * replaced.
 */
using System;

namespace Dradetro.TorveLin.Drawing
{
	public sealed class GraphicsContextEventArgs : EventArgs
	{
		private GraphicsContext _GraphicsContext;

		public GraphicsContextEventArgs(GraphicsContext context)
		{
			_GraphicsContext = context;
		}

		public GraphicsContext GraphicsContext
		{
			get { return _GraphicsContext; }
		}
	}
}
