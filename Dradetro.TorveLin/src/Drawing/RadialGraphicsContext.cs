using System.Drawing;

namespace Dradetro.TorveLin.Drawing
{
	/// <summary>
	/// Contains state information needed for drawing rasterized or vectorized
	/// geometry objects to a radial display.
	/// </summary>
	public sealed class RadialGraphicsContext : GraphicsContextBase
	{
		/// <summary>
		/// The world origin is minus half the screen size, e.g. (-100, -50) for 200x100 pixels.
		/// Only the third constructor sets the world size; the others use 2x2.
		/// </summary>
		internal RadialGraphicsContext(Rectangle screen) :
			base(new RectangleF(screen.Width * -0.5f, screen.Height * -0.5f, 2f, 2f), screen, Angle.Empty)
		{ }

		internal RadialGraphicsContext(Rectangle screen, Angle rotation) :
			base(new RectangleF(screen.Width * -0.5f, screen.Height * -0.5f, 2f, 2f), screen, rotation)
		{ }

		internal RadialGraphicsContext(SizeF world, Rectangle screen, Angle rotation) :
			base(new RectangleF(screen.Width * -0.5f, screen.Height * -0.5f, world.Width, world.Height), screen, rotation)
		{ }
	}
}
