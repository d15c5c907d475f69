using System.Windows;
using Dradetro.GraphicElements.Controls.Trips.Model;

namespace Dradetro.GraphicElements.Controls
{
	/// <summary>
	/// Interaction logic for WindowMain.xaml
	/// </summary>
	public partial class WindowMain : Window
	{
		#region Methods

		/// <summary>
		/// Constructor, intializes the component
		/// and the model.
		/// </summary>
		public WindowMain()
		{
			InitializeComponent();
			
			// A model must be set on the trips control before Start draws the objects.
			scheduleContainer.tripsScheduleControl.TripsList = new TripsList();

			// Draw all Objects.
			scheduleContainer.Start();
			
			// Horizontal scrolling waits until the window is loaded, since layout sizes are not
			// known in the constructor.
			Loaded += new RoutedEventHandler(WindowLoaded);
		}

		private void WindowLoaded(object sender, RoutedEventArgs e)
		{
			scheduleContainer.SetHorizontalScroll(100);
		}

		/// <summary>
		/// OnClick function.
		/// </summary>
		/// <param name="sender">
		/// object who triggered the click.
		/// </param>
		/// <param name="e">Information about the event.</param>
		private void button1_Click(object sender, RoutedEventArgs e)
		{
		}
		#endregion
	}
}
