/*
 * Orders Trip objects for a list by the property named in SortBy, then flips the sign for
 * descending order. Every field, including numbers and flags, is compared as text with
 * string.Compare, and an unknown SortBy makes all trips compare equal. Arguments that are not
 * Trips throw on the cast.
 */
using System.Collections.Generic;
using System.ComponentModel;
using LanvoLor.Domain.Schedule;

namespace LanvoLor.GUI.Forms.Trips {
    internal class TripsCustomSort : System.Collections.IComparer {
        #region Properties
        public string SortBy { get; set; }

        public ListSortDirection Direction { get; set; }
        #endregion

        #region Constructor
        public TripsCustomSort(string sortBy, ListSortDirection direction) {
            this.SortBy = sortBy;
            this.Direction = direction;
        }
        #endregion

        #region IComparer Members
        public int Compare(object x, object y) {
            int result = 0;
            Trip tx = (Trip)x;
            Trip ty = (Trip)y;

            switch (this.SortBy) {
                // In ascending order, trips with a Line sort ahead of those without one, and two
                // missing Lines count as equal.
                case "Line.Name":
                    if (tx.Line != null && ty.Line != null)
                        result = string.Compare(tx.Line.Name, ty.Line.Name);
                    else if (tx.Line == null && ty.Line == null)
                        result = 0;
                    else if (tx.Line == null)
                        result = 1;
                    else
                        result = -1;
                    break;

                case "Path.Description":
                    // Path is read without a null check, so both trips need one.
                    result = string.Compare(tx.Path.Description, ty.Path.Description);
                    break;

                case "IsEmpty":
                    bool isEmpty;
                    isEmpty = tx.IsEmpty;
                    // Booleans compare by their text, so False comes before True in ascending
                    // order.
                    result = string.Compare(isEmpty.ToString(), ty.IsEmpty.ToString());
                    break;

                case "Orientation":
                    int orientation;
                    orientation = tx.Orientation;
                    // Numbers are compared as text, so orientation 10 sorts before 9 because '1'
                    // precedes '9'.
                    result = string.Compare(orientation.ToString(), ty.Orientation.ToString());
                    break;

                case "StartTime":
                    // Times are compared as text, which gives time order only when they share a
                    // fixed format such as 08:05.
                    result = string.Compare(tx.StartTime, ty.StartTime);
                    break;

                case "EndTime":
                    result = string.Compare(tx.EndTime, ty.EndTime);
                    break;

                case "VehicleDuties":
                    result = string.Compare(tx.VehicleDuties, ty.VehicleDuties);
                    break;

                case "DriverDuties":
                    result = string.Compare(tx.DriverDuties, ty.DriverDuties);
                    break;
                
                default:
                    break;
            }

            // A Direction of Descending negates the result, so the ordering produced is the reverse
            // of the comparisons above.
            if (this.Direction == ListSortDirection.Descending)
                result = -result;
            return result;
        }
        #endregion
    }
}
