/*
 * Works like BackgroundWorker: it runs the DoWork handlers on a thread-pool thread through a
 * delegate's BeginInvoke, and posts progress and completion back through an AsyncOperation to the
 * context captured in RunWorkerAsync. Beyond the standard flags, it adds an end-request flag, an
 * Input that is handed to a planning algorithm's Break and Clean, and Abort, which aborts the
 * thread currently running the DoWork handler. RunWorkerAsync marks the worker running and creates
 * the operation. WorkerThreadStart then runs the handler and posts AsyncOperationCompleted, which
 * clears the running, cancellation and end flags before raising RunWorkerCompleted. Calling
 * RunWorkerAsync again before that completion throws.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Threading;

namespace Dradetro.PlanningAlgorithmAdapter.GL.Converters {
	[DefaultEvent("DoWork")]
    [HostProtection(SecurityAction.LinkDemand, SharedState = true)]
    public class MyBackgroundWorker : Component {
        /// <summary>
        /// Created anew by each RunWorkerAsync and null before the first run, so a ReportProgress
        /// before any run calls the reporter synchronously on the caller's thread.
        /// </summary>
        private AsyncOperation asyncOperation;
        private bool canCancelWorker;
        private bool cancellationPending;
        /// <summary>
        /// Set by EndAsync and cleared only in AsyncOperationCompleted; within this class it is
        /// read only through EndPending, so DoWork handlers must poll it themselves.
        /// </summary>
        private bool _endPending;  
        private bool isRunning;
        private readonly SendOrPostCallback operationCompleted;
        private readonly SendOrPostCallback progressReporter;
        private readonly WorkerThreadStartDelegate threadStart;

        private bool workerReportsProgress;
        /// <summary>
        /// Holds a thread only while OnDoWork is running the handler, so Abort affects only
        /// in-progress work.
        /// </summary>
        private Thread workerThread;

        /// <summary>
        /// These static objects are the keys into the Component's per-instance EventHandlerList,
        /// one for each of the three events.
        /// </summary>
        private static readonly object doWorkKey = new object();
        public event DoWorkEventHandler DoWork
        {
            add { Events.AddHandler(doWorkKey, value); }
            remove { Events.RemoveHandler(doWorkKey, value); }
        }

        private static readonly object progressChangedKey = new object();
        public event ProgressChangedEventHandler ProgressChanged
        {
            add { Events.AddHandler(progressChangedKey, value); }
            remove { Events.RemoveHandler(progressChangedKey, value); }
        }

        private static readonly object runWorkerCompletedKey = new object();
        public event RunWorkerCompletedEventHandler RunWorkerCompleted
        {
            add { Events.AddHandler(runWorkerCompletedKey, value); }
            remove { Events.RemoveHandler(runWorkerCompletedKey, value); }
        }

        public MyBackgroundWorker() {
            // The three delegates are built once and reused for each run and each post.
            threadStart = new WorkerThreadStartDelegate(WorkerThreadStart);
            operationCompleted = new SendOrPostCallback(AsyncOperationCompleted);
            progressReporter = new SendOrPostCallback(ProgressReporter);
        }

        /// <summary>
        /// Passes the caller-set Input to the algorithm's Break; nothing here sets Input.
        /// </summary>
        public void BreakAlgorithm(Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithm selectedAlgorithm) {
            selectedAlgorithm.Break(this.Input);
        }

        /// <summary>
        /// Any exception thrown by the algorithm's Clean is caught and discarded here.
        /// </summary>
        public void Clean(Dradetro.PlanningAlgorithmIntegration.Base.PlanningAlgorithm selectedAlgorithm) {
            try {
                selectedAlgorithm.Clean(this.Input);
            } catch {
            }
        }

        /// <summary>
        /// Flags are cleared before the completion handlers run, so a RunWorkerCompleted handler
        /// can call RunWorkerAsync again without hitting the already-running exception.
        /// </summary>
        private void AsyncOperationCompleted(object arg) {
            isRunning = false;
            cancellationPending = false;
            _endPending = false;
            OnRunWorkerCompleted((RunWorkerCompletedEventArgs)arg);
        }

        /// <summary>
        /// Only sets a flag: the DoWork handler must poll CancellationPending and set e.Cancel for
        /// the run to report as cancelled.
        /// </summary>
        public void CancelAsync()
        {
            if (!WorkerSupportsCancellation)
            {
                throw new InvalidOperationException("BackgroundWorker_WorkerDoesntSupportCancellation");
            }
            cancellationPending = true;
        }

        /// <summary>
        /// Unlike CancelAsync, this has no WorkerSupportsCancellation check.
        /// </summary>
        public void EndAsync() {
            _endPending = true;
        }

        protected virtual void OnDoWork(DoWorkEventArgs e)
        {
            // Hand this thread to the user
            workerThread = Thread.CurrentThread;

            try
            {
                // The handler chain is read at call time, so handlers added after RunWorkerAsync
                // but before this point still run.
                DoWorkEventHandler handler = (DoWorkEventHandler)Events[doWorkKey];
                if (handler != null) {
                    handler(this, e);
                }
            }
            catch (ThreadAbortException)
            {
                // The worker thread was aborted: mark the work as cancelled
                // and keep the abort from propagating.
                e.Cancel = true;
                Thread.ResetAbort();
            }
            finally
            {
                // The handler has returned: this pool thread is no longer the user's to abort.
                workerThread = null;
            }
        }

        protected virtual void OnProgressChanged(ProgressChangedEventArgs e)
        {
            ProgressChangedEventHandler handler = (ProgressChangedEventHandler)Events[progressChangedKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            RunWorkerCompletedEventHandler handler = (RunWorkerCompletedEventHandler)Events[runWorkerCompletedKey];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void ProgressReporter(object arg)
        {
            OnProgressChanged((ProgressChangedEventArgs)arg);
        }

        public void ReportProgress(int percentProgress)
        {
            this.ReportProgress(percentProgress, null);
        }

        public void ReportProgress(int percentProgress, object userState)
        {
            // Throws unless WorkerReportsProgress was set to true beforehand.
            if (!WorkerReportsProgress) {
                throw new InvalidOperationException("BackgroundWorker_WorkerDoesntReportProgress");
            }

            ProgressChangedEventArgs args = new ProgressChangedEventArgs(percentProgress, userState);
            if (asyncOperation != null) {
                // Post marshals to the SynchronizationContext captured at RunWorkerAsync, such as
                // a WPF UI thread, so ProgressChanged handlers run there.
                asyncOperation.Post(progressReporter, args);
            } else {
                progressReporter(args);
            }
        }

        public void Abort() {
            // A local copy is taken because OnDoWork's finally can null the field between the
            // check and the Abort call.
            Thread thread = workerThread;
            if (thread != null) {
                thread.Abort();               
                workerThread = null;
            } 
        }

        public void RunWorkerAsync() {
            this.RunWorkerAsync(null);
        }

        public void RunWorkerAsync(object argument) {
            // Throws if the previous run has not yet posted its completion.
            if (isRunning) {
                throw new InvalidOperationException("BackgroundWorker_WorkerAlreadyRunning");
            }
            isRunning = true;
            cancellationPending = false;

            // CreateOperation captures SynchronizationContext.Current on the calling thread; all
            // later posts go to that context.
            asyncOperation = AsyncOperationManager.CreateOperation(null);
            // The delegate's BeginInvoke runs WorkerThreadStart on a thread-pool thread and
            // returns immediately.
            threadStart.BeginInvoke(argument, null, null);
        }

        private void WorkerThreadStart(object argument)
        {
            object result = null;
            Exception error = null;
            bool cancelled = false;

            try
            {
                DoWorkEventArgs doWorkEventArgs = new DoWorkEventArgs(argument);
                OnDoWork(doWorkEventArgs);
                // Cancel takes precedence over Result: a cancelled run always reports a null
                // result.
                if (doWorkEventArgs.Cancel)
                {
                    cancelled = true;
                }
                else
                {
                    result = doWorkEventArgs.Result;
                }
            }
            catch (ThreadAbortException)
            {
                // An abort that arrives as the handler returns lands here: report it as cancelled
                // and end it, so completion is still posted.
                cancelled = true;
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                // Handler exceptions become RunWorkerCompletedEventArgs.Error instead of escaping
                // the pool thread.
                error = ex;
            }

            RunWorkerCompletedEventArgs e = new RunWorkerCompletedEventArgs(result, error, cancelled);
            // Completion is posted after success, cancellation or error alike;
            // PostOperationCompleted also ends the AsyncOperation.
            asyncOperation.PostOperationCompleted(operationCompleted, e);
        }

        /// <summary>
        /// Input is used only by BreakAlgorithm and Clean; DoWork receives the RunWorkerAsync
        /// argument instead.
        /// </summary>
        public object Input { get; set; }

        [Browsable(false)]
        public bool CancellationPending
        {
            get { return cancellationPending; }
        }

        [Browsable(false)]
        public bool EndPending {
            get { return _endPending; }
        }

        /// <summary>
        /// Stored only; nothing in this class reads it.
        /// </summary>
        [Browsable(false), DefaultValue(0)]
        public int SolutionIndex { get; set; }

        [Browsable(false)]
        public bool IsBusy {
            get { return isRunning; }
        }

        [DefaultValue(false)]
        public bool WorkerReportsProgress
        {
            get { return workerReportsProgress; }
            set { workerReportsProgress = value; }
        }

        [DefaultValue(false)]
        public bool WorkerSupportsCancellation
        {
            get { return canCancelWorker; }
            set { canCancelWorker = value; }
        }       
        
        private delegate void WorkerThreadStartDelegate(object argument);

        /// <summary>
        /// Created in the signalled state, so the first wait on it returns at once.
        /// </summary>
        public System.Threading.AutoResetEvent AutoResetEvent = new System.Threading.AutoResetEvent(true);
    }
}
