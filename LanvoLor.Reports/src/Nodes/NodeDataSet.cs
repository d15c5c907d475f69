// Typed data set of the ScheduleByNodeReport (its .xsd and designer file were not shipped): the MainTable
// the report fills and hands to the report document, with the columns the report writes.
namespace LanvoLor.Reports.Nodes
{
    /// <summary>
    /// Data set holding the MainTable of the report.
    /// </summary>
    public class NodeDataSet : global::System.Data.DataSet
    {
        private MainTableDataTable tableMainTable;

        public NodeDataSet()
        {
            this.InitClass();
        }

        private void InitClass()
        {
            this.DataSetName = "NodeDataSet";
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
                this.Columns.Add("Line", typeof(string));
                this.Columns.Add("Node", typeof(string));
                this.Columns.Add("Hour", typeof(string));
                this.Columns.Add("Min", typeof(string));
                this.Columns.Add("Row", typeof(int));
            }
        }
    }
}
