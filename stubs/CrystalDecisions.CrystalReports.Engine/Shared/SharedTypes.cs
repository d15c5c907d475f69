// Stand-in for the report engine's shared types used by the report classes.
namespace CrystalDecisions.Shared
{
    /// <summary>The kinds of report areas and sections.</summary>
    public enum AreaSectionKind
    {
        ReportHeader,
        PageHeader,
        GroupHeader,
        Detail,
        GroupFooter,
        ReportFooter,
        PageFooter
    }

    /// <summary>The formats a report exports to.</summary>
    public enum ExportFormatType
    {
        /// <summary>The parameters as "name: value" lines, then the data as tab-separated rows.</summary>
        Text,

        /// <summary>The data as comma-separated rows under a header row of column names.</summary>
        CharacterSeparatedValues
    }

    /// <summary>Export settings of a report (the generated report classes name it for their toolbox bitmap).</summary>
    public class ExportOptions
    {
    }

    /// <summary>The request a cached report is made for.</summary>
    public class RequestContext
    {
    }
}
