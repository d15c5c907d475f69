
/*
 * Declares an empty class with no members, fields or behaviour.
 */
namespace LanvoLor.GUI.Forms.GeoMap
{
	class GeoGistlineDecoration
	{
	}
}
