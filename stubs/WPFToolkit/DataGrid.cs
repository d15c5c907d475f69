// Stand-in for the WPF Toolkit DataGrid: WPF's own DataGrid, generating the toolkit row type (whose cells
// are the toolkit cell type), and raising LoadingRow with the toolkit event arguments.
namespace Microsoft.Windows.Controls
{
    using System;
    using System.Windows;

    public class DataGrid : System.Windows.Controls.DataGrid
    {
        public new event EventHandler<DataGridRowEventArgs> LoadingRow;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataGridRow();
        }

        protected override void OnLoadingRow(System.Windows.Controls.DataGridRowEventArgs e)
        {
            base.OnLoadingRow(e);
            if (LoadingRow != null)
            {
                LoadingRow(this, new DataGridRowEventArgs(e.Row));
            }
        }
    }

    /// <summary>A row of the toolkit DataGrid: WPF's own row, templated to hold toolkit cells.</summary>
    public class DataGridRow : System.Windows.Controls.DataGridRow
    {
        private static System.Windows.Controls.ControlTemplate _template;

        public DataGridRow()
        {
            if (_template == null)
            {
                _template = (System.Windows.Controls.ControlTemplate)new DataGridTemplates()["RowTemplate"];
            }
            Template = _template;
        }
    }

    /// <summary>A cell of the toolkit DataGrid: WPF's own cell.</summary>
    public class DataGridCell : System.Windows.Controls.DataGridCell
    {
    }

    public class DataGridRowEventArgs : System.Windows.Controls.DataGridRowEventArgs
    {
        public DataGridRowEventArgs(System.Windows.Controls.DataGridRow row)
            : base(row)
        {
        }

        public new DataGridRow Row
        {
            get { return (DataGridRow)base.Row; }
        }
    }

    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn
    {
    }

    public class DataGridTemplateColumn : System.Windows.Controls.DataGridTemplateColumn
    {
    }

    public class DataGridCheckBoxColumn : System.Windows.Controls.DataGridCheckBoxColumn
    {
    }

    public class DataGridComboBoxColumn : System.Windows.Controls.DataGridComboBoxColumn
    {
    }

    /// <summary>The toolkit's selection units, handed on to WPF's own.</summary>
    public static class DataGridSelectionUnit
    {
        public const System.Windows.Controls.DataGridSelectionUnit Cell = System.Windows.Controls.DataGridSelectionUnit.Cell;
        public const System.Windows.Controls.DataGridSelectionUnit FullRow = System.Windows.Controls.DataGridSelectionUnit.FullRow;
        public const System.Windows.Controls.DataGridSelectionUnit CellOrRowHeader = System.Windows.Controls.DataGridSelectionUnit.CellOrRowHeader;
    }
}
