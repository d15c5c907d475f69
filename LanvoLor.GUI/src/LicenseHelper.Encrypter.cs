// Stand-in for the decoder of the encrypted add-in configuration: it decodes nothing, so no
// add-in configuration is ever read (see README, Stand-ins).
using System;

namespace LicenseHelper
{
    /// <summary>
    /// Reads the encrypted add-in config (addInConfig.glcf) that lists the add-ins a serial
    /// number unlocks. Its encryption is the product's hidden data and is not decoded here, so
    /// every file reads as undecryptable: empty data, which enables no add-in (see
    /// PluginConfigFile.CheckConfigFile).
    /// </summary>
    public static class Encrypter
    {
        public static string DecryptFile(string path)
        {
            return String.Empty;
        }
    }

    /// <summary>The current licence's values for code that imports this namespace.</summary>
    public static class Helper
    {
        public static string SerialNumber
        {
            get { return LanvoLor.GUI.LicenseHelper.Helper.SerialNumber; }
        }
    }
}
