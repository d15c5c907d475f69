/*
 * Map decoration that paints the name of a network line as a title at a fixed screen position,
 * using its own Arial 12 font and black brush, which it releases on dispose.
 */
namespace LanvoLor.GUI.Forms.GeoMap
{
  using System.Drawing;
  using Dradetro.TorveLin.Drawing;
  using Dradetro.TorveLin.Shapes.Decorations;
  using LanvoLor.Domain.Network;

  public class GeoLineDecoration : Decoration
  {
    private Line _line;
    private string _lineName;
    private Font _TitleFont = new Font("Arial", 12.0f, FontStyle.Regular);
    private SolidBrush _TitleBrush = new SolidBrush(Color.Black);
    private PointF _TitleLocation = new PointF(10.0f, 30.0f);

    public GeoLineDecoration(Line gistline)
    {
      _line = gistline;
      // A null line is accepted and gives an empty title, so OnPaint still has a string to draw.
      if (gistline == null)
      {
        _lineName = string.Empty;
      }
      else
      {
        _lineName = gistline.Name;
      }
    }

    protected override void OnPaint(GraphicsContext context)
    {
      // Resetting the transform makes (10, 30) a pixel position on the drawing surface rather than
      // a map coordinate.
      context.Graphics.ResetTransform();
      context.Graphics.DrawString(_lineName, _TitleFont, _TitleBrush, _TitleLocation);
      UpdateTitle();
    }

    protected override void Dispose(bool disposing)
    {
      _TitleFont.Dispose();
      _TitleBrush.Dispose();
    }
    
    public void UpdateTitle()
    {
    }
    
    private void UpdateTitle(object state)
    {
      UpdateTitle();
      this.Refresh();
    }
  }
}
