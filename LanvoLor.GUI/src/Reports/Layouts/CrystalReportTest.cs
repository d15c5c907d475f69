/*
 * Typed wrapper over the CrystalReportTest.rpt layout embedded as a resource. ReportClass loads
 * the definition that FullResourceName names. The Section properties give indexed access to the
 * first five sections of the loaded definition.
 */
namespace LanvoLor.GUI.Reports.Layouts
{
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class CrystalReportTest : ReportClass
    {
        /// <summary>
        /// Each getter indexes ReportDefinition.Sections afresh on every read, so the layout must
        /// hold at least as many sections as the property's number. Section5 needs five.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Section Section1 { get { return base.ReportDefinition.Sections[0]; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section Section2 { get { return base.ReportDefinition.Sections[1]; } }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Section Section3 { get { return base.ReportDefinition.Sections[2]; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section Section4 { get { return base.ReportDefinition.Sections[3]; } }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Section Section5 { get { return base.ReportDefinition.Sections[4]; } }

        public CrystalReportTest() { }
        /// <summary>
        /// The setters ignore values, which fixes the resource names. FullResourceName must equal
        /// the embedded resource's namespace-qualified name for the layout to load.
        /// </summary>
        public override string ResourceName { get { return "CrystalReportTest.rpt"; } set { } }
        public override bool NewGenerator { get { return true; } set { } }
        public override string FullResourceName { get { return "LanvoLor.GUI.Reports.Layouts.CrystalReportTest.rpt"; } set { } }
    }
}
