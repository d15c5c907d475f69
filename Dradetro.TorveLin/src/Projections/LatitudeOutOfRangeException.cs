// A small type of the library that was not shipped with it, written from the way its own code
// uses it.

namespace Dradetro.TorveLin.Projections
{
    /// <summary>
    /// Thrown when a latitude lies outside the range a projection accepts.
    /// </summary>
    public class LatitudeOutOfRangeException : ProjectionException
    {
        public LatitudeOutOfRangeException()
            : base("The latitude is outside the range the projection accepts.")
        {
        }
    }
}
