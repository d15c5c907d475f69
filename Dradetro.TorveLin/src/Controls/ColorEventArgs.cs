/*
 * Event data holding one Color, fixed when constructed and returned unchanged by a read-only
 * property.
 */
using System;
using System.Drawing;

namespace Dradetro.TorveLin.Controls
{
    public class ColorEventArgs : EventArgs
    {
        private Color _color;

        public ColorEventArgs(Color color)
        {
            _color = color;
        }

        public Color Color
        {
            get
            {
                return _color;
            }
        }
    }
}
