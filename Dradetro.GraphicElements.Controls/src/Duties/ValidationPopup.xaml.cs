using System.Windows;

namespace Dradetro.GraphicElements.Controls.Duties
{
    /// <summary>
    /// Tool window showing the validation state of the selected duty: its state lamp, a one-line
    /// state text and the full list of validation messages. Missing from the shipped sources;
    /// written from its callers (ScheduleContainer.StartValidationPopup and the main window).
    /// </summary>
    public partial class ValidationPopup : Window
    {
        public ValidationPopup()
        {
            InitializeComponent();
        }

        public void SetContent(Levels.TrafficLight.TrafficLight.States state, string stateText, string stateContent)
        {
            ((Levels.TrafficLight.TrafficLight)Resources["validationTrafficLight"]).State = state;
            txtStateText.Text = stateText;
            txtStateContent.Text = stateContent;
        }
    }
}
