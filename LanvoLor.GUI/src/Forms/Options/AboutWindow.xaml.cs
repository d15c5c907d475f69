/*
 * Fills an About dialog in its constructor with three things. It shows the product name and
 * version without its last component. It shows license holder details from LicenseHelper. It lists
 * every assembly loaded in the current AppDomain at that moment. The buttons close the window,
 * launch the Windows System Information tool, or copy the assembly list to the clipboard.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace LanvoLor.GUI.Forms.Options
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window {

        #region Constructor

        public AboutWindow() {
            InitializeComponent();

            #region Version & License Info

            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            var versionWithoutRevision =
                assemblyVersion.Substring(0, assemblyVersion.LastIndexOf('.'));

            lblNameVersion.Text = String.Format(Application.Current.Resources["About_NameVersion"].ToString(),
                versionWithoutRevision);

            var lic = LicenseHelper.Helper;

            // Called before RemainingDays and Username are read below.
            lic.Required(true);

            // An empty RemainingDays selects the not-licensed text. Otherwise the user name is
            // followed by the remaining days, formatted through the resource string.
            lblRegisterInfo.Text = lic.RemainingDays != String.Empty
                ? String.Format("{0}\n{1} ({2})",
                    Application.Current.Resources["optionsWindow_ProductLicensedTo"],
                    lic.Username,
                    String.Format(Application.Current.Resources["SplashScreeen_RemainingDays"].ToString(),lic.RemainingDays))
                : String.Format("{0}\n{1}",
                    Application.Current.Resources["optionsWindow_ProductLicensedTo"],
                    Application.Current.Resources["SplashScreeen_NotLicensed"]);

            #endregion

            #region Loaded Libraries

            var currentDomain = AppDomain.CurrentDomain;
            // A snapshot taken at construction time, so assemblies loaded later do not appear.
            var assems = currentDomain.GetAssemblies();
            foreach (var assem in assems)
            {
                listBoxLibraries.Items.Add(assem.FullName);
            }
            #endregion
        }

        #endregion

        #region Events

        #region Window

        private void btnOk_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        #endregion

        private void btnSystemInfo_Click(object sender, RoutedEventArgs e) {
            // Starts msinfo32 without waiting for it, then closes the About window.
            var process = new Process { StartInfo = { FileName = "msinfo32.exe" } };
            process.Start();
            this.Close();
        }

        #endregion

        #region (Buttons) BtnClick

        private void BtnCopyLibraries_OnClick(object sender, RoutedEventArgs e)
        {
            var builder  = new StringBuilder();

            // Writes one assembly name per line, in list order.
            foreach (var item in listBoxLibraries.Items)
            {
                builder.AppendLine(item.ToString());             
            }

            Clipboard.SetText(builder.ToString());

        }

        #endregion
    }
}
