/*
 * Reservation is a labeled polygon with an empty label, the reservation text and fill styles, and
 * a TwentyPercent setting. Its constructors differ only in how the positions arrive: an
 * enumerable, a list, an array or params list, or an XML reader.
 */
using System.Collections.Generic;
using System.Xml;
using Dradetro.TorveLin.Drawing.Styles;
using Dradetro.TorveLin.Projections;

namespace Dradetro.TorveLin.Shapes.Common {
    public class Reservation : LabeledPolygon {
        public Reservation(Projection projection, IEnumerable<Position> positions) : base(
            projection, string.Empty, Styles.ReservationText, Styles.Reservation, Percent.TwentyPercent, positions) {
        }

        public Reservation(Projection projection, List<Position> positions) : base(
            projection, string.Empty, Styles.ReservationText, Styles.Reservation, Percent.TwentyPercent, positions) {
        }

        public Reservation(Projection projection, params Position[] positions) : base(
            projection, string.Empty, Styles.ReservationText, Styles.Reservation, Percent.TwentyPercent, positions) {
        }

        public Reservation(Projection projection, XmlReader reader) : base(
            projection, string.Empty, Styles.ReservationText, Styles.Reservation, Percent.TwentyPercent, reader) {
        }

        /// <summary>
        /// Every Reservation reports 600, whatever its positions. How it sorts against other shapes
        /// depends on their own ZOrder values.
        /// </summary>
        public override int ZOrder {
            get {
                return 600;
            }
        }
    }
}
