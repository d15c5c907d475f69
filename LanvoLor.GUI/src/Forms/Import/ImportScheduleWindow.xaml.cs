/*
 * Dialog that imports trips from a user-chosen CSV file into the schedule of the document passed
 * to the constructor. The browse handler stores the chosen path in _fileName, which the import
 * step later checks and reads. Importing reads the delimiter and encoding radio buttons, calls the
 * CSV importer under a wait cursor, and rolls back the document's changes if the importer returns
 * an exception. Cancel closes with a false dialog result.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using LanvoLor.Domain;
using Message=Dradetro.WPF.UI.Controls.Messages;

namespace LanvoLor.GUI.Forms.Import
{
    public partial class ImportScheduleWindow : Window
    {
        private string _fileName;
        private readonly GlDocument _glDocument;

        public ImportScheduleWindow(GlDocument glDocument)
        {
            _glDocument = glDocument;
            InitializeComponent();
        }
        public ImportScheduleWindow() : this(null) { }

        private void btnBrowseCsvFile_Click(object sender, RoutedEventArgs e)
        {
            var theDialog = new OpenFileDialog { DefaultExt = ".csv", Filter = "CSV (.csv)|*.csv" };
            if (theDialog.ShowDialog() != true) return;
            // The box is unlocked just long enough to take focus, and the caret is put at the end
            // so a long path shows its file name.
            txtFileName.IsReadOnly = false;
            txtFileName.Focus();
            _fileName = theDialog.FileName;
            txtFileName.Text = _fileName;
            txtFileName.CaretIndex = _fileName.Length;
            txtFileName.IsReadOnly = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void btnImportToExisting_Click(object sender, RoutedEventArgs e)
        {
            ImportToLine();
        }

        private void ImportToLine()
        {
            if (string.IsNullOrEmpty(_fileName))
            {
                Message.ShowError(this, Application.Current.Resources["ImportLineWindow_WindowTitle"].ToString(),
                                    Application.Current.Resources["ImportWindow_FileNameEmpty"].ToString());
                return;
            }

            // Delimiter
            char delimiter = ';';
            // The semicolon stays as the delimiter unless Tab or Other is checked.
            if (rbSeparatorTab.IsChecked == true)
                delimiter = '\t';
            else if (rbSeparatorOther.IsChecked == true)
            {
                if (txtSeparatorOther.Text == String.Empty)
                {
                    Message.ShowError(this, Application.Current.Resources["ImportLineWindow_WindowTitle"].ToString(),
                                      Application.Current.Resources["ImportWindow_SeparatorEmpty_WindowMessage"].ToString());
                    return;
                }
                // Only the first character of the Other box is used, so typing "||" gives '|'.
                delimiter = txtSeparatorOther.Text.ToCharArray()[0];
            }

            // Encoding
            var encoding = Encoding.Default;
            if (rbEncodingAscii.IsChecked == true)
                encoding = Encoding.ASCII;
            else if (rbEncodingUnicode.IsChecked == true)
                encoding = Encoding.Unicode;
            else if (rbEncodingUTF8.IsChecked == true)
                encoding = Encoding.UTF8;


            var rowFirst = true;

            // Start import..

            Mouse.OverrideCursor = Cursors.Wait;
            Cursor = Cursors.Wait;

            // The importer returns an exception object instead of throwing, so the wait cursor is
            // always restored on the following lines.
            var exception = LanvoLor.Import.FromCsv.ImportTripsToSchedule(_fileName, delimiter, encoding, rowFirst, _glDocument);

            Mouse.OverrideCursor = null;
            Cursor = null;

            if (exception != null)
            {
                // Discards whatever the failed import had already written into the document.
                _glDocument.CancelChanges();
                Message.ShowError(this, Application.Current.Resources["ImportWindow_Error"].ToString(), exception.Message);
            }

            // Reached after both success and error, so the dialog result is true whenever
            // validation passed.
            DialogResult = true;
            Close();

        }
    }
}
