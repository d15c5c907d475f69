/*
 * Repeats a list of trips at a fixed interval across a time window. Three masked text boxes are
 * bound to one shared TimePeriod, whose validation attributes feed the error provider. On OK the
 * values are validated, and then every trip is copied once per interval step from StartTime
 * through EndTime. Each copy's passing times are shifted so the first trip lands on the step time
 * and the other trips keep their offsets from it. The dialog result tells the caller whether the
 * copies were made.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Bennedik.Validation.Integration.WPF;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using LanvoLor.Domain;
using LanvoLor.Domain.Network;
using LanvoLor.Domain.Schedule;
using Dradetro.WPF.UI.Controls;
using Dradetro.WPF.UI.Converters;
using Trip = LanvoLor.Domain.Schedule.Trip;
using LanvoLor.BusinessLogic;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.BusinessLogic.Schedule;

namespace LanvoLor.GUI.Forms.Trips
{
	/// <summary>
	/// Create periodic trips
	/// </summary>
	public partial class CreatePeriodicTripsWindow : Window
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CreatePeriodicTripsWindow"/> class
		/// </summary>
		/// <param name="glDocument"><see cref="GlDocument"/></param>
		/// <param name="trips">List of <see cref="Trip"/>, the departure time of first <see cref="Trip"/> will don`t change</param>
		public CreatePeriodicTripsWindow(GlDocument glDocument, List<Trip> trips)
		{
			InitializeComponent();

			// Set after InitializeComponent because the setter touches btnOk and btnCancel.
			IsReadOnly = false;
			_isCreated = false;
			_glDocument = glDocument;
			_trips = trips;
			// Must exist before the bindings below, which capture it as their Source.
			_timePeriod = new TimePeriod();

			AddTimeBinding(this.txtStartTime, "StartTime");
			AddTimeBinding(this.txtEndTime, "EndTime");
			AddTimeBinding(this.txtIntervalTime, "IntervalTime");
		}
		#endregion Constructors

		#region Properties

		private bool _isReadOnly;
		/// <summary>
		/// Gets or sets if window is read only
		/// </summary>
		public bool IsReadOnly
		{
			get { return _isReadOnly; }
			// Read-only mode hides OK and relabels Cancel as Close from the application resources.
			set
			{
				_isReadOnly = value;
				if (_isReadOnly)
				{
					btnOk.Visibility = Visibility.Hidden;
					btnCancel.Content = Application.Current.Resources["btnClose"].ToString();
				}
				else
				{
					btnCancel.Content = Application.Current.Resources["btnCancel"].ToString();
					btnOk.Visibility = Visibility.Visible;
				}
			}
		}
		#endregion Properties

		#region Methods

		private void AddTimeBinding(FrameworkElement maskedTextBox, string bindingPath)
		{
			// Shrinks the box by 5 units and applies the shared masked style before binding.
			maskedTextBox.Height -= 5;
			maskedTextBox.Style = (Style)Application.Current.Resources["styleMaskedTextBox"];
			var converter = new IntTimeConverter();
			// The binding is two-way and updates on LostFocus, so a typed value reaches
			// _timePeriod only after the box loses focus; the converter maps between the int
			// property and the text using the "hh:mm" parameter.
			Binding binding = new Binding(bindingPath)
			{
				Source = _timePeriod,
				UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
				Mode = BindingMode.TwoWay,
				Converter = converter,
				ConverterParameter = "hh:mm"
			};
			maskedTextBox.SetBinding(TextBox.TextProperty, binding);
		}

		private void WindowLoaded(object sender, RoutedEventArgs e)
		{
			// Loaded can fire more than once, so the error provider's DataContext is set only on
			// the first load.
			if (!_isCreated)
			{
				_isCreated = true;
				this.errorProvider.DataContext = _timePeriod;
			}
		}

		private void WindowContentRendered(object sender, EventArgs e)
		{
			this.errorProvider.ErrorProviderLoaded(sender, null);
		}

		private readonly GlDocument _glDocument;
		private List<Trip> _trips;
		private TimePeriod _timePeriod;
		private bool _isCreated;

		private void btnOkClick(object sender, RoutedEventArgs e)
		{
			try
			{
				// Moving focus to OK makes the active time box lose focus, so its LostFocus
				// binding pushes the value before validation reads it.
				btnOk.Focus();

				List<string> fieldNames = new List<string>();
				// A non-empty message means at least one field failed; the count of fieldNames
				// picks the singular or plural resource text, and the dialog stays open.
				string errorMessages = MessageErrors.GetMessageErrors(Application.Current.Resources, this.errorProvider, ref fieldNames);
				if (!errorMessages.Equals(string.Empty))
				{
					if (fieldNames.Count == 1)
					{
						Messages.ShowInfoWithDetails(this, this.Title, string.Format(Application.Current.Resources["trips_CreatePeriodicTripsWindowHasError"].ToString(), Utils.GetFieldsErrorMessage(fieldNames)), errorMessages);
					}
					else
					{
						Messages.ShowInfoWithDetails(this, this.Title, string.Format(Application.Current.Resources["trips_CreatePeriodicTripsWindowHasErrors"].ToString(), Utils.GetFieldsErrorMessage(fieldNames)), errorMessages);
					}
					return;
				}
				TripAction tripAction = new TripAction(_glDocument);
				var schedule = _glDocument.Schedule;
				int? timeInterval = _timePeriod.IntervalTime;
				int timeStep = 0;

				// The .Value calls rely on the NotNull rules having passed above. With start 1000,
				// end 1120 and interval 60, the steps are 1000, 1060 and 1120, so each trip is
				// copied three times; if start exceeds end, nothing is copied but the dialog still
				// returns true.
				for (int time = _timePeriod.StartTime.Value; time <= _timePeriod.EndTime.Value; )
				{
					for (int i = 0; i < _trips.Count; i++)
					{
						var sourceTrip = _trips[i];
						int changeStartTimeOfSourceTrip = 0;
						if (i > 0)
						{
							// Later trips keep their departure offset from the first trip: if the
							// first starts at 100 and this one at 130, the offset is 30.
							changeStartTimeOfSourceTrip = sourceTrip.StartTimeInt - _trips[0].StartTimeInt;
						}

						var newTrip = schedule.CreateTrip();
						tripAction.Copy(sourceTrip, newTrip);
						var passingTimes = newTrip.AllOrderedPassingTimes;

						// The copy's first used passing time that has a value is its base time; it
						// stays 0 if there is none.
						int intermediateTimeOfSourceTrip = 0;
						foreach (var passingTime in passingTimes)
						{
							if (passingTime.IsUsed)
							{
								int? passingTimeTime = passingTime.Time;
								if (passingTimeTime != null)
								{
									intermediateTimeOfSourceTrip = passingTime.Time.Value;
									break;
								}
							}
						}

						for (int j = 0; j < passingTimes.Count; j++)
						{
							var passingTime = passingTimes[j];
							if (passingTime != null)
							{
                                // New time = start + trip offset + interval × step + time since
                                // the base. With start 1000, offset 30, interval 60, step 1 and a
                                // passing time 20 after the base, this gives 1110. A null time
                                // stays null through the nullable arithmetic.
                                passingTime.Time = (_timePeriod.StartTime + changeStartTimeOfSourceTrip) + (timeInterval * timeStep) + (passingTime.Time - intermediateTimeOfSourceTrip);
							}
						}
					}

					timeStep++;
					time = time + timeInterval.Value;
				}

				DialogResult = true;
				Close();
			}
			catch (Exception exception)
			{
				// Any exception is reported, and the window stays open with no dialog result set.
				GistErrors.GenericError(this, exception);
			}
		}

		private void btnCancelClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
		#endregion Methods
	}

	/// <summary>
	/// Class that holds validation rules for start time, end time and interval time
	/// </summary>
	class TimePeriod
	{
		[NotNullValidator(MessageTemplate = "0$Domain_TimePeriod_StartTime_Empty")]
		public int? StartTime { get; set; }

		[NotNullValidator(MessageTemplate = "0$Domain_TimePeriod_EndTime_Empty")]
		public int? EndTime { get; set; }

		/// <summary>
		/// The interval is required and must lie between 60 and 359940, both bounds inclusive.
		/// </summary>
		[NotNullValidator(MessageTemplate = "0$Domain_TimePeriod_IntervalTime_Empty")]
		[RangeValidator(60, RangeBoundaryType.Inclusive, 359940, RangeBoundaryType.Inclusive, MessageTemplate = "0$Domain_TimePeriod_IntervalTime_LessThanOne")]
		public int? IntervalTime { get; set; }
	}
}
