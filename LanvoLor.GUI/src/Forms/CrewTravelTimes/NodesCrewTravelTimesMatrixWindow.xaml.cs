using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using Dradetro.WPF.UI.Controls;
using Dradetro.WPF.UI.Converters;

namespace LanvoLor.GUI.Forms.CrewTravelTimes
{
    /// <summary>
    /// The crew travel times of the network as a matrix: one row per node (from), one column per
    /// node (to), each cell the travel time "hh:mm"; an empty cell means no crew travel time.
    /// OK writes the matrix back into the nodes' crew travel times (MainWindow opens it from the
    /// nodes crew travel times command and revalidates the driver duties when it returns true).
    /// </summary>
    public partial class NodesCrewTravelTimesMatrixWindow
    {
        private readonly GlDocument _glDocument;
        private readonly List<Node> _nodes;
        private readonly DataTable _matrix = new DataTable();
        private readonly IntTimeConverter _intTimeConverter = new IntTimeConverter();

        public NodesCrewTravelTimesMatrixWindow(GlDocument glDocument)
        {
            _glDocument = glDocument;
            _nodes = glDocument.Network.Nodes.OrderBy(n => n.Name).ToList();
            InitializeComponent();
        }

        private static string ColumnName(Node node)
        {
            return "N" + node.Id;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            _matrix.Columns.Add("Node", typeof(string));
            foreach (Node node in _nodes)
            {
                _matrix.Columns.Add(ColumnName(node), typeof(string)).Caption = node.Name;
            }
            foreach (Node from in _nodes)
            {
                DataRow row = _matrix.NewRow();
                row["Node"] = from.Name;
                foreach (CrewTravelTime crewTravelTime in from.CrewTravelTimes)
                {
                    if (crewTravelTime.Node != null && _matrix.Columns.Contains(ColumnName(crewTravelTime.Node)))
                    {
                        row[ColumnName(crewTravelTime.Node)] = _intTimeConverter.ConvertIntToTime(crewTravelTime.Duration, "hh:mm");
                    }
                }
                _matrix.Rows.Add(row);
            }
            dataGridMatrix.ItemsSource = _matrix.DefaultView;
        }

        /// <summary>
        /// Node names head the columns (the column names are node ids so that any name binds);
        /// the node column is not edited (the diagonal is not read back).
        /// </summary>
        private void DataGridMatrix_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.Header = _matrix.Columns[e.PropertyName].Caption;
            if (e.PropertyName == "Node")
            {
                e.Column.IsReadOnly = true;
            }
        }

        private void BtnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dataGridMatrix.CommitEdit();
                for (int i = 0; i < _nodes.Count; i++)
                {
                    Node from = _nodes[i];
                    foreach (Node to in _nodes)
                    {
                        if (to == from) continue;
                        object cell = _matrix.Rows[i][ColumnName(to)];
                        int? duration = _intTimeConverter.ConvertTimeToInt(cell == DBNull.Value ? string.Empty : cell.ToString().Trim(), "hh:mm");
                        CrewTravelTime existing = from.CrewTravelTimes.FirstOrDefault(c => c.Node == to);
                        if (duration == null)
                        {
                            if (existing != null) from.RemoveCrewTravelTime(existing);
                        }
                        else if (existing != null)
                        {
                            existing.Duration = duration;
                        }
                        else
                        {
                            from.CreateCrewTravelTime(to, duration);
                        }
                    }
                }
                _glDocument.World.ConfirmChanges();
            }
            catch (Exception ex)
            {
                // A cell that is no time leaves the document as it was.
                _glDocument.World.CancelChanges();
                Messages.ShowError(this, Title, ex.Message);
                return;
            }
            DialogResult = true;
            Close();
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
