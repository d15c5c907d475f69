/*
 * Dialog that imports nodes from a CSV file into a GlDocument. The user picks a file, a separator
 * and an encoding, and ImportToNode passes them with the overwrite flag to FromCsv.ImportNodes.
 * That call reports failure by returning an exception; the document's changes are then cancelled
 * and the message is shown. After the import the dialog closes with DialogResult true. A missing
 * file name or an empty custom separator keeps the dialog open.
 */
namespace LanvoLor.GUI.Forms.Import
{
  using System;
  using System.Windows.Controls;

  using Microsoft.Win32;
  using LanvoLor.Domain;
  using LanvoLor.Import;
  using Dradetro.WPF.UI.Controls;
  using System.Text;

    /// <summary>
    /// Interaction logic for ImportNodesWindow.xaml
    /// </summary>
    public partial class ImportNodesWindow
    {
    #region Attributes

    /// <summary>
    /// Full file name
    /// </summary>
    private string _fileName;
    /// <summary>
    /// Main Gis document
    /// </summary>
    private readonly GlDocument _glDocument;

    #endregion

    #region Constructors

    public ImportNodesWindow(GlDocument glDocument)
    {
      _glDocument = glDocument;
      InitializeComponent();
    }

    public ImportNodesWindow() : this(null)
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// browse a file
    /// </summary>
    /// <param name="sender">The sender. </param>
    /// <param name="e">The event arguments. </param>
    private void BtnBrowseCsvFileClick(object sender, System.Windows.RoutedEventArgs e)
    {
      OpenFileDialog dlg = new OpenFileDialog
      {
        DefaultExt = ".csv",
        Filter = "CSV (.csv)|*.csv"
      };
      var ret = dlg.ShowDialog();
      if (ret.HasValue && ret.Value == true)
      {
        // The box is made editable only long enough to focus it and put the caret after the last
        // character, so the end of a long path is visible. It is made read-only again right after.
        txtFileName.IsReadOnly = false;
        txtFileName.Focus();
        _fileName = dlg.FileName;
        txtFileName.Text = dlg.FileName;
        txtFileName.CaretIndex = dlg.FileName.Length;
        txtFileName.IsReadOnly = true;
      }
    }

    private void BtnCancelClick(object sender, System.Windows.RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }

    private void ImportToNode()
    {
      if (string.IsNullOrEmpty(_fileName))
      {
        Messages.ShowError(this,
          System.Windows.Application.Current.Resources["ImportNodesWindow_WindowTitle"].ToString(),
          System.Windows.Application.Current.Resources["ImportWindow_FileNameEmpty"].ToString());
        return;
      }
      // Semicolon is the separator when neither the tab option nor the other option is checked.
      char separator = ';';
      if (rbSeparatorTab.IsChecked.HasValue && rbSeparatorTab.IsChecked.Value)
      {
        separator = '\t';
      }
      else if (rbSeparatorOther.IsChecked.HasValue && rbSeparatorOther.IsChecked.Value)
      {
        if (txtSeparatorOther.Text == string.Empty)
        {
          Messages.ShowError(this,
            System.Windows.Application.Current.Resources["ImportNodesWindow_WindowTitle"].ToString(),
            System.Windows.Application.Current.Resources["ImportWindow_SeparatorEmpty_WindowMessage"].ToString());
          return;
        }
        // Only the first character of the custom text is used, so "|," gives '|'.
        separator = txtSeparatorOther.Text.ToCharArray()[0];
      }

      // Encoding.Default is kept unless ASCII, Unicode (UTF-16 little-endian) or UTF-8 is chosen.
      Encoding encoding = Encoding.Default;
      if (rbEncodingAscii.IsChecked.HasValue && rbEncodingAscii.IsChecked.Value)
      {
        encoding = Encoding.ASCII;
      }
      else if (rbEncodingUnicode.IsChecked.HasValue && rbEncodingUnicode.IsChecked.Value)
      {
        encoding = Encoding.Unicode;
      }
      else if (rbEncodingUTF8.IsChecked.HasValue && rbEncodingUTF8.IsChecked.Value)
      {
        encoding = Encoding.UTF8;
      }

      // The wait cursor is set both application-wide and on this window while the import runs
      // synchronously in the click handler.
      System.Windows.Input.Cursor tempCursor = System.Windows.Input.Cursors.Wait;
      System.Windows.Input.Mouse.OverrideCursor = tempCursor;
      this.Cursor = tempCursor;

      Exception ex = FromCsv.ImportNodes(_fileName, separator, encoding, _glDocument, chkOverwriteNodes.IsChecked.Value);
      
      System.Windows.Input.Mouse.OverrideCursor = null;
      this.Cursor = null;

      // ImportNodes returns its error instead of throwing. A non-null result means the import
      // failed, and the document's pending changes are cancelled before the message is shown.
      if (ex != null)
      {
          _glDocument.CancelChanges();
          Messages.ShowError(this,
              System.Windows.Application.Current.Resources["ImportWindow_Error"].ToString(),
              ex.Message);
      }

      DialogResult = true;
      Close();
    }


    private void BtnImportClick(object sender, System.Windows.RoutedEventArgs e)
    {
      ImportToNode();
    }

    #endregion
  }
}
