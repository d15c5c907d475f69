/*
 * Dialog window that hands its entity type, list mode and both element sets straight to the
 * selector control declared in its markup; none of them are stored here. OK and Cancel set
 * DialogResult, so ShowDialog returns true or false.
 */
using System.Collections;
using System.Windows;
using Dradetro.FieldValues.Base;

namespace Dradetro.FieldValues.Gui
{
	/// <summary>
	/// Interaction logic for FVVerticalSelectorWindow.xaml
	/// </summary>
	public partial class FVVerticalSelectorWindow
	{
		#region Constructors

		public FVVerticalSelectorWindow()
		{
			InitializeComponent();
		}		

		#endregion


		#region Properties

		public EntityType EntityType
		{
			get{ return selector.EntityType;}
			set{ selector.EntityType = value;}
		}

		public bool IsList
		{
			get{ return selector.IsList;}
			set {selector.IsList = value;}
		}

		public IEnumerable AvailableElements
		{
			get{ return selector.AvailableElements;}
			set {selector.AvailableElements = value;}
		}

		public IEnumerable CurrentElements
		{
			get{ return selector.CurrentElements;}
			set {selector.CurrentElements = value;}
		}

		#endregion

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// DialogResult is set before closing so that ShowDialog reports the cancel as false.
			this.DialogResult = false;
			this.Close();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}
	}
}
