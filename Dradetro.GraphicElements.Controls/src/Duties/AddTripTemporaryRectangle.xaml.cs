/*
 * Code-behind for a dashed placeholder rectangle that shows a trip's start and end times and,
 * optionally, its start and end node names; callers drive it only through setters and nothing is
 * read back.
 */
using System.Windows.Controls;

namespace Dradetro.GraphicElements.Controls.Duties
{
    /// <summary>
    /// Interaction logic for AddTripTemporaryRectangle.xaml
    /// </summary>
    public partial class AddTripTemporaryRectangle : UserControl
    {
        #region Public properties
        
        /// <summary>
        /// Write-only switch for the node-name row: false collapses the row and both node labels,
        /// and true restores them.
        /// </summary>
        public bool IsWorkBlockEdgesVisible
        {
            set
            {
                if (!value)
                {
                    rowNodesNames.Height = new System.Windows.GridLength(0);
                    lblStartNode.Visibility = System.Windows.Visibility.Collapsed;
                    lblEndNode.Visibility = System.Windows.Visibility.Collapsed;
                } else
                {
                    // A default GridLength has unit type Auto, so the row sizes to its labels
                    // again instead of staying at zero height.
                    rowNodesNames.Height = new System.Windows.GridLength();
                    lblStartNode.Visibility = System.Windows.Visibility.Visible;
                    lblEndNode.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        #endregion

        #region Constructor

        public AddTripTemporaryRectangle()
        {
            InitializeComponent();
        }

        #endregion

        #region Public methods

        public void SetRectangleOpacity(double opacity)
        {
            rectAddTripDashed.Opacity = opacity;
        }

        /// <summary>
        /// Both texts are shown exactly as given, so any time formatting is up to the caller.
        /// </summary>
        public void SetLabels(string startTime, string endTime)
        {
            lblStartTime.Text = startTime;
            lblEndTime.Text = endTime;
        }

        public void SetNodes(string startNode, string endNode)
        {
            lblStartNode.Text = startNode;
            lblEndNode.Text = endNode;
        }

        #endregion
    }
}
