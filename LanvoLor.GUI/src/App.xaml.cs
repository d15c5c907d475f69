/*
 * Starts the WPF application. It reads a culture name from the app settings and applies it as both
 * the UI and formatting culture of the current thread, then loads the XAML and shows the splash
 * screen.
 */
using System.Windows;
using System.Threading;
using System.Configuration;

namespace LanvoLor.GUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        public App()
        {
            string culture = ConfigurationManager.AppSettings.Get("culture");
            // Both cultures are set before InitializeComponent, so the XAML resources load under
            // them.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);

            InitializeComponent();

            // Show the Splashscreen now 
            SplashScreen.Splash.Show();
        }
    }
}
