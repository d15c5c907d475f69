namespace Dradetro.TorveLin.Shapes.Common
{
    /// <summary>
    /// Semantically represents a route that aircraft are expected to fly.
    /// </summary>
    internal class Route
    {
    }
}
