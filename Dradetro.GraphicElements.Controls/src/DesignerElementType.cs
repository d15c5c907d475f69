namespace Dradetro.GraphicElements.Controls
{
    /// <summary>
    /// Kind of element a designer element stands for on a schedule canvas (trips diagram and duty
    /// rows). Missing from the shipped sources; members are the ones the controls use.
    /// </summary>
    public enum DesignerElementType
    {
        None,
        Undeclared,
        Trip,
        RoundTrip,
        PassingTime,
        PassingTimeLabel,
        Terminus,
        NodeTimeInfo,
        TripConnector,
        WorkBlock,
        WorkBlockConnector,
        ReliefPoint
    }
}
