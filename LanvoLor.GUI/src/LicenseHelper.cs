using System;
using DeployLX.Licensing.v4;

namespace LanvoLor.GUI
{
    /// <summary>
    /// The program's licence, validated through the licensing library. One helper serves the
    /// whole program (Helper); it holds the licence found by the last validation, or none.
    /// </summary>
    public class LicenseHelper
    {
        /// <summary>
        /// Edition of the licence; None when there is no valid licence. The name is also the
        /// suffix of the "License_Type_" resource keys.
        /// </summary>
        public enum LicenseType
        {
            None,
            Trial,
            Standard,
            Academic,
            Professional,
            Advanced
        }

        private static LicenseHelper _helper;

        private SecureLicense _license;

        private bool _validated;

        private LicenseHelper()
        {
        }

        public static LicenseHelper Helper
        {
            get
            {
                if (_helper == null)
                    _helper = new LicenseHelper();
                return _helper;
            }
        }

        /// <summary>
        /// Validates the licence, letting the licensing library show its registration forms;
        /// true when the program is licensed.
        /// </summary>
        public bool Required()
        {
            return Required(false);
        }

        /// <summary>
        /// Validates the licence; a silent validation shows no form. True when the program is
        /// licensed; otherwise the helper holds no licence.
        /// </summary>
        public bool Required(bool silent)
        {
            LicenseValidationRequestInfo requestInfo = new LicenseValidationRequestInfo();
            requestInfo.DontShowForms = silent;
            _validated = true;
            try
            {
                _license = SecureLicenseManager.Validate(this, typeof(LicenseHelper), requestInfo);
            }
            catch (NoLicenseException)
            {
                _license = null;
            }
            return _license != null;
        }

        /// <summary>
        /// Edition named by the licence's "LicenseType" value (Standard when it names none);
        /// None without a licence. Read before any validation, it validates silently first.
        /// </summary>
        public LicenseType Type
        {
            get
            {
                if (!_validated)
                    Required(true);
                if (_license == null)
                    return LicenseType.None;
                string edition = _license.Values["LicenseType"];
                if (String.IsNullOrEmpty(edition))
                    return LicenseType.Standard;
                return (LicenseType)Enum.Parse(typeof(LicenseType), edition, true);
            }
        }

        /// <summary>Serial number of the licence; null without a licence.</summary>
        public string SerialNumber
        {
            get { return _license == null ? null : _license.SerialNumber; }
        }

        /// <summary>Name the licence was registered to; null without a licence.</summary>
        public string Username
        {
            get { return _license == null ? null : _license.RegistrationInfo["name"]; }
        }

        /// <summary>Days left until the licence expires; empty without a licence.</summary>
        public string RemainingDays
        {
            get
            {
                if (_license == null)
                    return String.Empty;
                return Math.Max(0, (int)Math.Ceiling((_license.Expires - DateTime.Now).TotalDays)).ToString();
            }
        }

        /// <summary>Drops the licence held, so the next validation starts again.</summary>
        public void ClearCurrentLicense()
        {
            _license = null;
        }
    }
}
