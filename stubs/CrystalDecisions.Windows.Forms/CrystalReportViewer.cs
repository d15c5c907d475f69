// Stand-in for the report viewer control: it renders no layout; it passes its parameters to the report
// document and shows the document's plain text export (parameters and data rows), read-only.
namespace CrystalDecisions.Windows.Forms
{
    using System.IO;
    using System.Windows.Forms;
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;

    public class CrystalReportViewer : UserControl
    {
        private readonly TextBox _text = new TextBox
        {
            Dock = DockStyle.Fill,
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Both,
            WordWrap = false
        };

        private object _reportSource;
        private ParameterFields _parameterFieldInfo;

        public CrystalReportViewer()
        {
            Controls.Add(_text);
        }

        /// <summary>The report shown (a ReportDocument).</summary>
        public object ReportSource
        {
            get { return _reportSource; }
            set
            {
                _reportSource = value;
                ShowReport();
            }
        }

        /// <summary>The parameter values given to the report.</summary>
        public ParameterFields ParameterFieldInfo
        {
            get { return _parameterFieldInfo; }
            set
            {
                _parameterFieldInfo = value;
                ShowReport();
            }
        }

        private void ShowReport()
        {
            ReportDocument report = _reportSource as ReportDocument;
            if (report == null)
            {
                _text.Text = string.Empty;
                return;
            }
            if (_parameterFieldInfo != null)
            {
                foreach (ParameterField field in _parameterFieldInfo)
                {
                    ParameterDiscreteValue value = field.CurrentValues.Count > 0 ? field.CurrentValues[0] as ParameterDiscreteValue : null;
                    report.SetParameterValue(field.Name, value == null ? null : value.Value);
                }
            }
            using (StreamReader reader = new StreamReader(report.ExportToStream(ExportFormatType.Text)))
            {
                _text.Text = reader.ReadToEnd();
            }
        }
    }
}
