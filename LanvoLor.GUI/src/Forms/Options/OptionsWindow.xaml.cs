/*
 * Shows application options, writes the user's choices to Settings.Default and persists them with
 * Save when OK passes validation. The color scheme, map type, gray-scale tiles and undo/redo
 * options are written to Settings.Default as soon as they change. Single insertion, empty-space
 * relief points and auto-recover minutes are copied only in btnOk_Click. Controls are filled from
 * Settings once, in WindowLoaded. Help buttons open the About and License dialogs or hand web
 * addresses to the shell.
 */
namespace LanvoLor.GUI.Forms.Options
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Reflection;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using BusinessLogic.Generic;
  using Domain;
  using Help;
  using Properties;
  using Dradetro.WPF.UI.Controls;
  using Utils = LanvoLor.GUI.Forms.Utils;



  #endregion

  /// <summary>
  ///   Interaction logic for OptionsWindow.xaml
  /// </summary>
  public partial class OptionsWindow
  {
    #region Fields

    /// <summary>
    /// Set on the first Loaded event. Loaded can fire more than once in WPF, and a second run would
    /// add the color scheme items again.
    /// </summary>
    private bool _isCreated;
    /// <summary>
    /// Becomes true when a click on the gray-scale box leaves it different from the stored
    /// GrayScaleTiles value.
    /// </summary>
    private bool _clearTilesMemory;

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="OptionsWindow"/> class.
    /// </summary>
    /// <param name="parameters">The parameters.</param>
    public OptionsWindow(GlGlobalParameters parameters)
    {
      InitializeComponent();
      GLHelp.SetGLHelp(this, GLHelp.PageType.Options);

      GlGlobalParameters = parameters ?? new GlGlobalParameters();

      var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
      var nameVersion = version.Substring(0, version.LastIndexOf('.'));
      lblAbout.Content = string.Format(Application.Current.Resources["About_NameVersion"].ToString(), nameVersion);
    }

    #region Properties

    /// <summary>
    ///   Gets or sets the gl global parameters.
    /// </summary>
    /// <value>The gl global parameters.</value>
    public GlGlobalParameters GlGlobalParameters { get; set; }

    #endregion

    private void SetCbxColorScheme()
    {
      // Each entry of Utils.GlobalOfficeColors is a resource key. The combo box holds the
      // localized texts those keys resolve to, not the keys.
      foreach (var officeColor in Utils.GlobalOfficeColors)
        cbxColorScheme.Items.Add(Application.Current.Resources[officeColor]);

      // The stored scheme name is turned into its localized text so it matches an item. Any other
      // stored value leaves nothing selected.
      switch(Settings.Default.ColorScheme)
      {
        case "Blue":
          cbxColorScheme.SelectedItem = Application.Current.Resources["optionsWindow_ColorSchemeBlue"].ToString();
          break;
        case "Silver":
          cbxColorScheme.SelectedItem = Application.Current.Resources["optionsWindow_ColorSchemeSilver"].ToString();
          break;
        case "Black":
          cbxColorScheme.SelectedItem = Application.Current.Resources["optionsWindow_ColorSchemeBlack"].ToString();
          break;
      }
    }

    private void SetRbMapType()
    {

      // Setting IsChecked raises the Checked handlers, which write the same MapType back. An
      // unknown value checks neither button.
      switch (Settings.Default.MapType)
      {
        case "Openstreetmap":
          rbOpenstreetmap.IsChecked = true;
          ckxIsGrayScale.Visibility = Visibility.Visible;
          break;
        case "Shapefile":
          rbShapefile.IsChecked = true;
          ckxIsGrayScale.Visibility = Visibility.Collapsed;
          break;
          
      }
      ckxIsGrayScale.IsChecked = Settings.Default.GrayScaleTiles;
    }

    #region Event-Handling

    #region Form

    private void WindowLoaded(object sender, RoutedEventArgs e)
    {
      if (!_isCreated)
      {
        // The binding Source below is the boxed current value of the setting, with path "."
        // pointing at that value. Checking the box therefore does not change Settings.Default;
        // btnOk_Click copies IsChecked back instead.
        _isCreated = true;
        errorProvider.DataContext = GlGlobalParameters;
        DataContext = GlGlobalParameters;
        SetCbxColorScheme();
        SetRbMapType();

        nudAutoRecover.Value = Settings.Default.AutoRecoverMinutes;

        cbAllowUndoRedo.IsChecked = Settings.Default.IsUndoRedoEnabled;
        var bindingSingleInsertion = new Binding( "." )
                                       {
                                         UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                         Mode = BindingMode.TwoWay,
                                         Source = Settings.Default.IsSingleInsertion
                                       };
        cbSingleInsertion.SetBinding(CheckBox.IsCheckedProperty, bindingSingleInsertion);

        var bindingEmptySpaceReliefPoints = new Binding( "." )
                                              {
                                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                                Mode = BindingMode.TwoWay,
                                                Source = Settings.Default.IsEmptySpaceReliefPointsVisible
                                              };
        cbWorkBlocksEmptySpaceReliefPoints.SetBinding(CheckBox.IsCheckedProperty, bindingEmptySpaceReliefPoints);
      }
    }

    private void WindowContentRendered(object sender, EventArgs e)
    {
      errorProvider.ErrorProviderLoaded(sender, null);
    }

    #endregion
    private void btnResetDefinition_Click(object sender, RoutedEventArgs e)
    {
      // A No answer leaves all settings unchanged.
      if (Messages.ShowYesNo(this,
                             Application.Current.Resources["OptionsWindow_ResetDefinition_WindowTitle"].ToString(),
                             Application.Current.Resources["OptionsWindow_ResetDefinition_WindowMessage"].ToString()))
        Settings.Default.Reset();
    }

    #region cbxColorScheme_SelectionChanged

    private void cbxColorScheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (cbxColorScheme.SelectedItem == null)
        return;
      // Maps the localized item text back to the culture-neutral name stored in Settings. Text
      // matching none of the three resources leaves ColorScheme unchanged.
      var selectedItem = cbxColorScheme.SelectedItem.ToString();

      if (selectedItem == Application.Current.Resources["optionsWindow_ColorSchemeBlue"].ToString())
        Settings.Default.ColorScheme = "Blue";
      else if (selectedItem == Application.Current.Resources["optionsWindow_ColorSchemeSilver"].ToString())
        Settings.Default.ColorScheme = "Silver";
      else if (selectedItem == Application.Current.Resources["optionsWindow_ColorSchemeBlack"].ToString())
        Settings.Default.ColorScheme = "Black";
    }

    #endregion

    private void RbOpenstreetmapChecked(object sender, RoutedEventArgs e)
    {
      Settings.Default.MapType = "Openstreetmap";
      rbOpenstreetmap.IsChecked = true;
      rbShapefile.IsChecked = false;
      ckxIsGrayScale.Visibility = Visibility.Visible;
    }

    private void RbShapefileChecked(object sender, RoutedEventArgs e)
    {
      Settings.Default.MapType = "Shapefile";
      rbShapefile.IsChecked = true;
      rbOpenstreetmap.IsChecked = false;
      ckxIsGrayScale.Visibility = Visibility.Collapsed;
    }

    #region Button

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = false;
      Close();
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Moving focus to the OK button makes a field still being edited lose focus, so bindings
        // that update on lost focus push their values before errors are collected.
        btnOk.Focus();

        var fieldErrors = new List<string>();
        // Returns the combined error text and fills fieldErrors with the affected fields. An empty
        // string means validation passed.
        var messageErrors = MessageErrors.GetMessageErrors(Application.Current.Resources,
                                                           errorProvider, ref fieldErrors);

        if (!messageErrors.Equals(string.Empty))
        {
          // One field error selects the singular message resource; two or more select the plural
          // one.
          if (fieldErrors.Count == 1)
            Messages.ShowInfoWithDetails(this, Title,
                                         string.Format(Application.Current.Resources["options_OptionsWindowHasError"].
                                           ToString(), Utils.GetFieldsErrorMessage(fieldErrors)), messageErrors);
          else
            Messages.ShowInfoWithDetails(this, Title,
                                         string.Format(Application.Current.Resources["options_OptionsWindowHasErrors"].
                                           ToString(), Utils.GetFieldsErrorMessage(fieldErrors)), messageErrors);
          return;
        }

        // These values reach Settings only here, because their bindings target copies of the
        // settings.
        Settings.Default.IsSingleInsertion = cbSingleInsertion.IsChecked == true;
        Settings.Default.IsEmptySpaceReliefPointsVisible = cbWorkBlocksEmptySpaceReliefPoints.IsChecked == true;
        var autoRecover = Convert.ToInt32(nudAutoRecover.Value);
        // Values below 1 are raised to 1. For example, 0 becomes 1 and 5 stays 5.
        Settings.Default.AutoRecoverMinutes = (autoRecover < 1) ? 1 : autoRecover;

        // Persists every in-memory setting, including those the other handlers changed earlier.
        Settings.Default.Save();

        // Cancel skips Save but leaves earlier in-memory writes to Settings.Default in place.
        DialogResult = true;
        Close();
      }
      catch (Exception ex)
      {
        GistErrors.GenericError(this, ex);
      }
    }

    #endregion

    #region Help

    private void btnAbout_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        new AboutWindow { Owner = this }.ShowDialog();
      }
      catch (Exception ex)
      {
        GistErrors.GenericError(this, ex);
      }
    }

    private void btnGoOnline_Click(object sender, RoutedEventArgs e)
    {
      // Hands the address to the shell, which opens it with the default handler.
      Process.Start("http://product.example");
    }

    private void BtnContactUs_Click(object sender, RoutedEventArgs e)
    {
      Process.Start("http://www.vendor.example/forum/viewforum.php?f=6");
    }

    private void btnLicense_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        new LicenseWindow { Owner = this }.ShowDialog();
      }
      catch (Exception ex)
      {
        GistErrors.GenericError(this, ex);
      }
    }

    #endregion

    #region MyRegion

    private void cbAllowUndoRedo_Click(object sender, RoutedEventArgs e)
    {
      // Applies the change at once to the owner as well as to Settings. The cast requires the
      // window to have been opened with a MainWindow as Owner.
      Settings.Default.IsUndoRedoEnabled = cbAllowUndoRedo.IsChecked == true;
      var mainWindow = (MainWindow) Owner;
      mainWindow.IsUndoRedoEnabled = Settings.Default.IsUndoRedoEnabled;
    }

    #endregion

    private void CkxIsGrayScaleClick(object sender, RoutedEventArgs e)
    {
      // The stored value still holds the state before this click. For example, stored false and
      // box now checked gives true.
      _clearTilesMemory = !(Settings.Default.GrayScaleTiles == ckxIsGrayScale.IsChecked.Value);
      Settings.Default.GrayScaleTiles = ckxIsGrayScale.IsChecked.Value;
    }

    #endregion
  }
}
