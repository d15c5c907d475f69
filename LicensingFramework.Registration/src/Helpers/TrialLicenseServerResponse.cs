/*
 * Holds a trial license server reply as a ResponseCode plus response text, both set through plain
 * properties.
 */
using System;


namespace LicensingFramework.Registration.Helpers
{
    public class TrialLicenseServerResponse
    {
        /// <summary>
        /// Valid is 0, so a new instance reports Valid until ResponseType is set.
        /// </summary>
        public enum ResponseCode { Valid = 0, InvalidHash = 1, MailError = 2, TrialAlreadyExists = 3, };

        private ResponseCode responseType;
        private String  response;

        public ResponseCode ResponseType
        {
            get { return responseType; }
            set { responseType = value; }
        }

        public String Response
        {
            get { return response; }
            set { response = value; }
        }

        public TrialLicenseServerResponse()
        {
        }
    }
}
