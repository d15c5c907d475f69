// Client of the licence web service (the part of the generated Reference.cs that was not
// shipped): the service's data types, the calls the wizard makes and the event args of the
// delegates in Reference.cs. Its address comes from Settings.
namespace LicensingFramework.ValnoRel {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ValnoRelSoap", Namespace="http://www.xheo.com/licensing/v3_0")]
    public partial class ValnoRel : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public ValnoRel() {
            this.Url = global::LicensingFramework.Registration.Properties.Settings.Default.LicensingFramework_Registration_ValnoRel_ValnoRel;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.xheo.com/licensing/v3_0/GetTrialLicense", RequestNamespace="http://www.xheo.com/licensing/v3_0", ResponseNamespace="http://www.xheo.com/licensing/v3_0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TrialLicenseServerResponse GetTrialLicense(string machineHash) {
            object[] results = this.Invoke("GetTrialLicense", new object[] {
                        machineHash});
            return ((TrialLicenseServerResponse)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.xheo.com/licensing/v3_0/GetTrialLicenseToMail", RequestNamespace="http://www.xheo.com/licensing/v3_0", ResponseNamespace="http://www.xheo.com/licensing/v3_0", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TrialLicenseServerResponse GetTrialLicenseToMail(string machineHash, string registrationInfo, string culture) {
            object[] results = this.Invoke("GetTrialLicenseToMail", new object[] {
                        machineHash,
                        registrationInfo,
                        culture});
            return ((TrialLicenseServerResponse)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.xheo.com/licensing/v3_0")]
    public partial class TrialLicenseServerResponse {
        
        private ResponseCode responseTypeField;
        
        private string responseField;
        
        /// <remarks/>
        public ResponseCode ResponseType {
            get {
                return this.responseTypeField;
            }
            set {
                this.responseTypeField = value;
            }
        }
        
        /// <remarks/>
        public string Response {
            get {
                return this.responseField;
            }
            set {
                this.responseField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.xheo.com/licensing/v3_0")]
    public partial class ActivationCodeServerResponse {
        
        private Code responseTypeField;
        
        private string responseField;
        
        /// <remarks/>
        public Code ResponseType {
            get {
                return this.responseTypeField;
            }
            set {
                this.responseTypeField = value;
            }
        }
        
        /// <remarks/>
        public string Response {
            get {
                return this.responseField;
            }
            set {
                this.responseField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DispatchCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DispatchCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetTrialLicenseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetTrialLicenseCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public TrialLicenseServerResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((TrialLicenseServerResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetTrialLicenseToMailCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetTrialLicenseToMailCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public TrialLicenseServerResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((TrialLicenseServerResponse)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetActivationCodeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetActivationCodeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public ActivationCodeServerResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((ActivationCodeServerResponse)(this.results[0]));
            }
        }
    }
}
