// A small type of the library that was not shipped with it, written from the way its own code
// uses it.
using System.Drawing;

namespace Dradetro.TorveLin.Drawing.Styles
{
    /// <summary>
    /// An image style shared by the library's static styles: its image belongs to the library and
    /// is not disposed with the style.
    /// </summary>
    public class ProtectedImageStyle : ImageStyle
    {
        public ProtectedImageStyle(Image image)
            : base(image)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The image is shared; only the base Style's own resources are released.
        }
    }
}
