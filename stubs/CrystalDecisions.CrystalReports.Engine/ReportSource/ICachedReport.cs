// Stand-in for the report engine's report-cache contract, implemented by the generated Cached* report classes.
namespace CrystalDecisions.ReportSource
{
    using System;
    using CrystalDecisions.CrystalReports.Engine;
    using CrystalDecisions.Shared;

    public interface ICachedReport
    {
        bool IsCacheable { get; set; }

        bool ShareDBLogonInfo { get; set; }

        TimeSpan CacheTimeOut { get; set; }

        ReportDocument CreateReport();

        string GetCustomizedCacheKey(RequestContext request);
    }

    public static class CachedReportConstants
    {
        /// <summary>How long a cached report is kept by default.</summary>
        public static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromHours(6);
    }
}
