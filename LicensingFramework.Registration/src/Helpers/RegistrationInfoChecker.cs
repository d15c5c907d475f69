using DeployLX.Licensing.v4;

namespace LicensingFramework.Registration.Helpers
{
    /// <summary>
    /// Answers questions about a registration info dictionary without changing it.
    /// </summary>
    public class RegistrationInfoChecker
    {
        private LicenseValuesDictionary reginfo;

        public RegistrationInfoChecker(LicenseValuesDictionary reginfo)
        {
            this.reginfo = reginfo;
        }

        /// <summary>
        /// Determines if the current reginfo contains GUEST personal information.
        /// </summary>
        /// <returns>True if contains GUEST personal information, false otherwise.</returns>
        public bool hasPersonalInfo()
        {            
            //Check if the reginfo contains data, if not it means the reginfo does not containg personal information
            if (reginfo.Keys.Count == 0)
            {
                // Any key at all counts as personal information, including a lone serial number,
                // so an empty dictionary is the only case that returns false.
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Determines if the current reginfo contains a SN.
        /// </summary>
        /// <returns>True if contains a SN, false otherwise.</returns>
        public bool hasSerialNumber()
        {
            //Check if the reginfo contains a serial number
            return (reginfo.ContainsKey("serialNumber")) ? true : false;
        }
    }
}
