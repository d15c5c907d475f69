// Typed data set of the PropertiesByDriverDutyReport (its .xsd and designer file were not shipped): the MainTable
// the report fills and hands to the report document, with the columns the report writes.
namespace LanvoLor.Reports.DriverDuties.DataSet
{
    /// <summary>
    /// Data set holding the MainTable of the report.
    /// </summary>
    public class PropertiesByDriverDutyDataSet : global::System.Data.DataSet
    {
        private MainTableDataTable tableMainTable;

        public PropertiesByDriverDutyDataSet()
        {
            this.InitClass();
        }

        private void InitClass()
        {
            this.DataSetName = "PropertiesByDriverDutyDataSet";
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
                this.Columns.Add("Duty", typeof(string));
                this.Columns.Add("DescriptionGroup", typeof(string));
                this.Columns.Add("Label", typeof(string));
                this.Columns.Add("ParameterName", typeof(string));
                this.Columns.Add("ParameterValue", typeof(string));
                this.Columns.Add("Rule", typeof(string));
            }
        }
    }
}
