/*
 * A registration limit that puts the custom wizard panel on the default page and stores
 * in-progress registration values as persistent data under one key. The panel reads that data back
 * into the request's registration info when it initializes. Clearing sets the key to null.
 */
using System.Xml;
using DeployLX.Licensing.v4;
using LicensingFramework.Registration;
using Microsoft.Win32;

namespace LicensingFramework.Registration.Limits {
    public class DRADETRORegistrationLimit : RegistrationLimit {

        public DRADETRORegistrationLimit() {
        }

        protected override SuperFormPanel CreatePanel(string pageId, SecureLicenseContext context) {
            // Applies only when no custom form is defined for the page id. A null or "DEFAULT" id
            // then gets the wizard panel, and any other id falls through to the base.
            if (CustomForms[pageId] == null) {
                switch (pageId) {
                    case null:
                    case "DEFAULT": return new RegistrationPanel(this);
                }
            }
            return base.CreatePanel(pageId, context);
        }

        #region Redefinitions
        public override string Description { get { return "(DRADETRO Registration Limit) " + base.Description; } }
        public override string Name { get { return "DRADETRO Registration"; } }
        protected override bool WriteToXml(XmlWriter writer, LicenseSaveType signing) {
            return base.WriteToXml(writer, signing);
        } 
        #endregion

        #region Custom Code

        public void persistRegistrationInfo(LicenseValuesDictionary regInfo) {
            // The whole dictionary is serialized to one XML string, so each save replaces the
            // previous snapshot instead of merging with it.
            SetPersistentData("current_state", regInfo.ToXmlString());
        }

        public void getRegistrationInfo(LicenseValuesDictionary regInfo) {
            // Any exception from reading or parsing the stored value is swallowed, so the panel
            // still opens when nothing was saved.
            try {
                string persistedInfo = (string)GetPersistentData("current_state");
                regInfo.FromXmlString(persistedInfo);
            } catch (System.Exception) {
                // not persisted info found
            }
        }

        public void clearRegistrationInfo() {
            SetPersistentData("current_state", null);
        }
        #endregion
    }
}
