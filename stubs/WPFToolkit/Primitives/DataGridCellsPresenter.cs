// Stand-in for the WPF Toolkit DataGrid: the cells presenter of a toolkit row, creating toolkit cells.
namespace Microsoft.Windows.Controls.Primitives
{
    using System.Windows;

    public class DataGridCellsPresenter : System.Windows.Controls.Primitives.DataGridCellsPresenter
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataGridCell();
        }
    }
}
