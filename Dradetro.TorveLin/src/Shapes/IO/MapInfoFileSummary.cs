/*
 * Parses the keyword header of a text map file, read line by line from a StreamReader until a DATA
 * line, into version, character set, delimiter, coordinate system, column and transform values
 * that the properties and Summarize expose. The constructor collects lines into records, where a
 * record starts at a line beginning with a header keyword, and it parses each record only when the
 * next one starts. A COORDSYS record sets the unit factor first, then the datum through
 * ResolveDatum, then the projection through ResolveProjection. ResolveProjection fills the shared
 * _Parameters array, which the projection properties read back. Dispose releases the transform
 * matrix if one was parsed.
 */
namespace Dradetro.TorveLin.Shapes.IO {
	using System;
	using System.Globalization;
	using System.IO;

	using Dradetro.TorveLin.Projections;

	/// <summary>Summarizes the contents of a map info file</summary>
	public sealed class MapInfoFileSummary : IObjectSummary, IDisposable {

		/// <summary>
		/// Groups the geometry keyword constants into one array. The initializers can name
		/// constants declared further down because constants are compile-time values.
		/// </summary>
		internal static readonly string[] KeyWordsData = new string[] { KeyWordsDataNone, KeyWordsDataPoint, KeyWordsDataLine, KeyWordsDataPline, KeyWordsDataRegion, KeyWordsDataArc, KeyWordsDataText, KeyWordsDataRect, KeyWordsDataRoundRect, KeyWordsDataEllipse };
		/// <summary>
		/// The constructor tests every line against this list to find where a header record starts.
		/// No entry is a prefix of another, so a line matches at most one keyword and flushes at
		/// most one record. DATA is in the list too, so the same scan also finds the end of the
		/// header.
		/// </summary>
		internal static readonly string[] KeyWordsHeader = new string[] { KeyWordsHeaderVersion, KeyWordsHeaderCharset, KeyWordsHeaderDelimiter, KeyWordsHeaderUnique, KeyWordsHeaderIndex, KeyWordsHeaderCoordsys, KeyWordsHeaderTransform, KeyWordsHeaderColumns, KeyWordsEndHeader };
		/// <summary>
		/// Groups the style keyword constants into one array.
		/// </summary>
		internal static readonly string[] KeyWordsSubData = new string[] { KeyWordsSubDataSymbol, KeyWordsSubDataPen, KeyWordsSubDataBrush, KeyWordsSubDataCenter, KeyWordsSubDataFont };
		/// <summary>
		/// Groups the COORDSYS sub-keyword constants into one array.
		/// </summary>
		internal static readonly string[] KeyWordsSubHeaderCoordSys = new string[] { KeyWordsSubHeaderCoordSysProjection, KeyWordsSubHeaderCoordSysBounds, KeyWordsSubHeaderCoordSysAffineUnits, KeyWordsSubHeaderCoordSysUnits };

		/// <summary>
		/// Keyword texts are upper case because the constructor uppercases each line and record
		/// with the invariant culture before it compares them.
		/// </summary>
		internal const string KeyWordsDataArc = "ARC";
		internal const string KeyWordsDataEllipse = "ELLIPSE";
		internal const string KeyWordsDataLine = "LINE";
		internal const string KeyWordsDataNone = "NONE";
		internal const string KeyWordsDataPline = "PLINE";
		internal const string KeyWordsDataPoint = "POINT";
		internal const string KeyWordsDataRect = "RECT";
		internal const string KeyWordsDataRegion = "REGION";
		internal const string KeyWordsDataRoundRect = "ROUNDRECT";
		internal const string KeyWordsDataText = "TEXT";
		/// <summary>
		/// Ends the header: the constructor stops reading once a trimmed, uppercased line equals
		/// this text.
		/// </summary>
		internal const string KeyWordsEndHeader = "DATA";
		internal const string KeyWordsHeaderCharset = "CHARSET";
		internal const string KeyWordsHeaderColumns = "COLUMNS";
		internal const string KeyWordsHeaderCoordsys = "COORDSYS";
		internal const string KeyWordsHeaderDelimiter = "DELIMITER";
		internal const string KeyWordsHeaderIndex = "INDEX";
		internal const string KeyWordsHeaderTransform = "TRANSFORM";
		internal const string KeyWordsHeaderUnique = "UNIQUE";
		internal const string KeyWordsHeaderVersion = "VERSION";
		internal const string KeyWordsSubDataBrush = "BRUSH";
		internal const string KeyWordsSubDataCenter = "CENTER";
		internal const string KeyWordsSubDataFont = "FONT";
		internal const string KeyWordsSubDataPen = "PEN";
		internal const string KeyWordsSubDataSymbol = "SYMBOL";
		/// <summary>
		/// Holds a space, so a split of a record on single spaces would break it into two tokens.
		/// </summary>
		internal const string KeyWordsSubHeaderCoordSysAffineUnits = "AFFINE UNITS";
		/// <summary>
		/// The COORDSYS parse splits the record on this word and searches only the text before it
		/// for projection values.
		/// </summary>
		internal const string KeyWordsSubHeaderCoordSysBounds = "BOUNDS";
		/// <summary>
		/// The COORDSYS parse treats the comma list after this word as the projection type, datum
		/// number, unit and projection values.
		/// </summary>
		internal const string KeyWordsSubHeaderCoordSysProjection = "PROJECTION";
		internal const string KeyWordsSubHeaderCoordSysUnits = "UNITS";

		/// <summary>
		/// These are the slots of _Parameters. ResolveProjection fills them and the projection
		/// properties read them back. Slots 6 and 7 hold distances already converted to meters, and
		/// the other slots hold values as written in the record.
		/// </summary>
		private const int ParameterIndexAzimuth = 4;
		private const int ParameterIndexCenterLatitude = 0;
		private const int ParameterIndexCenterLongitude = 1;
		private const int ParameterIndexFalseEasting = 7;
		private const int ParameterIndexFalseNorthing = 6;
		private const int ParameterIndexFirstStandardParallel = 2;
		private const int ParameterIndexScaleFactor = 5;
		private const int ParameterIndexSecondStandardParallel = 3;

		/// <summary>
		/// Text after CHARSET with its quotes removed, in upper case like the whole record. It is
		/// null when the header has no CHARSET record.
		/// </summary>
		private string _Charset;
		/// <summary>
		/// Sized by the COLUMNS count, like _ColumnTypes and _ColumnPrecision. Entry i of each
		/// array describes the same column.
		/// </summary>
		private string[] _ColumnNames;
		/// <summary>
		/// Row i holds the first and second numbers in the column type's parentheses. An entry is 0
		/// when the type has fewer numbers.
		/// </summary>
		private Int32[,] _ColumnPrecision;
		/// <summary>
		/// The number of columns. It stays 0 without a COLUMNS record, and then Summarize lists no
		/// columns.
		/// </summary>
		private Int32 _Columns;
		private string[] _ColumnTypes;
		/// <summary>
		/// The token that follows COORDSYS in the record.
		/// </summary>
		private string _CoordSys;
		/// <summary>
		/// The line most recently read by the constructor loop. The loop tests it for keywords and
		/// for a COLUMNS count.
		/// </summary>
		private string _CurrentLine;
		/// <summary>
		/// The last record taken from the buffer, uppercased and trimmed, and parsed by the switch.
		/// </summary>
		private string _CurrentRecord;
		/// <summary>
		/// Stays '\0' without a DELIMITER record. Summarize and DataRecordDelimiter treat zero as
		/// "no delimiter".
		/// </summary>
		private Char _Delimiter;
		/// <summary>
		/// Starts as Datum.Default and changes only when COORDSYS gives a datum number.
		/// ResolveProjection passes its Ellipsoid to most projections, so it must be set before
		/// that call.
		/// </summary>
		private Datum _Datum = Datum.Default;
		/// <summary>
		/// Stays null for a longitude/latitude system, for an unhandled projection type, or when
		/// there is no COORDSYS projection list.
		/// </summary>
		private Projection _Projection;
		/// <summary>
		/// Created by a TRANSFORM record. It is owned here and released in Dispose.
		/// </summary>
		private System.Drawing.Drawing2D.Matrix _Transform;
		private string _Version;
		/// <summary>
		/// Eight slots, indexed by the ParameterIndex constants. A slot stays 0 unless a
		/// ResolveProjection case assigns it.
		/// </summary>
		private readonly double[] _Parameters = new double[8];
		/// <summary>
		/// Meters per unit of the COORDSYS unit. It defaults to 1, and ResolveProjection multiplies
		/// false easting and northing by it.
		/// </summary>
		private double _ToMeters = 1;

		/// <summary>
		/// Reads header lines until a line equal to DATA or the end of the stream, and leaves the
		/// DATA line consumed. Lines go into a buffer. When a keyword line arrives, the buffer
		/// holds the previous record, which is parsed at that point, so each record is handled one
		/// keyword late. If the stream ends before DATA, the record still in the buffer is never
		/// parsed. Parse errors and indexes past the split tokens throw out of the constructor.
		/// </summary>
		internal MapInfoFileSummary(System.IO.StreamReader reader) {
			// The initial capacity is 9 keywords × 4 × 8 = 288 characters. It only sizes the first
			// allocation, and the builder grows as needed.
			var b = new System.Text.StringBuilder(KeyWordsHeader.Length * 4 * 8);

			// Stays false until the first keyword line, which flushes nothing because no record is
			// buffered yet. Text from any lines before it stays in the buffer and becomes the
			// front of the first record.
			var foundHeader = false;
			var foundData = false;
			// The number of column definition lines still expected after a COLUMNS line.
			var pendingColumns = 0;
			while ((_CurrentLine = reader.ReadLine()) != null) {
				// Column definition lines skip the keyword scan, so a column named Index or Data
				// cannot start a record or end the header. Each line is appended as it is, with no
				// separator added. The COLUMNS parse later splits the record on spaces.
				if (pendingColumns > 0) {
					pendingColumns--;
					b.Append(_CurrentLine);
					continue;
				}
				foreach (var key in KeyWordsHeader) {
					// This is a prefix match on the trimmed, uppercased line. Outside the column
					// list, any line that starts with a keyword text begins a new record, even
					// when it only continues the previous one.
					if (_CurrentLine.Trim().ToUpper(CultureInfo.InvariantCulture).StartsWith(key)) {
						// The first keyword line only marks that the header has begun.
						if (!foundHeader) {
							foundHeader = true;
						} else {
							// Turns the buffered lines into the previous record and empties the
							// buffer for the record that starts with the current line.
							_CurrentRecord = b.ToString().ToUpper(CultureInfo.InvariantCulture).Trim();
							b.Remove(0, b.Length);
							// Set before the buffered record is parsed, so the loops stop right
							// after the record that precedes DATA is handled.
							if (_CurrentLine.Trim().ToUpper(CultureInfo.InvariantCulture) == KeyWordsEndHeader) foundData = true;
							// Turning ", " into "," keeps comma lists in one token. For example,
							// "TRANSFORM 1, 1, 0, 0" gives args ["TRANSFORM", "1,1,0,0"].
							var args = _CurrentRecord.Replace(", ", ",").Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
							// args[0] is the keyword of the buffered record, not of the current
							// line. Records with no case here, such as UNIQUE or INDEX, are read
							// and dropped.
							switch (args[0]) {
							// Each character of the version token becomes one dotted part, padded
							// with zeros to three parts. "300" gives 3.0.0 and "45" gives 4.5.0.
							// Characters past the third have no placeholder, so they do not
							// appear.
							case KeyWordsHeaderVersion:
								var version = args[1].ToCharArray();
								var list = new System.Collections.Generic.List<object>(3);
								foreach (var ch in version) list.Add(ch);
								while (list.Count < 3) list.Add(0);
								_Version = String.Format("{0}.{1}.{2}", list.ToArray());
								break;
							case KeyWordsHeaderCharset:
								// Quotes are removed, and the value keeps the upper case of the
								// whole record.
								_Charset = args[1].Replace("\"", "");
								break;
							case KeyWordsHeaderDelimiter:
								// Takes the first character left after the quotes are removed, so
								// DELIMITER "," gives ','. An argument made only of quotes leaves
								// an empty string, and the [0] index throws.
								_Delimiter = args[1].Replace("\"", "")[0];
								break;
							case KeyWordsHeaderCoordsys:
								// coords[0] is the record text before BOUNDS. Bounds values are
								// not parsed here.
								_CoordSys = args[1];
								var coords = _CurrentRecord.ToUpper(CultureInfo.InvariantCulture).Split(new string[] { KeyWordsSubHeaderCoordSysBounds }, StringSplitOptions.RemoveEmptyEntries);
								// A record that holds only COORDSYS and its kind token carries no
								// projection list, so the unit, datum and projection keep their
								// defaults.
								if (args.Length > 2) {
									// For COORDSYS EARTH PROJECTION
									// 3,74,"M",-90,42,44.25,45.5,600000,0, pps[1] splits into
									// parms [" 3", "74", "\"M\"", "-90", …]. Without PROJECTION,
									// pps has one element, parms stays empty, and nothing is
									// resolved.
									var pps = coords[0].Split(new string[] { KeyWordsSubHeaderCoordSysProjection }, StringSplitOptions.RemoveEmptyEntries);
									var parms = new string[0];
									if (pps.Length > 1) {
										parms = pps[1].Split(new Char[] { ',' });
									}
									// The unit is resolved first because ResolveProjection scales
									// false easting and northing by _ToMeters. The unit arrives in
									// upper case and is lowered to match ResolveUOM's keys, so
									// "FT" becomes "ft", which gives 0.3048.
									if (parms.Length > 2 && parms[2].Length > 0) {
										_ToMeters = ResolveUOM(parms[2].Trim().Replace("\"", "").ToLower(CultureInfo.InvariantCulture));
									}
									// The datum is resolved before the projection because the
									// projection takes _Datum.Ellipsoid. Int32.Parse accepts the
									// leading space left after PROJECTION.
									if (parms.Length > 1 && parms[1].Length > 0) {
										_Datum = ResolveDatum(Int32.Parse(parms[1], CultureInfo.InvariantCulture));
									}
									// Receives the whole parms array. Projection values start at
									// index 3, after the type, datum and unit.
									if (parms.Length > 0 && parms[0].Length > 0) {
										_Projection = ResolveProjection(Int32.Parse(parms[0], CultureInfo.InvariantCulture), parms);
									}
								}
								break;
							case KeyWordsHeaderColumns:
								// The record COLUMNS 2 ID INTEGER NAME DECIMAL(10,2) gives the
								// name of column i at args[2i+2] and its type at args[2i+3]. That
								// yields ID/INTEGER and NAME/DECIMAL, with precision 10 and 2.
								// Names and types are upper case. A type with a space inside, or
								// fewer tokens than the count, makes the indexing throw.
								_Columns = Int32.Parse(args[1], CultureInfo.InvariantCulture);
								_ColumnTypes = new String[_Columns];
								_ColumnNames = new String[_Columns];
								_ColumnPrecision = new Int32[_Columns, 2];
								for (var index = 0; index < _Columns && _CurrentRecord != null; index++) {
									_ColumnNames[index] = args[index * 2 + 2];
									// Splitting on '(' and ',' turns CHAR(20) into CHAR and "20)",
									// and DECIMAL(10,2) into DECIMAL, "10" and "2)". The ')' is
									// removed before each number is parsed.
									var tt = (args[index * 2 + 3]).ToUpper(CultureInfo.InvariantCulture).Split(new Char[] { '(', ',' });
									_ColumnTypes[index] = tt[0];
									if (tt.Length > 1) _ColumnPrecision[index, 0] = Int32.Parse(tt[1].Replace(")", String.Empty), CultureInfo.InvariantCulture);
									if (tt.Length > 2) _ColumnPrecision[index, 1] = Int32.Parse(tt[2].Replace(")", String.Empty), CultureInfo.InvariantCulture);
								}
								break;
							case KeyWordsHeaderTransform:
								// Expects four comma-separated numbers in args[1]. Fewer makes the
								// ts indexing throw.
								var ts = args[1].Split(new Char[] { ',' });
								// These fill the matrix as m11, m12, m21, m22, dx, dy. The zeros
								// mean no rotation or shear. Convert.ToSingle parses with the
								// invariant culture.
								_Transform = new System.Drawing.Drawing2D.Matrix(Convert.ToSingle(ts[0], CultureInfo.InvariantCulture), 0, 0, Convert.ToSingle(ts[1], CultureInfo.InvariantCulture), Convert.ToSingle(ts[2], CultureInfo.InvariantCulture), Convert.ToSingle(ts[3], CultureInfo.InvariantCulture));
								break;
							// Reached only when a buffered record's first token is exactly DATA.
							// It ends the constructor at once.
							case KeyWordsEndHeader:
								return;
							}
							// Leaves the keyword scan once the record before DATA has been parsed.
							if (foundData) break;
						}
					}
				}
				// Stops reading. The DATA line is not buffered.
				if (foundData) break;
				// The current line joins the buffer, whether it is a keyword line or a
				// continuation, so a keyword line starts the next record.
				b.Append(_CurrentLine);
				// A COLUMNS line sets pendingColumns, so the next count lines are taken as column
				// definitions. If the count does not parse, TryParse sets pendingColumns to 0 and
				// lines are scanned as usual.
				var head = _CurrentLine.Trim().Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (head.Length > 1 && head[0].ToUpper(CultureInfo.InvariantCulture) == KeyWordsHeaderColumns) Int32.TryParse(head[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out pendingColumns);
			}
		}

		/// <summary>Disposes the transform if it was created</summary>
		public void Dispose() {
			// Transform hands out this same matrix, so callers must not use it after Dispose.
			if (_Transform != null) _Transform.Dispose();
		}

		/// <summary>
		/// Maps a datum number from the COORDSYS record to a Datum, mostly through its EPSG datum
		/// code. Several numbers share one code: 50, 51 and 62 to 72 all give 6008. Numbers 93, 101
		/// and 102 return named Datum members instead of a code lookup. Numbers not listed, such as
		/// 0, 151 or 1003, return Datum.Default, the value the field starts with.
		/// </summary>
		private static Datum ResolveDatum(int id) {
			if (id == 1) {
				return Datum.FromEPSGNumber(6201);
			} else if (id == 2) {
				return Datum.FromEPSGNumber(6205);
			} else if (id == 3) {
				return Datum.FromEPSGNumber(6204);
			} else if (id == 4) {
				return Datum.FromEPSGNumber(6708);
			} else if (id == 5) {
				return Datum.FromEPSGNumber(6209);
			} else if (id == 6) {
				return Datum.FromEPSGNumber(6210);
			} else if (id == 7) {
				return Datum.FromEPSGNumber(6712);
			} else if (id == 8) {
				return Datum.FromEPSGNumber(6709);
			} else if (id == 9) {
				return Datum.FromEPSGNumber(6707);
			} else if (id == 10) {
				return Datum.FromEPSGNumber(6710);
			} else if (id == 11) {
				return Datum.FromEPSGNumber(6711);
			} else if (id == 12) {
				return Datum.FromEPSGNumber(6202);
			} else if (id == 13) {
				return Datum.FromEPSGNumber(6203);
			} else if (id == 14) {
				return Datum.FromEPSGNumber(6714);
			} else if (id == 15) {
				return Datum.FromEPSGNumber(6216);
			} else if (id == 16) {
				return Datum.FromEPSGNumber(6218);
			} else if (id == 17) {
				return Datum.FromEPSGNumber(6221);
			} else if (id == 18) {
				return Datum.FromEPSGNumber(6716);
			} else if (id == 19) {
				return Datum.FromEPSGNumber(6222);
			} else if (id == 20) {
				return Datum.FromEPSGNumber(6717);
			} else if (id == 21) {
				return Datum.FromEPSGNumber(6223);
			} else if (id == 22) {
				return Datum.FromEPSGNumber(6672);
			} else if (id == 23) {
				return Datum.FromEPSGNumber(6224);
			} else if (id == 24) {
				return Datum.FromEPSGNumber(6225);
			} else if (id == 25) {
				return Datum.FromEPSGNumber(6280);
			} else if (id == 26) {
				return Datum.FromEPSGNumber(6718);
			} else if (id == 27) {
				return Datum.FromEPSGNumber(6719);
			} else if (id == 28) {
				return Datum.FromEPSGNumber(6230);
			} else if (id == 29) {
				return Datum.FromEPSGNumber(6668);
			} else if (id == 30) {
				return Datum.FromEPSGNumber(6685);
			} else if (id == 31) {
				return Datum.FromEPSGNumber(6272);
			} else if (id == 32) {
				return Datum.FromEPSGNumber(6036);
			} else if (id == 33) {
				return Datum.FromEPSGNumber(6019);
			} else if (id == 34) {
				return Datum.FromEPSGNumber(6675);
			} else if (id == 35) {
				return Datum.FromEPSGNumber(6718);
			} else if (id == 36) {
				return Datum.FromEPSGNumber(6254);
			} else if (id == 37) {
				return Datum.FromEPSGNumber(6658);
			} else if (id == 38) {
				return Datum.FromEPSGNumber(6738);
			} else if (id == 39) {
				return Datum.FromEPSGNumber(6236);
			} else if (id == 40) {
				return Datum.FromEPSGNumber(6131);
			} else if (id == 41) {
				return Datum.FromEPSGNumber(6239);
			} else if (id == 42) {
				return Datum.FromEPSGNumber(6300);
			} else if (id == 43) {
				return Datum.FromEPSGNumber(6724);
			} else if (id == 44) {
				return Datum.FromEPSGNumber(6725);
			} else if (id == 45) {
				return Datum.FromEPSGNumber(6244);
			} else if (id == 46) {
				return Datum.FromEPSGNumber(6631);
			} else if (id == 47) {
				return Datum.FromEPSGNumber(6751);
			} else if (id == 48) {
				return Datum.FromEPSGNumber(6726);
			} else if (id == 49) {
				return Datum.FromEPSGNumber(6251);
			} else if (id == 50) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 51) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 52) {
				return Datum.FromEPSGNumber(6256);
			} else if (id == 53) {
				return Datum.FromEPSGNumber(6686);
			} else if (id == 54) {
				return Datum.FromEPSGNumber(6262);
			} else if (id == 55) {
				return Datum.FromEPSGNumber(6261);
			} else if (id == 56) {
				return Datum.FromEPSGNumber(6727);
			} else if (id == 57) {
				return Datum.FromEPSGNumber(6263);
			} else if (id == 58) {
				return Datum.FromEPSGNumber(6034);
			} else if (id == 59) {
				return Datum.FromEPSGNumber(6034);
			} else if (id == 60) {
				return Datum.FromEPSGNumber(6034);
			} else if (id == 61) {
				return Datum.FromEPSGNumber(6158);
			} else if (id == 62) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 63) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 64) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 65) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 66) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 67) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 68) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 69) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 70) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 71) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 72) {
				return Datum.FromEPSGNumber(6008);
			} else if (id == 73) {
				return Datum.FromEPSGNumber(6009);
			} else if (id == 74) {
				return Datum.FromEPSGNumber(6269);
			} else if (id == 75) {
				return Datum.FromEPSGNumber(6129);
			} else if (id == 76) {
				return Datum.FromEPSGNumber(6020);
			} else if (id == 77) {
				return Datum.FromEPSGNumber(6135);
			} else if (id == 78) {
				return Datum.FromEPSGNumber(6034);
			} else if (id == 79) {
				return Datum.FromEPSGNumber(6277);
			} else if (id == 80) {
				return Datum.FromEPSGNumber(6728);
			} else if (id == 81) {
				return Datum.FromEPSGNumber(6729);
			} else if (id == 82) {
				return Datum.FromEPSGNumber(6248);
			} else if (id == 83) {
				return Datum.FromEPSGNumber(6139);
			} else if (id == 84) {
				return Datum.FromEPSGNumber(6286);
			} else if (id == 85) {
				return Datum.FromEPSGNumber(6194);
			} else if (id == 86) {
				return Datum.FromEPSGNumber(6626);
			} else if (id == 87) {
				return Datum.FromEPSGNumber(6022);
			} else if (id == 88) {
				return Datum.FromEPSGNumber(6730);
			} else if (id == 89) {
				return Datum.FromEPSGNumber(6022);
			} else if (id == 90) {
				return Datum.FromEPSGNumber(6292);
			} else if (id == 91) {
				return Datum.FromEPSGNumber(6293);
			} else if (id == 92) {
				return Datum.FromEPSGNumber(6618);
			} else if (id == 93) {
				return Datum.SouthAsia;
			} else if (id == 94) {
				return Datum.FromEPSGNumber(6022);
			} else if (id == 95) {
				return Datum.FromEPSGNumber(6022);
			} else if (id == 96) {
				return Datum.FromEPSGNumber(6298);
			} else if (id == 97) {
				return Datum.FromEPSGNumber(6301);
			} else if (id == 98) {
				return Datum.FromEPSGNumber(6734);
			} else if (id == 99) {
				return Datum.FromEPSGNumber(6731);
			} else if (id == 100) {
				return Datum.FromEPSGNumber(6733);
			} else if (id == 101) {
				return Datum.WorldGeodeticSystem1960;
			} else if (id == 102) {
				return Datum.WorldGeodeticSystem1966;
			} else if (id == 103) {
				return Datum.FromEPSGNumber(6322);
			} else if (id == 104) {
				return Datum.FromEPSGNumber(6326);
			} else if (id == 105) {
				return Datum.FromEPSGNumber(6309);
			} else if (id == 106) {
				return Datum.FromEPSGNumber(6311);
			} else if (id == 107) {
				return Datum.FromEPSGNumber(6275);
			} else if (id == 108) {
				return Datum.FromEPSGNumber(6231);
			} else if (id == 109) {
				return Datum.FromEPSGNumber(6004);
			} else if (id == 110) {
				return Datum.FromEPSGNumber(6215);
			} else if (id == 111) {
				return Datum.FromEPSGNumber(6322);
			} else if (id == 112) {
				return Datum.FromEPSGNumber(6124);
			} else if (id == 113) {
				return Datum.FromEPSGNumber(6022);
			} else if (id == 114) {
				return Datum.FromEPSGNumber(6274);
			} else if (id == 115) {
				return Datum.FromEPSGNumber(6258);
			} else if (id == 116) {
				return Datum.FromEPSGNumber(6283);
			} else if (id == 117) {
				return Datum.FromEPSGNumber(6167);
			} else if (id == 118) {
				return Datum.FromEPSGNumber(6169);
			} else if (id == 119) {
				return Datum.FromEPSGNumber(6601);
			} else if (id == 120) {
				return Datum.FromEPSGNumber(6713);
			} else if (id == 121) {
				return Datum.FromEPSGNumber(6219);
			} else if (id == 122) {
				return Datum.FromEPSGNumber(6004);
			} else if (id == 123) {
				return Datum.FromEPSGNumber(6155);
			} else if (id == 124) {
				return Datum.FromEPSGNumber(6736);
			} else if (id == 125) {
				return Datum.FromEPSGNumber(6605);
			} else if (id == 126) {
				return Datum.FromEPSGNumber(6183);
			} else if (id == 127) {
				return Datum.FromEPSGNumber(6255);
			} else if (id == 128) {
				return Datum.FromEPSGNumber(6312);
			} else if (id == 129) {
				return Datum.FromEPSGNumber(6042);
			} else if (id == 130) {
				return Datum.FromEPSGNumber(6239);
			} else if (id == 131) {
				return Datum.FromEPSGNumber(6131);
			} else if (id == 132) {
				return Datum.FromEPSGNumber(6240);
			} else if (id == 133) {
				return Datum.FromEPSGNumber(6238);
			} else if (id == 134) {
				return Datum.FromEPSGNumber(6722);
			} else if (id == 135) {
				return Datum.FromEPSGNumber(6735);
			} else if (id == 136) {
				return Datum.FromEPSGNumber(6250);
			} else if (id == 137) {
				return Datum.FromEPSGNumber(6604);
			} else if (id == 138) {
				return Datum.FromEPSGNumber(6266);
			} else if (id == 139) {
				return Datum.FromEPSGNumber(6307);
			} else if (id == 140) {
				return Datum.FromEPSGNumber(6182);
			} else if (id == 141) {
				return Datum.FromEPSGNumber(6620);
			} else if (id == 142) {
				return Datum.FromEPSGNumber(6282);
			} else if (id == 143) {
				return Datum.FromEPSGNumber(6615);
			} else if (id == 144) {
				return Datum.FromEPSGNumber(6616);
			} else if (id == 145) {
				return Datum.FromEPSGNumber(6174);
			} else if (id == 146) {
				return Datum.FromEPSGNumber(6818);
			} else if (id == 147) {
				return Datum.FromEPSGNumber(6297);
			} else if (id == 148) {
				return Datum.FromEPSGNumber(6304);
			} else if (id == 149) {
				return Datum.FromEPSGNumber(6034);
			} else if (id == 150) {
				return Datum.FromEPSGNumber(6148);
			} else if (id == 1000) {
				return Datum.FromEPSGNumber(6314);
			} else if (id == 1001) {
				return Datum.FromEPSGNumber(6284);
			} else if (id == 1002) {
				return Datum.FromEPSGNumber(6807);
			} else if (id == 1004) {
				return Datum.FromEPSGNumber(6237);
			} else if (id == 1005) {
				return Datum.FromEPSGNumber(6222);
			} else if (id == 1006) {
				return Datum.FromEPSGNumber(6203);
			} else if (id == 1007) {
				return Datum.FromEPSGNumber(6202);
			} else if (id == 1008) {
				return Datum.FromEPSGNumber(6202);
			} else if (id == 1009) {
				return Datum.FromEPSGNumber(6202);
			} else if (id == 1010) {
				return Datum.FromEPSGNumber(6272);
			} else if (id == 1011) {
				return Datum.FromEPSGNumber(6124);
			} else {
				return Datum.Default;
			}
		}

		/// <summary>
		/// Casts the projection type number to MapInfoProjections. Each case copies the values at
		/// parameters[3] onward into _Parameters slots, then builds the projection from the slot
		/// properties. A value is parsed only if present, so missing trailing values leave their
		/// slots at 0. False easting and northing are multiplied by _ToMeters, while angles, scale
		/// factor and azimuth are stored as given. Any value that fails Double.Parse throws.
		/// </summary>
		private Projection ResolveProjection(int id, string[] parameters) {
			switch ((MapInfoProjections)id) {
			case MapInfoProjections.LongitudeLatitude: {
				// A longitude/latitude system needs no projection object, so _Projection stays
				// null.
				return null;
			}
			case MapInfoProjections.CylindricalEqualArea: {
				// The list gives origin longitude before origin latitude, so index 3 fills slot 1
				// and index 4 fills slot 0.
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[7] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 6) _Parameters[6] = Double.Parse(parameters[6], CultureInfo.InvariantCulture) * _ToMeters;
				return new CylindricalEqualArea(CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing, _Datum.Ellipsoid);
			}
			// A trace with unit "ft" and values -90,42,44.25,45.5,600000,0: longitude -90,
			// latitude 42, standard parallels 44.25 and 45.5. The false easting becomes 600000 ×
			// 0.3048 = 182880 m, and the false northing is 0.
			case MapInfoProjections.LambertConformalConic:
			case MapInfoProjections.LambertConformalConic_modifiedforBelgium1972: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[2] = Double.Parse(parameters[5], CultureInfo.InvariantCulture);
				if (parameters.Length > 6) _Parameters[3] = Double.Parse(parameters[6], CultureInfo.InvariantCulture);
				if (parameters.Length > 7) _Parameters[7] = Double.Parse(parameters[7], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 8) _Parameters[6] = Double.Parse(parameters[8], CultureInfo.InvariantCulture) * _ToMeters;
				return new LambertConformalConic(CenterLatitude, CenterLongitude, FirstStandardParallel, SecondStandardParallel, FalseEasting, FalseNorthing, _Datum.Ellipsoid);
			}
			case MapInfoProjections.LambertAzimuthalEqualArea_polaraspectonly:
			case MapInfoProjections.LambertAzimuthalEqualArea: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[7] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 6) _Parameters[6] = Double.Parse(parameters[6], CultureInfo.InvariantCulture) * _ToMeters;
				return new LambertAzimuthalEqualArea(CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing, _Datum.Ellipsoid);
			}
			// The polar-only and all-latitude variants read the same values and build the same
			// projection type.
			case MapInfoProjections.AzimuthalEquidistant_polaraspectonly:
			case MapInfoProjections.AzimuthalEquidistant_alloriginlatitudes: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[7] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 6) _Parameters[6] = Double.Parse(parameters[6], CultureInfo.InvariantCulture) * _ToMeters;
				return new AzimuthalEquidistant(CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing, _Datum.Ellipsoid);
			}
			case MapInfoProjections.EquidistantConic: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[2] = Double.Parse(parameters[5], CultureInfo.InvariantCulture);
				if (parameters.Length > 6) _Parameters[3] = Double.Parse(parameters[6], CultureInfo.InvariantCulture);
				if (parameters.Length > 7) _Parameters[7] = Double.Parse(parameters[7], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 8) _Parameters[6] = Double.Parse(parameters[8], CultureInfo.InvariantCulture) * _ToMeters;
				return new EquidistantConic(CenterLatitude, CenterLongitude, FirstStandardParallel, SecondStandardParallel, FalseEasting, FalseNorthing, _Datum.Ellipsoid);
			}
			// Indexes 5 and 6 fill the azimuth (slot 4) and the scale factor (slot 5), so the
			// false easting and northing sit at indexes 7 and 8.
			case MapInfoProjections.HotineObliqueMercator:
			case MapInfoProjections.SwissObliqueMercator: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[4] = Double.Parse(parameters[5], CultureInfo.InvariantCulture);
				if (parameters.Length > 6) _Parameters[5] = Double.Parse(parameters[6], CultureInfo.InvariantCulture);
				if (parameters.Length > 7) _Parameters[7] = Double.Parse(parameters[7], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 8) _Parameters[6] = Double.Parse(parameters[8], CultureInfo.InvariantCulture) * _ToMeters;
				return new ObliqueMercator(CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing, ScaleFactor, Azimuth, _Datum.Ellipsoid);
			}
			// Index 5 is the scale factor, so the false easting and northing move to indexes 6 and
			// 7.
			case MapInfoProjections.GaussKruger:
			case MapInfoProjections.TransverseMercator_modifiedforDanishSystem34Jylland_Fyn:
			case MapInfoProjections.TransverseMercator_modifiedforDanishSystem34Sjaelland:
			case MapInfoProjections.TransverseMercator_modifiedforDanishSystem3445Bornholm:
			case MapInfoProjections.TransverseMercator_modifiedforFinnishKKJ: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[5] = Double.Parse(parameters[5], CultureInfo.InvariantCulture);
				if (parameters.Length > 6) _Parameters[7] = Double.Parse(parameters[6], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 7) _Parameters[6] = Double.Parse(parameters[7], CultureInfo.InvariantCulture) * _ToMeters;
				return new TransverseMercator(CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing, ScaleFactor, _Datum.Ellipsoid);
			}
			// Reads the same layout as the Lambert conformal conic case: origin, two standard
			// parallels, then false easting and northing.
			case MapInfoProjections.AlbersEqualAreaConic: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[2] = Double.Parse(parameters[5], CultureInfo.InvariantCulture);
				if (parameters.Length > 6) _Parameters[3] = Double.Parse(parameters[6], CultureInfo.InvariantCulture);
				if (parameters.Length > 7) _Parameters[7] = Double.Parse(parameters[7], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 8) _Parameters[6] = Double.Parse(parameters[8], CultureInfo.InvariantCulture) * _ToMeters;
				return new AlbersEqualArea(CenterLatitude, CenterLongitude, FirstStandardParallel, SecondStandardParallel, FalseEasting, FalseNorthing, _Datum.Ellipsoid);
			}
			// Index 4 goes to slot 2 and is passed to MercatorGeneric as the standard parallel.
			// The center latitude slot is not read by this case.
			case MapInfoProjections.Mercator:
			case MapInfoProjections.RegionalMercator: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[2] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[5] = Double.Parse(parameters[5], CultureInfo.InvariantCulture);
				if (parameters.Length > 6) _Parameters[7] = Double.Parse(parameters[6], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 7) _Parameters[6] = Double.Parse(parameters[7], CultureInfo.InvariantCulture) * _ToMeters;
				return new MercatorGeneric(FirstStandardParallel, CenterLongitude, FalseEasting, FalseNorthing, ScaleFactor, _Datum.Ellipsoid);
			}
			// No ellipsoid is passed to this projection, so the datum does not affect it.
			case MapInfoProjections.MillerCylindrical: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[7] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 6) _Parameters[6] = Double.Parse(parameters[6], CultureInfo.InvariantCulture) * _ToMeters;
				return new MillerCylindrical(CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing);
			}
			// This case reads only an origin longitude before the false easting and northing, so
			// those sit at indexes 4 and 5. The same holds for Mollweide, the two Eckert cases,
			// Sinusoidal and Gall.
			case MapInfoProjections.Robinson: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[7] = Double.Parse(parameters[4], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 5) _Parameters[6] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				return new Robinson(CenterLongitude, FalseEasting, FalseNorthing);
			}
			case MapInfoProjections.Mollweide: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[7] = Double.Parse(parameters[4], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 5) _Parameters[6] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				return new Mollweide(CenterLongitude, FalseEasting, FalseNorthing);
			}
			case MapInfoProjections.EckertIV: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[7] = Double.Parse(parameters[4], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 5) _Parameters[6] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				return new EckertIV(CenterLongitude, FalseEasting, FalseNorthing);
			}
			case MapInfoProjections.EckertVI: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[7] = Double.Parse(parameters[4], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 5) _Parameters[6] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				return new EckertVI(CenterLongitude, FalseEasting, FalseNorthing);
			}
			case MapInfoProjections.Sinusoidal: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[7] = Double.Parse(parameters[4], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 5) _Parameters[6] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				return new SansonFlamsteed(CenterLongitude, FalseEasting, FalseNorthing, _Datum.Ellipsoid);
			}
			case MapInfoProjections.Gall: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[7] = Double.Parse(parameters[4], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 5) _Parameters[6] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				return new Gall(CenterLongitude, FalseEasting, FalseNorthing);
			}
			// Index 5 fills slot 2, which is passed as the first argument, and index 6 fills the
			// scale factor slot.
			case MapInfoProjections.Stereographic: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[2] = Double.Parse(parameters[5], CultureInfo.InvariantCulture);
				if (parameters.Length > 6) _Parameters[5] = Double.Parse(parameters[6], CultureInfo.InvariantCulture);
				if (parameters.Length > 7) _Parameters[7] = Double.Parse(parameters[7], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 8) _Parameters[6] = Double.Parse(parameters[8], CultureInfo.InvariantCulture) * _ToMeters;
				return new Stereographic(FirstStandardParallel, CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing, ScaleFactor, _Datum.Ellipsoid);
			}
			// Index 5 is the scale factor, as in the transverse Mercator case, so the offsets are
			// at indexes 6 and 7.
			case MapInfoProjections.Polyconic: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[5] = Double.Parse(parameters[5], CultureInfo.InvariantCulture);
				if (parameters.Length > 6) _Parameters[7] = Double.Parse(parameters[6], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 7) _Parameters[6] = Double.Parse(parameters[7], CultureInfo.InvariantCulture) * _ToMeters;
				return new Polyconic(CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing, ScaleFactor, _Datum.Ellipsoid);
			}
			// Reads origin longitude and latitude, then the false easting and northing at indexes
			// 5 and 6.
			case MapInfoProjections.CassiniSoldner: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[7] = Double.Parse(parameters[5], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 6) _Parameters[6] = Double.Parse(parameters[6], CultureInfo.InvariantCulture) * _ToMeters;
				return new Cassini(CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing, _Datum.Ellipsoid);
			}
			// Reads the same layout as the Polyconic case: origin, scale factor, then the offsets
			// at indexes 6 and 7.
			case MapInfoProjections.PrinceEdwardIslandDoubleStereographic: {
				if (parameters.Length > 3) _Parameters[1] = Double.Parse(parameters[3], CultureInfo.InvariantCulture);
				if (parameters.Length > 4) _Parameters[0] = Double.Parse(parameters[4], CultureInfo.InvariantCulture);
				if (parameters.Length > 5) _Parameters[5] = Double.Parse(parameters[5], CultureInfo.InvariantCulture);
				if (parameters.Length > 6) _Parameters[7] = Double.Parse(parameters[6], CultureInfo.InvariantCulture) * _ToMeters;
				if (parameters.Length > 7) _Parameters[6] = Double.Parse(parameters[7], CultureInfo.InvariantCulture) * _ToMeters;
				return new DoubleStereographic(CenterLatitude, CenterLongitude, FalseEasting, FalseNorthing, ScaleFactor, _Datum.Ellipsoid);
			}
			// Types with no case return null. This covers NewZealandMapGrid (18) and any number
			// outside the enum, since a C# cast to an enum accepts any int.
			default: return null;
			}
		}

		/// <summary>
		/// Returns meters per unit for a lower-case unit name from the COORDSYS record. For
		/// example, "km" gives 1000 and "nmi" gives 1852. Any other name returns 1, so an unknown
		/// unit leaves distances unscaled.
		/// </summary>
		private static double ResolveUOM(string uom) {
			if (uom == "ch") { return 20.1168; } else if (uom == "cm") { return 0.01; } else if (uom == "ft") { return 0.3048; } else if (uom == "in") { return 0.0254; } else if (uom == "km") { return 1000.0; } else if (uom == "li") { return 0.201168; } else if (uom == "m") { return 1.0; } else if (uom == "mi") { return 1609.344; } else if (uom == "mm") { return 0.001; } else if (uom == "nmi") { return 1852.0; } else if (uom == "rd") { return 5.0292; } else if (uom == "survey ft") { return 0.30480060960121924; } else if (uom == "yd") { return 0.9144; } else { return 1; }
		}

		/// <summary>Writes information about this map info</summary>
		/// <param name="writer">Target of summary</param>
		public void Summarize(TextWriter writer) {
			// The version and character set lines are always written, with an empty value when
			// their record was missing. The later lines appear only when their value was parsed.
			writer.WriteLine("MapInfo Version {0}", _Version);
			writer.WriteLine("Encoding Character Set {0}", _Charset);
			if (_Delimiter != 0) writer.WriteLine("Data Field Delimiter {0}", _Delimiter);
			if (_CoordSys != null) writer.WriteLine("Coordinate System Type {0}", _CoordSys);
			if (_Projection != null) writer.WriteLine("Projection {0}", _Projection.ToString());
			if (_Columns > 0) writer.WriteLine("Columns");
			// Relies on _ColumnNames and _ColumnTypes holding _Columns entries, which the COLUMNS
			// parse allocates together. Each column goes on its own indented line as name and
			// type.
			for (var index = 0; index < _Columns; index++) writer.WriteLine("    {0} {1}", _ColumnNames[index], _ColumnTypes[index]);
		}

		/// <summary>Gets the azimuth of the projection</summary>
		public double Azimuth {
			// Slot 4 is set only by the oblique Mercator case and is 0 otherwise.
			get { return _Parameters[ParameterIndexAzimuth]; }
		}

		/// <summary>Gets the center latitude</summary>
		public Latitude CenterLatitude {
			// A new Latitude is built from slot 0 on each read.
			get { return new Latitude(_Parameters[ParameterIndexCenterLatitude]); }
		}

		/// <summary>Gets the center longitude</summary>
		public Longitude CenterLongitude {
			// A new Longitude is built from slot 1 on each read.
			get { return new Longitude(_Parameters[ParameterIndexCenterLongitude]); }
		}

		/// <summary>Gets the character set of the map</summary>
		public string CharacterSet {
			get { return _Charset; }
		}

		/// <summary>Gets the number of columns the map</summary>
		public int ColumnCount {
			// It is 0 when the header had no COLUMNS record.
			get { return _Columns; }
		}

		/// <summary>Gets the column names of the map</summary>
		public string[] ColumnNames {
			// Returns the field's array, not a copy. Names are upper case, and the array is null
			// without a COLUMNS record.
			get { return _ColumnNames; }
		}

		/// <summary>Gets the column precision of the map</summary>
		public Int32[,] ColumnPrecision {
			// Row i holds the numbers from the type's parentheses, such as 10 and 2 for
			// DECIMAL(10,2). Missing entries are 0.
			get { return _ColumnPrecision; }
		}

		/// <summary>Gets the column types of the map</summary>
		public string[] ColumnTypes {
			get { return _ColumnTypes; }
		}

		/// <summary>Gets the type of coordinate system</summary>
		public string CoordinateSystemType {
			get { return _CoordSys; }
		}

		/// <summary>Gets the the character used to delineate data in a data line, or zero if none</summary>
		public Char DataRecordDelimiter {
			get { return _Delimiter; }
		}

		/// <summary>Gets the false easting</summary>
		public Distance FalseEasting {
			// Slot 7 already holds meters, after scaling by _ToMeters in ResolveProjection, so it
			// is passed to FromMeters as is.
			get { return Distance.FromMeters(_Parameters[ParameterIndexFalseEasting]); }
		}

		/// <summary>Gets the false northing</summary>
		public Distance FalseNorthing {
			// Slot 6 already holds meters, as converted by ResolveProjection.
			get { return Distance.FromMeters(_Parameters[ParameterIndexFalseNorthing]); }
		}

		/// <summary>Gets the first standard parallel</summary>
		public Latitude FirstStandardParallel {
			// Slot 2 also holds the value that the Mercator and Stereographic cases pass to their
			// constructors.
			get { return new Latitude(_Parameters[ParameterIndexFirstStandardParallel]); }
		}

		/// <summary>Gets the projection defined by the summary</summary>
		public Projection Projection {
			// It is null when the header gave no projection, a longitude/latitude system, or an
			// unhandled projection type.
			get { return _Projection; }
		}

		/// <summary>Gets the scale factor</summary>
		public double ScaleFactor {
			// Slot 5 is 0 unless the projection case reads a scale factor.
			get { return _Parameters[ParameterIndexScaleFactor]; }
		}

		/// <summary>Gets the second standard parallel</summary>
		public Latitude SecondStandardParallel {
			get { return new Latitude(_Parameters[ParameterIndexSecondStandardParallel]); }
		}

		/// <summary>Gets the transform defined by the summary</summary>
		public System.Drawing.Drawing2D.Matrix Transform {
			// The matrix is owned by this summary and disposed with it. It is null without a
			// TRANSFORM record.
			get { return _Transform; }
		}

		/// <summary>Gets the version of the data file</summary>
		public string Version {
			// The dotted form built from the version token's characters, or null without a VERSION
			// record.
			get { return _Version; }
		}

		#region Nested Type: MapInfoProjections

		/// <summary>
		/// Projection type numbers as they appear first in the COORDSYS projection list.
		/// ResolveProjection casts the parsed integer to this type to choose a case.
		/// </summary>
		private enum MapInfoProjections {
			AlbersEqualAreaConic = 9,
			AzimuthalEquidistant_alloriginlatitudes = 28,
			AzimuthalEquidistant_polaraspectonly = 5,
			CassiniSoldner = 30,
			CylindricalEqualArea = 2,
			EckertIV = 14,
			EckertVI = 15,
			EquidistantConic = 6,
			Gall = 17,
			GaussKruger = 8,
			HotineObliqueMercator = 7,
			LambertAzimuthalEqualArea = 29,
			LambertAzimuthalEqualArea_polaraspectonly = 4,
			LambertConformalConic = 3,
			LambertConformalConic_modifiedforBelgium1972 = 19,
			LongitudeLatitude = 1,
			Mercator = 10,
			MillerCylindrical = 11,
			Mollweide = 13,
			NewZealandMapGrid = 18,
			Polyconic = 27,
			PrinceEdwardIslandDoubleStereographic = 31,
			RegionalMercator = 26,
			Robinson = 12,
			Sinusoidal = 16,
			Stereographic = 20,
			SwissObliqueMercator = 25,
			TransverseMercator_modifiedforDanishSystem3445Bornholm = 23,
			TransverseMercator_modifiedforDanishSystem34Jylland_Fyn = 21,
			TransverseMercator_modifiedforDanishSystem34Sjaelland = 22,
			TransverseMercator_modifiedforFinnishKKJ = 24
		}

		#endregion
	}
}
