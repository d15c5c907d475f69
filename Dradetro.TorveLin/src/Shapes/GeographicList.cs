namespace Dradetro.TorveLin.Shapes
{
	using System;
	using System.Xml;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using Dradetro.TorveLin.Drawing;
	using Dradetro.TorveLin.Drawing.Styles;
	using Dradetro.TorveLin.Shapes.IO;
	using Dradetro.TorveLin.Projections;
	using Dradetro.TorveLin.Geodesy;

	/// <summary>
	/// 
	/// </summary>
	public abstract class GeographicList : GeographicPath, IList<Position>
	{
		protected GeographicList()
			: this(Projection.Default)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="style"></param>
		protected GeographicList(Style style)
			: this(style, 32)
		{
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projection"></param>
		protected GeographicList(Projection projection)
			: base(projection)
		{
			// Starts with room for 32 positions.
			this._Items = new List<Position>(32);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="style"></param>
		/// <param name="locations"></param>
		protected GeographicList(Style style, IEnumerable<Position> locations)
			: base(style)
		{
			// The sequence is copied, so later changes to the source do not affect this list.
			this._Items = new List<Position>(locations);
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="style"></param>
		/// <param name="locations"></param>
		protected GeographicList(Style style, List<Position> locations)
			: base(style)
		{
			// The caller's list is kept by reference. Changes made to it afterwards bypass the
			// invalidation flags and the item hooks.
			this._Items = locations;
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
	}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="style"></param>
		/// <param name="locations"></param>
		protected GeographicList(Style style, Int32 capacity)
			: base(style)
		{
			this._Items = new List<Position>(capacity);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="style"></param>
		/// <param name="locations"></param>
		protected GeographicList(Style style, params Position[] locations)
			: base(style)
		{
			this._Items = new List<Position>(locations);
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projection"></param>
		/// <param name="style"></param>
		/// <param name="locations"></param>
		protected GeographicList(Projection projection, Style style, IEnumerable<Position> locations)
			: base(projection, style)
		{
			this._Items = new List<Position>(locations);
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projection"></param>
		/// <param name="style"></param>
		/// <param name="locations"></param>
		protected GeographicList(Projection projection, Style style, List<Position> locations)
			: base(projection, style)
		{
			// The caller's list is kept by reference, as in the style-only overload.
			this._Items = locations;
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projection"></param>
		/// <param name="style"></param>
		/// <param name="locations"></param>
		protected GeographicList(Projection projection, Style style, params Position[] locations)
			: base(projection, style)
		{
			this._Items = new List<Position>(locations);
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// The items come from OnReadXml while the base constructor reads, so only the flags are
		/// set here.
		/// </summary>
		protected GeographicList(Projection projection, Style style, XmlReader reader)
			: base(projection, style, reader)
		{
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
		}

		#region IList<Position> Members

		/// <summary>
		/// 
		/// </summary>
		/// <param name="item"></param>
		public void Add(Position item)
		{
			this._Items.Add(item);
			// The flags are set before the hook runs, so an override sees a list already marked
			// for recalculation.
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;

			this.OnItemAdded(item);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="items"></param>
		public void AddRange(System.Collections.Generic.IEnumerable<Position> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("A line cannot contain any null Position objects.");
			}

			// Unlike Add, this does not call OnItemAdded for each item.
			_Items.AddRange(items);
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// Determines the current bearing of the line segment from this[index] to this[index + 1].
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Azimuth BearingAt(Int32 index)
		{
			return BearingAt(index, index + 1);
		}

		/// <summary>
		/// Determines the current bearing of the line segment from startIndex to endIndex.
		/// </summary>
		/// <param name="startIndex"></param>
		/// <param name="endIndex"></param>
		/// <returns></returns>
		public Azimuth BearingAt(Int32 startIndex, Int32 endIndex)
		{
			// Both indices must be in 0..Count-1. For BearingAt(index), index + 1 must also be in
			// range, so the last valid index is Count - 2.
			if (startIndex < 0)
			{
				throw new ArgumentOutOfRangeException("startIndex", "The start index of the BearingAt method must be zero or greater.");
			}

			if (endIndex < 0)
			{
				throw new ArgumentOutOfRangeException("startIndex", "The end index of the BearingAt method must be zero or greater.");
			}

			if (startIndex > (Count - 1))
			{
				throw new ArgumentOutOfRangeException("endIndex", string.Format("The start index of the BearingAt method must be less than one minus the number of points in the list (Count - 1)."));
			}

			if (endIndex > (Count - 1))
			{
				throw new ArgumentOutOfRangeException("endIndex", string.Format("The end index of the BearingAt method must be less than one minus the number of points in the list (Count - 1)."));
			}

			return this[startIndex].BearingTo(this[endIndex]);
		}

		protected override RectangleF CalculateProjectedExtent()
		{
			if (this._Items == null || this._Items.Count == 0)
			{
				return RectangleF.Empty;
			}

			// Computing the extent also trims the list's spare capacity as a side effect.
			this._Items.TrimExcess();
			return this.Projection.ToRectangleF(this);
		}

		/// <summary>
		/// 
		/// </summary>
		public void Clear()
		{
			this._Items.Clear();
			// The extent is set to empty directly rather than recomputed. No OnItemRemoved calls
			// are made.
			this.OverrideProjectedExtent(RectangleF.Empty);
			this.IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Contains(Position item)
		{
			return this._Items.Contains(item);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="array"></param>
		/// <param name="arrayIndex"></param>
		public void CopyTo(Position[] array, Int32 arrayIndex)
		{
			this._Items.CopyTo(array, arrayIndex);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this._Items = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public System.Collections.Generic.IEnumerator<Position> GetEnumerator()
		{
			return this._Items.GetEnumerator();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="projected"></param>
		/// <returns></returns>
		protected Distance GetLength(bool projected)
		{
			Int32 count = this.Count;

			if (projected)
			{
				double length = 0;

				// Projected length adds the straight-line distances between consecutive projected
				// coordinates and reports the sum as metres. For example, points (0,0) and (3,4)
				// give 5. Fewer than two points give 0.
				for (Int32 i = 1; i < count; i++)
				{
					PointD last = this.Projection.ToProjectedCoordinate(this[i - 1]).CoordinateValue;
					PointD point = this.Projection.ToProjectedCoordinate(this[i]).CoordinateValue;

					length += ProjectorMath.Hypotenuse(last.X - point.X, last.Y - point.Y);
				}

				return Distance.FromMeters(length);
			}

			
			// Otherwise the distances are measured between positions on the projection's
			// ellipsoid.
			Distance result = Distance.Empty;

			for (Int32 i = 1; i < count; i++)
			{
				Position position = this[i - 1];
				result = result.Add(position.DistanceTo(this[i], this.Projection.Ellipsoid));
			}

			return result;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public Int32 IndexOf(Position item)
		{
			return this._Items.IndexOf(item);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		public void Insert(Int32 index, Position item)
		{
			this._Items.Insert(index, item);
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;

			this.OnItemAdded(item);
		}

		/// <summary>
		/// Determines which of the vertexes of the current geographic list is closest to the specified location.  The method does NOT take into account
		/// that the location may fall between two vertexes.  If you need this sort of nearness measurement, you can use an unscaled styled line with
		/// a filled style object. The floating glyph positions can be used as the return value of the NearestTo method.  That is because NearestTo
		/// considers that the closest point on a line is the vertext, never measuring from the midpoint between two vertexes.
		/// </summary>
		/// <param name="location"></param>
		/// <returns></returns>
		public Position NearestTo(Position location)
		{
			Int32 count = this._Items.Count;

			if (count == 0)
			{
				return Position.Invalid;
			}

			// The comparison is strict, so when two vertices tie, the earlier one is kept.
			Double minimumDistance = Double.MaxValue;
			Position nearestLocation = Position.Invalid;

			for(Int32 i = 0; i < count; i++)
			{
				Position itemLocation = _Items[i];
				// This uses DistanceTo without an ellipsoid, unlike GetLength.
				Distance distance = itemLocation.DistanceTo(location).ToMeters();

				if (distance.Value < minimumDistance)
				{
					nearestLocation = itemLocation;
					minimumDistance = distance.Value;
				}
			}

			return nearestLocation;
		}

		protected virtual void OnItemAdded(Position location)
		{
		}

		protected virtual void OnItemRemoved(Position location)
		{
		}

		protected override void OnReadXml(XmlReader reader)
		{
			if (reader.LocalName.Equals(GmlFile.ElementPosList, StringComparison.Ordinal) ||
				reader.LocalName.Equals(GmlFile.ElementCoordinates, StringComparison.Ordinal))
			{
				// Replaces the whole list with the parsed positions.
				this._Items = this.ReadXmlPositionList(reader);
			}
			else
			{
				base.OnReadXml(reader);
			}
		}

		/// <summary>
		/// Converts the current GeographicList object to an array of Position objects.
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		public static explicit operator Position[](GeographicList list)
		{
			return list.ToArray();
		}

		/// <summary>
		/// Determines the current bearing of the line segment from this[index] to this[index + 1].
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public Azimuth ProjectedBearingAt(Int32 index)
		{
			return ProjectedBearingAt(index, index + 1);
		}

		/// <summary>
		/// Determines the current bearing of the line segment from startIndex to endIndex.
		/// </summary>
		/// <param name="startIndex"></param>
		/// <param name="endIndex"></param>
		/// <returns></returns>
		public Azimuth ProjectedBearingAt(Int32 startIndex, Int32 endIndex)
		{
			if (startIndex < 0)
			{
				throw new ArgumentOutOfRangeException("startIndex", string.Format("The starting index must be zero or greater."));
			}

			if (endIndex < 0)
			{
				throw new ArgumentOutOfRangeException("endIndex", string.Format("The ending index must be zero or greater."));
			}

			if (startIndex > (Count - 1))
			{
				throw new ArgumentOutOfRangeException("startIndex", string.Format("The start index for the bearing of a line segment can only be calculated from the first point to the next-to-last point."));
			}

			if (endIndex > (Count - 1))
			{
				throw new ArgumentOutOfRangeException("endIndex", string.Format("The end index for the bearing of a line segment can only be calculated from the first point to the next-to-last point."));
			}

			PointF point = this.Projection.ToPointF(this[startIndex]);
			PointF point2 = this.Projection.ToPointF(this[endIndex]);

			Double x = point2.X - point.X;
			Double y = point2.Y - point.Y;

			// Atan2 returns radians; 57.2957... (180/π) turns them into degrees. Adding 90 makes a
			// segment pointing up the screen (dx 0, dy -1) read 0, and one pointing right (dx 1,
			// dy 0) read 90.
			return new Azimuth(90 + (57.29577951308232 * Math.Atan2(y, x)));
		}

		/// <summary>
		/// Transforms all the points of the current list from real-world coordinates into their projected screen location.
		/// </summary>
		public ProjectedCoordinate[] ProjectedCoordinates()
		{
			return this.Projection.ToProjectedCoordinate(this._Items.ToArray());
		}

		protected System.Drawing.PointF[] ProjectedPoints()
		{
			return this.Projection.ToPointF(this._Items);
		}

		protected List<Position> ReadXmlPositionList(XmlReader reader)
		{
			if (!reader.LocalName.Equals(GmlFile.ElementPosList, StringComparison.Ordinal))
			{
				if (!reader.LocalName.Equals(GmlFile.ElementCoordinates, StringComparison.Ordinal))
				{
					throw new NotSupportedException("The element '" + reader.LocalName + "' could not be recognized as a valid GML coordinate list. Supported types are GML:POSLIST, and GML:COORDINATES.");
				}

				String coordinatesString = reader.ReadElementContentAsString();
				// Coordinates are tuples separated by spaces. Each tuple is comma separated, with
				// longitude first and latitude second.
				String[] coordinates = coordinatesString.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				Int32 count = coordinates.Length;
				List<Position> results = new List<Position>(count);

				for (Int32 i = 0; i < count; i++)
				{
					String[] pair = coordinates[i].Split(new char[] { ',' });
					results.Add(new Position(
						new Longitude(Double.Parse(pair[0], CultureInfo.InvariantCulture)),
						new Latitude(Double.Parse(pair[1], CultureInfo.InvariantCulture))));
				}

				return results;
			}
			else
			{
				// A posList is a flat run of numbers, two per position unless a dimension
				// attribute says otherwise.
				Int32 stride = 2;

				if (reader.HasAttributes)
				{
					reader.MoveToFirstAttribute();

					while (!reader.EOF)
					{
						if (reader.LocalName.Equals("dimension", StringComparison.InvariantCultureIgnoreCase))
						{
							stride = Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
						}

						if (!reader.MoveToNextAttribute())
						{
							break;
						}
					}

					// Moves back from the attributes to the element so that its content can be
					// read.
					reader.MoveToContent();
				}

				String positionsString = reader.ReadElementContentAsString();
				String[] positions = positionsString.Split(new Char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				Int32 count = positions.Length;
				List<Position> results = new List<Position>(count / stride);

				for (Int32 i = 0; i < count; i++)
				{
					// Each position starts at every stride-th value, and only the first two values
					// are used. For example, with dimension 3, "1 2 3 4 5 6" gives (1,2) and
					// (4,5).
					if (i % stride == 0)
					{
						results.Add(new Position(
							new Longitude(Double.Parse(positions[i], CultureInfo.InvariantCulture)),
							new Latitude(Double.Parse(positions[i + 1], CultureInfo.InvariantCulture))));
					}
				}

				return results;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool Remove(Position item)
		{
			// Only an actual removal invalidates the path and extent and raises the hook.
			if (this._Items.Remove(item))
			{
				this.IsProjectedExtentNeeded = true;
				this.IsGraphicsPathNeeded = true;
				this.OnItemRemoved(item);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes a specific location object from the current geographic list or polygon.
		/// </summary>
		/// <param name="index"></param>
		public void RemoveAt(Int32 index)
		{
			// Removes the item at the given index.
			Position item = this._Items[index];
			this._Items.RemoveAt(index);
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
			this.OnItemRemoved(item);
		}

		/// <summary>
		/// 
		/// </summary>
		public Segment SegmentAt(int index)
		{
			return SegmentAt(index, index + 1);
		}

		/// <summary>
		/// 
		/// </summary>
		public Segment SegmentAt(int startIndex, int endIndex)
		{
			return new Segment(
				this._Items[startIndex],
				this._Items[endIndex]);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this._Items.GetEnumerator();
		}

		/// <summary>
		/// 
		/// </summary>
		/// <returns></returns>
		public Position[] ToArray()
		{
			return this._Items.ToArray();
		}

		public override void TransformFromWGS84(CoordinateSystemTransformation targetSystem)
		{
			// A null or identity transform leaves the items unchanged.
			if (targetSystem == null || targetSystem.TransformEquals(CoordinateSystemTransformation.NullTransform))
			{
				return;
			}

			// The items are replaced by a new list, so any list passed in by reference is no
			// longer shared.
			this._Items = new List<Position>(targetSystem.FromWGS84(this._Items.ToArray()));
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
		}

		public override void TransformToWGS84(CoordinateSystemTransformation currentSystem)
		{
			if (currentSystem == null || currentSystem.TransformEquals(CoordinateSystemTransformation.NullTransform))
			{
				return;
			}

			this._Items = new List<Position>(currentSystem.ToWGS84(this._Items.ToArray()));
			this.IsProjectedExtentNeeded = true;
			this.IsGraphicsPathNeeded = true;
		}

		/// <summary>
		/// 
		/// </summary>
		public void TrimExcess()
		{
			this._Items.TrimExcess();
		}

		#endregion

		public override void WriteXml(XmlWriter writer)
		{
			this.WriteXmlPositionList(writer);
		}

		internal void WriteXmlPositionList(XmlWriter writer)
		{
			Int32 count = this._Items.Count;
			// Writes dimension 2 and a count, then longitude and latitude values separated by
			// spaces. This matches the posList branch of ReadXmlPositionList.
			writer.WriteStartElement(GmlXmlPrefix, "posList", GmlXmlNamespace);
			writer.WriteAttributeString("dimension", "2");
			writer.WriteAttributeString("count", count.ToString());

			for (Int32 i = 0; i < count; i++)
			{
				if (i != 0)
				{
					writer.WriteString(" ");
				}

				Position point = this._Items[i];
				point.Longitude.WriteXml(writer);
				writer.WriteString(" ");
				point.Latitude.WriteXml(writer);
			}

			writer.WriteEndElement();
		}

		#region IList<Position> Members

		/// <summary>
		/// 
		/// </summary>
		public Int32 Count
		{
			get
			{
				return this._Items.Count;
			}
		}

		/// <summary>
		/// Gets the ending Position object for this GeographicList, or Position.Invalid when it's empty.
		/// </summary>
		public Position End
		{
			get
			{
				if (this._Items.Count == 0)
				{
					return Position.Invalid;
				}

				return this._Items[this._Items.Count - 1];
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				return _Items.Count == 0;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public Position this[Int32 index]
		{
			get
			{
				return _Items[index];
			}
			set
			{
				this._Items[index] = value;
				this.IsProjectedExtentNeeded = true;
				this.IsGraphicsPathNeeded = true;
			}
		}

		public Position Midpoint
		{
			get
			{
				if (this._Items.Count == 0)
				{
					return Position.Invalid;
				}

				if (this._Items.Count == 1)
				{
					return this._Items[0];
				}

				// Convert.ToInt32 rounds halves to even. Count 4 gives index 1.5, rounded to 2;
				// count 6 gives 2.5, also rounded to 2; count 5 gives 2.
				return this._Items[Convert.ToInt32((this._Items.Count - 1) * .5)];
			}
		}

		/// <summary>
		/// Gets the PointCount, which for a GeographicList objects is the number of discrete projected points on its, rendered path,
		/// plus the additional projected points contributed by any glyphs (drawn at its endpoints) that it may have.
		/// Other GeographicPath objects only report the number of points in their boundary.
		/// </summary>
		public override Int32 PointCount
		{
			get
			{
				// Once the path is built, the count comes from the path, which can include glyph
				// points. Before that, it is the number of positions.
				if (IsGraphicsPathCreated)
				{
					return base.PointCount;
				}
				else
				{
					return this._Items.Count;
				}
			}
		}

		/// <summary>
		/// Gets the first Position object for this GeographicList, or Position.Invalid when it's empty.
		/// </summary>
		public Position Start
		{
			get
			{
				if (this._Items.Count == 0)
				{
					return Position.Invalid;
				}

				return this._Items[0];
			}
		}

		/// <summary>
		/// 
		/// </summary>
		private List<Position> _Items;

		#endregion
	}
}
