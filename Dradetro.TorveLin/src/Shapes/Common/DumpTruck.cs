/*
 * Vehicle marker with the dump truck symbol, the default text style, a 5 meter radius and an
 * optional name as its label.
 */
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes.Common
{
	public class DumpTruck : Vehicle
	{
		public DumpTruck(Position location)
			: base(null, Style.DefaultText, Styles.DumpTruck, location, Distance.FromMeters(5)) {}

		public DumpTruck(string name, Position location)
			: base(name, Style.DefaultText, Styles.DumpTruck, location, Distance.FromMeters(5)) {}
	}
}
