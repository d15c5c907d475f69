using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dradetro.TorveLin
{
  /// <summary>
  /// Interaction logic for MessageWindow.xaml
  /// </summary>
  public partial class MessageWindow : Window
  {
    private bool _showDetails;//G This value determines whether the details should be visible.
    /// <summary>
    /// Guards Window_Loaded so the text, brushes and layout are applied only once, even if Loaded
    /// is raised again when the window re-enters the visual tree.
    /// </summary>
    private bool _isCreated;//G This value is used determine if the window has been created and the UI components need created.

    #region public
    /// <summary>
    /// Constructs and initialized a new instance of the MessageWindow class.
    /// </summary>
    public MessageWindow()
    {
      // The properties set below are only stored; they reach the controls in Window_Loaded, so
      // callers may change them at any time before the window is shown.
      this.InitializeComponent();

      this.Type = MessageType.Info;
      this.Image = null;
      this.Message = string.Empty;
      this.Details = string.Empty;
      this.DoNotShowAgain = false;
      _showDetails = false;
      this.IsShowAgainLabelVisible = false;

      // Escape is caught in the tunnelling preview phase, so a focused child such as the details
      // box gets no chance to handle the key first.
      this.PreviewKeyDown += new KeyEventHandler(this.CloseOnEscape);
    }

    // ******************* Public Properties********************

    /// <summary>
    /// Gets or sets the details to display on the window.
    /// </summary>
    public string Details { get; set; }

    /// <summary>
    /// Gets or sets an image to display on the window.
    /// </summary>
    public Image Image { get; set; }

    /// <summary>
    /// Gets or sets a value indicating if the "Do not show me again" label is visible.
    /// </summary>
    public bool IsShowAgainLabelVisible { get; set; }

    /// <summary>
    /// Gets or sets the message to display on the window.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Gets or sets a value indicating if the prompt should be shown again.
    /// </summary>
    public bool DoNotShowAgain { get; set; }

    /// <summary>
    /// Gets of sets the window type which indicates what display mode the window uses.
    /// </summary>
    public MessageType Type { get; set; }

    /// <summary>
    /// Gets or sets the result of a displayed message.
    /// </summary>
    public bool? Result { get; set; }
    #endregion

    #region private
    // ********************* Private Methods ***************
    /// <summary>
    /// Creates an image from a path.
    /// </summary>
    /// <param name="imagePath">The path to the image.</param>
    private void CreateImage(string imagePath)
    {
      BitmapImage image = new BitmapImage();          //G create the image
      // The bitmap reads UriSource only at EndInit, so the source must be assigned between
      // BeginInit and EndInit.
      image.BeginInit();
      // RelativeOrAbsolute lets the component paths used in DefineUI, which start with a slash,
      // resolve against the application.
      image.UriSource = new Uri(imagePath, UriKind.RelativeOrAbsolute);  //G define the path.
      image.EndInit();

     imgMessage.Source = image;//G load the image
    }

    /// <summary>
    /// Shows or hides the Copy button
    /// </summary>
    /// <param name="canShowBtnCopy">A boolean value indicating whether or not the button should be visible.</param>
    private void ShowBtnCopy(bool canShowBtnCopy)
    {
      // A Hidden button still takes up layout space, so its column is also collapsed to zero
      // width; the visible branch restores MinWidth 70 and Auto width.
      if (canShowBtnCopy == true)
      {
        btnCopy.Visibility = Visibility.Visible;
        columnCopy.MinWidth = 70;
        columnCopy.Width = new GridLength(1, GridUnitType.Auto);
      }
      else
      {
        btnCopy.Visibility = Visibility.Hidden;
        columnCopy.MinWidth = 0;
        columnCopy.Width = new GridLength(0);
      }
    }

    /// <summary>
    /// Shows or hides the Cancel button
    /// </summary>
    /// <param name="canShowBtnCancel">A boolean value indicating whether or not the button should be visible.</param>
    private void ShowBtnCancel(bool canShowBtnCancel)
    {
      if (canShowBtnCancel == true)
      {
        btnCancel.Visibility = Visibility.Visible;
        // The 10-pixel spacer before Cancel is shown and collapsed together with the button, so no
        // stray gap remains.
        columnSpaceNoCancel.Width = new GridLength(10);
        columnCancel.MinWidth = 70;
        columnCancel.Width = new GridLength(1, GridUnitType.Auto);
      }
      else
      {
        btnCancel.Visibility = Visibility.Hidden;
        columnSpaceNoCancel.Width = new GridLength(0);
        columnCancel.MinWidth = 0;
        columnCancel.Width = new GridLength(0);
      }
    }

    /// <summary>
    /// Shows or hides the Close button
    /// </summary>
    /// <param name="canShowBtnClose">A boolean value indicating whether or not the button should be visible.</param>
    private void ShowBtnClose(bool canShowBtnClose)
    {
      if (canShowBtnClose == true)
      {
        btnClose.Visibility = Visibility.Visible;
        // When shown, Close takes both the IsDefault and IsCancel roles.
        btnClose.IsCancel = true;
        btnClose.IsDefault = true;
        columnSpaceCancelClose.Width = new GridLength(10);
        columnClose.MinWidth = 70;
        columnClose.Width = new GridLength(1, GridUnitType.Auto);
      }
      else
      {
        btnClose.Visibility = Visibility.Hidden;
        columnSpaceCancelClose.MinWidth = 0;
        columnSpaceCancelClose.Width = new GridLength(0);
        columnClose.MinWidth = 0;
        columnClose.Width = new GridLength(0);
      }
    }

    /// <summary>
    /// Shows or hides the No button
    /// </summary>
    /// <param name="canShowBtnNo">A boolean value indicating whether or not the button should be visible.</param>
    private void ShowBtnNo(bool canShowBtnNo)
    {
      if (canShowBtnNo == true)
      {
        btnNo.Visibility = Visibility.Visible;
        btnYes.IsCancel = true;
        columnNo.MinWidth = 70;
        columnNo.Width = new GridLength(1, GridUnitType.Auto);
      }
      else
      {
        btnNo.Visibility = Visibility.Hidden;
        columnNo.MinWidth = 0;
        columnNo.Width = new GridLength(0);
      }
    }

    /// <summary>
    /// Shows or hides the Yes button
    /// </summary>
    /// <param name="canShowBtnYes">A boolean value indicating whether or not the button should be visible.</param>
    private void ShowBtnYes(bool canShowBtnYes)
    {
      if (canShowBtnYes == true)
      {
        btnYes.Visibility = Visibility.Visible;
        btnYes.IsDefault = true;
        columnYes.MinWidth = 70;
        columnYes.Width = new GridLength(1, GridUnitType.Auto);
      }
      else
      {
        btnYes.Visibility = Visibility.Hidden;
        columnYes.MinWidth = 0;
        columnYes.Width = new GridLength(0);
      }
    }

    /// <summary>
    /// Shows or hides the details section.
    /// </summary>
    /// <param name="canShowDetails">A boolean value indicating whether or not the details should be visible.</param>
    private void ShownDetails(bool canShowDetails)
    {
      if (canShowDetails == true)
      {
        // Collapsing both the 10-pixel gap row and the expander row removes the details area
        // entirely; MinHeight 25 matches the value in the XAML.
        rowAfterMessage.Height = new GridLength(10);
        rowShowDetails.MinHeight = 25;
        rowShowDetails.Height = new GridLength(1, GridUnitType.Auto);
      }
      else
      {
        rowAfterMessage.Height = new GridLength(0);
        rowShowDetails.MinHeight = 0;
        rowShowDetails.Height = new GridLength(0);
      }
    }

    /// <summary>
    /// Shows or hides the buttons indicated as shown on the control and enables or diables the indicated visibility.
    /// </summary>
    /// <param name="canShowDetails">A boolean value indicating whether or not the details should be visible.</param>
    /// <param name="canShowBtnYes">A boolean value indicating whether or not the Yes button should be visible.</param>
    /// <param name="canShowBtnNo">A boolean value indicating whether or not the No button should be visible.</param>
    /// <param name="canShowBtnCancel">A boolean value indicating whether or not the Cancel button should be visible.</param>
    /// <param name="canShowBtnClose">A boolean value indicating whether or not the Close button should be visible.</param>
    private void ShowButtons(bool canShowDetails, bool canShowBtnYes, bool canShowBtnNo, bool canShowBtnCancel, bool canShowBtnClose)
    {
      this.ShownDetails(canShowDetails);
      this.ShowBtnYes(canShowBtnYes);
      this.ShowBtnNo(canShowBtnNo);
      this.ShowBtnCancel(canShowBtnCancel);
      this.ShowBtnClose(canShowBtnClose);
    }

    /// <summary>
    /// Defines the window UI.
    /// </summary>
    private void DefineUI()
    {
      // Any other type, including the default Info, matches no case and keeps the XAML layout with
      // Yes, No, Cancel and Close all visible.
      switch (this.Type)
      {

        case MessageType.ErrorWithDetails:
          this.CreateImage(@"/Dradetro.TorveLin;component/Resources/error.png");
          // Details always start collapsed for this type, whatever was set before the window
          // loaded.
          _showDetails = false;
          this.IsShowAgainLabelVisible = false;

          this.ShownDetails(_showDetails);
          this.ShowButtons(true, false, false, false, true);

          break;

        case MessageType.Message:
          this.ShownDetails(false);
          this.ShowButtons(false, false, false, false, true);
          // A plain message has no icon, so the image column is collapsed and the text gets the
          // full width.
          this.columnImage.Width = new GridLength(0);
          break;

        case MessageType.Error:
          this.CreateImage(@"/Dradetro.TorveLin;component/Resources/error.png");
          this.ShownDetails(false);
          this.ShowButtons(false, false, false, false, true);
          break;

      }
    }
    #endregion

    #region Event Handlers
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // Setting Cursor to null removes any override on the window, so the pointer follows the
      // controls beneath it.
      this.Cursor = null;

      if (!_isCreated)
      {
        this.lblMessage.Text = this.Message;
        this.tbxDetails.Text = this.Details;
        // A missing key yields null and keeps the default foreground; a resource that exists but
        // is not a SolidColorBrush makes this cast throw.
        SolidColorBrush label = (SolidColorBrush)Application.Current.Resources["LabelForegroundBrush"];
        if (label != null)
        {
          this.lblMessage.Foreground = label;
          this.expander.Foreground = label;
        }

        // Type is read only here, so changing it after the first load has no effect on the layout.
        this.DefineUI();
        _isCreated = true;
      }
    }

    private void btnYes_Click(object sender, RoutedEventArgs e)
    {
      // Result records the choice: true for Yes, false for No and null for Cancel.
      this.Result = true;
      this.DialogResult = true;
      this.Close();
    }

    private void btnNo_Click(object sender, RoutedEventArgs e)
    {
      this.Result = false;
      this.DialogResult = false;
      this.Close();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      this.Result = null;
      this.DialogResult = null;
      this.Close();
    }

    private void btnClose_Click(object sender, RoutedEventArgs e)
    {
      double height = this.ActualHeight;
    }

    private void btnCopy_Click(object sender, RoutedEventArgs e)
    {
      // The clipboard text is the local time, then the message, then the details, separated by
      // blank lines; for example, "Failed" and "x" give "<time>\r\n\r\nFailed\r\n\r\nx".
      Clipboard.SetDataObject
      (
        string.Concat
        (
          DateTime.Now,
          "\r\n\r\n",
          this.lblMessage.Text,
          "\r\n\r\n",
          this.tbxDetails.Text
        )
      );
    }

    private void expander_Collapsed(object sender, RoutedEventArgs e)
    {
      // Copy is offered only while the details are expanded, and the header text comes from the
      // window resources.
      this.expander.Header = this.Resources["ShowDetails"];
      this.ShowBtnCopy(false);
    }

    private void expander_Expanded(object sender, RoutedEventArgs e)
    {
      this.expander.Header = this.Resources["HideDetails"];
      this.ShowBtnCopy(true);
    }

    private void CloseOnEscape(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        // Escape reports false, the same result as No.
        this.Result = false;
        this.DialogResult = false;
        this.Close();
      }
    }
    #endregion
  }
}
