/*
 * Wraps the ScheduleByLineByOrientation Crystal report for report caching. The wrapper is always
 * cacheable, never shares database logon information and uses the default timeout. Its setters
 * ignore assigned values, so these settings are fixed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using CrystalDecisions.ReportSource; 

namespace LanvoLor.GUI.Reports.Layouts {
	[ToolboxBitmap(typeof(CrystalDecisions.Shared.ExportOptions), "report.bmp")]
	public class CachedScheduleByLineByOrientation : Component, ICachedReport {
		
		public CachedScheduleByLineByOrientation() {
		}

		#region ICachedReport Members

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool IsCacheable {
			set {}
			get { return true; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool ShareDBLogonInfo {
			set {}
			get { return false; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual TimeSpan CacheTimeOut {
			set {}
			get { return CachedReportConstants.DEFAULT_TIMEOUT; }
		}

		/// <summary>
		/// Creates a new report on each call and gives it this component's Site.
		/// </summary>
		public virtual ReportDocument CreateReport() {
			var report = new ScheduleByLineByOrientation();
			report.Site = Site;
			return report;
		}

		/// <summary>
		/// Returns null, so no custom cache key is supplied.
		/// </summary>
		public virtual string GetCustomizedCacheKey(RequestContext request) {
			string ret = null;
			return ret;
		}
		#endregion
	}

}
