/*
 * Applies a list of position, size, text-format, visibility and style overrides to a container and
 * its child controls. Each item picks its control by key, by child index, or, with index -1 and no
 * key, the container itself. Nullable settings left null keep the control's current value.
 */
using Lust;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Yggdrasil.UI
{
    public sealed class Layout
    {
        #region Properties

        /// <summary>
        /// Gets or sets the layout items used to apply the layout.
        /// </summary>
        public LayoutItem[] Items
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        public Layout()
        {
        }

        #endregion

        #region Methods

        public void Apply(ContainerControl target)
        {
            // Items must be set before Apply is called. Items are applied in array order, so a
            // later item for the same control overrides earlier ones.
            foreach (var item in Items)
            {
                Control targetControl = null;

                // Grab the appropriate control from the collection.
                if (item.Key == null)
                {
                    // Key takes priority over Index. Because Index defaults to 0, an item with
                    // neither set targets the first child.
                    if (item.Index == -1)
                        targetControl = target;
                    else
                        targetControl = target.Controls[item.Index];
                }
                else
                    targetControl = target.Controls[item.Key];

                // Set the position and the size.
                targetControl.Position = item.Position ?? targetControl.Position;
                targetControl.Size = item.Size ?? targetControl.Size;
                targetControl.TextFormatFlags = item.TextFormatFlags ?? targetControl.TextFormatFlags;
                // IsVisible is not nullable, so every item sets visibility, and an item left at
                // the default false hides its control.
                targetControl.IsVisible = item.IsVisible;

                // Without Styles, the control keeps whatever styles it already had.
                if (item.Styles != null)
                    FlatStyle.ApplyStyles(targetControl, item.Styles);
            }
        }

        #endregion
    }

    public sealed class LayoutItem
    {
        #region Properties

        public string Key
        {
            get;
            set;
        }

        public int Index
        {
            get;
            set;
        }

        public Point? Position
        {
            get;
            set;
        }

        public Point? Size
        {
            get;
            set;
        }

        public Lust.TextFormatFlags? TextFormatFlags
        {
            get;
            set;
        }

        public bool IsVisible
        {
            get;
            set;
        }

        public KeyValuePair<ControlState, IStyle>[] Styles
        {
            get;
            set;
        }

        #endregion

        #region Constructors

        public LayoutItem()
        {
        }

        #endregion
    }
}
