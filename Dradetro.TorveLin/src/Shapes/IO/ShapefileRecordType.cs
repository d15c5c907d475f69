namespace Dradetro.TorveLin.Shapes.IO
{
    /// <summary>
    /// ESRI shape records types.
    /// </summary>
    public enum ShapefileRecordType
    {
        /// <summary>
        /// Null Shape
        /// </summary>
        NullShape = 0,
        /// <summary>
        /// Point
        /// </summary>
        Point = 1,
        /// <summary>
        /// PolyLine
        /// </summary>
        PolyLine = 3,
        /// <summary>
        /// Polygon
        /// </summary>
        Polygon = 5,
        /// <summary>
        /// MultiPoint
        /// </summary>
        MultiPoint = 8,
        /// <summary>
        /// PointZ
        /// </summary>
        PointZ = 11,
        /// <summary>
        /// PolyLineZ
        /// </summary>
        PolyLineZ = 13,
        /// <summary>
        /// PolygonZ
        /// </summary>
        PolygonZ = 15,
        /// <summary>
        /// MultiPointZ
        /// </summary>
        MultiPointZ = 18,
        /// <summary>
        /// PointM
        /// </summary>
        PointM = 21,
        /// <summary>
        /// PolyLineM
        /// </summary>
        PolyLineM = 23,
        /// <summary>
        /// PolygonM
        /// </summary>
        PolygonM = 25,
        /// <summary>
        /// MultiPointM
        /// </summary>
        MultiPointM = 28,
        /// <summary>
        /// MultiPatch
        /// </summary>
        MultiPatch = 31,
        /// <summary>
        /// Automatic
        /// </summary>
        Automatic = 100,
    }
}
