using System.ComponentModel;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;

namespace LanvoLor.GUI.Reports.Layouts
{
    /// <summary>
    /// Summary description for DriverDutiesDetails.
    /// </summary>
    public class DriverDutiesDetails : ReportClass
    {
        /// <summary>
        /// Typed wrapper over the embedded report layout. The accessors below pick sections and
        /// parameters by position, so they stay correct only while the layout keeps the same order.
        /// </summary>
        public DriverDutiesDetails() {
        }
    
        /// <summary>
        /// The setter discards assignments, so the resource name stays fixed to the embedded layout
        /// file.
        /// </summary>
        public override string ResourceName {
            get { return "DriverDutiesDetails.rpt"; }
            set {}
        }
        
        
        
        /// <summary>
        /// Always returns true. Assignments are ignored.
        /// </summary>
        public override bool NewGenerator {
            get { return true; }
            set {}
        }
        
        /// <summary>
        /// Gets the fully qualified resource name.
        /// </summary>
        public override string FullResourceName {
            // Must equal this namespace plus the file name of the embedded layout. Moving or
            // renaming either without updating this string stops the report from loading.
            get { return "LanvoLor.GUI.Reports.Layouts.DriverDutiesDetails.rpt"; }
            set {}
        }
        
        /// <summary>
        /// Gets a section of the report document that corresponds to the Report Header.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section ReportHeaderSection1 {
            get {
                // Section indices follow the layout order: report header 0, page header 1, three
                // group headers 2 to 4, detail 5, group footers 6 to 8, report footer 9, page
                // footer 10.
                return this.ReportDefinition.Sections[0];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Page Header.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section PageHeaderSection1 {
            get {
                return this.ReportDefinition.Sections[1];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Group Header.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection1 {
            get {
                return this.ReportDefinition.Sections[2];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Group Header.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection2 {
            get {
                return this.ReportDefinition.Sections[3];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Group Header.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupHeaderSection3 {
            get {
                return this.ReportDefinition.Sections[4];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Detail.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section DetailSection1 {
            get {
                return this.ReportDefinition.Sections[5];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Group Footer.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection3 {
            get {
                // Footers run in reverse of the headers: index 6 closes group 3 and index 8 closes
                // group 1.
                return this.ReportDefinition.Sections[6];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Group Footer.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection2 {
            get {
                return this.ReportDefinition.Sections[7];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Group Footer.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section GroupFooterSection1 {
            get {
                return this.ReportDefinition.Sections[8];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Report Footer.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section ReportFooterSection1 {
            get {
                // In this collection the report footer comes before the page footer, at 9 versus
                // 10.
                return this.ReportDefinition.Sections[9];
            }
        }
    
        /// <summary>
        /// Gets a section of the report document that corresponds to the Page Footer.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CrystalDecisions.CrystalReports.Engine.Section PageFooterSection1 {
            get {
                return this.ReportDefinition.Sections[10];
            }
        }
        /// <summary>
        /// Parameter accessors depend on the layout's parameter order, from Title at 0 to Obs at
        /// 12. Adding, removing or reordering a parameter in the layout shifts every index after
        /// it, so these getters must be renumbered with it.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_Title {
			get {
				return this.DataDefinition.ParameterFields[0];
			}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_ImageLocation {
			get {
				return this.DataDefinition.ParameterFields[1];
			}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_DriverDuty {
			get {
				return this.DataDefinition.ParameterFields[2];
			}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_WorkBlock {
			get {
				return this.DataDefinition.ParameterFields[3];
			}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_StartTime {
			get {
				return this.DataDefinition.ParameterFields[4];
			}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_EndTime {
			get {
				return this.DataDefinition.ParameterFields[5];
			}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_StartNode {
			get {
				return this.DataDefinition.ParameterFields[6];
			}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_EndNode {
			get {
				return this.DataDefinition.ParameterFields[7];
			}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_Trips {
			get {
				return this.DataDefinition.ParameterFields[8];
			}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_VehicleDuty {
			get {
				return this.DataDefinition.ParameterFields[9];
			}
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_WBDuration {
			// WBDuration and Trip_Duration come after VehicleDuty at 10 and 11, not beside the
			// other time fields. Keep them in step with the layout rather than with the order on
			// the page.
			get {
				return this.DataDefinition.ParameterFields[10];
			}
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_Trip_Duration {
			get {
				return this.DataDefinition.ParameterFields[11];
			}
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        
        public IParameterField Parameter_Obs {
			// This is the last parameter, so the layout expects thirteen parameter values in all.
			get {
				return this.DataDefinition.ParameterFields[12];
			}
        }
    }
}
