using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.BusinessLogic.Generic;

namespace LanvoLor.GUI.Forms.CrewTravelTimes
{
    /// <summary>
    /// The crew travel times between the nodes as a matrix: a row per node the crew leaves from, a
    /// column per node it goes to, each cell the travel time in minutes (empty: none). OK stores
    /// the changed cells in the nodes' crew travel times and confirms the changes.
    /// </summary>
    public partial class NodesCrewTravelTimesMatrixWindow
    {
        private readonly GlDocument _glDocument;
        private readonly List<Node> _nodes;
        private readonly DataTable _matrix;

        public NodesCrewTravelTimesMatrixWindow(GlDocument glDocument)
        {
            InitializeComponent();
            _glDocument = glDocument;
            _nodes = glDocument.Network.Nodes.OrderBy(node => node.Name).ToList();

            _matrix = new DataTable();
            _matrix.Columns.Add(" ", typeof(string)).ReadOnly = true;
            foreach (Node node in _nodes)
                _matrix.Columns.Add("N" + node.Id, typeof(int)).Caption = node.Name;

            foreach (Node fromNode in _nodes)
            {
                DataRow row = _matrix.NewRow();
                row[0] = fromNode.Name;
                foreach (CrewTravelTime crewTravelTime in fromNode.CrewTravelTimes)
                {
                    if (crewTravelTime.Duration.HasValue && _matrix.Columns.Contains("N" + crewTravelTime.Node.Id))
                        row["N" + crewTravelTime.Node.Id] = crewTravelTime.Duration.Value / 60;
                }
                _matrix.Rows.Add(row);
            }

            dataGridMatrix.AutoGeneratingColumn += (sender, e) => e.Column.Header = _matrix.Columns[e.PropertyName].Caption;
            dataGridMatrix.ItemsSource = _matrix.DefaultView;
        }

        private void btnOkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                dataGridMatrix.CommitEdit(System.Windows.Controls.DataGridEditingUnit.Row, true);
                for (int i = 0; i < _nodes.Count; i++)
                {
                    Node fromNode = _nodes[i];
                    DataRow row = _matrix.Rows[i];
                    foreach (Node toNode in _nodes)
                    {
                        object cell = row["N" + toNode.Id];
                        int? duration = cell == DBNull.Value ? (int?)null : (int)cell * 60;
                        CrewTravelTime crewTravelTime = fromNode.CrewTravelTimes.FirstOrDefault(ctt => ctt.Node == toNode);
                        if (crewTravelTime == null)
                        {
                            if (duration.HasValue)
                                fromNode.CreateCrewTravelTime(toNode, duration);
                        }
                        else if (!duration.HasValue)
                        {
                            fromNode.RemoveCrewTravelTime(crewTravelTime);
                        }
                        else if (crewTravelTime.Duration != duration)
                        {
                            crewTravelTime.Duration = duration;
                        }
                    }
                }
                _glDocument.World.ConfirmChanges();
                DialogResult = true;
            }
            catch (Exception ex)
            {
                GistErrors.GenericError(this, ex);
            }
        }
    }
}
