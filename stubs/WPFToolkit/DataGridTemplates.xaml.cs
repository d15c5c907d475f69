// Stand-in for the WPF Toolkit DataGrid: code-behind of the compiled row template dictionary.
namespace Microsoft.Windows.Controls
{
    public partial class DataGridTemplates : System.Windows.ResourceDictionary
    {
        public DataGridTemplates()
        {
            InitializeComponent();
        }
    }
}
