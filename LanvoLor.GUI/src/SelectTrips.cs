namespace LanvoLor.GUI
{
    /// <summary>
    /// The "select trips" choices of the trips diagram's context menu, by the number the menu
    /// passes (MainWindow.SelectTripsClick): the trips of the same duties, the trips on the
    /// same path, the trips of the same duties on the same path.
    /// </summary>
    public enum SelectTrips
    {
        AllSameVehicle = 0,
        AllSamePathAndDateTime = 1,
        AllSamePath = 2
    }
}
