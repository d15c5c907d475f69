/*
 * A context built by passing the same screen rectangle twice, plus Angle.Empty, to its base.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dradetro.TorveLin.Drawing
{
	public sealed class SimpleGraphicsContext : GraphicsContextBase
	{
		internal SimpleGraphicsContext(Rectangle screen) :
			base(screen, screen, Angle.Empty)
		{ }
	}
}
