/*
 * Event data that carries one settable reference to the Control an event concerns, supplied at
 * construction.
 */
namespace Yggdrasil.UI
{
    using System;

    using SolnoLix.Core.Math;

    public sealed class ControlEventArgs : EventArgs
    {
        public Control Control
        {
            get { return this.mControl; }
            set { this.mControl = value; }
        }

        public ControlEventArgs(Control control)
        {
            this.Control = control;
        }

        private Control mControl;
    }
}
