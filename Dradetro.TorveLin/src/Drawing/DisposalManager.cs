// A small type of the library that was not shipped with it, written from the way its own code
// uses it.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Dradetro.TorveLin.Drawing
{
    /// <summary>
    /// Keeps the pens, brushes, fonts and other drawing objects shared by the library's static
    /// styles, and disposes them all when the process ends.
    /// </summary>
    public static class DisposalManager
    {
        private static readonly List<IDisposable> _Items = new List<IDisposable>();

        static DisposalManager()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => DisposeAll();
        }

        public static object Add(IDisposable item)
        {
            lock (_Items)
            {
                _Items.Add(item);
            }
            return item;
        }

        public static Pen Pen(Color color)
        {
            return (Pen)Add(new Pen(color));
        }

        public static Pen Pen(Color color, float width)
        {
            return (Pen)Add(new Pen(color, width));
        }

        public static Pen Pen(Brush brush, float width)
        {
            return (Pen)Add(new Pen(brush, width));
        }

        public static SolidBrush SolidBrush(Color color)
        {
            return (SolidBrush)Add(new SolidBrush(color));
        }

        public static Font Font(string familyName, float emSize, FontStyle style)
        {
            return (Font)Add(new Font(familyName, emSize, style));
        }

        public static T Image<T>(T image) where T : Image
        {
            return (T)Add(image);
        }

        private static void DisposeAll()
        {
            lock (_Items)
            {
                foreach (IDisposable item in _Items)
                {
                    try
                    {
                        item.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }
                _Items.Clear();
            }
        }
    }
}
