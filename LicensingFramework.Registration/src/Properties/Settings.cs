// Settings of LicensingFramework.Registration (the settings file was not shipped): the address
// of the licence web service. It points at this machine; no licence server answers there.
namespace LicensingFramework.Registration.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:18631/ValnoRel/ValnoRel.asmx")]
        public string LicensingFramework_Registration_ValnoRel_ValnoRel {
            get {
                return ((string)(this["LicensingFramework_Registration_ValnoRel_ValnoRel"]));
            }
        }
    }
}
