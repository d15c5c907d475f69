/*
 * Shows the current license holder and either the remaining days or a not-licensed message,
 * followed by the license type. The activate button asks for confirmation first. On yes, it clears
 * the stored license and shuts the application down; on no, nothing changes.
 */
using Dradetro.WPF.UI.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LanvoLor.GUI.Forms.Options
{
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : Window {

        #region Constructor

        public LicenseWindow() {
            InitializeComponent();

            #region License Info

            var lic = LicenseHelper.Helper;

            // Called before the license properties are read, in the same order as in the About
            // window.
            lic.Required(true);

            lblRegisterInfo.Text = lic.RemainingDays != String.Empty
                ? String.Format("{0}\n{1} ({2})",
                    Application.Current.Resources["optionsWindow_ProductLicensedTo"],
                    lic.Username,
                    String.Format(Application.Current.Resources["SplashScreeen_RemainingDays"].ToString(), lic.RemainingDays))
                : String.Format("{0}\n{1}",
                    Application.Current.Resources["optionsWindow_ProductLicensedTo"],
                    Application.Current.Resources["SplashScreeen_NotLicensed"]);

            // The resource key is built from lic.Type, so each type value needs a matching
            // "License_Type_" entry. A missing key yields null from the resource indexer, which
            // concatenates as empty text.
            lblRegisterInfo.Text += Environment.NewLine + Application.Current.Resources["License_Type"]
                + Application.Current.Resources["License_Type_" + lic.Type];

            #endregion
        }

        #endregion

        #region Events

        #region Window

        private void BtnClose_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }
        #endregion

        #endregion

        private void btnActivateNewLicense_Click(object sender, RoutedEventArgs e) {
            if (Messages.ShowYesNo(this
                , Application.Current.Resources["LicenseWindow_ConfirmActivateNewLicense_WindowTitle"].ToString()
                    , Application.Current.Resources["LicenseWindow_ConfirmActivateNewLicense_WindowMessage"].ToString())) {
                var lic = LicenseHelper.Helper;
                // The license is cleared before Shutdown, so the application ends without a
                // current license.
                lic.ClearCurrentLicense();
                Application.Current.Shutdown();
            }
        }
    }
}
