using System.Windows.Media;
using LanvoLor.GUI.Properties;
using Dradetro.TorveLin;
using Dradetro.TorveLin.Drawing.Styles;

namespace LanvoLor.GUI.Forms.GeoMap.Style
{
  /// <summary>
  /// Segment line style whose pen width and size scale with the global ElementsSize setting.
  /// </summary>
  public class SegmentLineStyle : OutlinedFilledStyle
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SegmentLineStyle"/> class.
    /// </summary>
    /// <param name="color">The color.</param>
    /// <param name="empty">if set to <c>true</c> [empty].</param>
    /// <param name="arrow">if set to <c>true</c> [arrow].</param>
    public SegmentLineStyle(System.Drawing.Color color, bool empty, bool arrow)
      : base(color, new Distance(25F * Settings.Default.ElementsSize, DistanceUnit.Pixels), color)
    {
      // The pen width and the base size both scale with the ElementsSize setting: at a setting of
      // 2, the width is 7 and the size is 50 pixels.
      PenWidth = 3.5F * Settings.Default.ElementsSize;
      if (empty)
      {
      }
    }
  }
}
