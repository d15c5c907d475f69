/*
 * Wraps the DriverDutiesDetails report as an ICachedReport component so that Crystal Reports can
 * create and cache instances of it. Its cache properties return fixed values, and their setters
 * discard whatever is assigned.
 */
using System;
using System.ComponentModel;
using CrystalDecisions.CrystalReports.Engine;
using System.Drawing;
using CrystalDecisions.Shared;

namespace LanvoLor.GUI.Reports.Layouts
{
    /// <summary>
    /// Summary description for CachedDriverDutiesDetails.
    /// </summary>
    [ToolboxBitmapAttribute( typeof( ExportOptions ), "report.bmp" )]
    public class CachedDriverDutiesDetails : Component, CrystalDecisions.ReportSource.ICachedReport
    {
        public CachedDriverDutiesDetails()
        {
        }
      
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool IsCacheable
        {
            // Always reports the report as cacheable; the empty setter ignores assignments.
            get{return true;}
            set{;}
        }
      
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShareDBLogonInfo
        {
            get{return false;}
            set{;}
        }
      
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual TimeSpan CacheTimeOut 
        {
            // Uses the library's default cache timeout constant, which cannot be overridden
            // through the setter.
            get{return CrystalDecisions.ReportSource.CachedReportConstants.DEFAULT_TIMEOUT;}
            set{;}
        }
      
        public virtual ReportDocument CreateReport() 
        {
          // Builds a fresh report on each call and gives it this component's Site.
          DriverDutiesDetails rpt = new DriverDutiesDetails();
          rpt.Site = this.Site;
          return rpt;
        }
      
        public virtual string GetCustomizedCacheKey(RequestContext request)
        {
          // Returns null for every request, whatever the request contains.
          string key=null;
          return key;
        }
    }
}
