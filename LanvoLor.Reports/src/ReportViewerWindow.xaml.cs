using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace LanvoLor.Reports
{
    /// <summary>
    /// Description for ReportViewerWindow.
    /// </summary>
    public partial class ReportViewerWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportViewerWindow"/> class.
        /// </summary>
        public ReportViewerWindow()
        {
            // Loads the viewer from XAML, which also connects the Loaded and ContentRendered
            // handlers.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets the CrystalReportViewer.
        /// </summary>
        /// <value>The CrystalReportViewer.</value>
        public CrystalDecisions.Windows.Forms.CrystalReportViewer CrystalReportViewer
        {
            get
            {
                return this.crystalReportViewer;
            }
        }

        /// <summary>
        /// Occurs when Window is loaded.
        /// </summary>
        /// <param name="sender">The object sending the call.</param>
        /// <param name="e">The Routed event args.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets a fixed background colour, given as RGB 236, 233, 216, once the window has
            // loaded.
            System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(236, 233, 216);
            this.Background = new SolidColorBrush(color);
        }

        /// <summary>
        /// On ButtonClose Click -> Closes the window.
        /// </summary>
        /// <param name="sender">The object sending the call.</param>
        /// <param name="e">The Routed event args.</param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Closes and disposes the report document shown, so its engine job and temporary files
        /// are let go with the window.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            var reportDocument = this.crystalReportViewer.ReportSource as CrystalDecisions.CrystalReports.Engine.ReportDocument;
            if (reportDocument != null)
            {
                reportDocument.Close();
                reportDocument.Dispose();
            }
        }

        /// <summary>
        /// Called when [content rendered].
        /// </summary>
        /// <param name="sender">The object sending the call.</param>
        /// <param name="e">The Routed event args.</param>
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            // Resets the cursor on both this window and its owner once the content is drawn. Owner
            // must be set before showing, or this line throws.
            this.Cursor = null;
            Owner.Cursor = null;
        }

    }
}
