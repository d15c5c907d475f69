/*
 * Decides whether an add-in may run: it decrypts addInConfig.glcf from the folder of the assembly
 * holding MainWindow and returns true only when the text contains both Helper.SerialNumber and the
 * add-in name.
 */
using System.IO;
using System.Reflection;
using LanvoLor.BusinessLogic.Generic;
using LanvoLor.GUI.Forms;
using LicenseHelper;
using System;

namespace LanvoLor.GUI.Addins
{
    public class PluginConfigFile
    {
        public static bool CheckConfigFile(string addInName)
        {
            //path to the main directory
            string codeBase = Assembly.GetAssembly(typeof(MainWindow)).Location;
            string pathFilesDir = Path.GetDirectoryName(codeBase);
            //path to the config file
            string path = pathFilesDir + @"\addInConfig.glcf";

            string data = Encrypter.DecryptFile(path);

            if (string.IsNullOrEmpty(data))
                return false;

            string serialNumber = Helper.SerialNumber;
            // These are plain substring checks, so empty decrypted text or a null serial number
            // gives false.
            if (serialNumber != null && data.Contains(serialNumber) && data.Contains(addInName))
            {
                return true;
            }

            return false;
        }
    }
}
