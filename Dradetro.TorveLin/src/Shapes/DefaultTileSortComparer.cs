// A small type of the library that was not shipped with it, written from the way its own code
// uses it.
using System.Collections.Generic;

namespace Dradetro.TorveLin.Shapes
{
    /// <summary>
    /// Orders default tile names ("level-x-y") by zoom level, then x, then y.
    /// </summary>
    internal sealed class DefaultTileSortComparer : IComparer<string>
    {
        public static readonly DefaultTileSortComparer Default = new DefaultTileSortComparer();

        public int Compare(string left, string right)
        {
            int leftLevel, leftX, leftY, rightLevel, rightX, rightY;
            Tile.ParseTileNameString(left, out leftLevel, out leftX, out leftY);
            Tile.ParseTileNameString(right, out rightLevel, out rightX, out rightY);
            int result = leftLevel.CompareTo(rightLevel);
            if (result == 0)
            {
                result = leftX.CompareTo(rightX);
            }
            if (result == 0)
            {
                result = leftY.CompareTo(rightY);
            }
            return result;
        }
    }
}
