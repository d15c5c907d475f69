/*
 * Wraps the CrystalReportTest layout as a designer component that a Crystal Reports cache can
 * hold. It reports itself cacheable with the shared default timeout and builds a new report
 * document each time one is requested. It supplies no custom cache key.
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
    public class CachedCrystalReportTest : Component, ICachedReport
    {
        public CachedCrystalReportTest()
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual bool IsCacheable
        {
            get { return true; }
            // The empty setters discard assigned values, so the cacheable flag, logon sharing and
            // timeout stay fixed whatever a designer or caller sets.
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
            CrystalReportTest rpt = new CrystalReportTest();
            // Handing over this component's Site places the new report in the same container the
            // component belongs to.
            rpt.Site = this.Site;
            return rpt;
        }

        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
            // Returning null supplies no customized key for any request.
            string key = null;
            return key;
        }
    }
}
