using System;
using System.Collections.Generic;
using System.Linq;
using Lust;
using Microsoft.Xna.Framework;

namespace Yggdrasil.UI
{
    /// <summary>
    /// Implements a simple control that can hold other controls.
    /// </summary>
    public class ContainerControl : Control
    {
        /// <summary>
        /// Gets the controls.
        /// </summary>
        /// <value>
        /// The controls.
        /// </value>
        public ControlCollection<Control> Controls {
            get;
            private set;
        }

        /// <summary>
        /// The z-sorted child controls.
        /// </summary>
        private List<Control> sortedControls = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerControl"/> class.
        /// </summary>
        public ContainerControl()
        {
            // Controls is a separate list from the InternalControls inherited from Control, and
            // each list is handled by its own code path.
            this.Controls = new ControlCollection<Control>(this);
        }

        /// <summary>
        /// Called when a control is added to the collection.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ControlEventArgs"/> instance containing the event data.</param>
        protected internal virtual void ControlAdded(object sender, ControlEventArgs args)
        { }

        /// <summary>
        /// Called when a control is removed from the collection.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ControlEventArgs"/> instance containing the event data.</param>
        protected internal virtual void ControlRemoved(object sender, ControlEventArgs args)
        { }

        /// <summary>
        /// Forces all other child controls to blur.
        /// </summary>
        /// <param name="control">The control.</param>
        protected override void OnChildFocusGained(Control control)
        {
            // Blurs siblings in Controls, then the base blurs InternalControls, so only the newly
            // focused child keeps focus across both lists.
            foreach (var child in this.Controls) {
                if (child == control) continue;
                child.Blur();
            }

            base.OnChildFocusGained(control);
        }

        /// <summary>
        /// Handles the input.
        /// </summary>
        /// <param name="delta">The delta.</param>
        public override void HandleInput(float delta)
        {
            // Controls children get input only while this control receives it. They are handled
            // before the base processes this control's own events and its InternalControls.
            if (!this.IsReceivingInput) return;

            // Re-sorted on every call, so additions and Z changes take effect at once.
            this.sortedControls = this.Controls.Sort(null);
            foreach (var control in sortedControls)
                control.HandleInput(delta);

            base.HandleInput(delta);
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        /// <param name="delta">The delta.</param>
        public override void Update(float delta)
        {
            // A disabled container also skips base.Update, so its own state tracking, text
            // effects, animations and all children stop.
            if (!this.IsEnabled) return;

            this.sortedControls = this.Controls.Sort(null);
            if (this.sortedControls != null) {
                foreach (var control in this.sortedControls)
                    control.Update(delta);
            }

            base.Update(delta);
        }

        /// <summary>
        /// Draws the specified renderer.
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        public override void Draw(Renderer renderer)
        {
            if (!this.IsVisible) return;

            // Clipped to the immediate parent and the viewport only. An empty result skips this
            // control and all of its Controls children.
            Rectangle bounds = Rectangle.Intersect(
                this.Parent == null 
                    ? this.GlobalBounds 
                    : Rectangle.Intersect(this.Parent.GlobalBounds, this.GlobalBounds),
                new Rectangle(0, 0, renderer.GraphicsDevice.Viewport.Width, renderer.GraphicsDevice.Viewport.Height));

            if (bounds.IsEmpty) return;

            Rectangle scissor = renderer.GraphicsDevice.ScissorRectangle;
            renderer.GraphicsDevice.ScissorRectangle = bounds;

            this.OnDrawBackground(renderer);
            this.OnDrawText(renderer, null);

            // Restored before the children draw, so each child applies its own clip.
            renderer.GraphicsDevice.ScissorRectangle = scissor;
            // Only Controls children are drawn here. The base Draw is not called, so
            // InternalControls are not drawn and there is no zero-size check.
            this.sortedControls = this.Controls.Sort(null);
            if (sortedControls != null) {
                foreach (var control in this.sortedControls)
                    control.Draw(renderer);
            }
        }
    }
}
