// Typed data set of the VehicleDutyReport (its .xsd and designer file were not shipped): the same MainTable,
// with the same columns, as the driver-duty data set, under this report's data set name.
namespace LanvoLor.Reports.VehicleDuties
{
    /// <summary>
    /// Data set holding the MainTable of the report.
    /// </summary>
    public class VehicleDutyDataSet : LanvoLor.Reports.DriverDuties.DriverDutyDataSet
    {
        public VehicleDutyDataSet()
        {
            this.DataSetName = "VehicleDutyDataSet";
        }
    }
}
