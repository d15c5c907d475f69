// Typed data set of the DriverDutyReport (its .xsd and designer file were not shipped): the MainTable
// the report fills and hands to the report document, with the columns the report writes.
namespace LanvoLor.Reports.DriverDuties
{
    /// <summary>
    /// Data set holding the MainTable of the report.
    /// </summary>
    public class DriverDutyDataSet : global::System.Data.DataSet
    {
        private MainTableDataTable tableMainTable;

        public DriverDutyDataSet()
        {
            this.InitClass();
        }

        private void InitClass()
        {
            this.DataSetName = "DriverDutyDataSet";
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
                this.Columns.Add("VehicleDuty", typeof(string));
                this.Columns.Add("DriverDuty", typeof(string));
                this.Columns.Add("StartTime", typeof(string));
                this.Columns.Add("EndTime", typeof(string));
                this.Columns.Add("StartNode", typeof(string));
                this.Columns.Add("EndNode", typeof(string));
                this.Columns.Add("Duration", typeof(string));
                this.Columns.Add("Distance", typeof(string));
            }
        }
    }
}
