using SolnoLix.Core.Math;
using Microsoft.Xna.Framework;
using System;
using Yggdrasil.Core;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Represents a horizontal or vertical bar of controls.
    /// </summary>
    public sealed class ControlBar : ContainerControl
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the orientation of the control bar.
        /// </summary>
        public Orientation Orientation
        {
            get { return orientation; }
            set
            {
                if( orientation != value )
                {
                    orientation = value;
                    OnOrientationChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the amount of content padding between controls in the bar.
        /// </summary>
        public Padding ControlSpacing
        {
            get { return controlSpacing; }
            // Unlike the other setters, there is no equality check here, so every assignment
            // relayouts and raises ControlSpacingChanged.
            set
            {
                controlSpacing = value;
                OnControlSpacingChanged();
            }
        }

        /// <summary>
        /// Gets or sets whether the opposite side of the control's orientation is expanded
        /// to fit the control bar instead of matching each control's size.
        /// </summary>
        public bool FillOppositeSide
        {
            get { return fillOppositeSide; }
            set
            {
                if( fillOppositeSide != value )
                {
                    fillOppositeSide = value;
                    OnFillOppositeSideChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether controls when not expanded to match the control bar are centered
        /// on the opposite side of the control's orientation.
        /// </summary>
        public bool CenterOnOppositeSide
        {
            get { return centerOnOppositeSide; }
            set
            {
                if( centerOnOppositeSide != value )
                {
                    centerOnOppositeSide = value;
                    OnCenterOnOppositeSideChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the action to invoke when the orientation of the control bar is changed.
        /// </summary>
        public Action<Control> OrientationChanged { get; set; }

        /// <summary>
        /// Gets or sets the action to invoke when the control spacing of the control bar is changed.
        /// </summary>
        public Action<Control> ControlSpacingChanged { get; set; }

        /// <summary>
        /// Gets or sets the action to invoke when the fill opposite side option is changed.
        /// </summary>
        public Action<Control> FillOppositeSideChanged { get; set; }

        /// <summary>
        /// Gets or sets the action to invoke when the center on opposite side option is changed.
        /// </summary>
        public Action<Control> CenterOnOppositeSideChanged { get; set; }

        #endregion

        #region Protected/Private Fields

        private Orientation orientation = Orientation.Horizontal;
        private Padding controlSpacing = Padding.Empty;
        private bool fillOppositeSide = false;
        private bool centerOnOppositeSide = false;

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new <see cref="ControlBar"/> instance.
        /// </summary>
        public ControlBar()
        {
            // The fields start false, so these setters see a change and each one runs Refresh and
            // its callback during construction.
            FillOppositeSide = true;
            CenterOnOppositeSide = true;
        }

        #endregion

        #region Event Handlers

        private void OnOrientationChanged()
        {
            // The layout is refreshed before the callback runs, so handlers see controls already
            // placed for the new value.
            Refresh();

            if( OrientationChanged != null )
                OrientationChanged( this );
        }

        private void OnControlSpacingChanged()
        {
            Refresh();

            if( ControlSpacingChanged != null )
                ControlSpacingChanged( this );
        }

        private void OnFillOppositeSideChanged()
        {
            Refresh();

            if( FillOppositeSideChanged != null )
                FillOppositeSideChanged( this );
        }

        private void OnCenterOnOppositeSideChanged()
        {
            Refresh();

            if( CenterOnOppositeSideChanged != null )
                CenterOnOppositeSideChanged( this );
        }

        #endregion

        #region Refreshing

        private void HorizontalRefresh()
        {
            // Each control gets an equal share of the width after every control's left and right
            // spacing is taken out. For example, Width 300, spacing 5 left and 5 right, and three
            // controls give (300 - 30) / 3 = 90 per control.
            float controlWidth = ( Width - ControlSpacing.Horizontal * Controls.Count ) / Controls.Count;
            float controlHeight = Height - ControlSpacing.Vertical;
            float x = 0;
            float y = ControlSpacing.Top;

            foreach( Control control in Controls )
            {
                // Without filling, each control keeps its own height, so controlHeight is
                // reassigned on every pass and the centring offset is worked out per control.
                if( !FillOppositeSide )
                    controlHeight = control.Height;

                x += ControlSpacing.Left;
                // When FillOppositeSide is set, controlHeight equals Height -
                // ControlSpacing.Vertical, so the centring term is 0 and both branches give
                // ControlSpacing.Top. Centring only shifts controls that keep their own height.
                control.Position = new Point( ( int )x,
                    ( CenterOnOppositeSide ) ? ControlSpacing.Top + ( Height - ControlSpacing.Vertical - ( int )controlHeight ) / 2 : ( int )y );
                control.Size = new Point( ( int )controlWidth, ( int )controlHeight );
                x += controlWidth + ControlSpacing.Right;
            }
        }

        private void VerticalRefresh()
        {
            int controlWidth = Width - ControlSpacing.Horizontal;
            // This mirrors the horizontal case. Height 200, spacing 4 top and 4 bottom, and two
            // controls give (200 - 16) / 2 = 92 per control.
            int controlHeight = ( Height - ControlSpacing.Vertical * Controls.Count ) / Controls.Count;
            int x = ControlSpacing.Left;
            int y = 0;

            foreach( Control control in Controls )
            {
                if( !FillOppositeSide )
                    controlWidth = control.Width;

                y += ControlSpacing.Top;
                // This uses the same centring rule as the horizontal layout. It is only nonzero
                // when controls keep their own width.
                control.Position = new Point( ( CenterOnOppositeSide ) ? x + ( Width - ControlSpacing.Horizontal - controlWidth ) / 2 : x, y );
                control.Size = new Point( controlWidth, controlHeight );
                y += controlHeight + ControlSpacing.Bottom;
            }
        }

        /// <summary>
        /// Called when the padding of the control is changed.
        /// </summary>
        protected override void OnPaddingChanged()
        {
            Refresh();
        }

        /// <summary>
        /// Called when a control is added to the container.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="args">The event arguments associated with the event.</param>
        protected internal override void ControlAdded( object sender, ControlEventArgs args )
        {
            base.ControlAdded( sender, args );
            // The relayout runs after the base handler, and it includes the newly added control in
            // the equal split.
            Refresh();
        }

        /// <summary>
        /// Recalculates the position and size of the controls when the control is refreshed.
        /// </summary>
        public override void Refresh()
        {
            // The base refresh runs first. Layout is skipped for an empty bar.
            base.Refresh();

            // This guard must stay ahead of the layout calls, because both refresh methods divide
            // by Controls.Count.
            if( Controls.Count <= 0 )
                return;

            if( Orientation == Orientation.Horizontal )
                HorizontalRefresh();
            else if( Orientation == Orientation.Vertical )
                VerticalRefresh();
        }

        #endregion
    }
}
