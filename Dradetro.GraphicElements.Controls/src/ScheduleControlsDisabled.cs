namespace Dradetro.GraphicElements.Controls
{
    /// <summary>
    /// Which schedule controls have their zoom disabled (the main window's
    /// ScheduleControlsZoomDisabled): Maximized when none, Trips or ScheduleControls (the duty
    /// controls) when one side, All when both; Geographic and Zoom are the start-up state.
    /// </summary>
    [System.Flags]
    public enum ScheduleControlsDisabled
    {
        Maximized = 0,
        Trips = 1,
        ScheduleControls = 2,
        All = Trips | ScheduleControls,
        Geographic = 4,
        Zoom = 8
    }
}
