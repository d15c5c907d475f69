namespace LicensingFramework.Registration.Steps {
    /// <summary>
    /// Interface of a step contained inside a custom console.
    /// In every state of a console, there is a step associated
    /// The step manages the gui and data processing threading of every state
    /// </summary>
    internal interface IStep {
        /// <summary>
        /// Returns null when the input is valid; any other value is the message shown to the user.
        /// </summary>
        string validatePanel();
        /// <summary>
        /// Returns false to keep the wizard on the current step.
        /// </summary>
        bool savePanel();
    }
}
