/*
 * Shades an elliptical region with a PathGradientBrush to give a glass look. The constructor turns
 * the tint into a ColorBlend once, and OnResize builds a new ellipse path and brush from that
 * blend for each region. Paint then fills the ellipse with the current brush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Dradetro.TorveLin.Controls
{
	public sealed class GaugeGlass : Effect
	{
		private ColorBlend _colorBlend;
		private GraphicsPath _effectPath;

		public GaugeGlass(RectangleF region, Color tintColor)
		{
			CalculateColorBlend(tintColor);
			EffectRegion = region;
		}

		protected override void CalculateColorBlend(Color color)
		{
			int n = 5;
			// A fully transparent tint switches to a fainter scheme, with edge alpha 164 and
			// centre alpha 0 instead of 255 and 16; in a path gradient, position 0 is the ellipse
			// edge and 1 its centre.
			int edgeAlpha = color.A == 0 ? 164 : 255;
			int centerAlpha = color.A == 0 ? 0 : 16;
			Color colorShifted = new Drawing.ColorInterpolator(color, Color.Black, 4)[2];

			Color[] colors = new Color[n + 1];
			float[] positions = new Single[n + 1];
			Interpolator alphaInterpolator = new Interpolator(edgeAlpha, centerAlpha, n, InterpolationMethod.QuadraticEaseIn);
			Interpolator redInterpolator = new Interpolator(colorShifted.R, color.R, n, InterpolationMethod.QuadraticEaseOut);
			Interpolator greenInterpolator = new Interpolator(colorShifted.G, color.G, n, InterpolationMethod.QuadraticEaseOut);
			Interpolator blueInterpolator = new Interpolator(colorShifted.B, color.B, n, InterpolationMethod.QuadraticEaseOut);
			Interpolator positionInterpolator = new Interpolator(0, 1, n, InterpolationMethod.CubicEaseIn);

			for(int index = 0; index < n; index++)
			{
				colors[index] = Color.FromArgb((int)alphaInterpolator[index], (int)redInterpolator[index], (int)greenInterpolator[index], (int)blueInterpolator[index]);
				positions[index] = (float)positionInterpolator[index];
			}

			// An interpolation blend's last position must be 1, so a sixth stop repeats the fifth
			// color at position 1.
			colors[n] = colors[n - 1];
			positions[n] = 1;

			_colorBlend = new ColorBlend(n);
			_colorBlend.Colors = colors;
			_colorBlend.Positions = positions;
		}

		protected override void Dispose(bool disposing)
		{
			if(!IsDisposed)
			{
				base.Dispose(disposing);
				_effectPath.Dispose();

				if(disposing)
				{
					_effectPath = null;
					_colorBlend = null;
				}
			}
		}

		protected override void OnResize(RectangleF region)
		{
			// Disposes the previous path and brush before replacing them; on the first call there
			// is no brush yet.
			if(EffectBrush != null)
			{
				_effectPath.Dispose();
				EffectBrush.Dispose();
			}

			_effectPath = new GraphicsPath();
			_effectPath.AddEllipse(region);
			PathGradientBrush newBrush = new PathGradientBrush(_effectPath);
			newBrush.InterpolationColors = _colorBlend;
			SetBrush(newBrush);
		}

		public override void Paint(Graphics buffer)
		{
			buffer.FillEllipse(EffectBrush, EffectRegion);
		}
	}
}
