using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Dradetro.TorveLin.Shapes;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing;
using System;
using System.Globalization;

namespace Dradetro.TorveLin.Drawing.Styles {
	/// <summary>
	/// Represents, the attributes for displaying a geographic object.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract class Style : ICloneable, IDisposable, IXmlSerializable, IFormattable {
		/// <summary>
		/// Namespace and prefix pairs used when writing style XML. Changing them alters the element
		/// names that readers expect.
		/// </summary>
		public const string TorveLinXmlNamespace = "http://www.prirelin.com/gml";
		public const string TorveLinXmlPrefix = "torvelin";

		public const string GmlXmlNamespace = "http://www.opengis.net/gml";
		public const string GmlXmlPrefix = "gml";

		internal readonly Distance PercisionThreshold = Distance.FromFeet(1);

		/// <summary>
		/// The default style
		/// </summary>
		public static readonly Style Default = GeographicPath.DefaultStyle;

		/// <summary>
		/// The default text style
		/// </summary>
		public static readonly TextStyle DefaultText = LabeledPolygon.DefaultTextStyle;
		/// <summary>
		/// A per-instance lock object for derived styles.
		/// </summary>
		protected readonly object SyncRoot;

		private readonly PaintRelay paintRelay;

		/// <summary>
		/// Initializes a new instance of the <see cref="Style"/>
		/// class.
		/// </summary>
		protected Style() {
			SyncRoot = new object();
			// PaintStarted is a static event, so it holds only a relay with a weak reference to
			// this instance. The instance stays collectable without Dispose.
			paintRelay = new PaintRelay(this);
			GraphicsContext.PaintStarted += paintRelay.Handle;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Style"/> class.
		/// </summary>
		/// <param name="reader">The reader.</param>
		protected Style(XmlReader reader)
			: this() {
			// This virtual call runs before any derived constructor body. OnReadXml overrides must
			// not rely on state set there.
			ReadXml(reader);
		}

		/// <summary>
		/// Whether or not this style is able to paint under the current graphics context
		/// </summary>
		/// <param name="context">the context</param>
		/// <returns>true if the style should be able to paint</returns>
		public virtual bool CanPaint(GraphicsContext context) {
			return true;
		}

		/// <summary>
		/// Returns a System.String that represents the System.Object.
		/// </summary>
		/// <returns>A <see cref="T:System.String"/> that represents the System.Object.</returns>
		public override string ToString() {
			return ToString("G", CultureInfo.CurrentCulture);
		}

		object ICloneable.Clone() {
			// Derived styles that support copying must provide their own clone.
			throw new NotSupportedException();
		}

		XmlSchema IXmlSerializable.GetSchema() {
			// IXmlSerializable implementations conventionally return null here.
			return null;
		}

		#region IDisposable Members

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		public void Dispose() {
			GC.SuppressFinalize(this);
			Dispose(true);
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before
		/// the <see cref="Style"/>
		/// is reclaimed by garbage collection.
		/// </summary>
		~Style() {
			Dispose(false);
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations.
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing) {
			// Explicit Dispose unsubscribes at once; otherwise the relay removes itself after
			// collection. Any exception from removing the handler is swallowed.
			if (disposing) {
				try {
					GraphicsContext.PaintStarted -= paintRelay.Handle;
				} catch { }
			}
		}
		#endregion

		private void GraphicsContext_PaintStarted(object sender, GraphicsContextEventArgs e) {
			OnPaintStarted(e.GraphicsContext);
		}

		private sealed class PaintRelay {
			private readonly WeakReference target;

			public PaintRelay(Style style) {
				target = new WeakReference(style);
			}

			public void Handle(object sender, GraphicsContextEventArgs e) {
				Style style = (Style)target.Target;
				if (style != null)
					style.GraphicsContext_PaintStarted(sender, e);
				else
					GraphicsContext.PaintStarted -= Handle;
			}
		}

		/// <summary>
		/// Applies the style to the current graphics context 
		/// and invokes paint on the graphics path
		/// </summary>
		/// <param name="context">the current context</param>
		/// <param name="path">the path</param>
		internal void InvokePaint(GraphicsContext context, GraphicsPath path) {
			// CanPaint lets a derived style skip painting for a given context.
			if (CanPaint(context))
				OnPaint(context, path);
		}

		/// <summary>
		/// Applies the overlay style to the current graphics context 
		/// and invokes paint on the graphics path
		/// </summary>
		/// <param name="context">the current context</param>
		/// <param name="rectangle">the path</param>
		internal void InvokePaint(GraphicsContext context, RectangleF rectangle) {
			if (CanPaint(context))
				OnPaint(context, rectangle);
		}

		internal void InvokePaintStarted(GraphicsContext context) {
			OnPaintStarted(context);
		}

		internal virtual RectangleF MatchCurrentExtent(GraphicsContext context, RectangleF objectExtent) {
			return objectExtent;
		}


		protected virtual void OnReadXml(XmlReader reader) {
			// The default consumes the element and its whole subtree, so unknown elements are
			// passed over.
			reader.Skip();
		}

		protected abstract void OnPaint(GraphicsContext context, GraphicsPath path);
		protected abstract void OnPaint(GraphicsContext context, RectangleF rectangle);
		protected abstract void OnPaintStarted(GraphicsContext context);
		/// <summary>
		/// Formats the value of the current instance using the specified format.
		/// </summary>
		/// <param name="format">The format to use.</param>
		/// <param name="formatProvider">A System.IFormatProvider to use when formatting the value.</param>
		/// <returns>A System.String containing the value of the current instance in the specified format.</returns>
		public abstract string ToString(string format, IFormatProvider formatProvider);

		/// <summary>
		/// Reads the XML.
		/// </summary>
		/// <param name="reader">The reader.</param>
		public virtual void ReadXml(XmlReader reader) {
			// move to element
			while (!reader.EOF && reader.NodeType != XmlNodeType.Element) {
				reader.Read();
			}
			if (!reader.EOF) {
				// Elements deeper than the starting element are each handed to OnReadXml. Every
				// OnReadXml call must advance the reader, or this loop repeats on the same element
				// indefinitely.
				int depth = reader.Depth;
				OnReadXml(reader);
				while (!reader.EOF && reader.Depth > depth) {
					while (!reader.EOF && reader.NodeType != XmlNodeType.Element && reader.Depth > depth) {
						reader.Read();
					}
					if (reader.NodeType == XmlNodeType.Element) {
						OnReadXml(reader);
					}
				}
			}


		}

		/// <summary>
		/// Widens the specified graphics path.
		/// </summary>
		/// <param name="path">The path.</param>
		public virtual void Widen(GraphicsPath path) {
		}

		/// <summary>
		/// Writes to the XML.
		/// </summary>
		/// <param name="writer">The writer.</param>
		public virtual void WriteXml(XmlWriter writer) {
			// The base writes a gml:style element holding a gml:null child with the text
			// "inapplicable". Derived styles override this to write their settings.
			writer.WriteStartElement(GmlXmlPrefix, "style", GmlXmlNamespace);
			writer.WriteStartElement(GmlXmlPrefix, "null", GmlXmlNamespace);
			writer.WriteString("inapplicable");
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}
}
