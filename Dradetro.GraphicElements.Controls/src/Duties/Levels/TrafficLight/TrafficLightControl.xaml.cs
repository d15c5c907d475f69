using System.Windows.Controls;

namespace Dradetro.GraphicElements.Controls.Duties.Levels.TrafficLight
{
    /// <summary>
    /// The state lamp of a duty row: an ellipse filled from the bound TrafficLight's State, with
    /// the validation message as its tooltip. Missing from the shipped sources; written from its
    /// callers (DutyLevelControl and the duty control).
    /// </summary>
    public partial class TrafficLightControl : UserControl
    {
        public string PopUpMessage
        {
            get { return myEllipse.ToolTip as string; }
            set { myEllipse.ToolTip = string.IsNullOrEmpty(value) ? null : value; }
        }

        public TrafficLightControl()
        {
            InitializeComponent();
        }
    }
}
