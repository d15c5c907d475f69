/*
 * Builds a labeled marker for a highway whose label holds only the digits of the highway name. It
 * uses the standard highway text and shield styles unless the caller supplies others. Each
 * constructor passes null text to the base, then sets Text through SetNumbersOnlyText, and every
 * one passes a distance of 0.3 statute miles.
 */
using System;
using System.Text;

using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Shapes;

using StyleStd = Dradetro.TorveLin.Drawing.Styles.Styles;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Drawing;

namespace Dradetro.TorveLin.Shapes.Common
{
    /// <summary>
    /// Provides a marker that a complies to a highway shield.
    /// </summary>
    /// <remarks>
    ///     This basically just sets the numbers in the names.
    /// </remarks>

    public class HighwayShield : LabeledMarker
    {
        #region Private Methods

        /// <summary>
        /// Keeps only the characters '0' to '9', in order. For example, "US-101 North" becomes
        /// "101", and a name with no digits gives an empty Text. A null name throws at name.Length.
        /// </summary>
        private void SetNumbersOnlyText(string name)
        {
            StringBuilder builder = new StringBuilder();

            for (int i = 0, max = name.Length; i < max; i++)
            {
                char ch = name[i];

                if ((ch >= '0') && (ch <= '9'))
                {
                    builder.Append(ch);
                }
            }

            Text = builder.ToString();
        }

        #endregion

        #region Constructors

        public HighwayShield(string highwayName, Position position)
            : base(null, StyleStd.HighwayText, StyleStd.HighwayShield, position, Distance.FromStatuteMiles(0.3))
        {
            SetNumbersOnlyText(highwayName);
        }

        public HighwayShield(Projection projection, string highwayName, Position position)
            : base(projection, null, StyleStd.HighwayText, StyleStd.HighwayShield, position, Distance.FromStatuteMiles(0.3))
        {
            SetNumbersOnlyText(highwayName);
        }

        /// <summary>
        /// Only this form takes caller styles; the other two constructors use StyleStd's highway
        /// styles.
        /// </summary>
        public HighwayShield(Projection projection, string highwayName, TextStyle textStyle, Style style, Position position)
            : base(projection, null, textStyle, style, position, Distance.FromStatuteMiles(0.3))
        {
            SetNumbersOnlyText(highwayName);
        }

        #endregion
    }
}
