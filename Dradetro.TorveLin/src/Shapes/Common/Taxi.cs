/*
 * Vehicle that supplies the default text style, the Taxi style and a distance of 5 meters, leaving
 * only the optional name and the location to the caller.
 */
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes.Common
{
    public class Taxi : Vehicle
    {
        #region Public Constructors

        public Taxi(Position location)
            :
            base(null,Style.DefaultText,Styles.Taxi, location, Distance.FromMeters(5))
        {}

        public Taxi(string name,Position location)
            :
            base(name,Style.DefaultText,Styles.Taxi, location, Distance.FromMeters(5))
        { }
        #endregion
    }
}
