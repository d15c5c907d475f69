/*
 * Supplies the cache settings and factory that let ReportForLine be served through the
 * ICachedReport interface. The three settings are fixed: cacheable, no shared database logon info,
 * and CachedReportConstants.DEFAULT_TIMEOUT. Their setters discard any assignment. CreateReport
 * builds a fresh ReportForLine that carries this component's Site.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Drawing;
using CrystalDecisions.ReportSource;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;

namespace LanvoLor.GUI.Reports.Layouts
{
  /// <summary>
  /// Summary description for CachedReportForLine.
  /// </summary>
  [System.Drawing.ToolboxBitmapAttribute(typeof(ExportOptions), "report.bmp")]
  public class CachedReportForLine : System.ComponentModel.Component, ICachedReport
  {
    public CachedReportForLine(  )
    {
    }

    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public virtual bool IsCacheable
    {
      get
      {
        return true;
      }

      // The setter is empty, so the getter's value cannot be overridden at runtime.
      set
      {
        // do nothing
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public virtual bool ShareDBLogonInfo
    {
      get
      {
        return false;
      }

      set
      {
        // do nothing
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public virtual TimeSpan CacheTimeOut
    {
      get
      {
        return CachedReportConstants.DEFAULT_TIMEOUT;
      }

      set
      {
        // do nothing
      }
    }

    public virtual ReportDocument CreateReport(  )
    {
      return new ReportForLine() { Site = this.Site };
    }

    /// <summary>
    /// Always returns null; the request argument is never read.
    /// </summary>
    public virtual string GetCustomizedCacheKey( RequestContext request )
    {
      string key = null;
      return key;
    }
  }
}
