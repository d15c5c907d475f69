/*
 * Typed Crystal Reports document for the vehicle duty layout, built by
 * CachedVehicleDutyReport.CreateReport. The base ReportClass reads the embedded .rpt named by
 * ResourceName and FullResourceName. The accessors expose its five sections and ten parameter
 * fields by fixed position, which must stay in step with the .rpt. The overridden properties have
 * empty setters, so their values are constant.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;
using System.ComponentModel;

namespace LanvoLor.GUI.Reports.Layouts
{
	public class VehicleDutyReport : ReportClass
	{
		public VehicleDutyReport()
		{
		}

		public override string ResourceName
		{
			get
			{
				return "VehicleDutyReport.rpt";
			}
			set
			{
			}
		}

		public override bool NewGenerator
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public override string FullResourceName
		{
			get
			{
				// Namespace-qualified form of ResourceName, so both must change together if the
				// .rpt is renamed or moved.
				return "LanvoLor.GUI.Reports.Layouts.VehicleDutyReport.rpt";
			}
			set
			{
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Section ReportHeaderSection1
		{
			get
			{
				// With no group sections, the indices run report header 0, page header 1, detail
				// 2, report footer 3 and page footer 4. That makes DetailSection1 index 2 here
				// versus 3 in ScheduleByVehicleDuty.
				return ReportDefinition.Sections[0];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Section PageHeaderSection1
		{
			get
			{
				return ReportDefinition.Sections[1];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Section DetailSection1
		{
			get
			{
				return ReportDefinition.Sections[2];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Section ReportFooterSection1
		{
			get
			{
				return ReportDefinition.Sections[3];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Section PageFooterSection1
		{
			get
			{
				return ReportDefinition.Sections[4];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IParameterField Parameter_DriverDuty
		{
			get
			{
				// Positions 0 to 5 carry the same names as in ScheduleByVehicleDuty, so the first
				// six parameters line up by index in both reports.
				return DataDefinition.ParameterFields[0];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IParameterField Parameter_StartTime
		{
			get
			{
				return DataDefinition.ParameterFields[1];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IParameterField Parameter_EndTime
		{
			get
			{
				return DataDefinition.ParameterFields[2];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IParameterField Parameter_StartNode
		{
			get
			{
				return DataDefinition.ParameterFields[3];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IParameterField Parameter_EndNode
		{
			get
			{
				return DataDefinition.ParameterFields[4];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IParameterField Parameter_Duration
		{
			get
			{
				return DataDefinition.ParameterFields[5];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IParameterField Parameter_Kms
		{
			get
			{
				// From position 6 onward the order differs: Kms, Duty, Date and Title here,
				// against Distance, Title, VehicleDuty and ImageLocation in the schedule layout.
				return DataDefinition.ParameterFields[6];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IParameterField Parameter_Duty
		{
			get
			{
				return DataDefinition.ParameterFields[7];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IParameterField Parameter_Date
		{
			get
			{
				return DataDefinition.ParameterFields[8];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IParameterField Parameter_Title
		{
			get
			{
				// Title is last at index 9, and this report has no image location parameter.
				return DataDefinition.ParameterFields[9];
			}
		}
	}
}
