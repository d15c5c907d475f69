/*
 * Holds one work block's optional start and end times and its colour, used to tint trip gradients.
 */
using System.Windows.Media;

namespace Dradetro.GraphicElements.Controls.Trips.Model
{
  public class WorkBlockTime
  {
    #region Properties

    public int Id { get; set; }
    public int? StartTime { get; set; }
    public int? EndTime { get; set; }
    public Color Color { get; set; }

    #endregion // Properties
  }
}
