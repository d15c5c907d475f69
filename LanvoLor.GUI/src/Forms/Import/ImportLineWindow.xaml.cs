namespace LanvoLor.GUI.Forms.Import
{
    #region Using Directives

    using System;
    using System.Text;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Microsoft.Win32;

    using Dradetro.FieldValues;
    using Dradetro.WPF.UI.Controls;
    using LanvoLor.Domain;
    using LanvoLor.Domain.Network;
    using LanvoLor.Import;
   
    #endregion Using Directives

    /// <summary>
    /// Interaktionslogik für ImportLineWindow.xaml
    /// </summary>
    public partial class ImportLineWindow : Window
    {
        #region Fields

        private string _fileName;

        private readonly GlDocument _glDocument;

        #endregion Fields


        #region Constructors

        /// <summary>
        /// Takes the document whose network supplies the listed lines and receives the new line and
        /// imported trips; pending changes to it are undone when an import fails.
        /// </summary>
        public ImportLineWindow(GlDocument glDocument)
        {
            _glDocument = glDocument;

            InitializeComponent();

            // das Textfeld, in welchem die Bezeichnung für die neue Linie werden kann, bekommt den Focus.
            txtNewLineName.Focus();

            fvListView.ItemContainerStyle = Application.Current.Resources["alternatingListViewItemStyle"] as Style;
            fvListView.AlternationCount = 2;

            // die Spalten der Liste, in welcher Linien angezeit werden werden bestimmt
            fvListView.CreateColumns(Line.EntityType, "viewNameForListSimple");

            // die Liste, in welcher die Linien angezeigt werden, wird initial beschickt
            fvListView.ItemsSource = _glDocument.Network.Lines;
        }


        /// <summary>
        /// Passes null for the document, so the constructor body fails at the first access to its
        /// network.
        /// </summary>
        public ImportLineWindow()
            : this(null)
        { }

 
        #endregion Constructors


        #region Methods

        private void btnBrowseCsvFile_Click(object sender, RoutedEventArgs e)
        {
            // im OpenFileDialog wird nach '.csv'-Dateien gesucht
            OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    DefaultExt = ".csv",
                    Filter = "CSV (.csv)|*.csv"
                };

            // in dem eben erstellten OpenFileDialog wird eine Datei gesucht
            bool? result = openFileDialog.ShowDialog();

            // falls eine Datei ausgewählt wurde, wird sie übernommen
            if ((result.HasValue) && (result.Value))
            {
                // The box is unlocked only while the file name is written and the caret set, then
                // locked again.
                txtFileName.IsReadOnly = false;
                txtFileName.Focus();

                _fileName = openFileDialog.FileName;
                txtFileName.Text = _fileName;

                // falls noch keine Bezeichnung für die neue Linie eingetragen wurde, wird der Dateiname
                // ohne Endung als Bezeichnung für die neue Linie gesetzt.
                if (txtNewLineName.Text == String.Empty)
                {
                    // Cuts the path after the last backslash, so "C:\data\route.csv" gives
                    // "route.csv" and then "route" below. A file name without a dot makes
                    // LastIndexOf return -1 and Substring throws.
                    string temp = _fileName.Substring(_fileName.LastIndexOf("\\") + 1);
                    txtNewLineName.Text = temp.Substring(0, temp.LastIndexOf("."));
                }


                // Puts the caret at the end so the file name, not the start of a long path, is
                // visible.
                txtFileName.CaretIndex = _fileName.Length;
                txtFileName.IsReadOnly = true;
            }
        }


        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        
        private void btnCreateNewLine_Click(object sender, RoutedEventArgs e)
        {
            string newLineName = txtNewLineName.Text;

            // A name of only spaces is not empty and is accepted.
            if (newLineName == String.Empty)
            {
                Messages.ShowError(this,
                    Application.Current.Resources["ImportLineWindow_WindowTitle"].ToString(),
                    Application.Current.Resources["ImportLineWindow_LineNameEmpty_WindowMessage"].ToString());

                return;
            }


            // um den Busy-Indikator sichtbar zu machen 
            Cursor = Cursors.Wait;
            Mouse.OverrideCursor = Cursors.Wait;

            // The line is added to the network before the import runs; if the import fails,
            // CancelChanges in ImportToLine is what removes it again.
            Line line = _glDocument.Network.CreateLine();
            line.Name = newLineName;
            line.Color = new SolidColorBrush(Utils.GetNewColor());

            // Both cursors are reset before ImportToLine, which sets the wait cursor again for the
            // import itself.
            Mouse.OverrideCursor = null;
            Cursor = null;


            ImportToLine(line, true);
        }


        private void btnImportToExisting_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection the error below is shown and the dialog stays open.
            if(fvListView.SelectedIndex != -1)
            {
                ImportToLine((Line)fvListView.SelectedValue, false);
                return;
            }

            Messages.ShowError(this,
                          Application.Current.Resources["ImportLineWindow_WindowTitle"].ToString(),
                          Application.Current.Resources["ImportLineWindow_ExistingLineEmpty_WindowMessage"].ToString());
        }


        private void fvListViewLines_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            // Clicks on a column header are ignored, as is a double click while no row is
            // selected.
            if (!fvListView.IsHeaderClick && fvListView.SelectedIndex != -1)
            {
                ImportToLine((Line)fvListView.SelectedValue, false);
            }
        }


        /// <summary>
        /// Shared by all three import paths. The file, separator and encoding are checked and read
        /// here, so the choice of line stays separate from the file settings.
        /// </summary>
        private void ImportToLine(Line line, bool isNewLine)
        {
            // falls noch keine Datei für den Import ausgewählt wurde wird eine Fehlermeldung angezeigt
            if (String.IsNullOrEmpty(_fileName))
            {
                Messages.ShowError(this,
                           Application.Current.Resources["ImportLineWindow_WindowTitle"].ToString(),
                           Application.Current.Resources["ImportWindow_FileNameEmpty"].ToString());

                if (isNewLine) _glDocument.CancelChanges();
                return;
            }


            // bei Default wird für den Trenner ein Strichpunkt angenommen
            char separator = ';';

            // falls ein bestimmter Trenner angeklickt wurde, wird auch dieser übernommen
            if (rbSeparatorTab.IsChecked == true) separator = '\t';
            else if (rbSeparatorOther.IsChecked == true)
            {
                // The box allows at most one character, so the first character is the whole input.
                if (txtSeparatorOther.Text == String.Empty)
                {
                    Messages.ShowError(this,
                        Application.Current.Resources["ImportLineWindow_WindowTitle"].ToString(),
                        Application.Current.Resources["ImportWindow_SeparatorEmpty_WindowMessage"].ToString());

                    if (isNewLine) _glDocument.CancelChanges();
                    return;
                }

                separator = txtSeparatorOther.Text.ToCharArray()[0];
            }


            // bei Default wird für die Kodierung die vom System angenommen
            Encoding encoding = Encoding.Default;

            // falls die Kodierung ausdrücklich gesetzt wurde wird diese übernommen
            if (rbEncodingAscii.IsChecked == true) encoding = Encoding.ASCII;
            else if (rbEncodingUnicode.IsChecked == true) encoding = Encoding.Unicode;
            else if (rbEncodingUTF8.IsChecked == true) encoding = Encoding.UTF8;


            // es wird immer eine Überschrift in der Datei angenommen
            bool hasheader = true;

            // The importer reports failure by returning the exception rather than throwing it;
            // null means success.
            Exception e;

            // um den Busy-Indikator sichtbar zu machen 
            Cursor cursor = Cursors.Wait;
            Mouse.OverrideCursor = cursor;
            Cursor = cursor;

            e = FromCsv.ImportTripsToLine(_fileName, separator, encoding, hasheader, line, _glDocument);

            Mouse.OverrideCursor = null;
            Cursor = null;

            // On error the document is rolled back, and the dialog still closes with true after
            // the message.
            if (e != null)
            {
                // falls beim Import ein Fehler aufgetreten ist werden die bisher vorgenommene Änderungen am GL-Dokument 
                // wieder rückgängig gemacht.
                _glDocument.CancelChanges();

                Messages.ShowError(this,
                    Application.Current.Resources["ImportWindow_Error"].ToString(),
                    e.Message);
            }


            // der Dialog wird mit true geschlossen.
            DialogResult = true;
            Close();
        }
 
        #endregion Methods
    }
}
