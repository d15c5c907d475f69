/*
 * Vehicle that supplies the default text style, the Railcar style and a distance of 20 meters,
 * leaving only the optional name and the location to the caller.
 */
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes.Common
{
    public class Railcar : Vehicle
    {
        #region Public Constructors

        public Railcar(Position location)
            :
            base(null,Style.DefaultText,Styles.Railcar, location, Distance.FromMeters(20))
        {}

        public Railcar(string name,Position location)
            :
            base(name,Style.DefaultText,Styles.Railcar, location, Distance.FromMeters(20))
        {}
        #endregion
    }
}
