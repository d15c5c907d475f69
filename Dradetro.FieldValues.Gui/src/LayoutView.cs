namespace Dradetro.FieldValues.Gui
{
    /// <summary>
    /// Specify the layout that the FVSelector should use.
    /// </summary>
    public enum LayoutView
    {
        /// <summary>
        /// Form, List and Panel are the layouts an FVSelector can be set to use.
        /// </summary>
        Form,
        List,
        Panel
    }
}
