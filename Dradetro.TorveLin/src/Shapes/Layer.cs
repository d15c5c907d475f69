using System;
using System.Collections.Generic;
using System.Drawing;
using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Geodesy;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Represents a layer of geographic objects.
    /// </summary>
    public class Layer : GeographicObject, IList<GeographicObject>, System.ComponentModel.ICustomTypeDescriptor
    {

        #region Private Fields

        private bool _IsSearchable;
        private int _ItemCount;
        private List<GeographicObject> _Items;
        private int _ZOrder;

        public event EventHandler<ExceptionEventArgs> ExceptionOccurred;

        public event EventHandler<GeographicObjectEventArgs> Loaded;

        #endregion Private Fields

        #region Properties

        public List<GeographicObject> Items
        {
            get
            {
                return _Items;
            }
            set
            {
                _Items = value;
                ProcessItemsAddedDuringConstructor();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the Layer class. The capacity of this Layer instance
        /// is the default value, 128 geographic objects.
        /// </summary>
        public Layer()
            : this(128)
        {
        }

        /// <summary>
        /// Initializes a new Layer instance from the specified Layer.
        /// </summary>
        /// <param name="layer">
        /// The source for initializing the new Layer from.
        /// </param>
        public Layer(Layer layer)
            : base(layer.Projection)
        {
            this._IsSearchable = true;          
            // Capacity is one more than the source count. Items are shared with the source layer,
            // not copied, and are rewired to this layer.
            this._Items = new List<GeographicObject>(layer.Count + 1);
            this._Items.AddRange(layer);
            ProcessItemsAddedDuringConstructor();
        }

        /// <summary>
        /// Initializes a new Layer instance from the specified collection of
        /// geographic objects, using the default projection for the layer. 
        /// The projection for the layer can be set manually at any time.
        /// </summary>
        /// <param name="objects">
        /// The collection of geographic objects for initializing the Layer from.
        /// </param>
        public Layer(IEnumerable<GeographicObject> objects)
        {
            this._IsSearchable = true;
            this._Items = new List<GeographicObject>(objects);
            ProcessItemsAddedDuringConstructor();
        }

        /// <summary>
        /// Initializes a new Layer instance from the List of geographic objects, using the default
        /// projection for the layer. The projection for the layer can be set manually at any time.
        /// </summary>
        /// <param name="objects">
        /// The collection of geographic objects that this layer will contain.
        /// </param>
        public Layer(List<GeographicObject> objects)
        {
            this._IsSearchable = true;
            this._Items = new List<GeographicObject>(objects);
            ProcessItemsAddedDuringConstructor();
        }


        /// <summary>
        /// Initializes a new Layer instance from the specified capacity. Initially, the Layer
        /// will be empty. The projection for the layer can be set manually at any time.
        /// </summary>
        /// <param name="capacity">
        /// The size of the Layer to initialize by capacity -- the number of geographic
        /// objects the new Layer can initially hold.
        /// </param>
        public Layer(int capacity)
        {
            this._IsSearchable = true;
            this._Items = new List<GeographicObject>(capacity);
        }

        /// <summary>
        /// Initializes a new Layer instance from the specified collection of
        /// geographic objects, using the default projection for the layer. The
        /// projection for the layer can be set manually at any time.
        /// </summary>
        /// <param name="objects">
        /// The collection of geographic objects that this layer will contain.
        /// </param>
        public Layer(params GeographicObject[] objects)
        {
            this._IsSearchable = true;          
            this._Items = new List<GeographicObject>(objects);
            ProcessItemsAddedDuringConstructor();
        }

        /// <summary>
        /// Initializes a new Layer instance from the List of geographic objects, using the 
        /// specified projection for the layer.
        /// </summary>
        /// <param name="projection">
        /// The Projection of this Layer.
        /// </param>
        /// <param name="objects">
        /// The collection of geographic objects that this layer will contain.
        /// </param>
        public Layer(Projection projection, IEnumerable<GeographicObject> objects)
            : base(projection)
        {
            this._IsSearchable = true;
            this._Items = new List<GeographicObject>(objects);
            ProcessItemsAddedDuringConstructor();
        }

        /// <summary>
        /// Initializes a new Layer instance from the List of geographic objects, using the 
        /// specified projection for the layer.
        /// </summary>
        /// <param name="projection">
        /// The Projection of this Layer.
        /// </param>
        /// <param name="objects">
        /// The collection of geographic objects that this layer will contain.
        /// </param>
        public Layer(Projection projection, List<GeographicObject> objects)
            : base(projection)
        {
            this._IsSearchable = true;
            // The given list is used as the layer's own storage, so later changes made through
            // that list bypass the cached count and the item wiring.
            this._Items = objects;
            ProcessItemsAddedDuringConstructor();
        }

        /// <summary>
        /// Initializes a new Layer instance from the specified collection of
        /// geographic objects, using the specified projection for the layer.
        /// </summary>
        /// <param name="projection">
        /// The Projection of this Layer.
        /// </param>
        /// <param name="objects">
        /// The collection of geographic objects that this layer will contain.
        /// </param>
        public Layer(Projection projection, params GeographicObject[] objects)
            : base(projection)
        {
            this._IsSearchable = true;
            this._Items = new List<GeographicObject>(objects);
            ProcessItemsAddedDuringConstructor();
        }

        /// <summary>
        /// Initializes a new Layer instance from the specified capacity. Initially, the Layer
        /// will be empty.
        /// </summary>
        /// <param name="projection">
        /// The Projection of this Layer.
        /// </param>
        /// <param name="capacity">
        /// The size of the Layer to initialize by capacity -- the number of geographic
        /// objects the new Layer can initially hold.
        /// </param>
        public Layer(Projection projection, int capacity)
            : base(projection)
        {
            this._IsSearchable = true;
            this._Items = new List<GeographicObject>(capacity);
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Adds the geographic object to the end of this Layer.
        /// </summary>
        /// <remarks>
        /// The item gets its projection set to match the projection of this layer.
        /// </remarks>
        /// <param name="item">The geographic object to be added.</param>
        /// <exception cref="System.ArgumentNullException">item is null.</exception>
        public void Add(GeographicObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("A layer cannot contain any null objects.");
            }
            this._Items.Add(item);
            this._ItemCount++;          
            // The extent is flagged before the item is wired, so the extent notice raised
            // afterwards sees the item with this layer's projection.
            IsProjectedExtentNeeded = true;

            OnItemAdded(item);
            
            OnProjectedExtentNeeded();
        }

        /// <summary>
        /// Adds the elements of the specified collection to the end of this Layer.
        /// </summary>
        /// <param name="collection">
        /// The collection whose elements should be added to the end of this Layer. The
        /// collection itself cannot be null, but it can contain elements that are null.
        /// </param>
        /// <exception cref="System.ArgumentNullException">collection is null.</exception>
        public void AddRange(IEnumerable<GeographicObject> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("A null GeographicObject cannot exist in a layer.");
            }

            collection = new List<GeographicObject>(collection);
            _Items.AddRange(collection);
            // The count is resynced from the list instead of being incremented, because the added
            // collection may have any size.
            _ItemCount = _Items.Count;
            IsProjectedExtentNeeded = true;

            // The collection is enumerated a second time to wire each item. A null element passes
            // the list add but throws here.
            foreach (GeographicObject item in collection)
            {
                OnItemAdded(item);
            }

            OnProjectedExtentNeeded();
        }

        /// <summary>
        /// Adds the elements of the specified collection to the end of this Layer.
        /// </summary>
        /// <param name="collection">
        /// The collection whose elements should be added to the end of this Layer. The
        /// collection itself cannot be null, but it can contain elements that are null.
        /// </param>
        /// <exception cref="System.ArgumentNullException">collection is null.</exception>
        public void AddRange(IList<GeographicObject> collection)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("A null GeographicObject cannot exist in a layer.");
            }
            this._Items.AddRange(collection);
            this._ItemCount = _Items.Count;
            this.IsProjectedExtentNeeded = true;

            int size = collection.Count;            
            for (int i = 0; i < size; i++)
            {
                OnItemAdded(collection[i]);
            }

            OnProjectedExtentNeeded();
        }

        /// <summary>
        /// Calculates the geometric union of all geographic objects in this Layer.
        /// </summary>
        /// <returns>
        /// The smallest visible rectangle that completely contains this Layer.
        /// </returns>
        protected override RectangleF CalculateProjectedExtent()
        {
            // _ItemCount, not the list, decides emptiness here and in every loop below. Any direct
            // change to the list must resync it.
            if (_ItemCount == 0)
            {
                return RectangleF.Empty;
            }
            // Trimming reallocates the backing list whenever it has enough unused space, so an
            // extent recalculation can allocate.
            _Items.TrimExcess();  // Ensures there is no wasted memory allocated from adding more than needed.
            // Starting from Empty and taking the first non-empty extent as-is keeps the origin out
            // of the union. An empty item extent is skipped, so {10,10,5,5} and {30,0,5,5} give
            // {10,0,25,15}. If every item is empty, the result is Empty.
            RectangleF projectedExtent = Rectangle.Empty;
            for (int i = 0; i < _ItemCount; i++)
            {
                RectangleF itemExtent = _Items[i].ProjectedExtent;
                if (!itemExtent.IsEmpty)
                {
                    if (projectedExtent.IsEmpty)
                    {
                        projectedExtent = itemExtent;
                    }
                    else
                    {
                        projectedExtent = RectangleF.Union(projectedExtent, itemExtent);
                    }
                }
            }
            return projectedExtent;
        }

        /// <summary>
        /// Removes all geographic objects from this Layer without disposing of them.
        /// </summary>
        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Removes all geographic objects from this Layer.
        /// </summary>
        /// <param name="disposeContents">
        /// Whether or not to dispose of the contents within the Layer.
        /// </param>
        public void Clear(bool disposeContents)
        {
            for (int i = 0; i < this._ItemCount; i++)
            {
                GeographicObject item = this._Items[i];
                // Handlers are detached before the optional dispose. Clearing without disposing
                // leaves the objects usable elsewhere.
                OnItemRemoved(item);

                if (disposeContents)
                {
                    item.Dispose();
                }
            }
            this._Items.Clear();
            this._ItemCount = 0;
            // ZOrder goes back to 0 and the extent is forced to Empty, so a cleared layer reports
            // no bounds without recalculating.
            this._ZOrder = 0;

            OverrideProjectedExtent(RectangleF.Empty);
            OnProjectedExtentNeeded();
        }

        /// <summary>
        /// Determines whether this Layer contains a specific value.
        /// </summary>
        /// <param name="item">
        /// The geographic object to locate in this Layer. 
        /// </param>
        /// <returns>
        /// true if item is found in this Layer otherwise, false.
        /// </returns>
        public bool Contains(GeographicObject item)
        {
            return _Items.Contains(item);
        }

        /// <summary>
        /// Copies the elements of this Layer to an Array, starting at a specific
        /// Array index.
        /// </summary>
        /// <param name="array">The destination Array for geographic objects.</param>
        /// <param name="arrayIndex">The starting index within the destination array.</param>
        /// <exception cref="System.ArgumentNullException">array is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// arrayIndex is less than 0 or the number of elements in this Layer 
        /// is greater than the available space from arrayIndex to the end of the 
        /// destination array.
        /// </exception>
        public void CopyTo(GeographicObject[] array, int arrayIndex)
        {
            this._Items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Disposes of the geographic objects contained in this Layer.
        /// </summary>
        /// <param name="disposing">
        /// Indicates whether or not to dispose of the geographic objects by
        /// releasing all unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Items are detached from the list but not disposed, and no handlers are removed.
            // After this the list is null, so most members will throw.
            if (disposing && this._Items != null)
            {
                this._Items.Clear();
                this._ItemCount = 0;
                this._Items = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Forces recalculation of the ProjectedExtent for this Layer and all of
        /// its geographic objects.
        /// </summary>
        public override void ForceRecalculation()
        {
            // Children are recalculated first, so the layer's own recalculation unions fresh child
            // extents.
            for (int i = 0; i < this._ItemCount; i++)
            {
                this._Items[i].ForceRecalculation();
            }
            base.ForceRecalculation();
        }

        #region Event Handeling

        internal void GeographicObject_Deselected(object sender, GeographicObjectEventArgs e)
        {
            OnDeselected(e.GeographicObject);
        }

        /// <summary>
        /// Handles the situation when a geographic object within this layer raises
        /// an exception.
        /// </summary>
        /// <param name="sender">The GeographicObject that raised the exception.</param>
        /// <param name="e">The <see cref="Dradetro.TorveLin.Shapes.ExceptionEventArgs"/> instance containing the event data.</param>
        private void GeographicObject_ExceptionOccurred(object sender, ExceptionEventArgs e)
        {
            if (ExceptionOccurred != null)
            {
                ExceptionOccurred(sender, e);
            }
        }

        internal void GeographicObject_Invalidated(object sender, GeographicObjectEventArgs e)
        {
            OnInvalidated(e.GeographicObject);
        }

        /// <summary>
        /// Handles the situation when a geographic object within this layer has
        /// finished loading.
        /// </summary>
        /// <param name="sender">
        /// The GeographicObject that raised the event.
        /// </param>
        /// <param name="e">
        /// The <see cref="Dradetro.TorveLin.Shapes.GeographicObjectEventArgs"/> 
        /// instance containing the event data.
        /// </param>
        private void GeographicObject_Loaded(object sender, GeographicObjectEventArgs e)
        {
            OnLoaded(e.GeographicObject);
        }

        /// <summary>
        /// Any child extent change marks the layer's extent stale and passes the notice upward.
        /// </summary>
        internal void GeographicObject_ProjectedExtentNeeded(object sender, EventArgs e)
        {
            this.IsProjectedExtentNeeded = true;
            OnProjectedExtentNeeded();
        }

        internal void GeographicObject_Selected(object sender, GeographicObjectEventArgs e)
        {
            OnSelected(e.GeographicObject);
        }

        #endregion

        /// <summary>
        /// Returns an enumerator that iterates through the Layer.
        /// </summary>
        /// <returns>
        /// An IEnumerator for the entire Layer.
        /// </returns>
        public IEnumerator<GeographicObject> GetEnumerator()
        {
            return this._Items.GetEnumerator();
        }

        /// <summary>
        /// Searches for the specified geographic object and returns the 
        /// zero-based index of its first occurrenct within the entire 
        /// Layer.
        /// </summary>
        /// <param name="item">
        /// The geographic object to locate in this Layer.
        /// </param>
        /// <returns>
        /// The zero-based index of the first occurrence of item
        /// within the entire Layer, if found; otherwise, –1.
        /// </returns>
        public int IndexOf(GeographicObject item)
        {
            return _Items.IndexOf(item);
        }

        /// <summary>
        /// Inserts an geographic object to the Layer at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index at which item should be inserted.
        /// </param>
        /// <param name="item">The geographic object to insert.</param>
        /// <exception cref="System.ArgumentNullException">
        /// item cannot be null.
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// index is less than 0 -or- index is greater than Count.
        /// </exception>
        public void Insert(int index, GeographicObject item)
        {

            if (item == null)
            {
                throw new ArgumentNullException("A null GeographicObject cannot exist in a Group.");
            }

            // Unlike Add, the extent notice is raised before the inserted item is wired and given
            // this layer's projection.
            this._Items.Insert(index, item);
            this._ItemCount++;
            this.IsProjectedExtentNeeded = true;
            OnProjectedExtentNeeded();
            OnItemAdded(item);
        }

        /// <summary>
        /// Raises the Exception event.
        /// </summary>
        /// <param name="e">
        /// The Exception object for the event.
        /// </param>
        protected virtual void OnExceptionOccurred(Exception e)
        {
            if (ExceptionOccurred != null)
            {
                ExceptionOccurred(this, new ExceptionEventArgs(e));
            }
        }

        /// <summary>
        /// Makes connections to properties and methods within the added item.
        /// </summary>
        protected virtual void OnItemAdded(GeographicObject item)
        {
            // Every added item reports extent changes, invalidation and selection through this
            // layer. OnItemRemoved must remove exactly the same set of handlers.
            item.ProjectedExtentNeeded += new EventHandler(GeographicObject_ProjectedExtentNeeded);
            item.Invalidated += new EventHandler<GeographicObjectEventArgs>(GeographicObject_Invalidated);
            item.Selected += new EventHandler<GeographicObjectEventArgs>(GeographicObject_Selected);
            item.Deselected += new EventHandler<GeographicObjectEventArgs>(GeographicObject_Deselected);

            // Only nested layers raise Loaded and ExceptionOccurred. Those events are forwarded so
            // that notices bubble up through any depth of nesting.
            Layer layer = item as Layer;
            if (layer != null)
            {
                layer.Loaded += new EventHandler<GeographicObjectEventArgs>(GeographicObject_Loaded);
                layer.ExceptionOccurred += new EventHandler<ExceptionEventArgs>(GeographicObject_ExceptionOccurred);
            }

            // An added item always takes on this layer's projection, replacing whatever it had.
            item.Projection = Projection;

            // The layer's ZOrder rises to the highest ZOrder among added items. Adding never
            // lowers it.
            if (item.ZOrder > _ZOrder)
            {
                _ZOrder = item.ZOrder;
            }
        }

        /// <summary>
        /// Breaks the connections to properies and methods inside the removed item.
        /// </summary>
        protected virtual void OnItemRemoved(GeographicObject item)
        {
            // Removing a freshly created delegate works because delegate equality compares target
            // and method, not instance.
            item.ProjectedExtentNeeded -= new EventHandler(GeographicObject_ProjectedExtentNeeded);
            item.Invalidated -= new EventHandler<GeographicObjectEventArgs>(GeographicObject_Invalidated);
            item.Selected -= new EventHandler<GeographicObjectEventArgs>(GeographicObject_Selected);
            item.Deselected -= new EventHandler<GeographicObjectEventArgs>(GeographicObject_Deselected);

            Layer layer = item as Layer;
            if (layer != null)
            {
                layer.Loaded -= new EventHandler<GeographicObjectEventArgs>(GeographicObject_Loaded);
                layer.ExceptionOccurred -= new EventHandler<ExceptionEventArgs>(GeographicObject_ExceptionOccurred);
            }
        }


        protected virtual void OnLoaded(GeographicObject item)
        {
            // The count is resynced from the list before anything else. ZOrder is then taken from
            // the last item as it stands before sorting, and the list is re-sorted.
            _ItemCount = _Items.Count;
            if (_ItemCount > 0)
            {
                _ZOrder = _Items[_ItemCount - 1].ZOrder;
                Sort();
            }

            // Loaded is raised with the item that finished loading, but the sender is this layer.
            if (Loaded != null)
            {
                Loaded(this, new GeographicObjectEventArgs(item));
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Items are painted in list order, so later items draw over earlier ones. A failure in one
        /// item does not stop the rest from painting.
        /// </summary>
        protected override void OnPaint(GraphicsContext context)
        {
            if (!context.CanCancel)
            {
                // Paint without checking whether or not the context is canceled.
                for (int i = 0; i < this._ItemCount; i++)
                {
                    try
                    {
                        this._Items[i].InvokePaint(context);
                    }
                    catch (NullReferenceException e)
                    {
                        if (this._Items != null)
                        {
                            throw e;
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        OnExceptionOccurred(e);
                    }
                }
            }
            else
            {
                // Paint while checking for cancellation.
                for (int i = 0; i < this._ItemCount && !context.IsCanceled; i++)
                {
                    try
                    {
                        this._Items[i].InvokePaint(context);
                    }
                    catch (NullReferenceException e)
                    {
                        if (this._Items != null)
                        {
                            throw e;
                        }
                        break;
                    }
                    catch (Exception e)
                    {
                        OnExceptionOccurred(e);
                    }
                }
            }
        }

        protected override void OnProjectionChanged(Projection previous, Projection current)
        {
            for (int i = 0; i < this._ItemCount; i++)
            {
                this._Items[i].Projection = current;
            }
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Used by constructors that fill the list directly. It syncs the count, wires each item
        /// and flags the extent for recalculation.
        /// </summary>
        private void ProcessItemsAddedDuringConstructor()
        {
            _ItemCount = _Items.Count;
            if (_ItemCount != 0)
            {
                for (int i = 0; i < _ItemCount; i++)
                {
                    GeographicObject item = _Items[i];
                    // A null anywhere in the source makes the constructor throw. Items before it
                    // have already been wired to this layer by then.
                    if (item == null)
                    {
                        throw new ArgumentNullException("value", "Layers cannot contain any null objects.");
                    }
                    OnItemAdded(item);
                }
                IsProjectedExtentNeeded = true;
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Removes the geographic object from this layer.
        /// </summary>
        /// <param name="item">The geographic object to remove.</param>
        /// <returns>true if the geographic object was removed; otherwise, false.</returns>
        public bool Remove(GeographicObject item)
        {
            // Only the first occurrence equal to item is removed. Handlers are detached only when
            // something was actually removed.
            if (_Items.Remove(item))
            {
                IsProjectedExtentNeeded = true;
                this._ItemCount--;
                OnItemRemoved(item);
                OnProjectedExtentNeeded();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the geographic object at the specified index.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the geographic object to remove.
        /// </param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// index is less than 0 or greater than the count of geographic objects.
        /// </exception>
        public void RemoveAt(int index)
        {
            // Removal goes by object, so if the same object appears twice, the first occurrence is
            // removed, not necessarily this index.
            Remove(this[index]);
        }

        /// <summary>
        /// Searches for geographic objects, adding them to the specified list, if their
        /// extent encloses the specified projected point.
        /// </summary>
        /// <param name="projectedPoint">The point to use for the search.</param>
        /// <param name="results">The list of geographic objects to add valid objects to.</param>
        public override void Search(PointF projectedPoint, List<GeographicObject> results)
        {
            // A hidden or non-searchable layer yields nothing. Children are visited only when the
            // point lies inside the layer's combined extent.
            if (Visible && IsSearchableLayer)
            {
                if (ProjectedExtent.Contains(projectedPoint))
                {
                    for (int i = 0; i < _ItemCount; i++)
                    {
                        _Items[i].Search(projectedPoint, results);
                    }
                }
            }
        }

        /// <summary>
        /// Searches for geographic objects, adding them to the specified list, if their
        /// extent intersects with or falls within the specified projected (screen) extent.
        /// </summary>
        /// <param name="projectedExtent">The extent to use for the search.</param>
        /// <param name="results">The list of geographic objects to add valid objects to.</param>
        public override void Search(RectangleF projectedExtent, List<GeographicObject> results)
        {
            if (Visible && IsSearchableLayer)
            {
                // Children are visited only when the search area overlaps the layer's combined
                // extent.
                if (ProjectedExtent.IntersectsWith(projectedExtent))
                {
                    for (int i = 0; i < _ItemCount; i++)
                    {
                        _Items[i].Search(projectedExtent, results);
                    }
                }
            }
        }

        /// <summary>
        /// Searches for geographic objects, adding them to the specified list, if the geographic
        /// object type inherits from or is the specified type.
        /// </summary>
        /// <param name="type">The type of geographic objects to search for.</param>
        /// <param name="results">The list of geographic objects to add valid objects to.</param>
        public override void Search(Type type, List<GeographicObject> results)
        {
            // Type search ignores Visible. A layer that matches the type is added as a whole and
            // its children are not searched.
            if (IsSearchableLayer)
            {
                // Once we find a grouping, we can stop and move on.
                Type myType = GetType();
                if ((myType.Equals(type)) || (myType.IsSubclassOf(type)))
                {
                    results.Add(this);
                    return;
                }
                else
                {
                    for (int i = 0; i < _ItemCount; i++)
                    {
                        _Items[i].Search(type, results);
                    }
                }
            }
        }

        /// <summary>
        /// Searches for geographic objects, adding them to the specified list, if their
        /// extent intersects or falls within the specified polygon.
        /// </summary>
        /// <param name="polygon">The polygon to use for the search.</param>
        /// <param name="mode">The way in which to perform the search.</param>
        /// <param name="results">The list of geographic objects to add valid objects to.</param>
        public override void Search(Polygon polygon, SearchMode mode, List<GeographicObject> results)
        {
            // Polygon search has no extent pre-check; every child is asked.
            if (Visible && IsSearchableLayer)
            {
                for (int i = 0; i < _ItemCount; i++)
                {
                    _Items[i].Search(polygon, mode, results);
                }
            }
        }

        /// <summary>
        /// Searches for geographic objects, adding them to the specified list, if their
        /// extent encloses the specified projected point with the specified tolerance.
        /// </summary>
        /// <param name="projectedPoint">The point to use for the search.</param>
        /// <param name="results">The list of geographic objects to add valid objects to.</param>
        /// <param name="tolerance">
        /// The tolerance used to extend the extent of geographic objects. The tolerance
        /// value is half of the width of the extended rectangle.
        /// </param>
        public override void Search(PointF projectedPoint, List<GeographicObject> results, float tolerance)
        {
            if (Visible && IsSearchableLayer)
            {
                // The pre-check uses the layer extent grown by the tolerance, so a point just
                // outside it but within tolerance of a child is still found.
                if (RectangleF.Inflate(ProjectedExtent, tolerance, tolerance).Contains(projectedPoint))
                {
                    for (int i = 0; i < _ItemCount; i++)
                    {
                        _Items[i].Search(projectedPoint, results, tolerance);
                    }
                }
            }
        }

        /// <summary>
        /// Searches for geographic objects, adding them to the specified list, if they have a 
        /// Text value that either exactly or matches the Text value of the search parameter.
        /// </summary>
        /// <param name="text">The text to search for a geographic with.</param>
        /// <param name="exactMatch">Whether the search should look for an object with a matching
        /// Text value or not. </param>
        /// <param name="results">The list of geographic objects to add valid objects to.</param>
        public override void Search(string text, bool exactMatch, List<GeographicObject> results)
        {
            // Text search ignores Visible, and only labeled items or nested layers are asked.
            if (IsSearchableLayer)
            {
                for (int i = 0; i < _ItemCount; i++)
                {
                    GeographicObject item = _Items[i];
                    if (item is ILabeledGeographicObject || item is Layer)
                    {
                        item.Search(text, exactMatch, results);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts this Layer by ZOrder. The sort is done using the default Comparer.
        /// </summary>
        public void Sort()
        {
            // Sorting uses the items' default comparison. OnLoaded relies on it to restore drawing
            // order.
            _Items.Sort();
        }

        /// <summary>
        /// Sorts this Layer using the provided Comparison.
        /// </summary>
        public void Sort(Comparison<GeographicObject> comparison)
        {
            _Items.Sort(comparison);
        }

        #endregion Public Methods

        #region IEnumerable and IEnumerator Methods

        /// <summary>
        /// Returns an enumerator that iterates through the Layer.
        /// </summary>
        /// <returns>
        /// An IEnumerator for the entire Layer.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._Items.GetEnumerator();
        }

        #endregion IEnumerable and IEnumerator Methods

        #region ICustomTypeDescriptor Members

        System.ComponentModel.AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
        {
            return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
        }

        string System.ComponentModel.ICustomTypeDescriptor.GetClassName()
        {
            return System.ComponentModel.TypeDescriptor.GetClassName(this, true);
        }

        string System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
        {
            return System.ComponentModel.TypeDescriptor.GetComponentName(this, true);
        }

        System.ComponentModel.TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter()
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
        }

        System.ComponentModel.EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
        }

        System.ComponentModel.PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
        }

        object System.ComponentModel.ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return System.ComponentModel.TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        System.ComponentModel.EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
        }

        System.ComponentModel.EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents(System.Attribute[] attributes)
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, attributes, true);
        }

        System.ComponentModel.PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
        {
            System.ComponentModel.PropertyDescriptorCollection temp = new System.ComponentModel.PropertyDescriptorCollection(null);
            for (int i = 0; i < _ItemCount; i++)
            {
                // Each item is exposed as a property by its index, so the property grid shows one
                // entry per item.
                temp.Add(new GeographicObjectPropertyDescriptor(_Items, i));
            }
            return temp;
        }

        System.ComponentModel.PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties(System.Attribute[] attributes)
        {
            // Attribute filters are ignored; the same per-item list is returned.
            return ((System.ComponentModel.ICustomTypeDescriptor)this).GetProperties();
        }

        object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            return this;
        }

        #endregion ICustomTypeDescriptor Members

        /// <summary>
        /// Copies the elements of this Layer to a new array.
        /// </summary>
        /// <returns>An array containing geographic objects copied from this Layer.</returns>
        /// <remarks>
        /// Instead of using this method, use foreach loop.
        /// </remarks>
        public GeographicObject[] ToArray()
        {
            return this._Items.ToArray();
        }

        /// <summary>
        /// Returns a string representation of this Layer.
        /// </summary>
        /// <returns>String representing this layer.</returns>
        public override string ToString()
        {
            if (_Items != null && _ItemCount != 0)
            {
                return "Layer (" + _ItemCount.ToString() + " items)";
            }
            else
            {
                return "Layer (Empty)";
            }
        }

        /// <summary>
        /// Transforms each geographic object in the Layer by applying the
        /// per-geographic object projection.
        /// </summary>
        public override void Transform(CoordinateSystemTransformation thisSystem, CoordinateSystemTransformation toSystem)
        {
            // Transform each geographic object in the Layer
            if (thisSystem != null && toSystem != null && !thisSystem.TransformEquals(toSystem))
            {
                // Nothing happens when either system is null or both transform the same way.
                // Otherwise every item is transformed and the extent is marked stale.
                int count = Count;
                for (int i = 0; i < count; i++)
                {
                    this[i].Transform(thisSystem, toSystem);
                }
                IsProjectedExtentNeeded = true;
            }
        }

        /// <summary>
        /// Sets the capacity to the actual number of geographic objects in the
        /// Layer, if that number is less than 90 percent of current capacity.
        /// </summary>
        /// <remarks>
        /// This method can be used to minimize a Layer's memory overhead if
        /// no new geographic objects are expected to be added to the Layer. The cost of
        /// reallocating and copying a large Layer can be considerable, however,
        /// so the TrimExcess method does nothing if the list is at more than 90
        /// percent of capacity. This avoids incurring a large reallocation cost for a 
        /// relatively small gain.
        /// </remarks>
        public void TrimExcess()
        {
            this._Items.TrimExcess();
        }

        /// <summary>
        /// Writes the XML representation of this Layer.
        /// </summary>
        /// <param name="writer">
        /// The writer to write the XML representation of this Layer to.
        /// </param>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            // Locking on the item list serializes writers that also lock on it. Only the XML
            // output is guarded; Add, Remove and painting take no lock.
            lock (_Items)
            {
                writer.WriteStartElement(TorveLinXmlPrefix, "layer", TorveLinXmlNamespace); // xml.frameworkLayer start
                // Items are wrapped in a GML featureMembers element inside the layer element. Each
                // item writes its own XML in list order, so after Sort this is ZOrder order.
                writer.WriteStartElement(GmlXmlPrefix, "featureMembers", GmlXmlNamespace); // gml.featureMembers start
                for (int i = 0; i < this._ItemCount; i++)
                {
                    this._Items[i].WriteXml(writer);
                }
                writer.WriteEndElement(); // gml.featureMembers
                writer.WriteEndElement(); // xml.frameworkLayer
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets all the items inside any nested layers. Changes to the
        /// layers of this Layer will affect the original layers.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public virtual List<GeographicObject> All
        {
            get
            {
                List<GeographicObject> result = new List<GeographicObject>();
                // Nested layers are flattened recursively. The layers themselves are not included,
                // only their non-layer contents.
                for (int i = 0; i < _ItemCount; i++)
                {
                    GeographicObject item = _Items[i];
                    Layer layer = item as Layer;
                    if (layer == null)
                    {
                        result.Add(item);
                    }
                    else
                    {
                        result.AddRange(layer.All);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets the number of geographic objects that the Layer can hold.
        /// </summary>
        public int Capaciy
        {
            get
            {
                return _Items.Capacity;
            }
        }

        /// <summary>
        /// Gets the number of geographic objects contained in this Layer.
        /// </summary>
        public int Count
        {
            get
            {
                return _ItemCount;
            }
        }

        protected List<GeographicObject> InnerList
        {
            get
            {
                return _Items;
            }
        }

        /// <summary>
        /// Gets whether or not this Layer is empty.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                // This reads the list directly rather than the cached count, so it can differ from
                // Count if the list was changed from outside.
                return _Items.Count == 0;
            }
        }

        /// <summary>
        /// If any geographic object inside this Layer are loading, then true; otherwise, false.
        /// </summary>
        public virtual bool IsLoading
        {
            get
            {
                // Only nested layers can be loading; other items never make this true.
                for (int i = 0; i < _ItemCount; i++)
                {
                    Layer layer = _Items[i] as Layer;
                    if (layer != null && layer.IsLoading)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets whether or not this Layer is movable.
        /// </summary>
        public override bool IsMovable
        {
            get
            {
                // The layer counts as movable if any single item is movable. It is false when the
                // layer is empty.
                for (int i = 0; i < _ItemCount; i++)
                {
                    if (_Items[i].IsMovable)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the Layer is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Whether or not this Layer will participate during a search of its contents. (A value determining whether or not this Layer may be searched.) Default value is true.
        /// </summary>
        public bool IsSearchableLayer
        {
            get
            {
                return _IsSearchable;
            }
            set
            {
                _IsSearchable = value;
            }
        }

        /// <summary>
        /// Gets or sets the geographic object at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the geographic object to get or set.</param>
        /// <returns>The geographic object at the specified index.</returns>
        public GeographicObject this[int index]
        {
            get
            {
                return this._Items[index];
            }
            set
            {
                // The replaced item is unwired before the new one is wired. The count is unchanged
                // because this is a one-for-one swap.
                if (value == null)
                {
                    throw new ArgumentNullException("A null GeographicObject cannot exist in a Group.");
                }

                OnItemRemoved(_Items[index]);
                _Items[index] = value;
                this.IsProjectedExtentNeeded = true;
                OnItemAdded(value);
                OnProjectedExtentNeeded();
            }
        }

        /// <summary>
        /// Gets the geographic object with the specified label.
        /// </summary>
        public GeographicObject this[string text]
        {
            get
            {
                GeographicObject result = null;
                for (int i = 0; i < _ItemCount; i++)
                {
                    ILabeledGeographicObject labeledItem = _Items[i] as ILabeledGeographicObject;
                    // The comparison is case-insensitive in the current culture. When several
                    // items match, the last one wins, and null means no match.
                    if (labeledItem != null && labeledItem.Text.Equals(text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        result = (GeographicObject)labeledItem;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets the total number of points. The number of points in all geographic objects
        /// of this Layer.
        /// </summary>
        public override int PointCount
        {
            get
            {
                int result = 0;

                for (int i = 0; i < _ItemCount; i++)
                {
                    // For example, items with 4, 10 and 0 points give 14. Nested layers contribute
                    // their own totals.
                    result += _Items[i].PointCount;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets the layer's ZOrder.
        /// </summary>
        public override int ZOrder
        {
            get
            {
                return _ZOrder;
            }
            set
            {
                _ZOrder = value;
            }
        }

        #endregion Public Properties
    }
}
