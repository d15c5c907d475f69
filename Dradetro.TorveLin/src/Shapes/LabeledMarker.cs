/*
 * Draws a marker with an optional text label and keeps the label aligned to the marker's projected
 * extent. Setting Text or TextStyle raises its event, flags the projected extent and graphics path
 * for recalculation, and refreshes. CalculateProjectedExtent stores the marker-only extent in
 * _FixedTextAlignmentExtent. CalculateGraphicsPath reads that stored extent, builds the cached
 * text path, sets the final extent and picks one of seven paint methods from the style and text
 * style types. Search matches on the label, and WriteXml writes it as a GML name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes.Common;
using Dradetro.TorveLin.Shapes.IO;

namespace Dradetro.TorveLin.Shapes
{
	public class LabeledMarker : Marker, ILabeledGeographicObject
	{
		#region Constructors

		public LabeledMarker()
			: this(null, _DefaultTextStyle, GeographicPath.DefaultStyle, Position.Empty, DefaultRadius) {}

		public LabeledMarker(Position location)
			: this(null, _DefaultTextStyle, GeographicPath.DefaultStyle, location, DefaultRadius) {}

		public LabeledMarker(Style style, Position location)
			: this(null, _DefaultTextStyle, style, location, DefaultRadius) {}

		public LabeledMarker(Position location, Distance radius)
			: this(null, _DefaultTextStyle, GeographicPath.DefaultStyle, location, radius) {}

		public LabeledMarker(Projection projection, Position location)
			: this(projection, string.Empty, _DefaultTextStyle, GeographicPath.DefaultStyle, location, DefaultRadius) {}

		/// <summary>
		/// XML form: the style and radius are defaults, and this constructor assigns only the text
		/// style, leaving the label text unset.
		/// </summary>
		public LabeledMarker(Projection projection, XmlReader reader)
			: base(projection, GeographicPath.DefaultStyle, reader, DefaultRadius)
		{
			_TextStyle = _DefaultTextStyle;
		}

		public LabeledMarker(Projection projection, Position location, Distance radius)
			: this(projection, string.Empty, _DefaultTextStyle, GeographicPath.DefaultStyle, location, radius) {}

		public LabeledMarker(string text, Style style, Position location)
			: this(text, _DefaultTextStyle, style, location, DefaultRadius) {}

		public LabeledMarker(Projection projection, Style style, Position location, Distance radius)
			: this(projection, string.Empty, _DefaultTextStyle, style, location, radius) {}

		public LabeledMarker(string text, TextStyle textStyle, Style style, Position location, Distance radius)
			: base(style, location, radius)
		{
			_Text = text;
			_TextStyle = textStyle;
		}

		public LabeledMarker(Projection projection, string text, TextStyle textStyle, Style style, Position location, Distance radius)
			: base(projection, style, location, radius)
		{
			_Text = text;
			_TextStyle = textStyle;
		}

		public LabeledMarker(Projection projection, string text, TextStyle textStyle, Style style, XmlReader reader, Distance radius)
			: base(projection, style, reader, radius)
		{
			_Text = text;
			_TextStyle = textStyle;
		}

		#endregion Constructors

		#region Static Fields

		/// <summary>
		/// Shared default: 8-point regular Segoe UI in a blue brush, bottom-center with low
		/// alignment precision. Constructors copy this reference, so replacing it later through
		/// DefaultTextStyle does not restyle markers already built.
		/// </summary>
		private static TextStyle _DefaultTextStyle = new TextStyle(DisposalManager.Font("Segoe UI", 8, FontStyle.Regular), DisposalManager.SolidBrush(Color.Blue), LabelAlignment.BottomCenter, LabelAlignmentPrecision.Low);

		#endregion Static Fields

		#region Static Properties

		public static TextStyle DefaultTextStyle
		{
			get { return _DefaultTextStyle; }
			set
			{
				if (value == null) throw new ArgumentNullException("value", @"The default text style for Symbols cannot be null.  Use a value of NullStyle.Empty instead.");
				_DefaultTextStyle = value;
			}
		}

		#endregion Static Properties

		#region Instance Fields

		/// <summary>
		/// Marker extent without the label, as the base calculation returns it; it anchors label
		/// alignment and bounds the marker ellipse.
		/// </summary>
		private RectangleF _FixedTextAlignmentExtent;
		private string _Text;
		/// <summary>
		/// Cached label outline, laid out at the origin by CalculateGraphicsPath; it is null when
		/// there is no label or after disposal.
		/// </summary>
		private GraphicsPath _TextGraphicsPath;
		private TextStyle _TextStyle;

		#endregion Instance Fields

		#region Events

		public event EventHandler TextChanged;
		public event EventHandler TextStyleChanged;

		#endregion Events

		#region Instance Properties

		GraphicsPath ILabeledGeographicObject.TextGraphicsPath => _TextGraphicsPath;

		public string Text
		{
			get { return _Text; }
			set
			{
				// Examples: "A" to "A" returns silently; null to "" also returns without an event;
				// "A" to "" stores null and raises TextChanged. Whitespace such as " " is stored
				// here but becomes null at the next path calculation.
				if (_Text != null && _Text.Equals(value)) return;
				if (_Text == null && string.IsNullOrEmpty(value)) return;
				if (_Text != null && string.IsNullOrEmpty(value)) _Text = null;
				else _Text = value;
				OnTextChanged();
				IsProjectedExtentNeeded = true;
				IsGraphicsPathNeeded = true;
				Refresh();
			}
		}

		protected GraphicsPath TextGraphicsPath => _TextGraphicsPath;

		public TextStyle TextStyle
		{
			get { return _TextStyle; }
			set
			{
				if (value == null) throw new ArgumentNullException("value", @"The text style of a labeled marker cannot be null.");
				// Equal styles return with no event or refresh; unlike Text, the flags are set
				// before the change event fires.
				if (_TextStyle != null && _TextStyle.Equals(value)) return;
				_TextStyle = value;
				IsProjectedExtentNeeded = true;
				IsGraphicsPathNeeded = true;
				OnTextStyleChanged();
				Refresh();
			}
		}

		#endregion Instance Properties

		#region Instance Methods

		protected override GraphicsPath CalculateGraphicsPath()
		{
			// The returned path is the ellipse inscribed in the marker-only extent; until
			// CalculateProjectedExtent has filled that field, it is an empty rectangle.
			var result = new GraphicsPath();
			result.AddEllipse(_FixedTextAlignmentExtent);
			// No label (null, empty or whitespace): drop any cached text path, shrink the extent
			// to the marker alone, and paint the existing path. The text is normalized to null, so
			// Search, ToString and WriteXml treat the marker as unlabeled.
			if (_Text == null || _Text.Trim().Length == 0)
			{
				if (_TextGraphicsPath != null)
				{
					_TextGraphicsPath.Dispose();
					_TextGraphicsPath = null;
				}
				OverrideProjectedExtent(_FixedTextAlignmentExtent);
				PaintMethod = PaintExistingPath;
				_Text = null;
				return result;
			}
			// As the text graphicsPath could be null upon initialization even if the text is not null, we need to go ahead and create the text path and calculate
			// the new _ProjectedExtent regardless.
			if (_TextGraphicsPath == null) _TextGraphicsPath = new GraphicsPath();
			else _TextGraphicsPath.Reset();
			// The text style's MatchCurrentExtent receives the marker extent and this origin-based
			// path; its result, united with the marker extent, becomes the projected extent.
			_TextGraphicsPath.AddString(_Text, _TextStyle.Font.FontFamily, (int) _TextStyle.Font.Style, _TextStyle.Font.Size, PointF.Empty, DefaultStringFormat);
			OverrideProjectedExtent(RectangleF.Union(_FixedTextAlignmentExtent, _TextStyle.MatchCurrentExtent(_FixedTextAlignmentExtent, _TextGraphicsPath)));
			// Image styles paint into the marker rectangle, and other styles paint the marker
			// path. A scaled text style selects a fixed-text variant; if the marker style is
			// scaled as well, the FixedImage or FixedPath variant is used. Example: a non-image
			// style with a plain text style selects PaintPathWithText.
			if (Style is ImageStyle)
			{
				if (Style is IScaledStyle && _TextStyle is IScaledTextStyle) PaintMethod = PaintFixedImageWithFixedText;
				else if (_TextStyle is IScaledTextStyle) PaintMethod = PaintImageWithFixedText;
				else PaintMethod = PaintImageWithText;
			}
			else
			{
				if (Style is IScaledStyle && _TextStyle is IScaledTextStyle) PaintMethod = PaintFixedPathWithFixedText;
				else if (_TextStyle is IScaledTextStyle) PaintMethod = PaintPathWithFixedText;
				else PaintMethod = PaintPathWithText;
			}
			return result;
		}

		protected override RectangleF CalculateProjectedExtent()
		{
			// The unwidened base result is kept for CalculateGraphicsPath to reuse; this widening
			// measures the text string, not the text path.
			_FixedTextAlignmentExtent = base.CalculateProjectedExtent();
			return RectangleF.Union(_TextStyle.MatchCurrentExtent(_FixedTextAlignmentExtent, _Text), _FixedTextAlignmentExtent);
		}

		protected override void Dispose(bool disposing)
		{
			// Dispose/Finalize pattern must be correctly implemented in order to have predictable responses
			if (_TextGraphicsPath != null)
			{
				// The text path is released whether disposing or finalizing, ignoring errors and
				// clearing the field either way; the text style reference is dropped only when
				// disposing.
				try { _TextGraphicsPath.Dispose(); }
				catch {}
				finally { _TextGraphicsPath = null; }
			}
			if (disposing) _TextStyle = null;
			base.Dispose(disposing);
		}

		protected override void OnReadXml(XmlReader reader)
		{
			// Only the element named by GmlFile.ElementName supplies the text; all other
			// elements are read by the base class.
			if (reader.LocalName.Equals(GmlFile.ElementName, StringComparison.Ordinal)) _Text = reader.ReadElementContentAsString();
			else base.OnReadXml(reader);
		}

		/// <summary>
		/// Overridable hooks; raising does nothing when there are no subscribers.
		/// </summary>
		protected virtual void OnTextChanged()
		{
			TextChanged?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnTextStyleChanged()
		{
			TextStyleChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The image is painted into the marker rectangle. A clone of the text path is fitted to
		/// the marker extent as scaled for this context by Style.MatchCurrentExtent, so the cached
		/// path stays unchanged; the clone is disposed after painting.
		/// </summary>
		private void PaintFixedImageWithFixedText(GraphicsContext context)
		{
			lock (GraphicsPathSyncRoot)
			{
				Style.InvokePaint(context, _FixedTextAlignmentExtent);
				var textStyle = _TextStyle as ScaledTextStyle;
				using (var graphicsPath = _TextGraphicsPath.Clone() as GraphicsPath)
				{
					textStyle.MatchCurrentExtent(context, Style.MatchCurrentExtent(context, _FixedTextAlignmentExtent), graphicsPath);
					_TextStyle.InvokePaint(context, graphicsPath);
				}
			}
		}

		private void PaintFixedPathWithFixedText(GraphicsContext context)
		{
			// Same as the image variant, except the marker is painted from GraphicsPath rather
			// than into the rectangle.
			lock (GraphicsPathSyncRoot)
			{
				Style.InvokePaint(context, GraphicsPath);
				var textStyle = _TextStyle as ScaledTextStyle;
				using (var graphicsPath = _TextGraphicsPath.Clone() as GraphicsPath)
				{
					textStyle.MatchCurrentExtent(context, Style.MatchCurrentExtent(context, _FixedTextAlignmentExtent), graphicsPath);
					_TextStyle.InvokePaint(context, graphicsPath);
				}
			}
		}

		/// <summary>
		/// Only the text is scaled, so the text clone is fitted to the unscaled marker extent.
		/// </summary>
		private void PaintImageWithFixedText(GraphicsContext context)
		{
			lock (GraphicsPathSyncRoot)
			{
				Style.InvokePaint(context, _FixedTextAlignmentExtent);
				var textStyle = _TextStyle as ScaledTextStyle;
				using (var graphicsPath = _TextGraphicsPath.Clone() as GraphicsPath)
				{
					textStyle.MatchCurrentExtent(context, _FixedTextAlignmentExtent, graphicsPath);
					_TextStyle.InvokePaint(context, graphicsPath);
				}
			}
		}

		/// <summary>
		/// Neither is scaled, so the cached text path is painted directly, without cloning.
		/// </summary>
		private void PaintImageWithText(GraphicsContext context)
		{
			lock (GraphicsPathSyncRoot)
			{
				Style.InvokePaint(context, _FixedTextAlignmentExtent);
				_TextStyle.InvokePaint(context, _TextGraphicsPath);
			}
		}

		private void PaintPathWithFixedText(GraphicsContext context)
		{
			lock (GraphicsPathSyncRoot)
			{
				Style.InvokePaint(context, GraphicsPath);
				var textStyle = _TextStyle as ScaledTextStyle;
				using (var graphicsPath = _TextGraphicsPath.Clone() as GraphicsPath)
				{
					textStyle.MatchCurrentExtent(context, _FixedTextAlignmentExtent, graphicsPath);
					_TextStyle.InvokePaint(context, graphicsPath);
				}
			}
		}

		private void PaintPathWithText(GraphicsContext context)
		{
			lock (GraphicsPathSyncRoot)
			{
				Style.InvokePaint(context, GraphicsPath);
				_TextStyle.InvokePaint(context, _TextGraphicsPath);
			}
		}

		public override void Search(string text, bool exactMatch, List<GeographicObject> results)
		{
			// Returns with no result if the marker is unsearchable, unlabeled or hidden, or if the
			// result cap is already reached; each call adds at most one result.
			if (!IsSearchable) return;
			if (_Text == null) return;
			if (results.Count >= MaximumSearchResults) return;
			if (!Visible) return;

			if (exactMatch)
			{
				// Exact matching is ordinal and case-sensitive: "airport" does not match a label
				// of "Airport".
				if (!text.Equals(_Text, StringComparison.Ordinal)) return;
				results.Add(this);
				return;
			}

			// Otherwise this is a case-insensitive substring test in the current culture: "port"
			// matches "Airport". An empty search text matches any labeled marker that passes the
			// guards, because IndexOf returns 0.
			if (_Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) == -1) return;
			results.Add(this);
		}

		public override string ToString()
		{
			return _Text ?? base.ToString();
		}

		public override void WriteXml(XmlWriter writer)
		{
			// Takes the lower-cased short type name, e.g. "Dradetro.TorveLin.Shapes.Common.Airport"
			// becomes "airport".
			var typeName = GetType().ToString().ToLower(CultureInfo.InvariantCulture);
			typeName = typeName.Substring(typeName.LastIndexOf(".", StringComparison.Ordinal) + 1);
			// A plain LabeledMarker writes no wrapper. A subclass is wrapped in an element named
			// by its short type name in the TorveLin namespace, and the wrapper is closed at the
			// end only when it was opened.
			if (!typeName.Equals("labeledmarker")) writer.WriteStartElement(TorveLinXmlPrefix, typeName, TorveLinXmlNamespace);
			writer.WriteStartElement(GmlXmlPrefix, "featureMember", GmlXmlNamespace);
			// The gml:name element appears only when there is label text, while the gml:Point
			// holding the location is written in every case.
			if (_Text != null)
			{
				writer.WriteStartElement(GmlXmlPrefix, "name", GmlXmlNamespace);
				writer.WriteString(_Text);
				writer.WriteEndElement(); // name
			}
			writer.WriteStartElement(GmlXmlPrefix, "Point", GmlXmlNamespace);
			Location.WriteXml(writer);
			writer.WriteEndElement(); // Point
			writer.WriteEndElement(); // featureMember
			if (!typeName.Equals("labeledmarker")) writer.WriteEndElement(); // typeName
		}

		#endregion Instance Methods
	}
}
