// Stand-in for the report engine's ReportDocument: no layout is rendered; the document keeps the layout
// path, the data source and the parameters it is given, and exports them as plain text or CSV.
namespace CrystalDecisions.CrystalReports.Engine
{
    using System.ComponentModel;
    using System.Data;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using CrystalDecisions.Shared;

    public class ReportDocument : Component
    {
        private readonly ReportDefinition _reportDefinition = new ReportDefinition();
        private readonly DataDefinition _dataDefinition = new DataDefinition();

        /// <summary>The layout file given to Load.</summary>
        public string FileName { get; private set; }

        /// <summary>The data the report shows.</summary>
        public DataTable DataSource { get; private set; }

        public ReportDefinition ReportDefinition
        {
            get { return _reportDefinition; }
        }

        public DataDefinition DataDefinition
        {
            get { return _dataDefinition; }
        }

        /// <summary>Takes the layout file (its path is kept; the layout itself is not read).</summary>
        public void Load(string filename)
        {
            FileName = filename;
        }

        /// <summary>Lets go of the layout and the data.</summary>
        public void Close()
        {
            FileName = null;
            DataSource = null;
        }

        public void SetDataSource(DataTable dataTable)
        {
            DataSource = dataTable;
        }

        /// <summary>Gives the report parameter a single value, replacing the parameter of that name.</summary>
        public void SetParameterValue(string name, object val)
        {
            ParameterField existing = _dataDefinition.ParameterFields.FirstOrDefault(p => p.Name == name);
            if (existing != null)
            {
                _dataDefinition.ParameterFields.Remove(existing);
            }
            ParameterField field = new ParameterField { Name = name };
            field.CurrentValues.Add(new ParameterDiscreteValue { Value = val });
            _dataDefinition.ParameterFields.Add(field);
        }

        /// <summary>The report as text (parameters, then the data rows) or as CSV (the data rows).</summary>
        public Stream ExportToStream(ExportFormatType formatType)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(Export(formatType)));
        }

        private string Export(ExportFormatType formatType)
        {
            StringBuilder text = new StringBuilder();
            string separator = formatType == ExportFormatType.CharacterSeparatedValues ? "," : "\t";
            if (formatType == ExportFormatType.Text)
            {
                foreach (ParameterField field in _dataDefinition.ParameterFields)
                {
                    text.AppendLine(field.Name + ": " + string.Join(", ", field.CurrentValues.OfType<ParameterDiscreteValue>().Select(v => Format(v.Value)).ToArray()));
                }
                text.AppendLine();
            }
            if (DataSource != null)
            {
                text.AppendLine(string.Join(separator, DataSource.Columns.Cast<DataColumn>().Select(c => Cell(c.ColumnName, formatType)).ToArray()));
                foreach (DataRow row in DataSource.Rows)
                {
                    text.AppendLine(string.Join(separator, row.ItemArray.Select(v => Cell(Format(v), formatType)).ToArray()));
                }
            }
            return text.ToString();
        }

        private static string Format(object value)
        {
            return System.Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>A CSV cell holding a comma, quote or line break is quoted.</summary>
        private static string Cell(string value, ExportFormatType formatType)
        {
            if (formatType == ExportFormatType.CharacterSeparatedValues && value.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0)
            {
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }
    }

    /// <summary>Base of the generated strongly typed report classes, naming their embedded layout.</summary>
    public class ReportClass : ReportDocument
    {
        public virtual string ResourceName { get; set; }

        public virtual string FullResourceName { get; set; }

        public virtual bool NewGenerator { get; set; }
    }
}
