// A small type of the library that was not shipped with it, written from the way its own code
// uses it.

namespace Dradetro.TorveLin.Projections
{
    /// <summary>
    /// The kinds of oblique translation of <see cref="ProjectorMath.Translate"/>.
    /// </summary>
    public enum TransTypes
    {
        NormalizerPlus,
        CenterMeridian,
        CylandrilizeAtNormal
    }
}
