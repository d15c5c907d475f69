namespace LicensingFramework.ValnoRel {
    using System.Xml.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.xheo.com/licensing/v3_0")]
    public enum ResponseCode {
        
        /// <remarks/>
        Valid,
        
        /// <remarks/>
        InvalidHash,
        
        /// <remarks/>
        MailError,
        
        /// <remarks/>
        TrialAlreadyExists,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.xheo.com/licensing/v3_0")]
    public enum Code {
        
        /// <remarks/>
        Valid,
        
        /// <remarks/>
        InvalidHash,
        
        /// <remarks/>
        InvalidSerialNumber,
        
        /// <remarks/>
        AlreadyActivated,
        
        /// <remarks/>
        Error,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public delegate void DispatchCompletedEventHandler(object sender, DispatchCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public delegate void GetTrialLicenseCompletedEventHandler(object sender, GetTrialLicenseCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public delegate void GetTrialLicenseToMailCompletedEventHandler(object sender, GetTrialLicenseToMailCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
    public delegate void GetActivationCodeCompletedEventHandler(object sender, GetActivationCodeCompletedEventArgs e);
}
