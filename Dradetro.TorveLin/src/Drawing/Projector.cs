using System.Drawing;

namespace Dradetro.TorveLin.Drawing
{
    /// <summary>
    /// Represents a complex type used to project geographic bounds to pixel bounds
    /// </summary>
    internal static class Projector
    {
        /// <summary>
        /// Calculates the bounds of a <see cref="UserAction"/> to execute
        /// </summary>
        /// <param name="layer">The layer to project against</param>
        /// <param name="screenSize">The projected screen size</param>
        /// <param name="proposedRectangle">What the user selected</param>
        /// <param name="previousRectangle">The previous rectangle used (if there was one).</param>
        /// <returns></returns>
        public static UserAction CalculateUserBounds(Shapes.GeographicObject layer, Size screenSize, RectangleF proposedRectangle, RectangleF previousRectangle, Distance margin)
        {
            // The reason stays None on every path through this method.
            PaintReason reason = PaintReason.None;

            RectangleF retVal = RectangleF.Empty;

            double marginKilometers = margin.ToKilometers().Value;
            RectangleF convDegrees = layer.Projection.ProjectedArea(layer.ProjectedExtent, screenSize);
            RectangleF screenArea = layer.Projection.ProjectedArea(screenSize);

            // An empty selection yields an empty rectangle; otherwise the selection is returned as
            // given, whatever the previous rectangle or margin.
            if (!proposedRectangle.IsEmpty)
            {
                retVal = proposedRectangle;
            }

            return new UserAction(retVal, reason);
        }
    }
}
