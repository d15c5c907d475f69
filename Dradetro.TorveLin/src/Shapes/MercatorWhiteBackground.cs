using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Drawing.Drawing2D;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Creates a background that is white.
    /// </summary>
    public class MercatorWhiteBackground : Layer
    {
        /// <summary>The default style for this type of background.</summary>
        private static Style _DefaultStyle = new FilledStyle(DisposalManager.SolidBrush(Color.FromArgb(255, 255, 255, 255)));
        /// <summary>The style of this background.</summary>
        private Style _Style;

        public MercatorWhiteBackground() : this(_DefaultStyle, new GeographicRectangle(new Latitude("85"), new Longitude("-180"), new Latitude("-85"), new Longitude("180")))
        {
        }

        public MercatorWhiteBackground(Style style) : this(style, new GeographicRectangle(new Latitude("85"), new Longitude("-180"), new Latitude("-85"), new Longitude("180")))
        {
        }

        /// <summary>
        /// Splits the coverage into polygons that all share this one style. The default coverage
        /// spans 85 to -85 latitude and -180 to 180 longitude, which gives cells 10° wide and about
        /// 9.44° tall.
        /// </summary>
        public MercatorWhiteBackground(Style style, GeographicRectangle coverage)
        {
            _Style = style;
            // By the code, minX holds the left longitude, maxX the top latitude, maxY the right
            // longitude and minY the bottom latitude.
            double minX = coverage.Left.DecimalDegrees;
            double maxX = coverage.Top.DecimalDegrees;
            double maxY = coverage.Right.DecimalDegrees;
            double minY = coverage.Bottom.DecimalDegrees;
            // Width over 36 and height over 18 give the cell size.
            double lngInc = (maxY - minX) / 36;
            double latInc = (maxX - minY) / 18;

            // If top is not above bottom, or left is not below right, the loops never run and the
            // layer has no polygons.
            for (double currentTop = maxX; currentTop > minY; currentTop -= latInc)
            {
                for (double currentLeft = minX; currentLeft < maxY; currentLeft += lngInc)
                {
                    Latitude latA = new Latitude(currentTop);
                    Latitude latB = new Latitude(currentTop - latInc);
                    Longitude lngA = new Longitude(currentLeft + lngInc);
                    Longitude lngB = new Longitude(currentLeft);
                    // The argument order is top, left, bottom, right, the same order the default
                    // coverage uses.
                    GeographicRectangle rectTmp = new GeographicRectangle(latA, lngB, latB, lngA);
                    Polygon box = new Polygon(_Style, rectTmp.ToArray());
                    Add(box);
                }
            }
        }

        protected override RectangleF CalculateProjectedExtent()
        {
            // The base result is ignored; this layer always reports an empty projected extent.
            base.CalculateProjectedExtent();
            return RectangleF.Empty;
        }

        /// <summary>Determines whether this Background can be painted.</summary>
        /// <remarks>
        /// Anytime this method returns false, <see cref="OnPaint"/> will not be executed which means nothing will be painted at all.
        /// </remarks>
        /// <returns>true if the background is visible; otherwise false.</returns>
        public override bool CanPaint(GraphicsContext context)
        {
            // Depends only on Visible; the context is not consulted.
            return Visible;
        }

        protected override void OnPaint(GraphicsContext context)
        {
            // Changed because when anti-aliasing was on, Objects that are connected would show a colored
            // line between them.  i.e. to polygons that were right next to each other, or when the map was zoomed in and the gap between
            // vertices was very small.  It will cause the background to render a little slower, but it at least looks a little better
            SmoothingMode oldSmoothingMode = context.Graphics.SmoothingMode;
            context.Graphics.SmoothingMode = SmoothingMode.None;
            base.OnPaint(context);
            // Restores the caller's setting so later drawing is unaffected.
            context.Graphics.SmoothingMode = oldSmoothingMode;
        }

        /// <summary>Occurs when the Style property has changed for this Background.</summary>
        public event EventHandler StyleChanged;

        /// <summary>Notifies all listeners that the <see cref="Style"/> property has changed.</summary>
        /// <remarks>
        /// This method can be overridden by derived classes which will allow that derived class to fire only
        /// when certain conditions are met.
        /// </remarks>
        protected virtual void OnStyleChanged()
        {
            if (StyleChanged != null)
            {
                StyleChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public override void Search(PointF projectedPoint, List<GeographicObject> results)
        {
        }

        public override void Search(RectangleF projectedExtent, List<GeographicObject> results)
        {
            if (ProjectedExtent.IntersectsWith(projectedExtent))
            {
                // Adds the layer itself, never its individual polygons.
                results.Add(this);
            }
        }

        public override void Search(Type type, List<GeographicObject> results)
        {
            // Exact type match only; a derived type or a base type query does not match.
            if (type.Equals(GetType()))
            {
                results.Add(this);
            }
        }

        public override void Search(Polygon polygon, SearchMode mode, List<GeographicObject> results)
        {
        }

        public override void Search(string text, bool exactMatch, List<GeographicObject> results)
        {
        }

        /// <summary>A user friendly <see cref="String"/> representation of this <see cref="Background"/>.</summary>
        /// <returns>A user friendly <see cref="String"/> representation of this <see cref="Background"/>.</returns>
        public override string ToString()
        {
            return "Background (" + _Style.ToString() + ")";
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Writes only an empty element; the style and coverage are not saved.
            writer.WriteStartElement(TorveLinXmlPrefix, "background", TorveLinXmlNamespace);
            writer.WriteEndElement();
        }

        /// <summary>Gets a list of objects contained in this <see cref="Background"/>.</summary>
        public override List<GeographicObject> All
        {
            // A new empty list on every call, so the polygons added in the constructor are never
            // listed and changes to the result are not kept.
            get
            {
                // Return an empty list.  This easier that null checking all of the time
                return new List<GeographicObject>();
            }
        }

        /// <summary>Gets or sets the default <see cref="Style"/> for all <see cref="WorldMapBackground">WorldMapBackgrounds</see>.</summary>
        /// <exception cref="ArgumentNullException">The specified value is null.</exception>
        public static Style DefaultStyle
        {
            get
            {
                return _DefaultStyle;
            }
            set
            {
                // A new default only affects backgrounds built afterwards by the constructors that
                // use it; existing instances keep their style.
                if (value == null)
                {
                    throw new ArgumentNullException("DefaultStyle", "The default style of a background cannot be null.");
                }
                _DefaultStyle = value;
            }
        }

        /// <summary>Gets or sets the <see cref="Style"/> of this <see cref="Background"/>.</summary>
        /// <exception cref="ArgumentNullException">The specified value is null.</exception>
        public Style Style
        {
            get
            {
                return _Style;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Style", "The style of a Background object cannot be null.");
                }
                // Setting an equal style does nothing: no event and no refresh.
                if (!_Style.Equals(value))
                {
                    _Style = value;
                    // Pushes the new style to every Polygon child before raising StyleChanged and
                    // refreshing.
                    for (int index = 0; index < Count; index++)
                    {
                        if (this[index] is Polygon)
                        {
                            ((Polygon)this[index]).Style = _Style;
                        }
                    }
                    OnStyleChanged();
                    Refresh();
                }
            }
        }

        public override int ZOrder
        {
            get
            {
                // The lowest possible value, so no other object can have a smaller ZOrder.
                return int.MinValue;
            }
        }
    }
}
