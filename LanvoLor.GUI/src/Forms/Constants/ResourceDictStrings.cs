namespace LanvoLor.GUI.Constants
{
    /// <summary>
    /// Keys of the application string resources that ProcedureControl looks up by name.
    /// </summary>
    public static class ResourceDictStrings
    {
        public const string parameter_CircularReference_WindowTitle = "parameter_CircularReference_WindowTitle";
        public const string parameter_CircularReference_WindowMessage = "parameter_CircularReference_WindowMessage";
        public const string parameter_InvalidParameter_WindowTitle = "parameter_InvalidParameter_WindowTitle";
        public const string parameter_InvalidParameter_WindowMessage = "parameter_InvalidParameter_WindowMessage";
    }
}
