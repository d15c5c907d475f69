using System.Windows;
using System.Windows.Controls;

namespace Dradetro.GraphicElements.Controls
{
	/// <summary>
	/// Interaction logic for WorkSchedule.xaml
	/// </summary>
	public partial class WorkSchedule : UserControl
	{
		/// <summary>
		/// Only loads the XAML; this control has no logic of its own.
		/// </summary>
		public WorkSchedule()
		{
			InitializeComponent();
		}
	}
}
