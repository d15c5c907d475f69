/*
 * Plain holder for a horizontal position X and a Width, with no logic of its own.
 */
namespace Dradetro.GraphicElements.Controls{


    public class Hour
    {
        public double Width { get; set; }
        public double X { get; set; }
    }
}
