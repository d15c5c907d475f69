using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Xml;

using Dradetro.TorveLin;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Represents a collection of inner (merged) geographic objects which are drawn as a set when the 
    /// <see cref="Layer" /> is a <see cref="Network" />.
    /// </summary>
    /// <remarks><para>
    /// This object is basicly an empty carrier layer, but when drawn it will behave different than a
    /// regular <see cref="Layer" />.  When a <see cref="Network" /> is drawn, it's child points, paths,
    /// polygons or images are all merged into a group and drawn together for optimized drawing without
    /// overlapping items.  You can draw multiple <see cref="Layer" />s at the same time with multiple
    /// <see cref="Style" />s into a <see cref="Network" />, but each <see cref="Style" />
    /// will only be invoked one single time for each type (<see cref="StylePoint" />,
    /// <see cref="StylePath" />, or <see cref="StylePolygon" />) even if multiple points,
    /// paths, or polygons used that <see cref="Style" />.
    /// </para><para>
    /// To create a <see cref="Network" />, create a set of points, paths, polygons, or images (or a
    /// combination of them all) on regular layers and then place them inside a <see cref="Network" />
    /// by default the <see cref="Network"/> will create this inner list.  When the created, the
    /// <see cref="Layer.Style" /> property is then assigned to the <see cref="Network" /> instead of
    /// the inner mreged layers.  When drawn, each of the types they are optimized together into their
    /// own set into a <see cref="System.Drawing.Drawing2D.GraphicsPath" />.  This set of
    /// <see cref="System.Drawing.Drawing2D.GraphicsPath" /> is then given to the <see cref="Style" />
    /// object to draw all points, or perhaps draw all polygons together.  The <see cref="Style" />
    /// objects would draw regular points, and draw multiple <see cref="System.Drawing.Drawing2D.GraphicsPath" />s
    /// for paths and polygons, where the actual position and shape information is already fully
    /// computed beforehand.  This makes large batch drawing of networks very fast.
    /// </para></remarks>
    public class Network : Layer
    {
        /// <summary>
        /// Number of entries in _Paths and _Styles that were created; the same index in both lists
        /// always refers to one style and its merged path, so the two lists must grow together.
        /// </summary>
        private int _PathCount;
        private List<GraphicsPath> _Paths;
        private List<Style> _Styles;

        /// <summary>
        /// Number of entries in _TextPaths and _TextStyles; as with the shape lists, index i of the
        /// path list belongs to index i of the style list.
        /// </summary>
        private int _TextPathCount;
        private List<GraphicsPath> _TextPaths;
        private List<Style> _TextStyles;

        /// <summary>
        /// Reusable buffer for search results, kept between paints to avoid allocating a new list
        /// each time; OnPaint clears it after every draw.
        /// </summary>
        private List<GeographicObject> results;

        /// <summary>
        /// Constructs a <see cref="Network" /> with a default capacity of 64.
        /// </summary>
        public Network()
            : base(64)
        {
            // Every constructor must create these lists, because OnPaintNetwork and Dispose use
            // them without null checks.
            this._Paths = new List<GraphicsPath>();
            this._TextPaths = new List<GraphicsPath>();
            this._Styles = new List<Style>();
            this._TextStyles = new List<Style>();
            this.results = new List<GeographicObject>();
        }

        /// <summary>
        /// Constructs a <see cref="Network" /> with the given projection and a default capacity of 64.
        /// </summary>
        /// <param name="projection">
        /// An initial <see cref="Projection" /> to use for projecting this
        /// <see cref="Network" /> onto a <see cref="System.Drawing.Graphics" /> object.
        /// </param>
        public Network(Projection projection)
            : this(projection, 64)
        {
        }

        /// <summary>
        /// Constructs a <see cref="Network" /> with the given capacity.
        /// </summary>
        /// <param name="capacity">The number of layer's this <see cref="Network" /> can initially contain.</param>
        public Network(int capacity)
            : base(capacity)
        {
            this._Paths = new List<GraphicsPath>();
            this._TextPaths = new List<GraphicsPath>();
            this._Styles = new List<Style>();
            this._TextStyles = new List<Style>();
            this.results = new List<GeographicObject>();
        }

        /// <summary>
        /// Constructs a <see cref="Network" /> with the given <see cref="Layer"/>
        /// </summary>
        /// <param name="items">
        /// An array of <see cref="GeographicObject"/>s or <see cref="Layer"/>s to initially place in the 
        /// <see cref="Network" />
        /// </param>
        public Network(params GeographicObject[] items)
            : base(items)
        {
            this._Paths = new List<GraphicsPath>();
            this._TextPaths = new List<GraphicsPath>();
            this._Styles = new List<Style>();
            this._TextStyles = new List<Style>();
            this.results = new List<GeographicObject>();
        }

        /// <summary>
        /// Constructs a <see cref="Network" /> with the given projection and capacity.
        /// </summary>
        /// <param name="projection">
        /// An initial <see cref="Projection" /> to use for projecting this
        /// <see cref="Network" /> onto a <see cref="Graphics" /> object.
        /// </param>
        /// <param name="capacity">The number of layer's this <see cref="Network" /> can initially contain.</param>
        public Network(Projection projection, int capacity)
            : base(projection, capacity)
        {
            this._Paths = new List<GraphicsPath>();
            this._TextPaths = new List<GraphicsPath>();
            this._Styles = new List<Style>();
            this._TextStyles = new List<Style>();
            this.results = new List<GeographicObject>();
        }

        /// <summary>
        /// <para>
        /// All derived classes which override the <see cref="Dispose(bool)" /> method must call base.Dispose(disposing)
        /// which will call the base class's version of the method.  This will cause the base class to clean up any
        /// memory managed and unmanaged resources inside of itself.
        /// </para>
        /// <para>
        /// This method is called by both the <see cref="Dispose()" /> method and by the
        /// <see cref="Object.Finalize()" /> method.
        /// </para>
        /// </summary>
        /// <param name="disposing">
        /// True if this method is being called as a user call from <see cref="Dispose()" />,
        /// or False if this method is being called by the garbage collector's finalize method.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The cached paths hold GDI+ handles, so they are disposed on both the Dispose and the
            // finalizer route, and not only when disposing is true.
            for (int i = 0; i < this._PathCount; i++)
            {
                this._Paths[i].Dispose();
            }

            for (int i = 0; i < this._TextPathCount; i++)
            {
                this._TextPaths[i].Dispose();
            }

            // Only the managed lists are cleared and released here; the path objects were already
            // disposed above.
            if (disposing)
            {
                if (this._Paths != null)
                {
                    this._Paths.Clear();
                    this._Paths = null;
                }

                if (this._Styles != null)
                {
                    this._Styles.Clear();
                    this._Styles = null;
                }

                if (this._TextStyles != null)
                {
                    this._TextStyles.Clear();
                    this._TextStyles = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles the <see cref="List{T}.Add(T)" />.
        /// </summary>
        /// <param name="item">The <see cref="GeographicObject" /> which was added.</param>
        protected override void OnItemAdded(GeographicObject item)
        {
            // Only these two kinds are accepted; OnPaintNetwork skips anything that is not a
            // GeographicPath, so a Layer child is drawn only when the base Layer drawing is used.
            GeographicPath path = item as GeographicPath;          // Merged Network
            Layer layer = item as Layer;                           // Merged Layer

            if (path == null && layer == null)
            {
                // The check runs before base.OnItemAdded, so a rejected item never reaches the
                // base class handling.
                throw new InvalidCastException(
                    "A Network object can only contain Layer objects or objects which derive from GeographicPath.");
            }

            base.OnItemAdded(item);
        }

        /// <summary>
        /// Draws this layer's <see cref="Layer.InnerList" /> collection of <see cref="GeographicObject" />s
        /// onto a given <see cref="Graphics" /> object.
        /// </summary>
        /// <param name="context">
        /// A <see cref="Graphics" /> object to paint this <see cref="Layer" /> onto.
        /// </param>
        protected override void OnPaint(GraphicsContext context)
        {
            // query all items visible inside against this layers Extent
            // This layer doesn't include its inner list, so no type checking
            // is necessary because only Networks can be constructed with an
            // inner list (check is done in the OnItemAdded method).
            this.Search(context.ProjectedExtent, this.results);

            // If there's a lot of results, treat it like a
            // regular Layer.  This is necessary because
            // .NET only allows you to create a graphics path
            // up to a certain point, after that point, it can't
            // handle anymore vertexes.
            if (this.results.Count > GeographicObject.MaximumSearchResults)
            {
                // Too many results for one merged path, so each item is drawn by the regular Layer
                // logic instead of being batched.
                base.OnPaint(context);
            }
            else
            {
                this.OnPaintNetwork(context, this.results);
            }

            // Cleared after every paint so the next Search starts from an empty list and no
            // results carry over.
            this.results.Clear();
        }

        /// <summary>
        /// Draws a cached list of <see cref="GeographicObject" />s onto a given <see cref="Graphics" />
        /// object.
        /// </summary>
        /// <param name="context">
        /// A <see cref="Graphics" /> object to paint this <see cref="Network" /> onto.
        /// </param>
        /// <param name="items">A collection of <see cref="GeographicObject" />s to draw.</param>
        protected virtual void OnPaintNetwork(GraphicsContext context, List<GeographicObject> items)
        {
            // The count is read once; a canceled context stops the merge part way, but the paths
            // gathered so far are still painted below.
            int itemCount = items.Count;
            for (int i = 0; i < itemCount && !context.IsCanceled; i++)
            {
                GeographicPath item = items[i] as GeographicPath;
                if (item == null)
                {
                    continue;
                }

                // check the style...
                if (item.Style.CanPaint(context) == false)
                {
                    continue;
                }

                RectangleF ext = item.ProjectedExtent;
                // An item is skipped only when both its width and height are below the minimum; an
                // item that is long and thin is still drawn.
                if (ext.Width < context.MinimumProjectedSize.Width &&
                    ext.Height < context.MinimumProjectedSize.Height)
                {
                    continue;
                }

                // One merged path per distinct Style: the first item with a style starts a cloned
                // path, and later items with the same style are appended to it. IndexOf compares
                // with Equals, so it is a linear scan over the styles seen.
                int realIndex = this._Styles.IndexOf(item.Style);
                if (realIndex != -1)
                {
                    // The second argument is false, so the added figure is not joined to the
                    // previous one. Without that, separate items would be linked by stray lines.
                    this._Paths[realIndex].AddPath(item.GetGraphicsPath(), false);
                }
                else
                {
                    this._Styles.Add(item.Style);
                    // The path is cloned so that the later Reset and Dispose act on the network's
                    // own copy and not on the item's path.
                    this._Paths.Add(
                        item.GetGraphicsPath().Clone() as GraphicsPath);                  

                    this._PathCount++;
                }

                ILabeledGeographicObject label = item as ILabeledGeographicObject;
                if (label != null && label.TextGraphicsPath != null)
                {
                    // Labels are batched in the same way, grouped by their own text style so that
                    // text is painted after all shapes and lies above them.
                    int textIndex = this._TextStyles.IndexOf(label.TextStyle);
                    if (textIndex != -1)
                    {
                        this._TextPaths[textIndex].AddPath(label.TextGraphicsPath, false);
                    }
                    else
                    {
                        this._TextStyles.Add(label.TextStyle);
                        this._TextPaths.Add(
                            label.TextGraphicsPath.Clone() as GraphicsPath);
                        this._TextPathCount++;
                    }
                }
            }

            // Each style is invoked once for all the geometry merged under it. Reset empties the
            // path but keeps the path and style entries, so later paints append to the same slot
            // and the counts never go down.
            for (int i = 0; i < this._PathCount; i++)
            {
                GraphicsPath gp = this._Paths[i];
                this._Styles[i].InvokePaint(context, gp);
                gp.Reset();
            }

            // Text runs after shapes so that labels are painted over the geometry.
            for (int i = 0; i < this._TextPathCount; i++)
            {
                GraphicsPath gp = this._TextPaths[i];
                this._TextStyles[i].InvokePaint(context, gp);
                gp.Reset();
            }
        }

        /// <summary>
        /// Gets a string, for debugging purposes only, which represents this <see cref="Network" /> object, its
        /// <see cref="Layer.InnerList" />, and its settings.
        /// </summary>
        /// <returns>A string which represents this <see cref="Network" /></returns>
        public override string ToString()
        {
            if (this.Count == 0)
            {
                return "Network (Empty)";
            }

            return "Network (" + Count.ToString() + " merged items)";
        }

        /// <summary>
        /// Writes a GeoRSS <see cref="Network" />
        /// </summary>
        /// <param name="writer">output</param>
        public override void WriteXml(XmlWriter writer)
        {
            // a shallow copy of the items is not necessary since the network should be idle for XML generation
            int itemCount = this.InnerList.Count;
            // The network element wraps a GML featureMembers element, and each child writes its
            // own element inside it; the two WriteEndElement calls close them in reverse order.
            writer.WriteStartElement(TorveLinXmlPrefix, "network", TorveLinXmlNamespace);
            writer.WriteStartElement(GmlXmlPrefix, "featureMembers", GmlXmlNamespace);
            for (int i = 0; i < itemCount; i++)
            {
                this.InnerList[i].WriteXml(writer);
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
