// Typed data set of the TripsByVehicleDutyReport (its .xsd and designer file were not shipped): the same
// MainTable, with the same columns, as the driver-duty trips data set, under this report's data set name.
namespace LanvoLor.Reports.VehicleDuties
{
    /// <summary>
    /// Data set holding the MainTable of the report.
    /// </summary>
    public class TripsbyVehicleDutyDataSet : LanvoLor.Reports.DriverDuties.TripsbyDriverDutyDataSet
    {
        public TripsbyVehicleDutyDataSet()
        {
            this.DataSetName = "TripsbyVehicleDutyDataSet";
        }
    }
}
