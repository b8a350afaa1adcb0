/*
 * Abstract base for window-backed controllers: it holds the multi-window manager given to the
 * constructor and requires subclasses to supply load, Dispose, open and close.
 */
using System;
using Castle;

namespace CyleTia
{
    public abstract class ModuleController : IDisposable
    {
        private cuiWindowManagerMulti_Unity3DOrtho _mgr;

        public ModuleController(cuiWindowManagerMulti_Unity3DOrtho mgr)
        {
            this.mgr = mgr;
        }

        public cuiWindowManagerMulti_Unity3DOrtho mgr { get { return _mgr; } set { _mgr = value; } }

        public abstract void load();

        public abstract void Dispose();

        public abstract void open();

        public abstract void close();
    }
}
