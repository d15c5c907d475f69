using System.Xml;
using System.Collections.Generic;
using Dradetro.TorveLin.Projections;
using Dradetro.TorveLin.Drawing.Styles;

namespace Dradetro.TorveLin.Shapes.Common
{
    /// <summary>
    /// Provides an object that defines a country. 
    /// </summary>
    /// <remarks>
    /// This is a specialized version of a <see cref="LabeledPolygon">labeled polygon</see> that uses the country 
    /// styles.
    /// </remarks>
    public class Country : LabeledPolygon
    {
        #region Constructors (4) 

        /// <summary>
        /// Initializes an instance of the Country class.
        /// </summary>
        /// <param name="projection">A <see cref="Projection">map projection</see>.</param>
        /// <param name="positions">The <see cref="Position">positions</see> that defines the countries polygon.</param>
        public Country(Projection projection, IEnumerable<Position> positions)
            : base(projection, string.Empty, Styles.CountryText, Styles.Country, Percent.Zero, positions)
        {
        }

        /// <summary>
        /// Initializes an instance of the Country class.
        /// </summary>
        /// <param name="projection">A <see cref="Projection">map projection</see>.</param>
        /// <param name="positions">The <see cref="Position">positions</see> that defines the countries polygon.</param>
        public Country(Projection projection, List<Position> positions)
            : base(projection, string.Empty, Styles.CountryText, Styles.Country, Percent.Zero, positions)
        {
        }

        /// <summary>
        /// Initializes an instance of the Country class.
        /// </summary>
        /// <param name="projection">A <see cref="Projection">map projection</see>.</param>
        /// <param name="positions">The <see cref="Position">positions</see> that defines the countries polygon.</param>
        public Country(Projection projection, params Position[] positions)
            : base(projection, string.Empty, Styles.CountryText, Styles.Country, Percent.Zero, positions)
        {
        }

        /// <summary>
        /// Initializes an instance of the Country class.
        /// </summary>
        /// <param name="projection">A <see cref="Projection">map projection</see>.</param>
        /// <param name="reader">The XmlReader from which to construct this object.</param>
        public Country(Projection projection, XmlReader reader)
            : base(projection, string.Empty, Styles.CountryText, Styles.Country, Percent.Zero, reader)
        {
        }

        #endregion Constructors

        #region Public Properties (1) 

        /// <summary>
        /// Gets the order this map element is drawn in relation to all other map elements.
        /// </summary>
        /// <value>The value 0 that indicates the order this map element is drawn in relation to all other 
        /// map elements. This map element is be drawn before all other map elements.</value>
        public override int ZOrder
        {
            // Every country returns 0 regardless of its outline or style. Elements with a higher
            // ZOrder are painted over countries, so borders and fills never hide them.
            get
            {
                // maps are always drawn first so they do not cover other map elements
                return 0;
            }
        }

        #endregion Public Properties
    }
}
