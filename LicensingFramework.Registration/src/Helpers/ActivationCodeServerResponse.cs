/*
 * Holds the outcome of an activation code request as a status code plus a response string, both
 * plain read-write properties.
 */
namespace LicensingFramework.Registration.Helpers {
    public class ActivationCodeServerResponse {
        public enum Code { Valid, InvalidHash, InvalidSerialNumber, AlreadyActivated, Error};

        private Code responseType;
        public Code ResponseType {
            get { return responseType; }
            set { responseType = value; }
        }

        private string response;
        public string Response {
            get { return response; }
            set { response = value; }
        }
    }
}
