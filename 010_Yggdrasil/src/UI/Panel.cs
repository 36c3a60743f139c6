/*
 * A container control with an IsTopMost flag that callers can set and read.
 */
namespace Yggdrasil.UI
{
    using System;

    using Microsoft.Xna.Framework;

    public class Panel : ContainerControl
    {
        public Boolean IsTopMost { get; set; }

        #region Constructors and Finalizer

        public Panel()
            : base()
        {
        }

        #endregion
    }
}
