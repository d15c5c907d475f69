/*
 * Saves and restores window geometry and column layouts as plain strings in a StringCollection.
 * Each entry begins with a type ("Window", "DataGrid" or "FVListView") before the first '_'.
 * Window entries continue as "property:value", and column entries as
 * "controlName-columnKey:width;index". The Update methods read the live window and controls and
 * append entries. The Apply methods split each entry with GetAttributeValue and match it to a
 * control by Name and to a column by SortMemberPath or Field.Name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using DataGrid = Microsoft.Windows.Controls.DataGrid;
// The toolkit grid (stubs/WPFToolkit) derives from WPF's own DataGrid, whose Columns hold WPF's DataGridColumn.
using DataGridColumn = System.Windows.Controls.DataGridColumn;

namespace Dradetro.FieldValues.Gui
{
    public static class WindowDefinitions
    {
        /// <summary>
        /// Splits an entry at the first '_', '-', ':' and ';'. For "DataGrid_grid1-Name:120;2" the
        /// type is "DataGrid", control "grid1", column "Name", columnWidth "120" and columnIndex
        /// "2". For "Window_windowTop:40" the property is "windowTop" and propertyValue is "40". A
        /// control name containing '-', or a column key containing ':', shifts these splits. A
        /// missing or out-of-order delimiter makes Substring throw. An unknown attribute name gives
        /// an empty string.
        /// </summary>
        private static string GetAttributeValue(string attribute, string definition)
        {
            switch (attribute)
            {
                case "type":
                    return definition.Substring(0, definition.IndexOf("_"));
                    
                case "property":
                    return definition.Substring(definition.IndexOf("_") + 1, definition.IndexOf(":") - definition.IndexOf("_") - 1);

                case "propertyValue":
                    return definition.Substring(definition.IndexOf(":") + 1);

                case "control":
                    return definition.Substring(definition.IndexOf("_") + 1, definition.IndexOf("-") - definition.IndexOf("_") - 1);

                case "column":
                    return definition.Substring(definition.IndexOf("-") + 1, definition.IndexOf(":") - definition.IndexOf("-") - 1);

                case "columnWidth":
                    return definition.Substring(definition.IndexOf(":") + 1, definition.IndexOf(";") - definition.IndexOf(":") - 1);
                    
                
                case "columnIndex":
                    return definition.Substring(definition.IndexOf(";") + 1);
                    
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Builds the column entry that GetAttributeValue takes apart. The width is formatted with
        /// the current culture, so it has to be read back under the same culture. A control of any
        /// other type gives an empty string.
        /// </summary>
        private static string GetDefinition(object control, object column, double width, int index)
        {
            string definition = string.Empty;
            if (control is FVListView)
            {
                definition = "FVListView_" + ((FVListView)control).Name +
                             "-" + ((SortableGridViewColumn)column).Field.Name + ":" + width + ";" + index;
            }
            else if (control is DataGrid)
            {
                definition = "DataGrid_" + ((DataGrid)control).Name +
                             "-" + ((DataGridColumn)column).SortMemberPath + ":" + width + ";" + index;
            }
            return definition;
        }

        /// <summary>
        /// moveValues maps a column's current position to its saved position, and only moves to the
        /// same or a lower index are made. Entries are applied in ascending saved index, the order
        /// UpdateFVListViewDefinition writes them, and that rebuilds the order. For example, with
        /// saved order A,B,C and current order C,A,B, A moves from 1 to 0, then B moves from 2 to
        /// 1, and C stays at 2.
        /// </summary>
        private static void MoveColumns(Dictionary<int, int> moveValues, object columns)
        {
            foreach (int i in moveValues.Keys)
            {
                int newIndex;
                if (moveValues.TryGetValue(i, out newIndex) && newIndex <= i)
                {
                    if (columns is GridViewColumnCollection)
                    {
                        ((GridViewColumnCollection)columns).Move(i, newIndex);
                    }
                    else if (columns is ObservableCollection<DataGridColumn>)
                    {
                        ((ObservableCollection<DataGridColumn>)columns).Move(i, newIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the entry to every grid whose Name equals the control part, so grids that share
        /// a name get the same layout.
        /// </summary>
        private static void ApplyDataGridDefinition(IEnumerable<DataGrid> dataGridList, string definition)
        {
            foreach (DataGrid d in dataGridList)
            {
                if (GetAttributeValue("control", definition) == d.Name)
                {
                    ApplyDataGridDefinition(d, definition);
                }
            }
        }

        /// <summary>
        /// Grid columns are keyed by SortMemberPath. A width that fails to parse or is negative is
        /// skipped rather than thrown, and so is such an index. Position is restored through
        /// DisplayIndex, the value UpdateDataGridDefinition saves, so the order of the Columns
        /// collection itself is left alone.
        /// </summary>
        private static void ApplyDataGridDefinition(DataGrid dataGrid, string definition)
        {
            foreach (DataGridColumn c in dataGrid.Columns)
            {
                double width;
                int index;
                if (c.SortMemberPath == GetAttributeValue("column", definition))
                {
                    
                    if (double.TryParse(GetAttributeValue("columnWidth", definition), out width)
                        && width >= 0)
                    {
                        // The double converts implicitly to a pixel DataGridLength.
                        c.Width = width;
                    }
                    if (int.TryParse(GetAttributeValue("columnIndex", definition), out index)
                        && index >= 0)
                    {
                        c.DisplayIndex = index;
                    }
                }
            }
        }

        private static void ApplyFVListViewDefinition(List<FVListView> fVListViewList, string definition)
        {
            foreach (FVListView f in fVListViewList)
            {
                if (GetAttributeValue("control", definition) == f.Name)
                {
                    ApplyFVListViewDefinition(f, definition);
                }
            }
        }

        /// <summary>
        /// List-view columns are keyed by Field.Name, and every column must be a
        /// SortableGridViewColumn or the foreach cast throws. Unlike the grid path, Parse throws on
        /// a malformed width or index. The move is collected and done afterwards in MoveColumns,
        /// because changing Columns during the foreach would make the enumerator throw.
        /// </summary>
        private static void ApplyFVListViewDefinition(FVListView fvListView, string definition)
        {
            Dictionary<int, int> moveValues = new Dictionary<int, int>();

            foreach (SortableGridViewColumn c in ((GridView)fvListView.View).Columns)
            {
                if (c.Field.Name == GetAttributeValue("column", definition))
                {
                    c.Width = Double.Parse(GetAttributeValue("columnWidth", definition),
                                        System.Globalization.CultureInfo.CurrentCulture.NumberFormat);
                    int index = Int32.Parse(GetAttributeValue("columnIndex", definition));
                    moveValues.Add(((GridView)fvListView.View).Columns.IndexOf(c), index);
                }
            }
            MoveColumns(moveValues, ((GridView)fvListView.View).Columns);
        }

        /// <summary>
        /// A null window turns every entry into a no-op. A windowIsMaximized value that
        /// bool.TryParse can't read leaves the flag false, so the window goes Normal. Size and
        /// position use Double.Parse under the current culture and throw on malformed text. Unknown
        /// property names are ignored.
        /// </summary>
        private static void ApplyWindowDefinition(Window window, string definition)
        {
            string property = GetAttributeValue("property", definition);
            if (property == "windowIsMaximized" &&
                window != null)
            {
                bool isWindowMaximized;
                bool.TryParse(GetAttributeValue("propertyValue", definition), out isWindowMaximized);
                
                window.WindowState = isWindowMaximized
                    ? WindowState.Maximized
                    : WindowState.Normal;
            }
            if (window != null)
            {
                switch (property)
                {
                    case "windowWidth":
                        window.Width = Double.Parse(GetAttributeValue("propertyValue", definition));
                        break;

                    case "windowHeight":
                        window.Height = Double.Parse(GetAttributeValue("propertyValue", definition));
                        break;

                    case "windowLeft":
                        window.Left = Double.Parse(GetAttributeValue("propertyValue", definition));
                        break;

                    case "windowTop":
                        window.Top = Double.Parse(GetAttributeValue("propertyValue", definition));
                        break;
                }
            }
        }

        /// <summary>
        /// Sends each entry to the window, grid or list-view handler by its type. Entries of any
        /// other type are ignored, and a null collection does nothing.
        /// </summary>
        public static void ApplyDefinition(StringCollection windowDefinition, Window window, List<DataGrid> dataGridList, List<FVListView> fVListViewList)
        {
            if (windowDefinition != null)
            {
                foreach (string d in windowDefinition)
                {
                    string type = GetAttributeValue("type", d);
                    switch (type)
                    {
                        case "Window":
                            ApplyWindowDefinition(window, d);
                            break;

                        case "FVListView":
                            ApplyFVListViewDefinition(fVListViewList, d);
                            break;

                        case "DataGrid":
                            ApplyDataGridDefinition(dataGridList, d);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Records only the window's rendered width and height, not its state or position. After
        /// that it records every grid column, then every list-view column, skipping any null
        /// argument.
        /// </summary>
        public static StringCollection UpdateDefinition(Window window, List<DataGrid> dataGridList, List<FVListView> fVListViewList)
        {
            StringCollection definition = new StringCollection();

            if (window != null)
            {
                definition.Add("Window_windowWidth:" + window.ActualWidth);
                definition.Add("Window_windowHeight:" + window.ActualHeight);
            }

            if (dataGridList != null)
            {
                UpdateDataGridDefinition(dataGridList, definition);
            }

            if (fVListViewList != null)
            {
                UpdateFVListViewDefinition(fVListViewList, definition);
            }
            
            return definition;
        }

        /// <summary>
        /// When the window is maximized, only the flag is stored, so restoring maximizes it and
        /// leaves the size and position it already has. Otherwise the rendered size and the
        /// position are stored after the flag. Entries are appended to the given collection, which
        /// must not be null.
        /// </summary>
        public static void UpdateWindowDefinition(Window window, StringCollection windowDefinition)
        {
            if (window != null)
            {
                if (window.WindowState == WindowState.Maximized)
                {
                    windowDefinition.Add("Window_windowIsMaximized:" + (true));
                }
                else
                {
                    windowDefinition.Add("Window_windowIsMaximized:" + (false));
                    windowDefinition.Add("Window_windowWidth:" + window.ActualWidth);
                    windowDefinition.Add("Window_windowHeight:" + window.ActualHeight);
                    // A negative Left or Top, such as -8, is saved as 5, so the window comes back
                    // inside the top-left edge.
                    windowDefinition.Add("Window_windowLeft:" + (window.Left >= 0 ? window.Left : 5));
                    windowDefinition.Add("Window_windowTop:" + (window.Top >= 0 ? window.Top : 5));
                }
            }
        }

        /// <summary>
        /// Saves every column of every grid with its rendered width and DisplayIndex, which is what
        /// ApplyDataGridDefinition reads back.
        /// </summary>
        private static void UpdateDataGridDefinition(List<DataGrid> dataGridList, StringCollection windowDefinition)
        {
            foreach (DataGrid d in dataGridList)
            {
                foreach (DataGridColumn c in d.Columns)
                {
                    windowDefinition.Add(GetDefinition(d, c, c.ActualWidth, c.DisplayIndex));
                }
            }
        }

        /// <summary>
        /// List views without a View are skipped. A GridView column has no display index, so its
        /// position in Columns is saved, and the entries are written in ascending order.
        /// </summary>
        private static void UpdateFVListViewDefinition(List<FVListView> fvListViewList, StringCollection windowDefinition)
        {
            foreach (FVListView f in fvListViewList)
            {
                if (f.View != null)
                {
                    foreach (SortableGridViewColumn c in ((GridView)f.View).Columns)
                    {
                        windowDefinition.Add(GetDefinition(f, c, c.ActualWidth, ((GridView)f.View).Columns.IndexOf(c)));
                    }
                }
            }
        }

        /// <summary>
        /// Applies only the Window entries and ignores column entries.
        /// </summary>
        public static void ApplyWindowDefinition(StringCollection windowDefinition, Window window)
        {
            if (windowDefinition != null)
            {
                foreach (string d in windowDefinition)
                {
                    string type = GetAttributeValue("type", d);
                    if (type == "Window")
                    {
                        ApplyWindowDefinition(window, d);
                    }
                }
            }
        }

        /// <summary>
        /// Works like the two-argument overload but writes into a new collection.
        /// </summary>
        public static StringCollection UpdateWindowDefinition(Window window)
        {
            StringCollection definition = new StringCollection();
            UpdateWindowDefinition(window, definition);
            
            return definition;
        }
    }
}
