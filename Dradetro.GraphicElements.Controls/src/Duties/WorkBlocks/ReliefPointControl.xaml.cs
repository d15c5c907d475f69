/*
 * Shows a relief point as a dashed vertical line, with a time label and a node label whose
 * background turns transparent when there is no node name.
 */
using System.Windows.Controls;
using System.Windows.Media;
using Dradetro.GraphicElements.Controls.Duties.Model;

namespace Dradetro.GraphicElements.Controls.Duties.WorkBlocks
{
    /// <summary>
    /// Interaction logic for ReliefPointControl.xaml
    /// </summary>
    public partial class ReliefPointControl : UserControl
    {
        public bool UpdatedLeftProperty { get; set; }

        #region Properties

        public int Time { get; set; }

        public int DutyId { get; set; }

        public ReliefPoint ReliefPoint { get; set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Fixed value of 150, not derived from the control's actual width.
        /// </summary>
        public double HalfWidth
        {
            get { return 150; }
        }

        /// <summary>
        /// Write-only; sets the length of the dashed line downward from its top.
        /// </summary>
        public double Y2
        {
            set { polylineDashed.Y2 = value; }
        }

        #endregion

        #region Constructors

        public ReliefPointControl()
        {
            InitializeComponent();

            //center the line
            polylineDashed.X1 = 0;
            // With X1, X2 and Y1 at zero, the line runs straight down from the control's origin,
            // and only Y2 sets its length.
            polylineDashed.Y1 = 0;
            polylineDashed.X2 = 0;
        }

        #endregion Constructors

        #region Public Methods

        public void SetLabels(string time, string nodeShortName)
        {
            lblTime.Text = time;
            lblNode.Text = nodeShortName;

            // Only an exact empty string gives a transparent background, so no white box shows
            // behind an empty label; null or any other text gets white.
            lblNode.Background = nodeShortName == string.Empty ? new SolidColorBrush(Colors.Transparent) : new SolidColorBrush(Colors.White);
        }

        #endregion Public Methods
    }
}
