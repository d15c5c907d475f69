/*
 * Runs one planning algorithm against the world in a progress window. Generate serializes the
 * world and starts a BackgroundWorker. DoWork rebuilds a private copy of the world, has the
 * adapter turn it into algorithm input, runs the algorithm and returns the result as a string.
 * Progress from the algorithm and the adapter is forwarded through ReportProgress to
 * UpdateProgressBar on the UI thread. There, an E_, W_ or I_ prefix chooses the label colour.
 * RunWorkerCompleted deserializes the result, and the adapter's AlgorithmToOutput replaces the
 * held world. RunAlgorithm must be set before the window loads: it decides whether generation
 * starts on its own or waits for the Generate button.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LanvoLor.Domain;
using Dradetro.FieldValues.Changes;
using Dradetro.WPF.UI.Controls;
using Dradetro.WPF.UI;
using Dradetro.PlanningAlgorithmIntegration.Base;
using Dradetro.PlanningAlgorithmIntegration.Interfaces;
using ProgressChangedEventHandler = Dradetro.PlanningAlgorithmIntegration.Base.ProgressChangedEventHandler;
using ProgressChangedEventArgs = Dradetro.PlanningAlgorithmIntegration.Base.ProgressChangedEventArgs;

namespace Dradetro.PlanningAlgorithmAdapter.GL.UI
{
    /// <summary>
    /// Interaction logic for VehiclesAlgorithmsWindow.xaml
    /// </summary>
    public partial class VehiclesAlgorithmsWindow : System.Windows.Window
    {
        /// <summary>
        /// Name of the UI culture of the thread that built the window; DoWork applies it to both
        /// the UI culture and the culture of the worker thread.
        /// </summary>
        string _culture;
        /// <summary>
        /// Read in Window_Loaded and Window_ContentRendered: true starts generation as soon as
        /// content is rendered and hides Generate and Config; false collapses the progress rows
        /// until Generate is clicked.
        /// </summary>
        private bool _runAlgorithm;
        private readonly IPlanningAlgorithmAdapter _planningAlgorithmAdapter;
        /// <summary>
        /// The caller's world. The worker only sees a serialized copy of it; after a run that is
        /// neither failed nor cancelled, this field is replaced by the adapter's output.
        /// </summary>
        private GlWorld _world;
        /// <summary>
        /// Makes Window_Loaded apply its layout only on the first Loaded event.
        /// </summary>
        private bool _isCreated;
        private IPlanningAlgorithm _planningAlgorithm;
        private BackgroundWorker _backgroundWorker;
        private GlGlobalParameters _glGlobalParameters;
        /// <summary>
        /// Once set, later W_ messages and the final green are skipped, so a red label stays red.
        /// </summary>
        private bool _isErrorReported;
        /// <summary>
        /// Once set, the final green is skipped, so a yellow label stays yellow.
        /// </summary>
        private bool _isWarningReported;

        /// <summary>
        /// DoWork and ProgressChanged are wired here, while RunWorkerCompleted is attached in
        /// Generate; cancellation is enabled so btnCancel can request it.
        /// </summary>
        public VehiclesAlgorithmsWindow(IPlanningAlgorithmAdapter planningAlgorithmAdapter, IPlanningAlgorithm planningAlgorithm,GlWorld world)
        {
            InitializeComponent();
            _culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            _planningAlgorithmAdapter = planningAlgorithmAdapter;
            _world = world;
            _planningAlgorithm = planningAlgorithm;
            IsGenerated = false;
            _isCreated = false;
            this.Title = planningAlgorithm.AlgorithmWindowLabel;
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            _backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(BackgroundWorker_ProgressChanged);
            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;
            progress.Value = 0;
        }

        /// <summary>
        /// Read on the worker thread, and only when the adapter's label is "GenT", as the second
        /// element of the input array.
        /// </summary>
        public GlGlobalParameters GlGlobalParameters
        {
            get { return _glGlobalParameters; }
            set { _glGlobalParameters = value; }
        }

        public bool RunAlgorithm
        {
            get { return _runAlgorithm; }
            set { _runAlgorithm = value; }
        }

        /// <summary>
        /// Set to true as soon as Generate starts, so it stays true after a failed or cancelled
        /// run; Window_Closing copies it into DialogResult.
        /// </summary>
        public bool IsGenerated{get;set;}

        /// <summary>
        /// Set after the adapter's configuration UI returns without throwing, whatever the user did
        /// in it.
        /// </summary>
        public bool IsConfigurationChanged { get; set; }

        public GlWorld GlWorld
        {
            get { return _world; }
            set { _world = value; }
        }

        public object Result{get;private set;}

        
        /// <summary>
        /// Exceptions raised while serializing the world or starting the worker are shown in an
        /// error dialog instead of escaping to the button or render handler.
        /// </summary>
        private void Generate()
        {
            try
            {
                btnCancel.Visibility = Visibility.Visible;
                IsGenerated = true;
                // DoWork reads this list by position: 0 is the algorithm, 1 the adapter, 2 the
                // world, which it casts to byte[]. The live _world object never reaches the worker
                // thread.
                List<Object> parameters = new List<Object>()
                {
                    _planningAlgorithm,
                    _planningAlgorithmAdapter,
                    DomainUtils.SaveXMLToMemoryStream(_world)
                };
                // Each call to Generate adds another subscription to RunWorkerCompleted.
                _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(BackgroundWorker_RunWorkerCompleted);
                // BackgroundWorker throws InvalidOperationException if it is already busy; that
                // lands in the catch below.
                _backgroundWorker.RunWorkerAsync(parameters);
            }
            catch (Exception ex)
            {
                Messages.ShowErrorWithDetails(this, this.Title, ex.Message, ex.ToString());
            }            
        }

        /// <summary>
        /// In manual mode the progress column and rows are shrunk to zero, so only the buttons
        /// show; btnGenerate_Click restores the same rows with their real sizes.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!_isCreated)
            {
                _isCreated = true;
                if (this.RunAlgorithm)
                {
                    btnGenerate.Visibility = Visibility.Hidden;
                    btnConfig.Visibility = Visibility.Hidden;
                }
                else
                {
                    columnStar.Width = new GridLength(0);
                    rowLabelProgress.Height = new GridLength(0);
                    rowAfterLabelProgress.Height = new GridLength(0);
                    rowProgress.Height = new GridLength(0);
                    rowAfterProgress.Height = new GridLength(0);
                    rowAfterDetails.Height = new GridLength(0);
                    rowDetails.MinHeight = 0;
                    rowDetails.Height = new GridLength(0);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it touches no controls and reports only through
        /// ReportProgress. The second argument of each ReportProgress is an increment, not an
        /// absolute value. On success the fixed steps add 10+10+10+10+30 here and 10+10+10 on
        /// completion, which is 100, plus whatever the algorithm and adapter report.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            //Need to set culture in new thread
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(_culture);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(_culture);

            List<object> parameters = (List<object>)e.Argument;
            
            PlanningAlgorithm planningAlgorithm = (PlanningAlgorithm)parameters[0];
            Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter planningAlgorithmAdapter = (Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter)parameters[1];
            
            //Copy created from window to isolate the original from being changed
            GlWorld glWorld = new GlWorld(false);
            // Loads the bytes from Generate into a fresh GlWorld, so the adapter and the algorithm
            // work only on this copy.
            DomainUtils.OpenXML(glWorld, (byte[])parameters[2]);
            lock(glWorld)
            {
                
                // If either object is null, e.Result stays null and RunWorkerCompleted falls back
                // to the unchanged _world.
                if (planningAlgorithmAdapter != null && planningAlgorithm!=null)
                {
                    // Both sources raise their events on this worker thread; Addin_ProgressChanged
                    // passes them on through ReportProgress so they reach the UI thread.
                    planningAlgorithm.ProgressChanged+= new ProgressChangedEventHandler(Addin_ProgressChanged);
                    planningAlgorithmAdapter.ProgressChanged+= new ProgressChangedEventHandler(Addin_ProgressChanged);
                    // This first message has no prefix, so UpdateProgressBar shows it unchanged.
                    _backgroundWorker.ReportProgress(10, Application.Current.Resources["algorithmGenerateReport_Starting"].ToString());
                    // Cancellation is checked only between steps: a cancel during InputToAlgorithm
                    // or Generate takes effect after that call returns, and its result is
                    // discarded. Every exit unsubscribes both handlers; a new delegate with the
                    // same target and method removes the earlier one.
                    if (_backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        _backgroundWorker.ReportProgress(90, String.Format("W_{0}", Application.Current.Resources["algorithmGenerateReport_Canceling"].ToString()));
                        planningAlgorithm.ProgressChanged -= new ProgressChangedEventHandler(Addin_ProgressChanged);
                        planningAlgorithmAdapter.ProgressChanged -= new ProgressChangedEventHandler(Addin_ProgressChanged);
                        return;
                    }
                    _backgroundWorker.ReportProgress(10, String.Format("I_{0}", Application.Current.Resources["algorithmGenerateReport_CreatingInput"].ToString()));
                    planningAlgorithmAdapter.Resources = this.Resources;
                    object input;
                    // The "GenT" adapter takes an object array of the world copy and the global
                    // parameters; every other adapter takes the world copy alone.
                    if (planningAlgorithmAdapter.AlgorithmLabel == "GenT")
                    {
                        input = planningAlgorithmAdapter.InputToAlgorithm(new object[] { glWorld, _glGlobalParameters });
                    }
                    else
                    {
                        input = planningAlgorithmAdapter.InputToAlgorithm(glWorld);
                    }
                    if (_backgroundWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        _backgroundWorker.ReportProgress(80, String.Format("W_{0}", Application.Current.Resources["algorithmGenerateReport_Canceling"].ToString()));
                        planningAlgorithm.ProgressChanged -= new ProgressChangedEventHandler(Addin_ProgressChanged);
                        planningAlgorithmAdapter.ProgressChanged -= new ProgressChangedEventHandler(Addin_ProgressChanged);
                        return;
                    }
                    _backgroundWorker.ReportProgress(10, String.Format("I_{0}", Application.Current.Resources["algorithmGenerateReport_InputCreated"].ToString()));

                    _backgroundWorker.ReportProgress(10, String.Format("I_{0}", Application.Current.Resources["algorithmGenerateReport_Generating"].ToString()));
                    object result;
                    try
                    {
                        // Only GenerationException is caught below; any other exception leaves
                        // DoWork and arrives as e.Error in RunWorkerCompleted.
                        result = planningAlgorithm.Generate(input);
                        if (_backgroundWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            _backgroundWorker.ReportProgress(60, String.Format("W_{0}", Application.Current.Resources["algorithmGenerateReport_Canceling"].ToString()));
                            planningAlgorithm.ProgressChanged -= new ProgressChangedEventHandler(Addin_ProgressChanged);
                            planningAlgorithmAdapter.ProgressChanged -= new ProgressChangedEventHandler(Addin_ProgressChanged);
                            return;
                        }
                        _backgroundWorker.ReportProgress(30, String.Format("I_{0}", Application.Current.Resources["algorithmGenerateReport_FinishedGeneration"].ToString()));
                    }
                    catch (GenerationException ex)
                    {
                        // A null result still goes to SerializeToString below. The error message
                        // is wrapped in line breaks and adds 100 to the bar.
                        result = null;
                        _backgroundWorker.ReportProgress(100, String.Format("E_\n{0}\n", ex.Message));
                    }

                    // The result crosses back to the UI thread as a string, and RunWorkerCompleted
                    // turns it back with DeserializeFromString on the same adapter.
                    e.Result = planningAlgorithmAdapter.SerializeToString(result);
                    planningAlgorithmAdapter.ProgressChanged -= new ProgressChangedEventHandler(Addin_ProgressChanged);
                    planningAlgorithm.ProgressChanged -= new ProgressChangedEventHandler(Addin_ProgressChanged);
                }
            }
        }

        /// <summary>
        /// Every ReportProgress call in this class passes a string as UserState.
        /// </summary>
        private void BackgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            int progressPercentage = e.ProgressPercentage;
            string userState = e.UserState.ToString();
            UpdateProgressBar(progressPercentage, userState);
        }

        /// <summary>
        /// Strips a two-character prefix and picks the label colour: E_ is red, W_ is yellow unless
        /// an error came first, I_ is left as is, and no prefix shows the text unchanged. Example:
        /// "W_Canceling" adds "Canceling" to the details and turns the label yellow if no error was
        /// reported before.
        /// </summary>
        private void UpdateProgressBar(int percentage, string userState)
        {
            if (userState.StartsWith("E_"))
            {
                userState = userState.Substring(2, userState.Length - 2);
                if (!_isErrorReported)
                    lblProgress.Foreground = new SolidColorBrush(Colors.Red);
                _isErrorReported = true;
            }
            else if (userState.StartsWith("W_"))
            {
                userState = userState.Substring(2, userState.Length - 2);
                if (!_isErrorReported && !_isWarningReported)
                    lblProgress.Foreground = new SolidColorBrush(Colors.Yellow);
                _isWarningReported = true;
            }
            else if (userState.StartsWith("I_"))
            {
                userState = userState.Substring(2, userState.Length - 2);
            }
            
            // Adds to the current value, which is why the callers pass step sizes rather than
            // totals.
            progress.Value += percentage;
            // A separator goes in only when both the existing text and the new message are
            // non-empty, so empty messages add no blank lines.
            if (txtDetails.Text != String.Empty && userState != string.Empty)
                txtDetails.Text += "\n";
            txtDetails.Text += userState;
            // Turns the two-character sequence backslash-n, anywhere in the accumulated text, into
            // a real line break.
            txtDetails.Text = txtDetails.Text.Replace("\\n", "\n");
            // Moves the caret to the end and focuses the box so the newest line is visible.
            txtDetails.SelectionStart = txtDetails.Text.Length;
            txtDetails.Focus();
            lblProgress.Content = userState;
        }

        /// <summary>
        /// Handles three outcomes: an exception from DoWork, a normal finish, and a cancellation.
        /// </summary>
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception from DoWork is shown in red and in a dialog, and the result is not
            // mapped back into the world.
            if (e.Error != null)
            {
                btnCancel.IsEnabled = false;
                UpdateProgressBar(0, String.Format("E_{0}", e.Error.Message));
                Messages.ShowErrorWithDetails(this, this.Title, e.Error.Message, e.Error.ToString());
                return;
            }
            if (!e.Cancelled)
            {
                btnCancel.IsEnabled = false;
                UpdateProgressBar(10, Application.Current.Resources["algorithmGenerateReport_CreatingOuput"].ToString());
                object deserializedResult;
                // e.Result is null when DoWork skipped its work because the adapter or the
                // algorithm was null; then the current world is passed on as the result.
                if (e.Result != null)
                {
                    Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter planningAlgorithmAdapter = (Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter)this._planningAlgorithmAdapter;
                    deserializedResult = planningAlgorithmAdapter.DeserializeFromString(e.Result.ToString());
                }
                else
                {
                    deserializedResult = _world;
                }
                
                ((Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithmAdapter)_planningAlgorithmAdapter).ProgressChanged += new ProgressChangedEventHandler(VehiclesAlgorithmsWindow_ProgressChanged);
                // Runs on the UI thread with the handler subscribed just above, so adapter
                // messages raised during the mapping go straight to UpdateProgressBar; the
                // returned world replaces _world.
                _world = (GlWorld)_planningAlgorithmAdapter.AlgorithmToOutput(deserializedResult, _world);
                UpdateProgressBar(10, Application.Current.Resources["algorithmGenerateReport_OutputCreated"].ToString());
                UpdateProgressBar(10, Application.Current.Resources["algorithmGenerateReport_FinishedTheOperation"].ToString());
                // Green marks a run with no error and no warning; otherwise the red or yellow set
                // earlier stays.
                if (!_isErrorReported && !_isWarningReported)
                    lblProgress.Foreground = new SolidColorBrush(Colors.Green);
            }
            else
            {
                // A cancellation appends its message directly, so the bar does not move, the label
                // is not changed and prefixes are not parsed.
                string userState = Application.Current.Resources["algorithmGenerateReport_Canceled"].ToString();
                txtDetails.Text = string.Format("{0}\n{1}", txtDetails.Text, userState);
                txtDetails.SelectionStart = txtDetails.Text.Length;
                txtDetails.Focus();
            }
            btnCancel.IsEnabled = false;
        }

        /// <summary>
        /// Each adapter message during AlgorithmToOutput adds a fixed 5 to the bar.
        /// </summary>
        private void VehiclesAlgorithmsWindow_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            UpdateProgressBar(5, e.Progress);
        }
        
        /// <summary>
        /// Called on the worker thread. A null Value counts as a step of 5; otherwise Value is cast
        /// to int and used as the step.
        /// </summary>
        private void Addin_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.Value == null){
                _backgroundWorker.ReportProgress(5, e.Progress);
            }else{
                _backgroundWorker.ReportProgress((int)e.Value, e.Progress);
            }
        }

        #region Controls Events
        /// <summary>
        /// Only sets CancellationPending; DoWork notices it at its next check.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _backgroundWorker.CancelAsync();
        }

        /// <summary>
        /// Saves the checkbox state to the application settings right away.
        /// </summary>
        private void ckxShowDetails_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.ShowProgressDetails = ((CheckBox)sender).IsChecked == true;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Restores the sizes that Window_Loaded set to zero, hides the buttons so a run cannot be
        /// started or configured again from here, centres the window vertically on the primary
        /// screen, then starts the run.
        /// </summary>
        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            columnStar.Width = new GridLength(100);
            rowLabelProgress.Height = new GridLength(25);
            rowAfterLabelProgress.Height = new GridLength(10);
            rowProgress.Height = new GridLength(25);
            rowAfterProgress.Height = new GridLength(10);
            rowAfterDetails.Height = new GridLength(10);
            rowDetails.MinHeight = 25;
            rowDetails.Height = new GridLength(1,GridUnitType.Auto);
            btnGenerate.Visibility = Visibility.Hidden;
            btnConfig.Visibility = Visibility.Hidden;
            this.Top = (SystemParameters.PrimaryScreenHeight - this.ActualHeight) / 2;
            Generate();
        }

        /// <summary>
        /// Without an algorithm only an info message is shown. Otherwise the adapter's
        /// configuration UI opens on the window's own world, and any exception it throws is shown
        /// as an error.
        /// </summary>
        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_planningAlgorithm == null)
                {
                    Messages.ShowInfo(this, this.Title, Application.Current.Resources["algorithm_AlgorithmNull"].ToString());
                }
                else
                {
                    _planningAlgorithmAdapter.StartConfigurationUI(this, (Style)Application.Current.Resources["StyleToolWindow"], (ImageSource)Application.Current.Resources["Image_GISTLightIcon32"], _world);
                    IsConfigurationChanged = true;
                }
            }
            catch (Exception ex)
            {
                Messages.ShowError(this, this.Title,
                    ex.ToString());
            }
        }

        /// <summary>
        /// Generation starts here, not in Window_Loaded, so it begins only after the window has
        /// first been drawn.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (this._runAlgorithm)
                Generate();
        }

        #endregion

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Window_Closing then sets DialogResult to IsGenerated while the window closes.
            this.DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// The caller sees true whenever a run was started, whether it succeeded, failed or was
        /// cancelled.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            DialogResult = IsGenerated;
        }
    }
}
