/*
 * Wraps the schedule report as a component for the Crystal Reports cache. It reports itself as
 * cacheable, uses the shared default timeout and does not share database logon info. Every
 * property setter is empty, so assignments are ignored, and CreateReport builds a new
 * ScheduleByVehicleDuty on each call.
 */
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;
using LanvoLor.GUI.Reports.Layouts;
using System;
using System.ComponentModel;
using System.Drawing;

namespace LanvoLor.GUI.Reports.Layouts
{
	[global::System.Drawing.ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
	public class CachedScheduleByVehicleDuty : Component, ICachedReport
	{
		public CachedScheduleByVehicleDuty()
		{
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsCacheable
		{
			get
			{
				return true;
			}
			// The empty setter discards assignments, so IsCacheable stays true.
			set
			{
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public virtual bool ShareDBLogonInfo
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual System.TimeSpan CacheTimeOut
		{
			get
			{
				return CachedReportConstants.DEFAULT_TIMEOUT;
			}
			set
			{
			}
		}

		public virtual ReportDocument CreateReport()
		{
			ScheduleByVehicleDuty rpt = new ScheduleByVehicleDuty();
			// Copying Site gives the new report the same container site as this component.
			rpt.Site = Site;
			return rpt;
		}

		public virtual string GetCustomizedCacheKey(RequestContext request)
		{
			// Returning null means no customized cache key is supplied.
			string key = null;
			return key;
		}
	}
}
