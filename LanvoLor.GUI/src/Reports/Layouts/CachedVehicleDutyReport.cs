/*
 * Wraps the vehicle duty report as a component for the Crystal Reports cache, with the same fixed
 * settings as CachedScheduleByVehicleDuty. It is always cacheable, uses the default timeout and
 * does not share database logon info. Each setter discards its value, and CreateReport returns a
 * new VehicleDutyReport bound to this component's Site.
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
	public class CachedVehicleDutyReport : Component, ICachedReport
	{
		public CachedVehicleDutyReport()
		{
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsCacheable
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
			// Assignments are dropped, so the timeout always comes from CachedReportConstants.
			set
			{
			}
		}

		public virtual ReportDocument CreateReport()
		{
			VehicleDutyReport rpt = new VehicleDutyReport();
			// The report shares this component's Site rather than getting one of its own.
			rpt.Site = Site;
			return rpt;
		}

		public virtual string GetCustomizedCacheKey(RequestContext request)
		{
			// A null result supplies no custom key.
			string key = null;
			return key;
		}
	}
}
