/*
 * Current holds a static instance whose finalizer raises Disposed, ignoring any exception thrown
 * by handlers, giving code a hook for when that instance is finalized.
 */
using System;
using System.Windows.Forms;

namespace Dradetro.TorveLin
{
    public class StaticFinalizer
    {
        public StaticFinalizer()
        {
        }

        ~StaticFinalizer()
        { try { if (Disposed != null) { Disposed(this, EventArgs.Empty); } } catch { } }

        public event EventHandler Disposed;

        public static readonly StaticFinalizer Current = new StaticFinalizer();
    }
}
