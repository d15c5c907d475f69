namespace LicensingFramework.Registration.CustomTypesForm {
    /// <summary>
    /// Complements the ICustomFormControl interface so that an error message can be provided inside the class
    /// </summary>
    internal interface IOPTCustomControl {
        /// <summary>
        /// Meant to be read after the control's validation returns false; null means no error.
        /// </summary>
        string ErrorMsg { get; }
    }
}
