using Dradetro.TorveLin.Drawing;
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes.Common
{
    /// <summary>Represents a vehicle that has the ability move about a <see cref="Map"/>.</summary>
    public class Bus : Vehicle
    {
        /// <summary>Constructs a new <see cref="Bus"/> from individual primitives.</summary>
        public Bus(Position location)
            : base(null, Style.DefaultText, Styles.Bus, location, Distance.FromMeters(5))
        {
        }

        /// <summary>
        /// Same as the unnamed overload but with a name. Both pass the Bus style, the default text
        /// style and a fixed 5-metre Distance.
        /// </summary>
        public Bus(string name, Position location)
            : base(name, Style.DefaultText, Styles.Bus, location, Distance.FromMeters(5))
        {
        }
    }
}
