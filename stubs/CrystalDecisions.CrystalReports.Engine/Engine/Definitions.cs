// Stand-in for the report engine's report and data definitions. No layout is read, so a document has no
// areas or sections; its parameter fields are those it was given.
namespace CrystalDecisions.CrystalReports.Engine
{
    using System.Collections.ObjectModel;
    using CrystalDecisions.Shared;

    public class ReportDefinition
    {
        private readonly Collection<Area> _areas = new Collection<Area>();
        private readonly Collection<Section> _sections = new Collection<Section>();

        public Collection<Area> Areas
        {
            get { return _areas; }
        }

        public Collection<Section> Sections
        {
            get { return _sections; }
        }
    }

    public class DataDefinition
    {
        private readonly ParameterFields _parameterFields = new ParameterFields();

        public ParameterFields ParameterFields
        {
            get { return _parameterFields; }
        }
    }

    public class Area
    {
        private readonly Collection<Section> _sections = new Collection<Section>();

        public string Name { get; set; }

        public AreaSectionKind Kind { get; set; }

        public Collection<Section> Sections
        {
            get { return _sections; }
        }
    }

    public class Section
    {
        private readonly SectionFormat _sectionFormat = new SectionFormat();

        public string Name { get; set; }

        public SectionFormat SectionFormat
        {
            get { return _sectionFormat; }
        }
    }

    public class SectionFormat
    {
        /// <summary>
        /// Setting this flag only stores it, and the stub's text export never reads it. In the
        /// report engine, it starts a new page after the section.
        /// </summary>
        public bool EnableNewPageAfter { get; set; }
    }
}
