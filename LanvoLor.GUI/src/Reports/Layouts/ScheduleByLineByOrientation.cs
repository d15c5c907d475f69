/*
 * Wraps a Crystal Reports layout compiled into the assembly as a typed ReportClass. The resource
 * name properties tell the engine which embedded .rpt to load. The Section and IParameterField
 * properties reach parts of the loaded definition by fixed position, so they depend on the order
 * of sections and parameters in that file.
 */
using System.ComponentModel;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace LanvoLor.GUI.Reports.Layouts {
    /// <summary>
    /// Summary description for ScheduleByLineByOrientation.
    /// </summary>
    public class ScheduleByLineByOrientation : ReportClass
    {
        /// <summary>
        /// Nothing is set up here; the report engine loads the layout through the resource name
        /// properties below.
        /// </summary>
        public ScheduleByLineByOrientation()
        {
        }

        /// <summary>
        /// The setter discards any assigned value, so every instance loads the same report file.
        /// </summary>
        public override string ResourceName
        {
            get
            {
                return "ScheduleByLineByOrientation.rpt";
            }
            set
            {
                // do nothing
            }
        }

        /// <summary>
        /// Reports true on every read, and assignments are ignored.
        /// </summary>
        public override bool NewGenerator
        {
            get
            {
                return true;
            }
            set
            {
                // do nothing
            }
        }

        /// <summary>
        /// This must equal the assembly's embedded resource name, the namespace path plus the file
        /// name. Renaming the .rpt file or moving it to another folder or namespace needs a
        /// matching change here.
        /// </summary>
        public override string FullResourceName
        {
            get
            {
                return "LanvoLor.GUI.Reports.Layouts.ScheduleByLineByOrientation.rpt";
            }
            set
            {
                // do nothing
            }
        }

        /// <summary>
        /// Each Section property picks ReportDefinition.Sections by index, 0 to 9. Adding, removing
        /// or reordering sections in the .rpt makes these names point at different sections. The
        /// attributes hide the properties from the property grid and from designer serialization.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Section ReportHeaderSection1
        {
            get
            {
                return ReportDefinition.Sections[0];
            }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Section PageHeaderSection2
        {
            get
            {
                return ReportDefinition.Sections[1];
            }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Section PageHeaderSection1
        {
            get
            {
                return ReportDefinition.Sections[2];
            }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Section GroupHeaderSection1
        {
            get
            {
                return ReportDefinition.Sections[3];
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Section GroupHeaderSection2
        {
            get
            {
                return ReportDefinition.Sections[4];
            }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Section DetailSection1
        {
            get
            {
                return ReportDefinition.Sections[5];
            }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Section GroupFooterSection2
        {
            get
            {
                return ReportDefinition.Sections[6];
            }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Section GroupFooterSection1
        {
            get
            {
                return ReportDefinition.Sections[7];
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Section ReportFooterSection1
        {
            get
            {
                return ReportDefinition.Sections[8];
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Section PageFooterSection1
        {
            get
            {
                return ReportDefinition.Sections[9];
            }
        }

        /// <summary>
        /// Parameters are reached by position, 0 to 2. Their order in the report definition has to
        /// match Title, ImageLocation and Line, or code that sets values through these properties
        /// fills the wrong parameter.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public IParameterField Parameter_Title
        {
            get
            {
                return DataDefinition.ParameterFields[0];
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public IParameterField Parameter_ImageLocation
        {
            get
            {
                return DataDefinition.ParameterFields[1];
            }
        }

        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IParameterField Parameter_Line
        {
            get
            {
                return DataDefinition.ParameterFields[2];
            }
        }
    }
}
