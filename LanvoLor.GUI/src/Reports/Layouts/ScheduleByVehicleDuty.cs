/*
 * Typed Crystal Reports document for the schedule layout. The base ReportClass reads the embedded
 * .rpt named by the resource properties, and each accessor here returns a section or parameter
 * field of that loaded definition by fixed position. These positions must match the order of
 * sections and parameters inside the .rpt file. If that layout is reordered, the accessors return
 * the wrong item or use an index that is out of range. Every overridden setter is empty, so those
 * values cannot be changed.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;
using System.ComponentModel;

namespace LanvoLor.GUI.Reports.Layouts
{
	public class ScheduleByVehicleDuty : ReportClass
	{
		public ScheduleByVehicleDuty()
		{
		}

		public override string ResourceName
		{
			get
			{
				// Short file name of the embedded report. FullResourceName prefixes it with this
				// class's namespace, so both change together if the .rpt is renamed.
				return "ScheduleByVehicleDuty.rpt";
			}
			set
			{
			}
		}

		public override bool NewGenerator
		{
			get
			{
				// Fixed to true, and assignments are ignored.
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
				return "LanvoLor.GUI.Reports.Layouts.ScheduleByVehicleDuty.rpt";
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
				// Sections are indexed in the order of the .rpt: report header 0, page header 1,
				// group header 2, detail 3, group footer 4, report footer 5 and page footer 6.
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Section GroupHeaderSection1
		{
			get
			{
				return ReportDefinition.Sections[2];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Section DetailSection1
		{
			get
			{
				return ReportDefinition.Sections[3];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Section GroupFooterSection1
		{
			get
			{
				return ReportDefinition.Sections[4];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Section ReportFooterSection1
		{
			get
			{
				return ReportDefinition.Sections[5];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Section PageFooterSection1
		{
			get
			{
				return ReportDefinition.Sections[6];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IParameterField Parameter_DriverDuty
		{
			get
			{
				// Parameter fields are read by position from 0 to 9, with Parameter_DriverDuty at
				// 0. A parameter inserted before it in the report would shift every accessor below
				// by one.
				return DataDefinition.ParameterFields[0];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IParameterField Parameter_Distance
		{
			get
			{
				return DataDefinition.ParameterFields[6];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IParameterField Parameter_Title
		{
			get
			{
				// Title sits at position 7 here but at 9 in VehicleDutyReport, so the two layouts
				// cannot share parameter indices past 5.
				return DataDefinition.ParameterFields[7];
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IParameterField Parameter_VehicleDuty
		{
			get
			{
				return DataDefinition.ParameterFields[8];
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public IParameterField Parameter_ImageLocation
		{
			get
			{
				// This is the last parameter, at index 9, so a definition with fewer than ten
				// parameters would put this index out of range.
				return DataDefinition.ParameterFields[9];
			}
		}
	}}
