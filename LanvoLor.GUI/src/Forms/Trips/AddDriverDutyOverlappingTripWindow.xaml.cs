/*
 * Shows a dialog for trips in TripsList that overlap their OverlappingTrip and lets the user
 * choose the break time between the two. A lone trip's OverlappingTripControl goes straight into
 * row 3 of gridMain; several trips each get their own tab holding a padded grid. On OK, the time
 * shown in each control becomes the end of the earlier trip and the start of the later one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Controls;
using Dradetro.WPF.UI.Converters;

using LanvoLor.BusinessLogic.Generic;

namespace LanvoLor.GUI.Forms.Trips {
	/// <summary>
	/// Interaction logic for AddDriverDutyOverlappingTripWindow.xaml
	/// </summary>
	public partial class AddDriverDutyOverlappingTripWindow : Window {

		public AddDriverDutyOverlappingTripWindow() {
			InitializeComponent();
		}

		/// <summary>
		/// Must be set before the window loads, since Window_Loaded reads its Count.
		/// </summary>
		public List<Trip> TripsList { get; set; }

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			if(this.TripsList.Count == 1) {
				AddOverlappingTripControl(this.gridMain, TripsList[0], 3);
				this.lblMessage.Content = Application.Current.Resources["trip_OverlappingTrip_MessageTrip"].ToString();
			} else {
				this.lblMessage.Content = Application.Current.Resources["trip_OverlappingTrip_MessageTrips"].ToString();
				TabControl tabControl = new TabControl() { Background = (Brush)Application.Current.Resources["tabControlBackground"], Foreground = (Brush)Application.Current.Resources["tabControlForeground"] };
				tabControl.SetValue(Grid.RowProperty, 3);
				tabControl.SetValue(Grid.ColumnProperty, 1);
				for(int i = 0; i < TripsList.Count; i++) {
					Trip trip = TripsList[i];
					TabItem tabItem = new TabItem() { Header = string.Format("{0} {1}", Application.Current.Resources["trip_OverlappingTrip_TabItemTitle"], (i + 1)), Background = (Brush)Application.Current.Resources["tabControlBackground"], Foreground = (Brush)Application.Current.Resources["tabControlForeground"] };
					Grid grid = new Grid();
					// Rows and columns of 10 pixels pad the star-sized cell at row 1, column 1,
					// where the control is placed.
					grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(10) });
					grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
					grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(10) });
					grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10) });
					grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
					grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10) });
					AddOverlappingTripControl(grid, trip, 1);
					tabItem.Content = grid;
					tabControl.Items.Add(tabItem);
				}
				this.gridMain.Children.Add(tabControl);
			}

		}

		private void AddOverlappingTripControl(Grid grid, Trip trip1, int row) {
			Trip trip2 = trip1.OverlappingTrip;
			if(trip2 == null) {
				return;
			}
			// Orders the pair so trip1 starts earlier; for example, if the list trip starts at 480
			// and its overlapping trip at 450, they swap and the flag becomes false.
			bool trip1ComesFirst = true;
			if(trip1.StartTimeInt > trip2.StartTimeInt) {
				Trip tmp = trip2;
				trip2 = trip1;
				trip1 = tmp;
				trip1ComesFirst = false;
			}
			// The overlap runs from the later start to the earlier end: for trips 420–540 and
			// 500–600, minTime is 500 and maxTime is 540.
			int minTime = trip2.StartTimeInt;
			int maxTime = trip1.EndTimeInt;
			OverlappingTripControl overlappingTripControl = new OverlappingTripControl(trip1.Name, trip2.Name, trip1.DriverDutyList[0].Name, minTime, maxTime, trip1ComesFirst);
			overlappingTripControl.SetValue(Grid.RowProperty, row);
			overlappingTripControl.SetValue(Grid.ColumnProperty, 1);
			grid.Children.Add(overlappingTripControl);
		}

		private void btnOk_Click(object sender, RoutedEventArgs e) {
			try {
				this.btnOk.Focus();
				if(this.TripsList.Count == 1) {
					UpdateTripsTime(this.gridMain, TripsList[0]);
				} else {
					// Tabs were added in TripsList order, so tab index t maps to TripsList[t].
					for(int i = 0; i < this.gridMain.Children.Count; i++) {
						object obj = this.gridMain.Children[i];
						if(obj is TabControl) {
							TabControl tabControl = (TabControl)obj;
							for(int t = 0; t < tabControl.Items.Count; t++) {
								TabItem tabItem = (TabItem)tabControl.Items[t];
								UpdateTripsTime((Grid)tabItem.Content, TripsList[t]);
							}
						}
					}
				}
				// Reached only if every update succeeds; on an exception the error is reported and
				// the window stays open.
				this.DialogResult = true;
				this.Close();
			} catch(Exception ex) {
				GistErrors.GenericError(this, ex);
			}
		}

		private void UpdateTripsTime(Grid grid, Trip trip) {
			IntTimeConverter intTimeConverter = new IntTimeConverter();
			foreach(object obj in grid.Children) {
				if(obj is OverlappingTripControl) {
					OverlappingTripControl overlappingTripControl = (OverlappingTripControl)obj;
					// Parses the displayed break time, in "hh:mm" form, into the integer time
					// format the trips use.
					int? newTime = intTimeConverter.ConvertTimeToInt(overlappingTripControl.lblCurrentBreakTime.Content.ToString(), "hh:mm");
					Trip trip1 = trip;
					Trip trip2 = trip1.OverlappingTrip;
					// Repeats the start-time ordering from AddOverlappingTripControl so the
					// earlier trip ends and the later trip starts at the same chosen time.
					if(trip1.StartTimeInt > trip2.StartTimeInt) {
						Trip tmp = trip2;
						trip2 = trip1;
						trip1 = tmp;
					}
					trip1.EndTimeInt = newTime.Value;
					trip2.StartTimeInt = newTime.Value;
				}
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e) {
			// Leaves the trips unchanged.
			this.DialogResult = false;
			this.Close();
		}
	}
}
