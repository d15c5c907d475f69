namespace Dradetro.GraphicElements.Controls.Trips.Model
{
    /// <summary>
    /// How the trips diagram colours its trip lines. Missing from the shipped sources; members as
    /// the controls use them (same order as the domain's TripsColors).
    /// </summary>
    public enum TripsColors
    {
        DriverDuty,
        VehicleDuty,
        Lines,
        None
    }
}
