// Typed data set of the ScheduleByLineReport, second part of LineDataSet.Designer.cs (shipped without
// its tables): the MainTable the report fills and hands to the report document, with the columns the
// report writes.
namespace LanvoLor.Reports.Lines
{
    /// <summary>
    /// Data set holding the MainTable of the report.
    /// </summary>
    public partial class LineDataSet : global::System.Data.DataSet
    {
        private MainTableDataTable tableMainTable;

        private void InitClass()
        {
            this.DataSetName = "LineDataSet";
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
                this.Columns.Add("Orientation", typeof(string));
                this.Columns.Add("Trip", typeof(string));
                this.Columns.Add("Node", typeof(string));
                this.Columns.Add("Time", typeof(string));
                this.Columns.Add("Normal", typeof(string));
                this.Columns.Add("Empty", typeof(string));
            }
        }
    }
}
