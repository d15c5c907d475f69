namespace LanvoLor.BusinessLogic
{
    /// <summary>
    /// Possible Serialized Format
    /// </summary>
    public enum SerializedFormat
    {
        Binary,
        Document
    }
}
