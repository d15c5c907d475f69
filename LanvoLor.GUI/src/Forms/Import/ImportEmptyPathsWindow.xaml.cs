/*
 * Collects a CSV file path, a field separator and a text encoding from the user and passes them
 * with the window's GlDocument to FromCsv.ImportEmptyPaths. The path is stored only by the browse
 * handler and checked before the import runs. A failed import is reported as a returned exception:
 * the document's changes are then cancelled and the error is shown before the window closes.
 */
namespace LanvoLor.GUI.Forms.Import
{
  #region Using Directives

  using System.Text;
  using System.Windows;
  using System.Windows.Input;
  using Domain;
  using Dradetro.FieldValues.Changes;
  using LanvoLor.Import;
  using Microsoft.Win32;
  using BusinessLogic.Generic;
  using Dradetro.WPF.UI.Controls;

  #endregion

  /// <summary>
  /// Interaction logic for ImportEmptyPathsWindow.xaml
  /// </summary>
  public partial class ImportEmptyPathsWindow
  {
    /// <summary>
    /// Path chosen in the file dialog. It stays null until a file is picked, and ImportToEmptyPath
    /// refuses to run while it is null or empty.
    /// </summary>
    private string _fileName;
    private readonly GlDocument _glDocument;

    /// <summary>
    /// Initializes a new instance of the <see cref="ImportEmptyPathsWindow"/> class.
    /// </summary>
    /// <param name="glDocument">The document.</param>
    public ImportEmptyPathsWindow( GlDocument glDocument )
    {
      _glDocument = glDocument;
      InitializeComponent();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImportEmptyPathsWindow"/> class.
    /// </summary>
    public ImportEmptyPathsWindow() : this(null)
    {
    }
    #region Events Handler

    #region Buttons

    private void BtnBrowseCsvFileClick( object sender, RoutedEventArgs e )
    {
      var openFileDialog = new OpenFileDialog
                           {
                             DefaultExt = ".csv",
                             Filter = "CSV (.csv)|*.csv"
                           };

      var showDialog = openFileDialog.ShowDialog();

      if (showDialog == true)
      {
        txtFileName.IsReadOnly = false;
        txtFileName.Focus();
        _fileName = openFileDialog.FileName;
        txtFileName.Text = _fileName;
        // Putting the caret at the end keeps the file name visible when the full path is wider
        // than the text box.
        txtFileName.CaretIndex = _fileName.Length;
        txtFileName.IsReadOnly = true;
      }
    }

    private void BtnCancelClick( object sender, RoutedEventArgs e )
    {
      DialogResult = false;
      Close();
    }

    private void ImportToEmptyPath()
    {
      if( string.IsNullOrEmpty(_fileName) )
      {
        Messages.ShowError(this, Application.Current.Resources["ImportEmptyPathsWindow_WindowTitle"].ToString(),
                           Application.Current.Resources["ImportWindow_FileNameEmpty"].ToString());
        return;
      }

      // Semicolon is the separator unless Tab or Other is checked.
      var separator = ';';

      if (rbSeparatorTab.IsChecked == true)
        separator = '\t';
      else if (rbSeparatorOther.IsChecked == true)
      {
        if (txtSeparatorOther.Text == string.Empty)
        {
          Messages.ShowError(this, Application.Current.Resources["ImportEmptyPathsWindow_WindowTitle"].ToString(),
                             Application.Current.Resources["ImportWindow_SeparatorEmpty_WindowMessage"].ToString());
          return;
        }
        // Only the first character of the typed text is used. For example, "|;" gives '|'.
        separator = txtSeparatorOther.Text.ToCharArray()[0];
      }

      // Encoding.Default is used when none of the encoding buttons is checked.
      var encoding = Encoding.Default;
      if (rbEncodingAscii.IsChecked == true)
        encoding = Encoding.ASCII;
      else if (rbEncodingUnicode.IsChecked == true)
        encoding = Encoding.Unicode;
      else if (rbEncodingUTF8.IsChecked == true)
        encoding = Encoding.UTF8;

      //Change the mouse cursor
      var cur = Cursors.Wait;

      // The import runs synchronously on the UI thread, so the wait cursor shows for its whole
      // duration and is cleared once the call returns.
      Mouse.OverrideCursor = cur;
      Cursor = cur;
      var ex = FromCsv.ImportEmptyPaths(_fileName, separator, encoding, _glDocument);
      Mouse.OverrideCursor = null;
      Cursor = null;

      if (ex != null)
      {
        // Rolls back whatever the import had already applied to the document before the error is
        // shown.
        _glDocument.CancelChanges();
        Messages.ShowError(this, Application.Current.Resources["ImportWindow_Error"].ToString(), ex.Message);
      }
      // The window closes with a true result after both a successful and a failed import.
      DialogResult = true;
      Close();
    }

    private void BtnImportClick( object sender, RoutedEventArgs e )
    {
      ImportToEmptyPath();
    }

    #endregion

    #endregion
  }
}
