/*
 * Tests the Dradetro.TorveLin map library, each test checking one behaviour against known numbers.
 * The areas covered are projection round trips, UTM and MGRS grid values, ellipsoidal and
 * great-circle distances and bearings, shapefile, world file and GML reading and writing,
 * geocoding from a canned HTTP answer, polygon geometry, layer search and drawing on a live map.
 * Shapefile tests run inside WithTempShapefile, which gives a fresh temporary file: each test
 * saves a layer, reopens the file and calls Wait before reading any record. Map tests run inside
 * OnShownMap, which hosts the control on its own STA thread and passes any exception back to the
 * test thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Dradetro.TorveLin;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Gis;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Shapes;
using Dradetro.TorveLin.Shapes.Common;
using Dradetro.TorveLin.Shapes.IO;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The map library (Dradetro.TorveLin): projections, geodesy, shapefiles and the map control.
    /// </summary>
    public class TorveLinTests
    {
        /// <summary>
        /// Takes decimal degrees, latitude first, so At(48.8566, 2.3522) lies north of the equator
        /// and east of the prime meridian.
        /// </summary>
        private static Position At(double latitude, double longitude)
        {
            return new Position(new Latitude(latitude), new Longitude(longitude));
        }

        /// <summary>
        /// These names feed the round-trip theory. Create turns each name into a projection, and
        /// any name it does not list falls through to Mollweide.
        /// </summary>
        public static TheoryData<string> MapProjections()
        {
            return new TheoryData<string> { "MercatorGeneric", "UTM31", "Mollweide", "TransverseOblique" };
        }

        private static Projection Create(string name)
        {
            switch (name)
            {
                case "MercatorGeneric":
                    return MercatorGeneric.Default;
                case "UTM31":
                    return Common.UTM(false, 31, Ellipsoid.Wgs1984);
                case "TransverseOblique":
                    // A pole on the equator (oblique latitude 0) selects the transverse forms.
                    return new ObliqueTransformation(new EquidistantCylindrical(), new Latitude(0), new Longitude(20));
                default:
                    return new Mollweide();
            }
        }

        [Theory]
        [MemberData(nameof(MapProjections))]
        public void ProjectionRoundTripReturnsThePosition(string projectionName)
        {
            Projection projection = Create(projectionName);
            Position paris = At(48.8566, 2.3522);

            // Paris is projected, and its easting and northing are deprojected straight back. Six
            // decimal places of a degree is about 0.1 m of latitude, so each inverse must closely
            // match its forward form.
            ProjectedCoordinate projected = projection.ToProjectedCoordinate(paris);
            Position back = projection.ToPosition(projected.EastingValue, projected.NorthingValue);

            Assert.Equal(48.8566, back.Latitude.DecimalDegrees, 6);
            Assert.Equal(2.3522, back.Longitude.DecimalDegrees, 6);
        }

        [Fact]
        public void UtmZoneCentralMeridianLiesOnTheFalseEasting()
        {
            // UTM zone 31 is centred on 3°E with a false easting of 500 km and a scale of 0.9996.
            TransverseMercator utm = Common.UTM(false, 31, Ellipsoid.Wgs1984);

            ProjectedCoordinate onMeridian = utm.ToProjectedCoordinate(At(0, 3));
            // One degree north on the same meridian isolates the scaled meridian arc: 110574.4 ×
            // 0.9996 ≈ 110530.17 m, checked to the whole metre.
            ProjectedCoordinate oneDegreeNorth = utm.ToProjectedCoordinate(At(1, 3));

            Assert.Equal(500000.0, onMeridian.EastingValue, 3);
            Assert.Equal(0.0, onMeridian.NorthingValue, 3);
            // One degree of meridian arc at the equator is 110574.4 m on WGS 84, times 0.9996.
            Assert.Equal(110574.4 * 0.9996, oneDegreeNorth.NorthingValue, 0);
        }

        [Fact]
        public void DistanceBetweenTwoPositionsFollowsTheEllipsoid()
        {
            // Vincenty's published example: Flinders Peak to Buninyong, 54972.271 m on GRS 80/WGS 84.
            Position flindersPeak = At(-(37 + 57 / 60.0 + 3.72030 / 3600.0), 144 + 25 / 60.0 + 29.52440 / 3600.0);
            // Degrees, minutes and seconds become decimal degrees as d + m/60 + s/3600, negated
            // for the southern latitudes. For example, 37°39′10.1561″ is about 37.6528211 degrees.
            Position buninyong = At(-(37 + 39 / 60.0 + 10.15610 / 3600.0), 143 + 55 / 60.0 + 35.38390 / 3600.0);

            Distance distance = flindersPeak.DistanceTo(buninyong);

            // DistanceTo with no further argument must match the ellipsoidal reference length to
            // two decimal places of a metre, which a spherical distance over some 55 km would not
            // reach.
            Assert.Equal(54972.271, distance.ToMeters().Value, 2);
        }

        [Fact]
        public void ApproximatedDistanceAndBearingFollowTheGreatCircle()
        {
            Position landsEnd = At(50.0664, -5.7147);
            Position johnOGroats = At(58.6439, -3.0700);

            // The third argument true selects the approximated distance named in the test, so the
            // test accepts a one-kilometre window from 968.4 to 969.4 km instead of an exact
            // value.
            Distance distance = landsEnd.DistanceTo(johnOGroats, Ellipsoid.Wgs1984, true);
            Azimuth bearing = landsEnd.BearingTo(johnOGroats);

            Assert.InRange(distance.ToKilometers().Value, 968.4, 969.4);
            // This is the initial bearing from the southern point to the northern one, about 9.12°
            // east of north, checked to three decimals.
            Assert.Equal(9.1198, bearing.DecimalDegrees, 3);
            // Due east along the equator the bearing must be exactly 90°, the case where the great
            // circle and the parallel coincide.
            Assert.Equal(90.0, At(0, 0).BearingTo(At(0, 10)).DecimalDegrees, 6);
        }

        [Fact]
        public void ShapefileWrittenAndReadBackKeepsItsPoints()
        {
            WithTempShapefile(fileName =>
            {
                Layer layer = new Layer();
                layer.Add(new Marker(At(-23.5505, -46.6333)));
                layer.Add(new Marker(At(-22.9068, -43.1729)));
                layer.Add(new Marker(At(-15.7939, -47.8828)));

                EsriShapefile.Save(layer, fileName);

                EsriShapefile file = new EsriShapefile(fileName);
                // Every file test calls Wait before reading, so Count and the items come from the
                // finished load.
                file.Wait();

                Assert.Equal(ShapefileRecordType.Point, file.SummaryData.RecordType);
                Assert.Equal(3, file.Count);
                // Index 1 is the second marker written. Nine decimal places check both that the
                // record order is kept and that the coordinates come back unchanged.
                Position second = ((Marker)file[1]).Location;
                Assert.Equal(-22.9068, second.Latitude.DecimalDegrees, 9);
                Assert.Equal(-43.1729, second.Longitude.DecimalDegrees, 9);
                // The file is closed before WithTempShapefile deletes it, because on Windows a
                // file still held open cannot be deleted.
                file.Close();
            });
        }

        [Fact]
        public void ShapefileWrittenFromALayerOfSeveralMarkersKeepsEachMarker()
        {
            WithTempShapefile(fileName =>
            {
                // The markers arrive as one layer, each written as its own point record.
                Layer group = new Layer();
                group.Add(new Marker(At(-23.5505, -46.6333)));
                group.Add(new Marker(At(-22.9068, -43.1729)));
                group.Add(new Marker(At(-15.7939, -47.8828)));
                Layer layer = new Layer();
                // The markers sit one layer below the top. Three records back, not one, shows that
                // Save descends into nested layers and writes each marker separately.
                layer.Add(group);

                EsriShapefile.Save(layer, fileName);

                EsriShapefile file = new EsriShapefile(fileName);
                file.Wait();

                Assert.Equal(3, file.Count);
                Position last = ((Marker)file[2]).Location;
                Assert.Equal(-15.7939, last.Latitude.DecimalDegrees, 9);
                Assert.Equal(-47.8828, last.Longitude.DecimalDegrees, 9);
                file.Close();

                // The header's file length, in 16-bit words at byte 24 (big-endian), counts every record.
                byte[] bytes = File.ReadAllBytes(fileName);
                // This reads the big-endian 32-bit value at bytes 24 to 27 and expects it to equal
                // the file size in 16-bit words; a 1000-byte file, for example, must hold 500
                // there.
                Assert.Equal(bytes.Length / 2, (bytes[24] << 24) | (bytes[25] << 16) | (bytes[26] << 8) | bytes[27]);
            });
        }

        [Fact]
        public void ShapefileWrittenFromALayerWithAHoledPolygonLeavesTheLayerAsItWas()
        {
            WithTempShapefile(fileName =>
            {
                // A 10 × 10 degree square with a 2 × 2 degree hole inside it.
                Polygon polygon = new Polygon(At(0, 0), At(0, 10), At(10, 10), At(10, 0));
                polygon.AddHole(new Polygon(At(2, 2), At(4, 2), At(4, 4), At(2, 4)));
                Layer group = new Layer();
                group.Add(polygon);
                Layer layer = new Layer();
                layer.Add(group);

                EsriShapefile.Save(layer, fileName);
                long length = new FileInfo(fileName).Length;
                // The same layer is saved a second time over the same file. An equal length and a
                // group that still holds its one polygon show that the first save left the layer
                // as it was.
                EsriShapefile.Save(layer, fileName);

                Assert.Equal(1, group.Count);
                Assert.Equal(length, new FileInfo(fileName).Length);
            });
        }

        [Fact]
        public void WaitOnAShapefileLoadedOnThePoolReturnsOnceEveryRecordIsRead()
        {
            // PerformanceBias is static and so shared by every test. It is saved here and restored
            // in finally so that the faster loading mode does not leak into other tests.
            PerformanceBias bias = GeographicObject.PerformanceBias;
            WithTempShapefile(fileName =>
            {
                Layer layer = new Layer();
                for (int index = 0; index < 2000; index++)
                {
                    // 2000 markers are placed along a diagonal 0.01° apart, from (0, 0) to (19.99,
                    // 19.99).
                    layer.Add(new Marker(At(index * 0.01, index * 0.01)));
                }
                EsriShapefile.Save(layer, fileName);

                try
                {
                    // The bias is changed only around the read, not the save; going by the test
                    // name, this mode loads the file on the thread pool, and Wait must cover that.
                    GeographicObject.PerformanceBias = PerformanceBias.FastestLoading;
                    EsriShapefile file = new EsriShapefile(fileName);
                    file.Wait();

                    Assert.Equal(2000, file.Count);
                    // IsLoading being false after Wait, together with the full count, shows that
                    // Wait returned only after the whole load.
                    Assert.False(file.IsLoading);
                    file.Close();
                }
                finally
                {
                    GeographicObject.PerformanceBias = bias;
                }
            });
        }

        /// <summary>Hands a new temporary .shp file name to the action and deletes the file after it.</summary>
        private static void WithTempShapefile(Action<string> action)
        {
            // A GUID in N format (32 hex digits, no dashes) gives each call its own file, so tests
            // running in parallel never share one.
            string fileName = Path.Combine(Path.GetTempPath(), "torvelin-" + Guid.NewGuid().ToString("N") + ".shp");
            try
            {
                action(fileName);
            }
            finally
            {
                // This runs even when the action or an assert throws; File.Delete does nothing
                // when the file was never created.
                File.Delete(fileName);
            }
        }

        [Fact]
        public void WorldFileWithATinyScaleReadsBackAndSavesOverItsFile()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "torvelin-" + Guid.NewGuid().ToString("N") + ".tfw");
            try
            {
                // 0.00001 degrees a pixel is written as "1E-05".
                WorldFile saved = new WorldFile { Scale = new PointD(0.00001, -0.00001), Offset = new PointD(10, 50) };
                saved.Save(fileName);

                WorldFile read = new WorldFile(fileName);
                // Saving the file that was just read over its own path checks that the exponent
                // form both parses back and writes out again without an exception.
                read.Save(fileName);

                // Twelve decimal places tell -0.00001 apart from 0, so a scale lost in the round
                // trip would fail here.
                Assert.Equal(-0.00001, read.Scale.Y, 12);
                Assert.Equal(50.0, read.Offset.Y, 9);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void YahooGeocoderReadsAnIndentedResponseAndClosesIt()
        {
            // The XML has newlines and indentation between elements, so the reader has to get past
            // whitespace nodes to reach the coordinates.
            CannedWebRequest request = new CannedWebRequest("<?xml version=\"1.0\"?>\n<ResultSet>\n  <Result>\n    <Latitude>37.416384</Latitude>\n    <Longitude>-122.024853</Longitude>\n  </Result>\n</ResultSet>\n");
            // RegisterPrefix makes every WebRequest.Create for a URI under this prefix go to the
            // canned request, so no network is used. The registration is process-wide and stays in
            // place after the test.
            WebRequest.RegisterPrefix("http://local.yahooapis.com/", request);
            StreetAddress address = new StreetAddress("701 First Ave", "Sunnyvale", "CA", "94089", "US");

            Assert.True(new YahooGeocoder().Geocode(address, false));
            Assert.Equal(37.416384, address.Location.Latitude.DecimalDegrees, 6);
            Assert.Equal(-122.024853, address.Location.Longitude.DecimalDegrees, 6);
            // Only CannedWebResponse.Close sets this flag, so true shows that the geocoder closed
            // the response it read.
            Assert.True(request.ResponseClosed);
        }

        /// <summary>Answers every request with the same XML and notes whether the response was closed.</summary>
        private sealed class CannedWebRequest : WebRequest, IWebRequestCreate
        {
            private readonly string _xml;
            /// <summary>
            /// A public field written by the response's Close and read by the test.
            /// </summary>
            public bool ResponseClosed;

            public CannedWebRequest(string xml) { _xml = xml; }

            /// <summary>
            /// The same instance is returned for every URI, so all requests under the prefix share
            /// GetResponse and the ResponseClosed flag.
            /// </summary>
            public WebRequest Create(Uri uri) { return this; }

            public override WebResponse GetResponse() { return new CannedWebResponse(this); }

            private sealed class CannedWebResponse : WebResponse
            {
                private readonly CannedWebRequest _request;

                public CannedWebResponse(CannedWebRequest request) { _request = request; }

                /// <summary>
                /// Each call returns a new stream over the UTF-8 bytes, so the XML can be read more
                /// than once.
                /// </summary>
                public override Stream GetResponseStream() { return new MemoryStream(Encoding.UTF8.GetBytes(_request._xml)); }

                /// <summary>
                /// Close only records the call; an in-memory stream has nothing to release.
                /// </summary>
                public override void Close() { _request.ResponseClosed = true; }
            }
        }

        [Fact]
        public void GreatCircleStepsEvenlyFromTheStartToTheEnd()
        {
            Position paris = At(48.8566, 2.3522);
            Position newYork = At(40.7128, -74.0060);
            GreatCircle circle = new GreatCircle(paris, newYork, 3);

            // The points between the ends are worked out with the projected extent.
            RectangleF extent = circle.ProjectedExtent;

            // Start, three points between, end: four equal steps.
            Assert.Equal(5, circle.Count);
            double quarter = paris.DistanceTo(newYork).ToMeters().Value / 4;
            // circle[3] is the last point between the ends, one step from New York, so its
            // distance to the end must be a quarter of the whole, within ±1%.
            Assert.InRange(circle[3].DistanceTo(newYork).ToMeters().Value, quarter * 0.99, quarter * 1.01);
        }

        [Fact]
        public void MultipointShapefileWithAnEmptyRecordKeepsTheRecordsAfterIt()
        {
            WithTempShapefile(fileName =>
            {
                // A multipoint file takes the points of each line and each marker; the empty layer
                // is written as a null record between the lines.
                Layer layer = new Layer();
                // The records are a line, an empty layer, a line and a marker. Because the empty
                // layer takes index 1, the second line is record 2 and the marker is record 3.
                layer.Add(new Line(At(-23.5505, -46.6333), At(-22.9068, -43.1729)));
                layer.Add(new Layer());
                layer.Add(new Line(At(-15.7939, -47.8828), At(-12.9714, -38.5014)));
                layer.Add(new Marker(At(-3.7319, -38.5267)));

                EsriShapefile.Save(layer, fileName, ShapefileRecordType.MultiPoint, false);

                EsriShapefile file = new EsriShapefile(fileName);
                file.Wait();

                Assert.Equal(4, file.Count);
                // A multipoint record reads back as a layer of markers. Index 1 is the line's
                // second point, the one at -12.9714, -38.5014.
                Position end = ((Marker)((Layer)file[2])[1]).Location;
                Assert.Equal(-12.9714, end.Latitude.DecimalDegrees, 9);
                Assert.Equal(-38.5014, end.Longitude.DecimalDegrees, 9);
                Position marker = ((Marker)file[3]).Location;
                Assert.Equal(-3.7319, marker.Latitude.DecimalDegrees, 9);
                file.Close();
            });
        }

        [Fact]
        public void RemoveAtRemovesTheItemAtTheIndex()
        {
            // The first and last points are equal, so removal by index 2 has to take the last one
            // and not the first match by value. That leaves (1, 1), (2, 2).
            Line line = new Line(At(1, 1), At(2, 2), At(1, 1));

            line.RemoveAt(2);

            Assert.Equal(2, line.Count);
            Assert.Equal(1.0, line[0].Latitude.DecimalDegrees, 9);
            Assert.Equal(2.0, line[1].Latitude.DecimalDegrees, 9);
        }

        [Fact]
        public void GmlFileReadsAMultiGeometryAndTheFeaturesAfterIt()
        {
            StringBuilder gml = new StringBuilder("<?xml version=\"1.0\"?>\n<gml:FeatureCollection xmlns:gml=\"http://www.opengis.net/gml\">\n");
            // A multi-geometry named after its polygons, then a line named before its
            // coordinates, which are written one tuple a line.
            gml.Append("<gml:featureMember><gml:MultiGeometry>");
            gml.Append("<gml:Polygon><gml:outerBoundaryIs><gml:LinearRing><gml:coordinates>0,0 0,1 1,1 0,0</gml:coordinates></gml:LinearRing></gml:outerBoundaryIs></gml:Polygon>");
            gml.Append("<gml:Polygon><gml:outerBoundaryIs><gml:LinearRing><gml:coordinates>2,2 2,3 3,3 2,2</gml:coordinates></gml:LinearRing></gml:outerBoundaryIs></gml:Polygon>");
            gml.Append("</gml:MultiGeometry><gml:name>Islands</gml:name></gml:featureMember>\n");
            gml.Append("<gml:featureMember><gml:name>Road</gml:name><gml:LineString><gml:coordinates>\n  5,5\n  6,6\n</gml:coordinates></gml:LineString></gml:featureMember>\n");
            // 200 Path lines follow the two checked features. The loop below therefore finds the
            // layer and the road by type and text, not by position.
            for (int i = 0; i < 200; i++)
            {
                gml.Append("<gml:featureMember><gml:name>Path</gml:name><gml:LineString><gml:coordinates>7,7 8,8</gml:coordinates></gml:LineString></gml:featureMember>\n");
            }
            gml.Append("</gml:FeatureCollection>\n");

            GmlFile file = new GmlFile(new MemoryStream(Encoding.UTF8.GetBytes(gml.ToString())));
            file.Wait();

            Layer islands = null;
            LabeledLine road = null;
            for (int i = 0; i < file.Count; i++)
            {
                LabeledLine line = file[i] as LabeledLine;
                // The multi-geometry comes back as a Layer. The road is picked out by its text,
                // since every Path is a LabeledLine as well.
                if (file[i] is Layer) islands = (Layer)file[i];
                else if (line != null && line.Text == "Road") road = line;
            }
            Assert.NotNull(islands);
            Assert.Equal(2, islands.Count);
            // The feature's name comes after the multi-geometry, yet the test expects it on the
            // polygons; this one is the second polygon.
            Assert.Equal("Islands", ((LabeledPolygon)islands[1]).Text);
            Assert.NotNull(road);
            Assert.Equal(2, road.Count);
            // Coordinates are x,y tuples, so the first value 5 is the longitude. The count of 2
            // shows that the line breaks and indentation inside the coordinates element add no
            // points.
            Assert.Equal(5.0, road[0].Longitude.DecimalDegrees, 9);
        }

        [Fact]
        public void GmlWriterWrapsOnlySubclassesInATypeElement()
        {
            MemoryStream stream = new MemoryStream();
            GmlWriter writer = new GmlWriter(stream);
            writer.Add(new GeographicObject[]
            {
                new Line(At(0, 0), At(1, 1)),
                new LabeledLine(At(0, 0), At(1, 1)) { Text = "Road" },
                new Marker(At(0, 0)),
                new Polygon(At(0, 0), At(0, 1), At(1, 1), At(0, 0)),
                new Railroad(Projection.Default, new[] { At(0, 0), At(1, 1) }),
            });
            writer.BeginSave();

            // Plain shapes are bare features; only a subclass, here a railroad, is wrapped in an
            // element named after its type.
            XmlDocument gml = new XmlDocument();
            // ToArray copies everything written into a new stream, so loading does not depend on
            // where the writer's stream position was left.
            gml.Load(new MemoryStream(stream.ToArray()));
            List<string> wrappers = new List<string>();
            foreach (XmlElement element in gml.GetElementsByTagName("*"))
            {
                // Elements in the library's own namespace are the type wrappers; GML elements are
                // in the gml namespace and are skipped.
                if (element.NamespaceURI == GeographicObject.TorveLinXmlNamespace) wrappers.Add(element.LocalName);
            }
            // Of the five objects written, exactly one wrapper is expected, named railroad.
            Assert.Equal(new[] { "railroad" }, wrappers);
        }

        [Fact]
        public void LabeledShapesMadeWithoutATextStyleBuildTheirLabel()
        {
            // The parameterless constructors take the default text style; a search builds the
            // shape's path and its label.
            LabeledPolygon lake = new LabeledPolygon { Text = "Lake" };
            LabeledLine road = new LabeledLine { Text = "Road" };
            foreach (Position position in new[] { At(0, 0), At(0, 1), At(1, 1), At(0, 0) })
            {
                lake.Add(position);
                // The same four points, closed on the first, make the lake a triangle with corners
                // (0,0), (0,1), (1,1), and make the road a path over those corners.
                road.Add(position);
            }
            List<GeographicObject> results = new List<GeographicObject>();

            // Latitude 0.2, longitude 0.5 lies inside the triangle (its latitude is no more than
            // its longitude), so the lake matches by area.
            lake.Search(lake.Projection.ToPointF(At(0.2, 0.5)), results);
            // Latitude 0, longitude 0.5 lies on the road's first segment, and a tolerance of one
            // projected unit is given.
            road.Search(road.Projection.ToPointF(At(0, 0.5)), results, 1f);

            // Both shapes are found, in search order, which shows each built its path and label
            // without an explicit text style.
            Assert.Equal(new GeographicObject[] { lake, road }, results);
        }

        [Fact]
        public void LayerWiresASequenceOfItemsAndFindsThemWithinTheTolerance()
        {
            Mollweide projection = new Mollweide();
            Layer layer = new Layer(projection, 4);
            // A sequence that makes its lines as it is read.
            layer.AddRange(new[] { 0.0 }.Select(latitude => (GeographicObject)new Line(At(latitude, 0), At(latitude + 0.01, 1))));
            Line line = (Line)layer[0];
            // Assert.Same checks identity: the line holds the layer's own projection instance, not
            // an equal copy.
            Assert.Same(projection, line.Projection);

            // A point just off the thin line's extent, but within the tolerance of the line.
            RectangleF extent = line.ProjectedExtent;
            // This point sits at the middle of the extent in x and half an extent height past its
            // far y edge. The tolerance of two heights covers that gap, so the line must be found
            // by distance, not by its extent alone.
            PointF nearby = new PointF(extent.X + extent.Width / 2, extent.Y + extent.Height * 1.5f);
            List<GeographicObject> results = new List<GeographicObject>();
            layer.Search(nearby, results, extent.Height * 2);

            Assert.Equal(new GeographicObject[] { line }, results);
        }

        [Fact]
        public void MapDrawsALayerOfMarkersAndLinesToABitmap()
        {
            Bitmap bitmap = null;
            OnShownMap(map =>
            {
                // As the GeoMap window does: nodes are markers with a radius in pixels
                // (GeoNode), segments are lines with a width in pixels (SegmentLineStyle).
                Layer segments = new Layer();
                segments.Add(new Line(new OutlinedFilledStyle(Color.Blue, new Distance(25F, DistanceUnit.Pixels), Color.Blue),
                    At(-23.5505, -46.6333), At(-23.5525, -46.6233)));
                Layer nodes = new Layer();
                nodes.Add(new Marker(new OutlinedFilledStyle(Color.Red, Distance.FromMeters(1), Color.Red),
                    At(-23.5505, -46.6333), new Distance(70, DistanceUnit.Pixels)));
                nodes.Add(new Marker(new OutlinedFilledStyle(Color.Red, Distance.FromMeters(1), Color.Red),
                    At(-23.5505, -46.6233), new Distance(70, DistanceUnit.Pixels)));
                map.Add(segments);
                map.Add(nodes);
                // The rectangle spans latitudes -23.54 to -23.56 and longitudes -46.64 to -46.615,
                // so both markers and the line lie inside it and are drawn.
                map.ZoomToRectangle(new GeographicRectangle(new Latitude(-23.54), new Longitude(-46.64), new Latitude(-23.56), new Longitude(-46.615)));

                bitmap = map.ToBitmap();
            });

            Assert.NotNull(bitmap);
            int red = 0, blue = 0;
            // Only every second pixel in each direction is read, a quarter of the image, because
            // GetPixel is slow. The 25 px line and 70 px markers are wide enough to be hit, and
            // the thresholds accept near-pure reds and blues.
            for (int x = 0; x < bitmap.Width; x += 2)
            {
                for (int y = 0; y < bitmap.Height; y += 2)
                {
                    Color pixel = bitmap.GetPixel(x, y);
                    if (pixel.R > 200 && pixel.G < 60 && pixel.B < 60) red++;
                    if (pixel.B > 200 && pixel.R < 60 && pixel.G < 60) blue++;
                }
            }
            Assert.True(red > 0, "no marker was drawn");
            Assert.True(blue > 0, "no line was drawn");
        }

        [Fact]
        public void LabelWithABackColorIsDrawnOnItsBackground()
        {
            Bitmap bitmap = null;
            OnShownMap(map =>
            {
                TextStyle text = new TextStyle(new Font(FontFamily.GenericSansSerif, 20), new SolidBrush(Color.Black),
                    LabelAlignment.BottomCenter, LabelAlignmentPrecision.Low) { BackColor = Color.Yellow };
                Layer stations = new Layer();
                stations.Add(new LabeledMarker("Station", text, new OutlinedFilledStyle(Color.Red, Distance.FromMeters(1), Color.Red),
                    At(-23.5505, -46.6333), new Distance(10, DistanceUnit.Pixels)));
                map.Add(stations);
                map.ZoomToRectangle(new GeographicRectangle(new Latitude(-23.54), new Longitude(-46.64), new Latitude(-23.56), new Longitude(-46.615)));

                bitmap = map.ToBitmap();
            });

            int yellow = 0, black = 0;
            for (int x = 0; x < bitmap.Width; x += 2)
            {
                for (int y = 0; y < bitmap.Height; y += 2)
                {
                    Color pixel = bitmap.GetPixel(x, y);
                    // Yellow means high red and green with low blue; black means all three
                    // channels low.
                    if (pixel.R > 200 && pixel.G > 200 && pixel.B < 60) yellow++;
                    if (pixel.R < 60 && pixel.G < 60 && pixel.B < 60) black++;
                }
            }
            Assert.True(black > 0, "no label was drawn");
            Assert.True(yellow > 0, "no background was drawn");
        }

        [Fact]
        public void GnomonicCentreDeprojectsToTheCentreLatitude()
        {
            Gnomonic gnomonic = new Gnomonic(new Latitude(45), new Longitude(10));

            ProjectedCoordinate projected = gnomonic.ToProjectedCoordinate(At(45, 10));
            // The projection's own centre is projected and deprojected, and must come back as
            // exactly 45°, 10°.
            Position back = gnomonic.ToPosition(projected.EastingValue, projected.NorthingValue);

            Assert.Equal(45.0, back.Latitude.DecimalDegrees, 6);
            Assert.Equal(10.0, back.Longitude.DecimalDegrees, 6);
        }

        [Fact]
        public void GnomonicRejectsAPointMoreThanNinetyDegreesFromTheCentre()
        {
            Gnomonic gnomonic = new Gnomonic(new Latitude(45), new Longitude(10));

            // 105 degrees south of the centre along its meridian: the far hemisphere has no image,
            // and a point that fails to project lands on the false origin.
            ProjectedCoordinate far = gnomonic.ToProjectedCoordinate(At(-60, 10));

            Assert.Equal(0.0, far.EastingValue, 6);
            Assert.Equal(0.0, far.NorthingValue, 6);
        }

        [Fact]
        public void UtmCoordinateInKilometresGivesThePositionOfItsMetres()
        {
            // UTM zone 31 north: 500 km east, 0 km north is the equator on the 3°E meridian.
            Dradetro.TorveLin.Geodesy.UniversalTransverseMercatorCoordinate utm = new Dradetro.TorveLin.Geodesy.UniversalTransverseMercatorCoordinate(31, ZoneLetter.N, Distance.FromKilometers(500), Distance.FromKilometers(0));

            Position position = utm.ToPosition();

            // The easting given in kilometres is expected to read back in metres, 500 km as 500000
            // m. The position falls on the zone's central meridian, 31 × 6 − 183 = 3°.
            Assert.Equal(500000.0, utm.NumericCoordinate.Easting.ToMeters().Value, 3);
            Assert.Equal(0.0, position.Latitude.DecimalDegrees, 6);
            Assert.Equal(3.0, position.Longitude.DecimalDegrees, 6);
        }

        [Fact]
        public void MgrsWithAlLettersParsesToItsPosition()
        {
            // Zone 33 with the AL lettering: column G is the 500 km easting, on the 15°E meridian.
            Position position = Dradetro.TorveLin.Geodesy.MilitaryGridReferenceSystemCoordinate.Parse("33NGA0000000000", MetricGridResolution.OneMeter, GridOrientation.AL).ToPosition();

            Assert.Equal(0.0, position.Latitude.DecimalDegrees, 6);
            Assert.Equal(15.0, position.Longitude.DecimalDegrees, 6);
        }

        [Fact]
        public void RotatedMapGivesThePositionOfAPixelBackAtThatPixel()
        {
            Point pixel = new Point(100, 50);
            Point back = Point.Empty;
            OnShownMap(map =>
            {
                // With a 90° rotation, PositionAt and PixelAt both have to account for the
                // rotation, or pixel (100, 50) would not come back unchanged.
                map.Rotation = new Angle(90);
                map.ZoomToRectangle(new GeographicRectangle(new Latitude(-23.54), new Longitude(-46.64), new Latitude(-23.56), new Longitude(-46.615)));

                back = map.PixelAt(map.PositionAt(pixel));
            });

            Assert.Equal(pixel, back);
        }

        [Fact]
        public void EdgeContainsOnlyPointsBetweenTheEndsOfAnEdge()
        {
            PointF[] edge = { new PointF(-10, 0), new PointF(10, 0) };

            Assert.True(PolyMath.EdgeContains(edge, new PointF(5, 0), false, 1));
            // (5,0) lies between the ends at x = -10 and 10. (20,0) is on the same line but past
            // the end, so being collinear is not enough.
            Assert.False(PolyMath.EdgeContains(edge, new PointF(20, 0), false, 1));
        }

        [Fact]
        public void CollinearSegmentsMeetOnlyWhereTheyOverlap()
        {
            // The segments from 10 to 0 and from 15 to 5 on y = 0 share x from 5 to 10. The
            // expected result lists those two ends in ascending x, even though both segments run
            // the other way.
            PointF[] overlap = PolyMath.IntersectionOf(new PointF(10, 0), new PointF(0, 0), new PointF(15, 0), new PointF(5, 0));
            // Two squares side by side whose bottom and top edges lie on the same lines.
            PointF[] left = { new PointF(0, 0), new PointF(10, 0), new PointF(10, 10), new PointF(0, 10) };
            PointF[] right = { new PointF(20, 0), new PointF(30, 0), new PointF(30, 10), new PointF(20, 10) };

            Assert.Equal(new[] { new PointF(5, 0), new PointF(10, 0) }, overlap);
            // The squares share the lines y = 0 and y = 10, but their x ranges 0–10 and 20–30
            // never meet, so collinear edges alone must not count as intersecting.
            Assert.False(PolyMath.IsIntersecting(left, right));
        }

        [Fact]
        public void PolygonClosedByItsFirstPointHasTheAreaOfTheOpenRing()
        {
            double open = new Polygon(At(0, 0), At(0, 1), At(1, 0)).ArcArea.ToUnitType(AreaUnit.SquareMeters).Value;
            // A triangle in degrees is given first open, then closed by repeating its first point.
            // Both areas are converted to square metres and must agree to three decimals.
            double closed = new Polygon(At(0, 0), At(0, 1), At(1, 0), At(0, 0)).ArcArea.ToUnitType(AreaUnit.SquareMeters).Value;

            Assert.True(open > 0);
            Assert.Equal(open, closed, 3);
        }

        /// <summary>
        /// Runs the action on a Map filling a shown 640×640 form, on an STA thread, and fails with
        /// any exception it throws.
        /// </summary>
        private static void OnShownMap(Action<Map> action)
        {
            Exception failure = null;
            // Windows Forms controls need a single-threaded apartment, so the form runs on its own
            // thread, set to STA before Start.
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Form form = new Form { Width = 640, Height = 640 })
                    {
                        Map map = new Map { Dock = DockStyle.Fill };
                        form.Controls.Add(map);
                        form.Show();
                        // DoEvents handles the messages queued by Show, so the map has its size
                        // before the action runs.
                        Application.DoEvents();
                        action(map);
                        form.Close();
                    }
                }
                catch (Exception exception)
                {
                    // An exception on this thread would not reach the test, so it is kept here and
                    // reported by Assert.Null after Join.
                    failure = exception;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join waits for the thread to finish, so a bitmap or pixel set by the action is read
            // only after the action has completed.
            thread.Join();

            Assert.Null(failure);
        }
    }
}
