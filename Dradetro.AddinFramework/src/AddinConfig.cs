/*
 * Holds the process-wide add-in folder settings, reached through GetInstance. Construction first
 * reads the add-in folder from the current user's registry key, creating that key if it is absent.
 * It then makes sure the add-in and temp folders exist on disk. Every path is rebuilt from the
 * static folder names on each get, so a change to AddinFolder moves the temp and update folders
 * with it.
 */
using System;
using Microsoft.Win32;

namespace Dradetro.AddinFramework
{
    public class AddinConfig
    {
        public const string FRAMEWORK_KEY = @"Software\DRADETRO\AddinFramework";
        public const string ADDIN_FOLDER_KEY = "AddinFolder";
        public const string ADDINS_TO_REMOVE_KEY = "AddinsToRemove";
        private const string ADDIN_CONFIGURATION_FILE = "configuration.ldc";
        private const string ADDIN_TAG = "addin:";
        /// <summary>
        /// Static, so the registry value or any setter call replaces it for every caller; a
        /// relative name resolves under the application base directory.
        /// </summary>
        private static string _addinFolder = "Addin";
        private static string _tempFolder = "temp";
        private static string _updateFolder = "udpate";

        private static class AddinConfigHolder
        {
            internal static AddinConfig INSTANCE = new AddinConfig();
        }

        private AddinConfig()
        {            
            this.VerifyConfiguration();

            bool _exist = System.IO.Directory.Exists(this.AddinFolder);

            if (!_exist)
            {
                System.IO.Directory.CreateDirectory(this.AddinFolder);
            }

            _exist = System.IO.Directory.Exists(this.TempFolder);

            if (!_exist)
            {
                System.IO.Directory.CreateDirectory(this.TempFolder);
            }
        }

        public static AddinConfig GetInstance()
        {            
            return AddinConfigHolder.INSTANCE;
        }

        public string AddinFolder
        {
            get
            {                           
                // Path.Combine returns the second part unchanged when it is rooted, so an absolute
                // registry value replaces the base directory entirely.
                return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _addinFolder);
            }
            set
            {
                _addinFolder = value;
            }
        }

        public string TempFolder
        {
            get
            {                                
                return System.IO.Path.Combine(this.AddinFolder, _tempFolder);
            }
        }

        public string UpdateFolder
        {
            get
            {                
                return System.IO.Path.Combine(this.AddinFolder, _updateFolder);
            }
        }
        public string ConfigFileName
        {
            get { return ADDIN_CONFIGURATION_FILE; }
        }
        public string AddinTag
        {
            get { return ADDIN_TAG; }
        }
        public string UpdateFolderTag
        {
            // The folder name with backslashes stripped, matched as a path segment when update
            // folders are mapped back to install folders.
            get { return AddinConfig._updateFolder.Replace("\\",""); }
        }
        public string AddinFolderTag
        {
            get { return AddinConfig._addinFolder.Replace("\\", ""); }
        }

        private void VerifyConfiguration()
        {
            RegistryKey _key = Registry.CurrentUser.OpenSubKey(FRAMEWORK_KEY);

            if (_key == null)
            {
                _key = Registry.CurrentUser.CreateSubKey(FRAMEWORK_KEY);
            }

            // The current folder name is the default, so a key without this value keeps "Addin".
            this.AddinFolder = (string)_key.GetValue(ADDIN_FOLDER_KEY, _addinFolder);                           

            _key.Close();
        }

        internal void DeleteByName(string addin)
        {
            System.IO.Directory.Delete(System.IO.Path.Combine(AddinFolder,addin), true);            
        }
    }
}
