namespace LanvoLor.GUI.Reports.Layouts
{
    using CrystalDecisions.CrystalReports.Engine;

    /// <summary>
    /// Typed wrapper over the TripsbyDriverDuties.rpt layout, the report CachedTripsbyDriverDuties
    /// creates (its generated file was not shipped; written like the other layout classes here).
    /// </summary>
    public class TripsbyDriverDuties : ReportClass
    {
        public TripsbyDriverDuties() { }
        public override string ResourceName { get { return "TripsbyDriverDuties.rpt"; } set { } }
        public override bool NewGenerator { get { return true; } set { } }
        public override string FullResourceName { get { return "LanvoLor.GUI.Reports.Layouts.TripsbyDriverDuties.rpt"; } set { } }
    }
}
