/*
 * Partial part of the ribbon main window that holds its state: the loaded file, change and save
 * flags, the selected driver and vehicle duties, the progress bar, filtering flags and the zoom
 * command bindings. Zoom locking is passed through to the trips schedule control. The recent-files
 * list is created the first time it is asked for. Turning undo/redo off also clears its history
 * and disables the quick undo and redo buttons.
 */
namespace LanvoLor.GUI {
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.Deployment.Application;
	using System.IO;
	using System.IO.Ports;
	using System.Runtime.Serialization.Formatters.Binary;
	using System.Security.Policy;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Forms;
	using System.Windows.Input;
	using System.Windows.Media.TextFormatting;
	using System.Windows.Resources;
	using System.Windows.Shell;
	using Bennedik.Validation.Integration.WPF;
	using Microsoft.Practices.EnterpriseLibrary.Validation;
	using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
	using Microsoft.Windows.Controls.Ribbon;
	using Dradetro.FieldValues;
	using Dradetro.FieldValues.Base;
	using Dradetro.FieldValues.Changes;
	using Dradetro.FieldValues.Gui;
	using LanvoLor.BusinessLogic;
	using LanvoLor.Domain;
	using LanvoLor.Domain.Network;
	using LanvoLor.Domain.Schedule;
	using LanvoLor.GUI.Properties;
	using LanvoLor.GUI.SplashScreen;
	using LanvoLor.Import;
	using Dradetro.GraphicElements.Controls;

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : RibbonWindow {
		internal GlElements _glElements;
		GLAdinManager _glAddinManager;
		public ScheduleControlsDisabled? ScheduleControlsZoomDisabled { get; set; }

		/// <summary>
		/// Has no field of its own: each read and write goes to the trips schedule control inside
		/// scheduleContainer. The value is that control's state, and the control must exist before
		/// this property is used.
		/// </summary>
		public bool ZoomDisabled {
			get {
				return scheduleContainer.TripsScheduleControl.ZoomDisabled;
			}
			set {
				scheduleContainer.TripsScheduleControl.ZoomDisabled = value;
			}
		}
		public CommandBinding ZoomInCommandBinding { get; set; }
		public CommandBinding ZoomOutCommandBinding { get; set; }
		public CommandBinding ZoomOutHoursCommandBinding { get; set; }
		public CommandBinding ZoomInHoursCommandBinding { get; set; }
		public CommandBinding ZoomInLevelsCommandBinding { get; set; }
		public CommandBinding ZoomOutLevelsCommandBinding { get; set; }
		public CommandBinding ZoomAdjustBestCommandBinding { get; set; }
		public CommandBinding ZoomAdjustLastVerticallyCommandBinding { get; set; }
		public CommandBinding ZoomAdjustWidthCommandBinding { get; set; }
		private bool _fileOpen;
		private RecentFiles.MostRecentUsedFiles _mostRecentUsedFiles;

		/// <summary>
		/// Gets the most recent used files.
		/// </summary>
		/// <value>The most recent used files.</value>
		private RecentFiles.MostRecentUsedFiles MostRecentUsedFiles {
			get {
				// Lazy creation: the first read builds the list, and later reads return that same
				// instance. No lock is taken around the check.
				if (_mostRecentUsedFiles == null) {
					_mostRecentUsedFiles = new RecentFiles.MostRecentUsedFiles();
				}
				return _mostRecentUsedFiles;
			}
		}
		private bool _isChanged;
		private bool _isSaving;
		public bool AutoAdjust { get; set; }
		private bool _isNewDoc;
		private bool _isStartNull;
		private bool _isNewLicense;
		private int _resizeCount;
		public string SelectedFilePath { get; set; }
		public string CurrentFilePath { get; set; }
		public FileStream CurrentFileStream { get; set; }
		internal Dradetro.GraphicElements.Controls.Duties.ValidationPopup _validationPopup;
		private LanvoLor.Domain.Schedule.DriverDuty _selectedDriverDuty;
		private LanvoLor.Domain.Schedule.VehicleDuty _selectedVehicleDuty;
		/// <summary>
		/// A plain wrapper over its backing field. Setting it only stores the duty and triggers no
		/// other update.
		/// </summary>
		internal LanvoLor.Domain.Schedule.DriverDuty SelectedDriverDuty {
			get {
				return _selectedDriverDuty;
			}
			set {
				_selectedDriverDuty = value;
			}
		}
		internal LanvoLor.Domain.Schedule.VehicleDuty SelectedVehicleDuty {
			get {
				return _selectedVehicleDuty;
			}
			set {
				_selectedVehicleDuty = value;
			}
		}
		/// <summary>
		/// Internal, so other code in the assembly can reach the progress bar and its step counter
		/// directly.
		/// </summary>
		internal System.Windows.Controls.ProgressBar _progressBar;
		internal int _progressBarCurrentStep;

		private bool IsFilteringDriverDuties { get; set; }
		internal bool IsFilteringLines { get; set; }
		private bool IsFilteringVehicleDuties { get; set; }
		/// <summary>
		/// Gets or sets the last time where the autorecover was performed.
		/// </summary>
		/// <value>The last auto recover time.</value>
		private DateTime LastAutoRecoverTime { get; set; }

		/// <summary>
		/// Gets or sets the trips nodes heights.
		/// </summary>
		/// <value>The trips nodes heights.</value>
		protected internal OrderedDictionary TripsNodesHeights { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is undo redo enabled.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if this instance is undo redo enabled; otherwise, <c>false</c>.
		/// </value>
		public bool IsUndoRedoEnabled {
			get { return _isUndoRedoEnabled; }
			set {
				_isUndoRedoEnabled = value;
				// Turning undo/redo off empties both history stacks and disables both quick
				// buttons. Turning it back on restores neither the history nor the buttons.
				// Setting false again only clears stacks that are already empty.
				if (!_isUndoRedoEnabled) {
					_undos.Clear();
					_redos.Clear();
					ribbonButtonQuickUndo.IsEnabled = false;
					ribbonButtonQuickRedo.IsEnabled = false;
				}
			}
		}
	}
}
