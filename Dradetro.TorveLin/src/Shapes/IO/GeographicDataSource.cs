/*
 * Reads geographic records from a stream into a layer on a background thread, and picks a reader
 * for a file or URL by its extension. A subclass supplies ReadRecord and ReadLabel. BeginLoad
 * starts Load, which runs LoadData to add each record and its label to InnerList. Load then raises
 * the loaded, extent and invalidation notifications, closes the stream and clears the per-type
 * creators. The Create helpers let ReadRecord build markers, lines and polygons of the chosen
 * types, through constructor delegates emitted per type and kept in static caches. CancelLoad,
 * Wait and Dispose work with the loading thread through a cancel flag, a reset event and a thread
 * handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.SymbolStore;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Reflection.Emit;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Xml;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes.Decorations;

namespace Dradetro.TorveLin.Shapes.IO {
	/// <summary>
	/// The constructors read nothing from the stream; they only store the stream, encoding,
	/// projection and creator types, and loading starts when BeginLoad or Load is called.
	/// </summary>
	[ReflectionPermission(SecurityAction.LinkDemand, MemberAccess=false, ReflectionEmit=false)]
	[FileIOPermission(SecurityAction.LinkDemand, AllFiles=FileIOPermissionAccess.Read)]
	public abstract class GeographicDataSource : Layer {

		/// <summary>
		/// Both Open overloads raise this only when the extension matches none of the built-in
		/// cases. The handler puts its reader in Result, and with no handler attached Open returns
		/// null.
		/// </summary>
		public static event EventHandler<GeographicDataSourceResolverEventArgs> ResolveGeographicDataSource;

		protected abstract void ReadHeader();
		/// <summary>
		/// LoadData calls this right after each ReadRecord; a null or empty result leaves the
		/// record's text unchanged.
		/// </summary>
		protected abstract string ReadLabel();
		/// <summary>
		/// LoadData calls this once per pass while the stream position is below its length, so each
		/// call must advance the stream or the loop never ends.
		/// </summary>
		protected abstract GeographicObject ReadRecord();

		/// <summary>
		/// Uses the plain Marker, Line and Polygon types, unlike the overloads that pass null
		/// types, which fall back to the labeled types.
		/// </summary>
		protected GeographicDataSource(Stream stream)
			: this(stream, typeof(Marker), typeof(Line), typeof(Polygon), Encoding.Default, Projection.Default) {
		}
		/// <summary>
		/// Only the sample's runtime type is used, never the instance itself; the marker and
		/// polygon types are null here and become LabeledMarker and LabeledPolygon in the main
		/// constructor.
		/// </summary>
		protected GeographicDataSource(Stream stream, Line line)
			: this(stream, null, (line == null) ? null : line.GetType(), null) {
		}
		protected GeographicDataSource(Stream stream, Marker marker)
			: this(stream, (marker == null) ? null : marker.GetType(), null, null) {
		}
		protected GeographicDataSource(Stream stream, Polygon polygon)
			: this(stream, null, null, (polygon == null) ? null : polygon.GetType()) {
		}

		protected GeographicDataSource(Stream stream, Marker marker, Line line, Polygon polygon)
			: this(stream, (marker == null) ? null : marker.GetType(), (line == null) ? null : line.GetType(), (polygon == null) ? null : polygon.GetType()) {
		}
		protected GeographicDataSource(Stream stream, Type markerType, Type lineType, Type polygonType)
			: this(stream, markerType, lineType, polygonType, Encoding.Default, Projection.Default) {
		}
		protected GeographicDataSource(Stream stream, Type markerType, Type lineType, Type polygonType, Encoding encoding)
			: this(stream, markerType, lineType, polygonType, encoding, Projection.Default) {
		}
		/// <summary>
		/// A null encoding throws ArgumentNullException, while stream and projection are stored
		/// unchecked. Each null type becomes its labeled default before the Set calls fetch or
		/// build its constructor delegates, so a type that lacks a required constructor fails here.
		/// </summary>
		protected GeographicDataSource(Stream stream, Type markerType, Type lineType, Type polygonType, Encoding encoding, Projection projection)
			: base(ushort.MaxValue) {
			SyncRoot = new Object();
			lock (SyncRoot) {
				_Stream = stream;
				if (encoding == null) { throw new ArgumentNullException("encoding", "The encoding of a geographic file cannot be null.  If you're not sure which value to use, specify System.Text.Encoding.Default."); }
				_Encoding = encoding;
				Projection = projection;
				if (markerType == null) { markerType = typeof(LabeledMarker); }
				if (lineType == null) { lineType = typeof(LabeledLine); }
				if (polygonType == null) { polygonType = typeof(LabeledPolygon); }
				SetMarkerType(markerType);
				SetLineType(lineType);
				SetPolygonType(polygonType);
			}
		}

		/// <summary>
		/// Raises the loading thread's priority as the read nears its end. The fraction is stream
		/// position over length: with length 1000 and position 500, 0.5 selects Normal, and
		/// position 650 selects AboveNormal. Priority is written only when it changes, and this
		/// needs _LoadingThread, which BeginLoad sets for every bias except FastestLoading.
		/// </summary>
		private void AdjustThreadProrityResponsivness(long limit, float singleLimit) {

			ThreadPriority pri;
			float percentage = (Convert.ToSingle(_Stream.Position) / singleLimit);
			if (percentage >= .6F) {
				pri = ThreadPriority.AboveNormal;
			} else if (percentage >= .4F) {
				pri = ThreadPriority.Normal;
			} else if (percentage >= .2F) {
				pri = ThreadPriority.BelowNormal;
			} else {
				pri = ThreadPriority.Lowest;
			}

			if (_LoadingThread.Priority != pri) {
				_LoadingThread.Priority = pri;
			}

		}
		private void AdjustThreadProritySpeed(long limit, float singleLimit) {
		}
		protected void BeginLoad() {
			// FastestLoading runs on a pool thread with no handle kept, so CancelLoad cannot join
			// it and only the cancel flag stops it. Any other bias gets a dedicated background
			// thread, which does not keep the process alive. Either way Wait waits on the handle
			// that Load sets when it ends.
			_LoadingWaitHandle.Reset();
			if (GeographicObject.PerformanceBias == PerformanceBias.FastestLoading) {
				ThreadPool.QueueUserWorkItem(Load);
			} else {
				_LoadingThread = new Thread(new ThreadStart(Load));
				_LoadingThread.IsBackground = true;
				// The thread starts at Lowest; under the Responsiveness bias LoadData raises the
				// priority as the read progresses.
				_LoadingThread.Priority = ThreadPriority.Lowest;
				_LoadingThread.Name = ToString() + " (http://www.mapdata.example)";
				_LoadingThread.Start();
			}
		}

		/// <summary>
		/// The flag is checked before each record, so a load stops between records. A dedicated
		/// thread still alive after ten seconds is aborted, which Load catches as
		/// ThreadAbortException, and every exception here is swallowed. The flag is never cleared,
		/// so a later load of the same instance reads no records.
		/// </summary>
		public void CancelLoad() {
			_LoadCanceled = true;
			try {
				if (_LoadingThread != null && _LoadingThread.IsAlive) {
					if (!_LoadingThread.Join(10000)) {
						_LoadingThread.Abort();
					}
				}
			} catch {
			}
		}
		/// <summary>
		/// _Stream is nulled even when closing throws, so a second call does nothing, and errors
		/// from closing are swallowed.
		/// </summary>
		public virtual void Close() {
			if (_Stream != null) {
				try {
					_Stream.Close();
				} catch {
				} finally {
					_Stream = null;
				}
			}
		}

		/// <summary>
		/// Both CreateLayer overloads give the new layer this source's projection.
		/// </summary>
		protected Layer CreateLayer() {
			return new Layer(Projection, 256);
		}
		protected Layer CreateLayer(params GeographicObject[] objects) {
			return new Layer(Projection, objects);
		}
		/// <summary>
		/// Each Create helper calls the delegate for the chosen type and signature, passing this
		/// source's projection. Load's finally block nulls these delegates, so the helpers work
		/// only until loading ends, in practice from within ReadRecord; afterwards a call throws
		/// NullReferenceException.
		/// </summary>
		protected Line CreateLine(IEnumerable<Position> locations) {
			return LineIEnumerableCreator(Projection, locations);
		}
		protected Line CreateLine(List<Position> locations) {
			return LineListCreator(Projection, locations);
		}
		protected Line CreateLine(params Position[] locations) {
			return LinePositionArrayCreator(Projection, locations);
		}
		protected Line CreateLine(XmlReader reader) {
			return LineXmlReaderCreator(Projection, reader);
		}
		protected Marker CreateMarker(Position location) {
			return MarkerPositionCreator(Projection, location);
		}
		protected Marker CreateMarker(XmlReader reader) {
			return MarkerXmlReaderCreator(Projection, reader);
		}
		protected Polygon CreatePolygon(IEnumerable<Position> locations) {
			return PolygonIEnumerableCreator(Projection, locations);
		}
		protected Polygon CreatePolygon(List<Position> locations) {
			return PolygonListCreator(Projection, locations);
		}
		protected Polygon CreatePolygon(XmlReader reader) {
			return PolygonXmlReaderCreator(Projection, reader);
		}
		/// <summary>
		/// CancelLoad runs first, so the loading thread has stopped or been aborted before Close
		/// takes the stream from under it; the creators are released only on explicit disposal.
		/// </summary>
		protected override void Dispose(bool disposing) {
			lock(SyncRoot) {
				CancelLoad();
				_LoadingThread = null;
				Close();
				if(disposing) {
					ReleaseLoadTypes();
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Decodes with the current encoding, which ReleaseLoadTypes nulls, so this too works only
		/// until loading ends.
		/// </summary>
		protected string GetString(byte[] bytes, int index, int count) { return _Encoding.GetString(bytes, index, count); }
		/// <summary>
		/// Runs the whole read on the calling thread; BeginLoad calls it on a worker. IsLoading is
		/// cleared before OnLoaded, so handlers already see the load as finished, and the projected
		/// extent is recomputed from the loaded records before the invalidation. Abort and disposal
		/// end the load silently, and other exceptions go to OnExceptionOccurred.
		/// </summary>
		protected void Load() {
			_IsLoading = true;
			try {
				try {
					// Paired with the Remove in the finally block, so the stream is registered
					// only while this read runs.
					StreamMonitor.Current.Add(_Stream);
					LoadData();
					
					_IsLoading = false;
					OnLoaded(this);

					OverrideProjectedExtent(CalculateProjectedExtent());
					OnProjectedExtentNeeded();

					OnInvalidated(this);
				} catch(ThreadAbortException) {
					// silent fail
				}catch(ObjectDisposedException) {
					// silent fail
				}catch(Exception ex) {
					OnExceptionOccurred(ex);
				}
			} finally {
				// Remove must run before Close, because Close nulls _Stream. The handle is set
				// last, so Wait returns only after all cleanup has finished.
				StreamMonitor.Current.Remove(_Stream);
				_IsLoading = false;
				Close();
				ReleaseLoadTypes();
				_LoadingWaitHandle.Set();
			}
		}
		/// <summary>
		/// Matches the WaitCallback signature that ThreadPool.QueueUserWorkItem needs; the state
		/// argument is ignored.
		/// </summary>
		private void Load(object chezburger) {
			Load();
		}
		/// <summary>
		/// The length is read once, so data appended during the read is not seen, and an empty
		/// stream adds no records.
		/// </summary>
		private void LoadData() {

			long lim = _Stream.Length;
			float slim = Convert.ToSingle(lim);
			// The adjuster is chosen once per load; only the Responsiveness bias swaps in the
			// position-based one.
			AdjustThreadPrority adj = AdjustThreadProritySpeed;
			if (GeographicObject.PerformanceBias == PerformanceBias.Responsiveness) { adj = AdjustThreadProrityResponsivness; }

			List<GeographicObject> list = InnerList;
			while (_Stream.Position < lim && !_LoadCanceled) {

				adj(lim, slim);
				
				GeographicObject geo = ReadRecord();

				// A labeled record gets the text itself, a Layer record passes it to each labeled
				// child, and any other record drops it. ReadLabel is called for every record,
				// whatever ReadRecord returned.
				ILabeledGeographicObject label = (geo as ILabeledGeographicObject);
				string text = ReadLabel();
				if (!String.IsNullOrEmpty(text)) {
					if (label != null) {
						label.Text = text;
					} else {
						Layer layer = geo as Layer;
						if (layer != null) {
							int count = layer.Count;
							for (int i = 0; i < count; i++) {
								label = (layer[i] as ILabeledGeographicObject);
								if (label != null) {
									label.Text = text;
								}
							}
						}
					}
				}

				// Each record is added and reported as soon as it is read, so listeners see items
				// before the load ends.
				list.Add(geo);
				OnItemAdded(geo);
			}
		}

		[FileIOPermission(SecurityAction.LinkDemand, AllFiles=FileIOPermissionAccess.Read)]
		public static GeographicDataSource Open(string filePath) {
			// Null types are passed on to the chosen reader's constructor.
			return Open(filePath, null, null, null);
		}
		public static GeographicDataSource Open(Uri url) {
			return Open(url, null, null, null);
		}
		[FileIOPermission(SecurityAction.LinkDemand, AllFiles=FileIOPermissionAccess.Read)]
		public static GeographicDataSource Open(string filePath, Type pointType, Type lineType, Type polygonType) {
			// Matching ignores case, so "roads.SHP" lower-cases to ".shp" and picks EsriShapefile.
			// A path with no extension falls to the default case.
			switch (Path.GetExtension(filePath).ToLower(CultureInfo.InvariantCulture)) {
				case ".shp":
				case ".dbf":
				case ".idx":
				case ".sbx":
				case ".sbn":
					return new EsriShapefile(filePath, pointType, lineType, polygonType);
				case ".gml":
				case ".xml":
				case ".kml":
					return new GmlFile(filePath, pointType, lineType, polygonType);
				default: {
						// All handlers share one args object, so whatever Result it holds after
						// every handler has run is returned.
						if (ResolveGeographicDataSource != null) {
							GeographicDataSourceResolverEventArgs args = new GeographicDataSourceResolverEventArgs(filePath);
							ResolveGeographicDataSource(null, args);
							return args.Result;
						}
						break;
					}
			}
			return null;
		}
		public static GeographicDataSource Open(Uri url, Type pointType, Type lineType, Type polygonType) {
			// Only the URL path is tested, so a query string does not change which reader is
			// chosen. The response is copied into memory first, so the reader can seek within it.
			switch (Path.GetExtension(url.AbsolutePath).ToLower(CultureInfo.InvariantCulture)) {
				case ".shp":
				case ".dbf":
				case ".idx":
				case ".sbx":
				case ".sbn":
					return new EsriShapefile(ReadResponse(WebRequest.Create(url)), pointType, lineType, polygonType);
				case ".gml":
				case ".xml":
				case ".kml":
					return new GmlFile(ReadResponse(WebRequest.Create(url)), pointType, lineType, polygonType);
				default: {
						if (ResolveGeographicDataSource != null) {
							GeographicDataSourceResolverEventArgs args = new GeographicDataSourceResolverEventArgs(url.AbsolutePath);
							ResolveGeographicDataSource(null, args);
							return args.Result;
						}
						break;
					}
			}
			return null;
		}

		/// <summary>
		/// Copies the whole response into memory, so a reader can seek within it.
		/// </summary>
		internal static MemoryStream ReadResponse(WebRequest request) {
			MemoryStream memory = new MemoryStream();
			using (WebResponse response = request.GetResponse())
			using (Stream source = response.GetResponseStream()) {
				// Copies in 16 KB blocks until Read returns 0.
				byte[] block = new byte[0x4000];
				int count;
				while ((count = source.Read(block, 0, block.Length)) > 0)
					memory.Write(block, 0, count);
			}
			// Rewound so the reader starts at the first byte; the caller owns the returned stream.
			memory.Position = 0;
			return memory;
		}

		/// <summary>
		/// Clears the instance creators and types but not the static caches. Because the type
		/// fields become null, a later Set call with the same type no longer returns early and
		/// fetches its delegates again.
		/// </summary>
		private void ReleaseLoadTypes() {
			LineIEnumerableCreator = null;
			LineListCreator = null;
			LinePositionArrayCreator = null;
			LineXmlReaderCreator = null;
			MarkerPositionCreator = null;
			MarkerXmlReaderCreator = null;
			PolygonIEnumerableCreator = null;
			PolygonListCreator = null;
			PolygonXmlReaderCreator = null;
			_LineType = null;
			_MarkerType = null;
			_PolygonType = null;
			_Encoding = null;
		}

		protected void SetEncoding(Encoding encoding) {
			_Encoding = encoding;
		}
		/// <summary>
		/// Returns at once if the type is already current. For each of the four constructor
		/// signatures it takes the delegate from the static cache, or emits a dynamic method that
		/// pushes the projection and the argument and calls that constructor with newobj. The
		/// method is tied to the type's module with visibility checks skipped, so non-public
		/// constructors work. When a signature is missing, GetConstructor returns null and Emit
		/// throws ArgumentNullException, which propagates unchanged.
		/// </summary>
		[ReflectionPermission(SecurityAction.LinkDemand, MemberAccess=false, ReflectionEmit=false)]
		protected void SetLineType(Type type) {
			if (!ReferenceEquals(_LineType, type)) {
				_LineType = type;
				
				#region LineIEnumerableDelegate
				if (_LineIEnumerableCreators.ContainsKey(type)) {
					LineIEnumerableCreator = _LineIEnumerableCreators[type];
				} else {
					DynamicMethod method = new DynamicMethod("", type, new Type[] { typeof(Projection), typeof(IEnumerable<Position>) }, type.Module, true);
					ILGenerator gen = method.GetILGenerator();
					gen.Emit(OpCodes.Ldarg_0);
					gen.Emit(OpCodes.Ldarg_1);
					gen.Emit(OpCodes.Newobj, type.GetConstructor(new Type[] { typeof(Projection), typeof(IEnumerable<Position>) }));
					gen.Emit(OpCodes.Ret);
					LineIEnumerableCreator = (LineIEnumerableDelegate)method.CreateDelegate(typeof(LineIEnumerableDelegate));
					_LineIEnumerableCreators.Add(type, LineIEnumerableCreator);
				}
				#endregion

				#region LinePositionArrayDelegate
				if (_LinePositionArrayCreators.ContainsKey(type)) {
					LinePositionArrayCreator = _LinePositionArrayCreators[type];
				} else {
					DynamicMethod method = new DynamicMethod("", type, new Type[] { typeof(Projection), typeof(Position[]) }, type.Module, true);
					ILGenerator gen = method.GetILGenerator();
					gen.Emit(OpCodes.Ldarg_0);
					gen.Emit(OpCodes.Ldarg_1);
					gen.Emit(OpCodes.Newobj, type.GetConstructor(new Type[] { typeof(Projection), typeof(Position[]) }));
					gen.Emit(OpCodes.Ret);
					LinePositionArrayCreator = (LinePositionArrayDelegate)method.CreateDelegate(typeof(LinePositionArrayDelegate));
					_LinePositionArrayCreators.Add(type, LinePositionArrayCreator);
				}
				#endregion

				#region LineListDelegate
				if (_LineListCreators.ContainsKey(type)) {
					LineListCreator = _LineListCreators[type];
				} else {
					DynamicMethod method = new DynamicMethod("", type, new Type[] { typeof(Projection), typeof(List<Position>) }, type.Module, true);
					ILGenerator gen = method.GetILGenerator();
					gen.Emit(OpCodes.Ldarg_0);
					gen.Emit(OpCodes.Ldarg_1);
					gen.Emit(OpCodes.Newobj, type.GetConstructor(new Type[] { typeof(Projection), typeof(List<Position>) }));
					gen.Emit(OpCodes.Ret);
					LineListCreator = (LineListDelegate)method.CreateDelegate(typeof(LineListDelegate));
					_LineListCreators.Add(type, LineListCreator);
				}
				#endregion

				#region LineXmlReaderDelegate
				if (_LineXmlReaderCreators.ContainsKey(type)) {
					LineXmlReaderCreator = _LineXmlReaderCreators[type];
				} else {
					DynamicMethod method = new DynamicMethod("", type, new Type[] { typeof(Projection), typeof(XmlReader) }, type.Module, true);
					ILGenerator gen = method.GetILGenerator();
					gen.Emit(OpCodes.Ldarg_0);
					gen.Emit(OpCodes.Ldarg_1);
					gen.Emit(OpCodes.Newobj, type.GetConstructor(new Type[] { typeof(Projection), typeof(XmlReader) }));
					gen.Emit(OpCodes.Ret);
					LineXmlReaderCreator = (LineXmlReaderDelegate)method.CreateDelegate(typeof(LineXmlReaderDelegate));
					_LineXmlReaderCreators.Add(type, LineXmlReaderCreator);
				}
				#endregion

			}
		}
		/// <summary>
		/// Builds the two marker delegates the same way as SetLineType, but turns the
		/// ArgumentNullException from a missing constructor into an ArgumentException that names
		/// the type.
		/// </summary>
		[ReflectionPermission(SecurityAction.LinkDemand, MemberAccess=false, ReflectionEmit=false)]
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		protected void SetMarkerType(Type type) {
			if (!ReferenceEquals(_MarkerType, type)) {
				_MarkerType = type;
				try {

					#region MarkerPositionDelegate
					if (_MarkerPositionCreators.ContainsKey(type)) {
						MarkerPositionCreator = _MarkerPositionCreators[type];
					} else {
						DynamicMethod method = new DynamicMethod("", type, new Type[] { typeof(Projection), typeof(Position) }, type.Module, true);
						ILGenerator gen = method.GetILGenerator();
						gen.Emit(OpCodes.Ldarg_0);
						gen.Emit(OpCodes.Ldarg_1);
						gen.Emit(OpCodes.Newobj, type.GetConstructor(new Type[] { typeof(Projection), typeof(Position) }));
						gen.Emit(OpCodes.Ret);
						MarkerPositionCreator = (MarkerPositionDelegate)method.CreateDelegate(typeof(MarkerPositionDelegate));
						_MarkerPositionCreators.Add(type, MarkerPositionCreator);
					}
					#endregion

					#region MarkerXmlReaderDelegate
					if (_MarkerXmlReaderCreators.ContainsKey(type)) {
						MarkerXmlReaderCreator = _MarkerXmlReaderCreators[type];
					} else {
						DynamicMethod method = new DynamicMethod("", type, new Type[] { typeof(Projection), typeof(XmlReader) }, type.Module, true);
						ILGenerator gen = method.GetILGenerator();
						gen.Emit(OpCodes.Ldarg_0);
						gen.Emit(OpCodes.Ldarg_1);
						gen.Emit(OpCodes.Newobj, type.GetConstructor(new Type[] { typeof(Projection), typeof(XmlReader) }));
						gen.Emit(OpCodes.Ret);
						MarkerXmlReaderCreator = (MarkerXmlReaderDelegate)method.CreateDelegate(typeof(MarkerXmlReaderDelegate));
						_MarkerXmlReaderCreators.Add(type, MarkerXmlReaderCreator);
					}
					#endregion

				} catch (ArgumentNullException) {
					throw new ArgumentException("The geographic object '" + type.Name + "' needs to have specific constructors defined in order to work properly:\r\n\r\npublic " + type.Name + "(XmlReader reader) { }\r\npublic " + type.Name + "(Projection projection, XmlReader reader) { }\r\npublic " + type.Name + "(Projection projection, Position position) { }");
				}
			}
		}
		/// <summary>
		/// Builds the polygon delegates for the List, IEnumerable and XmlReader constructors in the
		/// same way as SetLineType.
		/// </summary>
		[ReflectionPermission(SecurityAction.LinkDemand, MemberAccess=false, ReflectionEmit=false)]
		protected void SetPolygonType(Type type) {
			if (!ReferenceEquals(_PolygonType, type)) {
				_PolygonType = type;

				#region PolygonListDelegate
				if (_PolygonListCreators.ContainsKey(type)) {
					PolygonListCreator = _PolygonListCreators[type];
				} else {
					DynamicMethod method = new DynamicMethod("", type, new Type[] { typeof(Projection), typeof(List<Position>) }, type.Module, true);
					ILGenerator gen = method.GetILGenerator();
					gen.Emit(OpCodes.Ldarg_0);
					gen.Emit(OpCodes.Ldarg_1);
					gen.Emit(OpCodes.Newobj, type.GetConstructor(new Type[] { typeof(Projection), typeof(List<Position>) }));
					gen.Emit(OpCodes.Ret);
					PolygonListCreator = (PolygonListDelegate)method.CreateDelegate(typeof(PolygonListDelegate));
					_PolygonListCreators.Add(type, PolygonListCreator);
				}
				#endregion

				#region PolygonIEnumerableDelegate
				if (_PolygonIEnumerableCreators.ContainsKey(type)) {
					PolygonIEnumerableCreator = _PolygonIEnumerableCreators[type];
				} else {
					DynamicMethod method = new DynamicMethod("", type, new Type[] { typeof(Projection), typeof(IEnumerable<Position>) }, type.Module, true);
					ILGenerator gen = method.GetILGenerator();
					gen.Emit(OpCodes.Ldarg_0);
					gen.Emit(OpCodes.Ldarg_1);
					gen.Emit(OpCodes.Newobj, type.GetConstructor(new Type[] { typeof(Projection), typeof(IEnumerable<Position>) }));
					gen.Emit(OpCodes.Ret);
					PolygonIEnumerableCreator = (PolygonIEnumerableDelegate)method.CreateDelegate(typeof(PolygonIEnumerableDelegate));
					_PolygonIEnumerableCreators.Add(type, PolygonIEnumerableCreator);
				}
				#endregion

				#region PolygonXmlReaderDelegate
				if (_PolygonXmlReaderCreators.ContainsKey(type)) {
					PolygonXmlReaderCreator = _PolygonXmlReaderCreators[type];
				} else {
					DynamicMethod method = new DynamicMethod("", type, new Type[] { typeof(Projection), typeof(XmlReader) }, type.Module, true);
					ILGenerator gen = method.GetILGenerator();
					gen.Emit(OpCodes.Ldarg_0);
					gen.Emit(OpCodes.Ldarg_1);
					gen.Emit(OpCodes.Newobj, type.GetConstructor(new Type[] { typeof(Projection), typeof(XmlReader) }));
					gen.Emit(OpCodes.Ret);
					PolygonXmlReaderCreator = (PolygonXmlReaderDelegate)method.CreateDelegate(typeof(PolygonXmlReaderDelegate));
				}
				#endregion

			}
		}
		/// <summary>
		/// Moves the stream 8 bytes forward, the size of a double, without reading them; the stream
		/// must support seeking.
		/// </summary>
		protected void SkipDouble() { _Stream.Seek(8, SeekOrigin.Current); }
		/// <summary>
		/// Blocks until Load sets the handle. The handle starts signaled, so this returns at once
		/// if no load was ever begun, and any exception from waiting is swallowed.
		/// </summary>
		public void Wait() {
			try {
				_LoadingWaitHandle.WaitOne();
			} catch {
			}
		}
		/// <summary>
		/// Writes each loaded item in list order while holding a lock on InnerList for the whole
		/// write.
		/// </summary>
		public override void WriteXml(XmlWriter writer) {
			lock (InnerList) {
				int max = InnerList.Count;
				for (int i = 0; i < max; i++) {
					InnerList[i].WriteXml(writer);
				}
			}
		}

		public Stream BaseStream { get { return _Stream; } }
		public Encoding Encoding { get { return _Encoding; } }
		/// <summary>
		/// True from the start of Load until just before OnLoaded is raised.
		/// </summary>
		public override bool IsLoading { get { return _IsLoading; } }
		/// <summary>
		/// Each encoding property looks up its code page on every call.
		/// </summary>
		public static Encoding IsoLatin1 { get { return Encoding.GetEncoding(28591); } }
		public static Encoding IsoLatin9 { get { return Encoding.GetEncoding(28605); } }
		public Type LineType { get { return _LineType; } }
		public Type PointType { get { return _MarkerType; } }
		public Type PolygonType { get{return _PolygonType;}}
		public static Encoding WindowsLatin1 { get { return Encoding.GetEncoding(1252); } }

		/// <summary>
		/// Signature shared by both priority adjusters; LoadData passes the stream length as both a
		/// long and a float.
		/// </summary>
		private delegate void AdjustThreadPrority(long limit, float singleLimit);
		private delegate Line LineIEnumerableDelegate(Projection projection, IEnumerable<Position> positions);
		private delegate Line LineListDelegate(Projection projection, List<Position> positions);
		private delegate Line LinePositionArrayDelegate(Projection projection, Position[] positions);
		private delegate Line LineXmlReaderDelegate(Projection projection, XmlReader XmlReader);
		private delegate Marker MarkerPositionDelegate(Projection projection, Position position);
		private delegate Marker MarkerXmlReaderDelegate(Projection projection, XmlReader XmlReader);
		private delegate Polygon PolygonIEnumerableDelegate(Projection projection, IEnumerable<Position> positions);
		private delegate Polygon PolygonListDelegate(Projection projection, List<Position> positions);
		private delegate Polygon PolygonXmlReaderDelegate(Projection projection, XmlReader reader);
		
		/// <summary>
		/// Static caches keyed by concrete type and shared by all instances, so a delegate found
		/// here is reused instead of emitting new IL.
		/// </summary>
		private static Dictionary<Type, LineIEnumerableDelegate> _LineIEnumerableCreators = new Dictionary<Type, LineIEnumerableDelegate>();
		private static Dictionary<Type, LineListDelegate> _LineListCreators = new Dictionary<Type, LineListDelegate>();
		private static Dictionary<Type, LinePositionArrayDelegate> _LinePositionArrayCreators = new Dictionary<Type, LinePositionArrayDelegate>();
		private static Dictionary<Type, LineXmlReaderDelegate> _LineXmlReaderCreators = new Dictionary<Type, LineXmlReaderDelegate>();
		private static Dictionary<Type, MarkerPositionDelegate> _MarkerPositionCreators = new Dictionary<Type, MarkerPositionDelegate>();
		private static Dictionary<Type, MarkerXmlReaderDelegate> _MarkerXmlReaderCreators = new Dictionary<Type, MarkerXmlReaderDelegate>();
		private static Dictionary<Type, PolygonIEnumerableDelegate> _PolygonIEnumerableCreators = new Dictionary<Type, PolygonIEnumerableDelegate>();
		private static Dictionary<Type, PolygonListDelegate> _PolygonListCreators = new Dictionary<Type, PolygonListDelegate>();
		private static Dictionary<Type, PolygonXmlReaderDelegate> _PolygonXmlReaderCreators = new Dictionary<Type, PolygonXmlReaderDelegate>();

		private Encoding _Encoding;
		private bool _IsLoading;
		private Type _LineType;
		private bool _LoadCanceled;
		private Thread _LoadingThread;
		/// <summary>
		/// Created signaled; BeginLoad resets it and Load sets it when it ends.
		/// </summary>
		private ManualResetEvent _LoadingWaitHandle = new ManualResetEvent(true);
		private Type _MarkerType;
		private Type _PolygonType;
		private Stream _Stream;
		/// <summary>
		/// Per-instance delegates for the chosen types, set by the Set methods and nulled by
		/// ReleaseLoadTypes.
		/// </summary>
		private LineIEnumerableDelegate LineIEnumerableCreator;
		private LineListDelegate LineListCreator;
		private LinePositionArrayDelegate LinePositionArrayCreator;
		private LineXmlReaderDelegate LineXmlReaderCreator;
		private MarkerPositionDelegate MarkerPositionCreator;
		private MarkerXmlReaderDelegate MarkerXmlReaderCreator;
		private PolygonIEnumerableDelegate PolygonIEnumerableCreator;
		private PolygonListDelegate PolygonListCreator;
		private PolygonXmlReaderDelegate PolygonXmlReaderCreator;
		/// <summary>
		/// Locked by the constructor and by Dispose.
		/// </summary>
		private readonly Object SyncRoot;
	}
}
