/*
 * Lets the user edit the Time property of any object through a masked text box, using a two-way
 * binding that converts through the window's intTimeConverter resource with the "hh:mm" parameter.
 * The binding writes back only when the text box loses focus, so the OK handler first moves focus
 * to the OK button to push the typed value into the object before checking errors. OK closes with
 * DialogResult true and Cancel with false. IsReadOnly hides OK and relabels Cancel with the
 * btnClose resource.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using LanvoLor.BusinessLogic.Generic;
using Dradetro.WPF.UI.Controls;
using System.Windows.Controls;
using System;
using System.Text;

namespace LanvoLor.GUI.Forms.Generic
{
  /// <summary>
  /// Interaction logic for TimeOkCancelWindow.xaml
  /// </summary>
  public partial class TimeOkCancelWindow
  {

    private object _timeObject;
    private bool _isReadOnly = false;
    /// <summary>
    /// The setter changes the buttons directly, so it can only run after InitializeComponent has
    /// created btnOk and btnCancel. Setting it to false restores the btnCancel text and shows OK
    /// again.
    /// </summary>
    public bool IsReadOnly
    {
      get { return _isReadOnly; }
      set
      {
        _isReadOnly = value;
        if (_isReadOnly)
        {
          btnOk.Visibility = Visibility.Collapsed;
          btnCancel.Content = Application.Current.Resources["btnClose"].ToString();
        }
        else
        {
          btnCancel.Content = Application.Current.Resources["btnCancel"].ToString();
          btnOk.Visibility = Visibility.Visible;
        }
      }
    }
    /// <summary>
    /// Lista de campos que tienen errores.
    /// </summary>
    private readonly List<string> _fieldsWithErrors;

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeOkCancelWindow"/> class.
    /// </summary>
    /// <param name="timeObject">The time object.</param>
    /// <param name="timeLabel">The time label.</param>
    public TimeOkCancelWindow(object timeObject, string timeLabel)
    {
      InitializeComponent();
      IsReadOnly = false;
      _fieldsWithErrors = new List<string>();
      this._timeObject = timeObject;
      lblTime.Content = timeLabel;

      var bTime = new Binding("Time")
      {
        Source = _timeObject,
        UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
        Mode = BindingMode.TwoWay,
        Converter = (IValueConverter)Resources["intTimeConverter"],
        ConverterParameter = "hh:mm"
      };
      maskedTextBoxTime.SetBinding(System.Windows.Controls.TextBox.TextProperty, bTime);
    }

    /// <summary>
    /// Obtiene un mensaje con los errores de los campos de la ventana
    /// </summary>
    /// <returns></returns>
    private string GetErrors()
    {
      var sb = new StringBuilder();
      
      return sb.ToString();
    }

    #region Handler Methods

    private void btnOkClick(object sender, RoutedEventArgs e)
    {
      try
      {
        btnOk.Focus();
        // Cleared first so GetErrors fills it only with the fields of this attempt. Its count then
        // picks the singular or the plural message resource.
        _fieldsWithErrors.Clear();
        var fieldsErrors = GetErrors();
        if (!fieldsErrors.Equals(string.Empty))
        {
          if (_fieldsWithErrors.Count == 1)
          {
            Messages.ShowInfoWithDetails(this, Title,
              string.Format(
                Application.Current.Resources["nodes_editInformationPointHasError"].ToString(),
                Utils.GetFieldsErrorMessage(_fieldsWithErrors)),
              fieldsErrors);
          }
          else
          {
            Messages.ShowInfoWithDetails(this, Title,
              string.Format(
                Application.Current.Resources["nodes_editInformationPointHasErrors"].ToString(),
                Utils.GetFieldsErrorMessage(_fieldsWithErrors)),
              fieldsErrors);
          }
          // The window stays open after showing the errors, so the user can correct the time and
          // press OK again.
          return;
        }
        DialogResult = true;
        Close();
      }
      catch (Exception ex)
      {
        // Any exception in the checks or in closing is reported through GistErrors instead of
        // reaching the caller.
        GistErrors.GenericError(this, ex);
      }
    }

    private void btnCancelClick(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }

    #endregion
  }
}
