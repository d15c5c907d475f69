// Typed data set of the TripsByDriverDutyReport and DriverDutyWithDetailsReport (its .xsd and designer
// file were not shipped): the MainTable the reports fill and hand to the report document, with the
// columns the reports write.
namespace LanvoLor.Reports.DriverDuties
{
    /// <summary>
    /// Data set holding the MainTable of the report.
    /// </summary>
    public class TripsbyDriverDutyDataSet : global::System.Data.DataSet
    {
        private MainTableDataTable tableMainTable;

        public TripsbyDriverDutyDataSet()
        {
            this.InitClass();
        }

        private void InitClass()
        {
            this.DataSetName = "TripsbyDriverDutyDataSet";
            this.tableMainTable = new MainTableDataTable();
            this.Tables.Add(this.tableMainTable);
        }

        /// <summary>
        /// The report rows, one column per report field.
        /// </summary>
        public class MainTableDataTable : global::System.Data.DataTable
        {
            public MainTableDataTable()
            {
                this.TableName = "MainTable";
                this.Columns.Add("DriverDuty", typeof(string));
                this.Columns.Add("VehicleDuty", typeof(string));
                this.Columns.Add("WorkBlock", typeof(int));
                this.Columns.Add("Trip", typeof(string));
                this.Columns.Add("WBStartNode", typeof(string));
                this.Columns.Add("WBEndNode", typeof(string));
                this.Columns.Add("WBStartTime", typeof(string));
                this.Columns.Add("WBEndTime", typeof(string));
                this.Columns.Add("WBDuration", typeof(string));
                this.Columns.Add("WBDistance", typeof(string));
                this.Columns.Add("Trip_StartNode", typeof(string));
                this.Columns.Add("Trip_EndNode", typeof(string));
                this.Columns.Add("Trip_StartTime", typeof(string));
                this.Columns.Add("Trip_EndTime", typeof(string));
                this.Columns.Add("Trip_Duration", typeof(string));
                this.Columns.Add("Trip_Distance", typeof(string));
                this.Columns.Add("Obs", typeof(string));
            }
        }
    }
}
