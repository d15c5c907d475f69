/*
 * Makes the TripsbyDriverDuties layout available as a cacheable component. CreateReport builds a
 * new document each call and gives it this component's Site. The settings properties return fixed
 * values, namely cacheable, no shared logon and the common default timeout. No custom cache key is
 * given.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace LanvoLor.GUI.Reports.Layouts
{
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.ReportSource;
    using CrystalDecisions.Shared;

    [ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
    public class CachedTripsbyDriverDuties : Component, ICachedReport
    {
        public CachedTripsbyDriverDuties()
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool IsCacheable
        {
            get { return true; }
            // Values written to these properties are dropped, so the getters keep returning the
            // same constants.
            set { }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool ShareDBLogonInfo
        {
            get { return false; }
            set { }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual TimeSpan CacheTimeOut
        {
            get { return CachedReportConstants.DEFAULT_TIMEOUT; }
            set { }
        }

        public virtual ReportDocument CreateReport()
        {
            TripsbyDriverDuties rpt = new TripsbyDriverDuties();
            // The report shares this component's Site, so it sits in the same container as the
            // component.
            rpt.Site = this.Site;
            return rpt;
        }

        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // The key is null for every request, so no customized key is supplied.
            string key = null;
            return key;
        }
    }
}
