/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace LanvoLor.GUI.Forms.GeoMap
{
    class GeoTitleDecoration
    {
        public GeoTitleDecoration()
        {

        }
    }
}
