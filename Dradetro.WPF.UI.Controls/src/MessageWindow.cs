/*
 * Shows a dialog message box whose icon, buttons, details pane and "do not show again" box are
 * chosen by a MessageType. Callers set Message, Details, Type and the visibility flags after
 * construction and before the window loads. Window_Loaded then copies the texts into the controls
 * once, and DefineUI shows or collapses grid rows and columns for each group of buttons. Each
 * button handler records an Answer, copies DialogResult into Result and closes, so callers read
 * Answer to tell apart buttons that share a DialogResult. The expanded state of the details pane
 * is kept in the user settings and reused by every type that has details.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Dradetro.WPF.UI.Controls
{
    /// <summary>
    /// Each value selects one icon and button layout in DefineUI's switch. An integer cast to this
    /// enum outside its declared values matches no case and leaves the XAML layout as it is.
    /// </summary>
    public enum MessageType { Info, InfoWithDetail, Warning, Sucess, SucessWithYesNo, YesNo, YesNoWithDetails, YesNoCancel, YesNoCancelWarning, Error, ErrorWithDetails, Message,LogWithDetails,YesNoCancelAll,DecisionForOverlap };
    /// <summary>
    /// Records which button closed the window. None remains when the window is closed with Close or
    /// Escape, because those handlers do not assign an answer.
    /// </summary>
    public enum Answer { None, Yes, No, YesToAll, NoToAll, Adjust, Join, Cancel};
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        #region Private Attributes

        /// <summary>
        /// Only ever set to false in this class; the cases with details pass it to ShownDetails
        /// before ShowButtons turns the details row back on.
        /// </summary>
        private bool _showDetails;

        /// <summary>
        /// Set after the first Loaded so the text copy and DefineUI run only once, should Loaded be
        /// raised again.
        /// </summary>
        private bool _isCreated;
        #endregion

        #region Constructor

        /// <summary>
        /// Sets defaults that callers override before showing the window. Values set after Loaded
        /// has run are not copied into the controls.
        /// </summary>
        public MessageWindow()
        {
            InitializeComponent();

            this.Type = MessageType.Info;
            this.Image = null;
            this.Message = string.Empty;
            this.Details = string.Empty;
            this.DoNotShowAgain = false;
            this.Answer = Answer.None;

            _showDetails = false;
            this.IsShowAgainLabelVisible = true;

            // Escape is handled in the tunnelling preview phase, so it is caught before the
            // focused control sees it.
            this.PreviewKeyDown += CloseOnEscape;
        }

        #endregion

        #region Accessors

        public string Details { get; set; }
        public Image Image { get; set; }
        public bool IsShowAgainLabelVisible { get; set; }
        public bool IsNumberOccurrencesLeftVisible { get; set; }
        public string Message { get; set; }
        public bool DoNotShowAgain { get; set; }
        /// <summary>
        /// Write-only and forwarded straight to the check box, unlike Message and Details, which
        /// are copied at load time.
        /// </summary>
        public string ShowAgainContent { set { cBxShowAgain.Content = value; } }
        /// <summary>
        /// Write-only; the text goes straight to the counter control, whose visibility is set by
        /// the mode methods.
        /// </summary>
        public string NumberOccurrencesLeftText { set { numberOccurrencesLeft.Text = value; } }
        public MessageType Type { get; set; }
        /// <summary>
        /// Holds the same value assigned to DialogResult at close: true, false, or null for Cancel.
        /// </summary>
        public Nullable<bool> Result { get; set; }

        public Answer Answer { get; set; }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the icon from a pack URI of the form "/Assembly;component/path". BeginInit and
        /// EndInit bracket the UriSource assignment so the source is applied before loading starts.
        /// The image goes straight to imgMessage; the Image property is not used.
        /// </summary>
        private void CreateImage(string imagePath)
        {
            BitmapImage myBitmapImage = new BitmapImage();
            myBitmapImage.BeginInit();
            myBitmapImage.UriSource = new Uri(imagePath, UriKind.RelativeOrAbsolute);
            myBitmapImage.EndInit();
            imgMessage.Source = myBitmapImage;
        }
        /// <summary>
        /// Check if show the check box
        /// </summary>
        /// <param name="canShow"></param>
        private void ShowCheckBox(bool canShow)
        {
            // Hidden rather than Collapsed, so the box keeps its layout space when not shown.
            cBxShowAgain.Visibility = (canShow) ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// Toggles the Yes to all and No to all buttons, which use fixed 70-pixel columns with
        /// 10-pixel spacers. When they are hidden, the columns drop to zero width and the buttons
        /// are Collapsed. The counter text is only Hidden, so it keeps its space.
        /// </summary>
        private void ShowButtonsForAllMode(bool canShow)
        {
            numberOccurrencesLeft.Visibility = (canShow) ? Visibility.Visible : Visibility.Hidden;
            if (canShow)
                columnYesAll.Width = new GridLength(70);
            else
            {
                // MinWidth is cleared first, because a nonzero MinWidth would keep the column open
                // even with a Width of 0.
                columnYesAll.MinWidth = 00;
                columnYesAll.Width = new GridLength(0);
            }

            if (canShow)
                columnNoAll.Width = new GridLength(70);
            else
            {
                columnNoAll.MinWidth = 0;
                columnNoAll.Width = new GridLength(0);
            }

            columnSpaceYesYesAll.Width = (canShow) ?new GridLength(10) : new GridLength(0);
            columnSpaceNoNoAll.Width = (canShow) ? new GridLength(10) : new GridLength(0);
            btnYesAll.Visibility =(canShow) ? Visibility.Visible : Visibility.Collapsed;
            btnNoAll.Visibility = (canShow) ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Does the same for the Adjust and Join buttons. It sets the same counter control as
        /// ShowButtonsForAllMode, so the counter visibility comes from whichever of the two
        /// DefineUI calls last.
        /// </summary>
        private void ShowButtonsForOverlapMode(bool canShow)
        {
            numberOccurrencesLeft.Visibility = (canShow) ? Visibility.Visible : Visibility.Hidden;
            if (canShow)
                columnAdjust.Width = new GridLength(70);
            else
            {
                columnAdjust.MinWidth = 00;
                columnAdjust.Width = new GridLength(0);
            }

            if (canShow)
                columnJoin.Width = new GridLength(70);
            else
            {
                columnJoin.MinWidth = 0;
                columnJoin.Width = new GridLength(0);
            }

            // columnSpaceJoinCancel is also set by ShowBtnCancel. DefineUI calls this method after
            // ShowButtons, so this width is the one that remains.
            columnSpaceNoAllAdjust.Width = (canShow) ? new GridLength(10) : new GridLength(0);
            columnSpaceJoinCancel.Width = (canShow) ? new GridLength(10) : new GridLength(0);
            btnJoin.Visibility = (canShow) ? Visibility.Visible : Visibility.Collapsed;
            btnAdjust.Visibility = (canShow) ? Visibility.Visible : Visibility.Collapsed;

        }
        /// <summary>
        /// Check if show the copy button
        /// </summary>
        /// <param name="canShowBtnCopy"></param>
        private void ShowBtnCopy(bool canShowBtnCopy)
        {
            if (canShowBtnCopy)
            {
                this.btnCopy.Visibility = Visibility.Visible;
                columnCopy.MinWidth = 70;
                columnCopy.Width = new GridLength(1, GridUnitType.Auto);
            }
            else
            {
                this.btnCopy.Visibility = Visibility.Hidden;
                columnCopy.MinWidth = 0;
                columnCopy.Width = new GridLength(0);
            }
        }

        /// <summary>
        /// Check if show cancel button
        /// </summary>
        /// <param name="canShowBtnCancel"></param>
        private void ShowBtnCancel(bool canShowBtnCancel)
        {
            if (canShowBtnCancel)
            {
                this.btnCancel.Visibility = Visibility.Visible;
                columnSpaceJoinCancel.Width = new GridLength(10);
                columnCancel.MinWidth = 70;
                columnCancel.Width = new GridLength(1, GridUnitType.Auto);
            }
            else
            {
                this.btnCancel.Visibility = Visibility.Hidden;
                columnSpaceJoinCancel.Width = new GridLength(0);
                columnCancel.MinWidth = 0;
                columnCancel.Width = new GridLength(0);
            }
        }

        /// <summary>
        /// Check if show Close button
        /// </summary>
        /// <param name="canShowBtnClose"></param>
        private void ShowBtnClose(bool canShowBtnClose)
        {
            if (canShowBtnClose)
            {
                this.btnClose.Visibility = Visibility.Visible;
                this.btnClose.IsCancel = true;
                this.btnClose.IsDefault = true;
                columnSpaceCancelClose.Width = new GridLength(10);
                columnClose.MinWidth = 70;
                columnClose.Width = new GridLength(1, GridUnitType.Auto);
            }
            else
            {
                this.btnClose.Visibility = Visibility.Hidden;
                // The hidden branch also clears the spacer's MinWidth, which the shown branch
                // leaves untouched.
                columnSpaceCancelClose.MinWidth = 0;
                columnSpaceCancelClose.Width = new GridLength(0);
                columnClose.MinWidth = 0;
                columnClose.Width = new GridLength(0);
            }
        }


        /// <summary>
        /// Check if show No button
        /// </summary>
        /// <param name="canShowBtnNo"></param>
        private void ShowBtnNo(bool canShowBtnNo)
        {
            if (canShowBtnNo)
            {
                this.btnNo.Visibility = Visibility.Visible;
                this.btnYes.IsCancel = true;
                columnNo.MinWidth = 70;
                columnNo.Width = new GridLength(1, GridUnitType.Auto);
            }
            else
            {
                this.btnNo.Visibility = Visibility.Hidden;
                columnNo.MinWidth = 0;
                columnNo.Width = new GridLength(0);
            }
        }
        /// <summary>
        /// Check if show Yes button
        /// </summary>
        /// <param name="canShowBtnYes"></param>
        private void ShowBtnYes(bool canShowBtnYes)
        {
            if (canShowBtnYes)
            {
                this.btnYes.Visibility = Visibility.Visible;
                this.btnYes.IsDefault = true;
                columnYes.MinWidth = 70;
                columnYes.Width = new GridLength(1, GridUnitType.Auto);
            }
            else
            {
                this.btnYes.Visibility = Visibility.Hidden;
                columnYes.MinWidth = 0;
                columnYes.Width = new GridLength(0);
            }
        }
        /// <summary>
        /// Check if show details
        /// </summary>
        /// <param name="canShowDetails"></param>
        private void ShownDetails(bool canShowDetails)
        {
            if (canShowDetails)
            {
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
        /// Define the available button
        /// </summary>
        /// <param name="canShowDetails"></param>
        /// <param name="canShowBtnYes"></param>
        /// <param name="canShowBtnNo"></param>
        /// <param name="canShowBtnCancel"></param>
        /// <param name="canShowBtnClose"></param>
        private void ShowButtons(bool canShowDetails, bool canShowBtnYes, bool canShowBtnNo, bool canShowBtnCancel, bool canShowBtnClose)
        {
            ShownDetails(canShowDetails);
            ShowBtnYes(canShowBtnYes);
            ShowBtnNo(canShowBtnNo);
            ShowBtnCancel(canShowBtnCancel);
            ShowBtnClose(canShowBtnClose);
        }
        /// <summary>
        /// According to the MessageType, show the matching interface
        /// </summary>
        private void DefineUI()
        {
            // Each case picks an icon and then calls every toggle helper, so every row and column
            // ends in a known state whatever the XAML defaults are.
            switch (this.Type)
            {
                // Worked order: ShownDetails(false) runs first, then ShowButtons(true, ...) shows
                // the details row again, leaving only Close. The expander opens according to the
                // saved setting.
                case MessageType.ErrorWithDetails:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/error.png");
                        _showDetails = false;
                        this.IsShowAgainLabelVisible = false;
                        ShownDetails(_showDetails);
                        ShowButtons(true, false, false, false, true);
                        ShowCheckBox(false);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        ExpandOrCollapseDetails();
                        break;
                    }
                // Close only and no details; the check box ends visible unless the caller cleared
                // IsShowAgainLabelVisible.
                case MessageType.Info:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/information.png");
                        ShownDetails(false);
                        ShowButtons(false, false, false, false, true);
                        ShowCheckBox(true);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        break;
                    }
                case MessageType.InfoWithDetail:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/information.png");
                        _showDetails = false;
                        this.IsShowAgainLabelVisible = false;
                        ShownDetails(_showDetails);
                        ShowButtons(true, false, false, false, true);
                        ShowCheckBox(false);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        ExpandOrCollapseDetails();
                        break;
                    }
                case MessageType.LogWithDetails:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/information.png");
                        _showDetails = false;
                        this.IsShowAgainLabelVisible = false;
                        ShownDetails(_showDetails);
                        ShowButtons(true, false, false, false, true);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        ShowCheckBox(false);
                        ExpandOrCollapseDetails();
                        break;
                    }
                // No icon is loaded, and the image column is set to zero width, so the message
                // takes the icon's space.
                case MessageType.Message:
                    {
                        ShownDetails(false);
                        ShowButtons(false, false, false, false, true);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        ShowCheckBox(false);
                        columnImage.Width = new GridLength(0);
                        break;
                    }
                case MessageType.Error:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/error.png");
                        ShownDetails(false);
                        ShowButtons(false, false, false, false, true);
                        ShowCheckBox(false);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        break;
                    }
                // Shows the check icon with a single Close button.
                case MessageType.Sucess:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/check.png");
                        ShownDetails(false);
                        ShowButtons(false, false, false, false, true);
                        ShowCheckBox(true);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        break;
                    }
                // Shows Yes and No without Close; the window then closes only through those
                // buttons or Escape.
                case MessageType.SucessWithYesNo:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/check.png");
                        ShownDetails(false);
                        ShowButtons(false, true, true, false, false);
                        ShowCheckBox(true);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        break;
                    }
                case MessageType.Warning:
                    {
                        // The warning icon goes with Yes and No, not with Close.
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/warning.png");
                        ShownDetails(false);
                        ShowButtons(false, true, true, false, false);
                        ShowCheckBox(true);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        break;
                    }
                case MessageType.YesNo:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/unknown.png");
                        ShownDetails(false);
                        ShowButtons(false, true, true, false, false);
                        ShowCheckBox(true);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        break;
                    }
                // Shows Yes and No plus the details pane; the show-again box is suppressed.
                case MessageType.YesNoWithDetails:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/unknown.png");
                        ShownDetails(true);
                        this.IsShowAgainLabelVisible = false;
                        ShowButtons(true, true, true, false, false);
                        ShowCheckBox(false);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        ExpandOrCollapseDetails();
                        break;
                    }
                case MessageType.YesNoCancel:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/unknown.png");
                        ShownDetails(false);
                        ShowButtons(false, true, true, true, false);
                        ShowCheckBox(true);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        break;
                    }
                // Shows Yes, No and Cancel, plus Yes to all and No to all for repeated decisions.
                case MessageType.YesNoCancelAll:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/unknown.png");
                        ShownDetails(false);
                        ShowButtons(false, true, true, true, false);
                        ShowCheckBox(false);
                        ShowButtonsForAllMode(true);
                        ShowButtonsForOverlapMode(false);
                        break;
                    }

                case MessageType.YesNoCancelWarning:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/warning.png");
                        ShownDetails(false);
                        ShowButtons(false, true, true, true, false);
                        ShowCheckBox(true);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(false);
                        break;
                    }

                // Shows only Cancel from the standard set, plus Adjust and Join from the overlap
                // group.
                case MessageType.DecisionForOverlap:
                    {
                        CreateImage("/Dradetro.WPF.UI.Controls;component/Resources/unknown.png");
                        ShownDetails(false);
                        ShowButtons(false, false, false, true, false);
                        ShowCheckBox(false);
                        ShowButtonsForAllMode(false);
                        ShowButtonsForOverlapMode(true);
                        break;
                    }
            }

            // This line decides the final visibility of the check box and overwrites every
            // ShowCheckBox call above. Cases with details set the flag to false; the others keep
            // the caller's value, which defaults to true. For example, Error calls
            // ShowCheckBox(false), but with the default true the box still ends visible.
            cBxShowAgain.Visibility = (this.IsShowAgainLabelVisible) ? Visibility.Visible : Visibility.Hidden;
        }
        #endregion

        #region Events
        /// <summary>
        /// At the first render, copy the message and the details
        /// to the text controls and build the interface.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Clears any cursor set on the window, so the inherited or default cursor applies.
            this.Cursor = null;
            if (!(_isCreated))
            {
                lblMessage.Text = this.Message;
                tbxDetails.Text = Details;
                // The resource indexer yields null for a missing key, which passes the cast and is
                // skipped by the check, leaving the XAML foreground. A resource of another brush
                // type would fail the cast.
                SolidColorBrush labelForeground = (SolidColorBrush)System.Windows.Application.Current.Resources["LabelForegroundBrush"];
                if(labelForeground != null)
                {
                    lblMessage.Foreground = labelForeground;
                    expander.Foreground = labelForeground;
                }
                // Runs after the texts are copied, and before _isCreated is set, so a failure here
                // lets a later Loaded try again.
                DefineUI();
                _isCreated = true;
            }
        }

        /// <summary>
        /// Reads the persisted flag. Changing IsExpanded raises Expanded or Collapsed, which
        /// updates the header and the Copy button.
        /// </summary>
        private void ExpandOrCollapseDetails()
        {
            expander.IsExpanded = Properties.Settings.Default.IsDetailsVisible;

            cBxDetaisVisible.IsChecked = (Properties.Settings.Default.IsDetailsVisible);
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.Answer = Answer.Yes;
            // The chained assignment sets DialogResult, then gives Result the same value.
            this.Result = this.DialogResult = true;
            this.Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.Answer = Answer.No;
            // No reports false; NoToAll and Escape report false too, so only Answer separates
            // them.
            this.Result = this.DialogResult = false;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Answer = Answer.Cancel;
            // Cancel reports null, which keeps it distinct from No's false.
            this.Result = this.DialogResult = null;
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Answer is not set here, so it stays None unless assigned earlier.
            this.Result = this.DialogResult = true;
            this.Close();
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            // The clipboard text is the current time in culture format, a blank line, the message,
            // a blank line, then the details. It is read from the controls, not from the
            // properties.
            Clipboard.SetDataObject(DateTime.Now + "\r\n\r\n" + lblMessage.Text + "\r\n\r\n" + tbxDetails.Text);
        }

        private void cBxShowAgain_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value needs the box to be checked or unchecked, not indeterminate.
            this.DoNotShowAgain = cBxShowAgain.IsChecked.Value;
        }

        private void cBxDetaisVisible_Click(object sender, RoutedEventArgs e)
        {
            // Saving at once lets later windows with details open in the state the user last
            // chose.
            Properties.Settings.Default.IsDetailsVisible = cBxDetaisVisible.IsChecked.Value;
            Properties.Settings.Default.Save();
        }

        private void expander_Collapsed(object sender, RoutedEventArgs e)
        {
            // The header text comes from the window's own resources under ShowDetails and
            // HideDetails.
            expander.Header = this.Resources["ShowDetails"];
            this.ShowBtnCopy(false);
        }

        private void expander_Expanded(object sender, RoutedEventArgs e)
        {
            expander.Header = this.Resources["HideDetails"];
            this.ShowBtnCopy(true);
        }
        /// <summary>
        /// Escape gives a false result and leaves Answer unchanged. Marking the key as handled
        /// stops it from reaching other handlers.
        /// </summary>
        private void CloseOnEscape(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                this.Result = this.DialogResult = false;
                this.Close();
            }
        }
        #endregion

        /// <summary>
        /// YesToAll reports true like Yes, so callers read Answer to tell the difference.
        /// </summary>
        private void BtnYesAllClick(object sender, RoutedEventArgs e)
        {
            this.Answer = Answer.YesToAll;
            this.Result = this.DialogResult = true;
            this.Close();
        }
        /// <summary>
        /// NoToAll reports false like No, so callers read Answer to tell the difference.
        /// </summary>
        private void BtnNoAllClick(object sender, RoutedEventArgs e)
        {
            this.Answer = Answer.NoToAll;
            this.Result = this.DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// Adjust and Join both report true; Answer is what tells them apart.
        /// </summary>
        private void BtnAdjustClick(object sender, RoutedEventArgs e)
        {
            this.Answer = Answer.Adjust;
            this.Result = this.DialogResult = true;
            this.Close();
        }
        private void BtnJoinClick(object sender, RoutedEventArgs e)
        {
            this.Answer = Answer.Join;
            this.Result = this.DialogResult = true;
            this.Close();
        }
    }
}
