using System;

namespace Dradetro.TorveLin.Shapes.IO
{
    #region [ Enumerations ]

    /// <summary>
    /// The image field types.
    /// </summary>
    public enum TiffFieldType : ushort
    {
        /// <summary>
        /// 8 bits per value (unsigned)
        /// </summary>
        Byte = 1,

        /// <summary>
        /// C-style null terminated strings.
        /// </summary>
        ASCII = 2,

        /// <summary>
        /// 16 bits per value (unsigned)
        /// </summary>
        UShort = 3,

        /// <summary>
        /// 32 bits per value (unsigned)
        /// </summary>
        ULong = 4,

        /// <summary>
        /// 64 bits per value (two unsigned LONGS)
        /// </summary>
        URational = 5,

        /// <summary>
        /// 8 bits per value (signed)
        /// </summary>
        SByte = 6,

        /// <summary>
        /// 8 bits per value whose meaning depends on the field that uses it.
        /// </summary>
        Undefined = 7,

        /// <summary>
        /// 16 bits per value (signed)
        /// </summary>
        Short = 8,

        /// <summary>
        /// 32 bits per value (signed)
        /// </summary>
        Long = 9,

        /// <summary>
        /// 64 bits per value (two signed LONGS)
        /// </summary>
        Rational = 10,

        /// <summary>
        /// 32 bits per value (floating point)
        /// </summary>
        Float = 11,

        /// <summary>
        /// 64 bits per value (floating point)
        /// </summary>
        Double = 12,
    }

    /// <summary>
    /// Compression types.
    /// </summary>
    [Flags]
    public enum TiffCompressionType
    {
        /// <summary>
        /// The values are single bits so the [Flags] attribute can combine them. None is its own
        /// bit (2048) rather than zero, so a combined value can state no compression next to other
        /// bits, and a test against zero does not mean uncompressed. These bits are not the numeric
        /// codes of the TIFF Compression tag, so they must be mapped to those codes when reading or
        /// writing a file.
        /// </summary>
        TIFF_NONE = 2048,

        /// <summary>
        /// CMYK color model
        /// </summary>
        TIFF_CMYK = 1,

        /// <summary>
        /// PackBits run-length compression, one bit in the flag set.
        /// </summary>
        TIFF_PACKBITS = 256,
        /// <summary>
        /// Deflate (zlib) compression; kept as a separate bit from the Adobe form below so the two
        /// can be told apart.
        /// </summary>
        TIFF_DEFLATE = 512,
        /// <summary>
        /// Adobe-style Deflate compression, the same zlib stream under a different tag code.
        /// </summary>
        TIFF_ADOBE_DEFLATE = 1024,
        /// <summary>
        /// CCITT Group 3 fax compression, used for bilevel images.
        /// </summary>
        TIFF_CCITTFAX3 = 4096,
        /// <summary>
        /// CCITT Group 4 fax compression, used for bilevel images.
        /// </summary>
        TIFF_CCITTFAX4 = 8192,
        /// <summary>
        /// LZW compression.
        /// </summary>
        TIFF_LZW = 16384,
        /// <summary>
        /// JPEG compression, the highest bit in use; a new kind needs a bit not already taken.
        /// </summary>
        TIFF_JPEG = 32768,
    }

    /// <summary>
    /// Tiff Tag Locations. Where are tags stored
    /// </summary>
    public enum TiffTagLocation
    {
        /// <summary>
        /// Zero means the key's value is held directly in the key entry's value field rather than
        /// in another tag.
        /// </summary>
        Local = 0,
        /// <summary>
        /// GeoTIFF tag that holds the key directory itself; the numbers here are TIFF tag numbers
        /// and must match the file exactly.
        /// </summary>
        GeoKeyDirectoryTag = 34735,
        /// <summary>
        /// GeoTIFF tag whose array of doubles holds key values stored elsewhere; the key entry
        /// gives the index into it.
        /// </summary>
        GeoDoubleParmsTag = 34736,
        /// <summary>
        /// GeoTIFF tag whose ASCII text holds string key values; the key entry gives the offset and
        /// length into it.
        /// </summary>
        GeoAsciiParmsTag = 34737,
    }

    /// <summary>
    /// Specifies the general type of raster data.
    /// </summary>
    public enum RasterTypeCode : ushort
    {
        /// <summary>
        /// Each pixel covers an area, so a tie point refers to the pixel's corner.
        /// </summary>
        RasterPixelIsArea = 1,

        /// <summary>
        /// Each pixel is a sample at a single point, so a tie point refers to the pixel's centre;
        /// mixing this up with the area form shifts the image by half a pixel.
        /// </summary>
        RasterPixelIsPoint = 2,
    }

    #endregion

    #region [ Geo Tiff Enumerations ]

    /// <summary>
    /// EPSG codes for vertical coordinate systems.
    /// </summary>
    public enum VerticalCoordinateSystemTypeCode : ushort
    {
        /// <summary>
        /// This value signifies that a Vertical Coordinate System has been explicitly defined to the GeoKey code range 32767 for 'user-defined' values.
        /// </summary>
        UserDefined = 32767,

        /// <summary>
        /// Airy 1830 ellipsoid
        /// </summary>
        VertCS_Airy_1830_ellipsoid = 5001,

        /// <summary>
        /// Airy Modified 1849 ellipsoid
        /// </summary>
        VertCS_Airy_Modified_1849_ellipsoid = 5002,

        /// <summary>
        /// ANS ellipsoid
        /// </summary>
        VertCS_ANS_ellipsoid = 5003,

        /// <summary>
        /// Baltic Sea
        /// </summary>
        VertCS_Baltic_Sea = 5105,

        /// <summary>
        /// Bessel 1841 ellipsoid
        /// </summary>
        VertCS_Bessel_1841_ellipsoid = 5004,

        /// <summary>
        /// Bessel Modified ellipsoid
        /// </summary>
        VertCS_Bessel_Modified_ellipsoid = 5005,

        /// <summary>
        /// Bessel Namibia ellipsoid
        /// </summary>
        VertCS_Bessel_Namibia_ellipsoid = 5006,

        /// <summary>
        /// Caspian Sea
        /// </summary>
        VertCS_Caspian_Sea = 5106,

        /// <summary>
        /// Clarke 1858 ellipsoid
        /// </summary>
        VertCS_Clarke_1858_ellipsoid = 5007,

        /// <summary>
        /// Clarke 1866 ellipsoid
        /// </summary>
        VertCS_Clarke_1866_ellipsoid = 5008,

        /// <summary>
        /// Clarke 1880 (Arc) ellipsoid
        /// </summary>
        VertCS_Clarke_1880_Arc_ellipsoid = 5013,

        /// <summary>
        /// Clarke 1880 (Benoit) ellipsoid
        /// </summary>
        VertCS_Clarke_1880_Benoit_ellipsoid = 5010,

        /// <summary>
        /// Clarke 1880 (IGN) ellipsoid
        /// </summary>
        VertCS_Clarke_1880_IGN_ellipsoid = 5011,

        /// <summary>
        /// Clarke 1880 (RGS) ellipsoid
        /// </summary>
        VertCS_Clarke_1880_RGS_ellipsoid = 5012,

        /// <summary>
        /// Clarke 1880 (SGA 1922) ellipsoid
        /// </summary>
        VertCS_Clarke_1880_SGA_1922_ellipsoid = 5014,

        /// <summary>
        /// Everest 1830 (1937 Adjustment) ellipsoid
        /// </summary>
        VertCS_Everest_1830_1937_Adjustment_ellipsoid = 5015,

        /// <summary>
        /// Everest 1830 (1967 Definition) ellipsoid
        /// </summary>
        VertCS_Everest_1830_1967_Definition_ellipsoid = 5016,

        /// <summary>
        /// Everest 1830 (1975 Definition) ellipsoid
        /// </summary>
        VertCS_Everest_1830_1975_Definition_ellipsoid = 5017,

        /// <summary>
        /// Everest 1830 Modified ellipsoid
        /// </summary>
        VertCS_Everest_1830_Modified_ellipsoid = 5018,

        /// <summary>
        /// GEM 10C ellipsoid
        /// </summary>
        VertCS_GEM_10C_ellipsoid = 5031,

        /// <summary>
        /// GRS 1980 ellipsoid
        /// </summary>
        VertCS_GRS_1980_ellipsoid = 5019,

        /// <summary>
        /// Helmert 1906 ellipsoid
        /// </summary>
        VertCS_Helmert_1906_ellipsoid = 5020,

        /// <summary>
        /// INS ellipsoid
        /// </summary>
        VertCS_INS_ellipsoid = 5021,

        /// <summary>
        /// International 1924 ellipsoid
        /// </summary>
        VertCS_International_1924_ellipsoid = 5022,

        /// <summary>
        /// International 1967 ellipsoid
        /// </summary>
        VertCS_International_1967_ellipsoid = 5023,

        /// <summary>
        /// Krassowsky 1940 ellipsoid
        /// </summary>
        VertCS_Krassowsky_1940_ellipsoid = 5024,

        /// <summary>
        /// Newlyn
        /// </summary>
        VertCS_Newlyn = 5101,

        /// <summary>
        /// North American Vertical Datum 1929
        /// </summary>
        VertCS_North_American_Vertical_Datum_1929 = 5102,

        /// <summary>
        /// North American Vertical Datum 1988
        /// </summary>
        VertCS_North_American_Vertical_Datum_1988 = 5103,

        /// <summary>
        /// NWL 10D ellipsoid
        /// </summary>
        VertCS_NWL_10D_ellipsoid = 5026,

        /// <summary>
        /// NWL 9D ellipsoid
        /// </summary>
        VertCS_NWL_9D_ellipsoid = 5025,

        /// <summary>
        /// OSU86F ellipsoid
        /// </summary>
        VertCS_OSU86F_ellipsoid = 5032,

        /// <summary>
        /// OSU91A ellipsoid
        /// </summary>
        VertCS_OSU91A_ellipsoid = 5033,

        /// <summary>
        /// Plessis 1817 ellipsoid
        /// </summary>
        VertCS_Plessis_1817_ellipsoid = 5027,

        /// <summary>
        /// Struve 1860 ellipsoid
        /// </summary>
        VertCS_Struve_1860_ellipsoid = 5028,

        /// <summary>
        /// War Office ellipsoid
        /// </summary>
        VertCS_War_Office_ellipsoid = 5029,

        /// <summary>
        /// WGS 84 ellipsoid
        /// </summary>
        VertCS_WGS_84_ellipsoid = 5030,

        /// <summary>
        /// Yellow Sea 1956
        /// </summary>
        VertCS_Yellow_Sea_1956 = 5104
    }

    #endregion
}
