using System;

namespace LanvoLor.GUI.SplashScreen
{
    /// <summary>
    /// The start-up picture: App shows it while the main window is built, and the main window
    /// closes it once it has loaded.
    /// </summary>
    public static class Splash
    {
        private static System.Windows.SplashScreen _splashScreen;

        /// <summary>Shows the splash picture until Close is called.</summary>
        public static void Show()
        {
            _splashScreen = new System.Windows.SplashScreen("Images/Splash.png");
            _splashScreen.Show(false);
        }

        /// <summary>Closes the splash picture shown by Show.</summary>
        public static void Close()
        {
            if (_splashScreen != null)
            {
                _splashScreen.Close(TimeSpan.Zero);
                _splashScreen = null;
            }
        }
    }
}
