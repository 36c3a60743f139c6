/*
 * Shows text in a Label child and animates the tooltip's width open or closed. Show and Hide
 * either set width and visibility at once or hand Animate four static hooks. These are a start
 * hook that raises isAnimating and resets timeElapsed, a step hook that changes Width by
 * animationSpeed times delta, a finished test, and a finish hook that fixes the final width and
 * clears isAnimating. While isAnimating is set, an empty string is passed as the text override to
 * the base drawing.
 */
using Microsoft.Xna.Framework;
using Lust;

namespace Yggdrasil.UI
{
    /// <summary>
    ///     Class used to display a text in a floating text.
    /// </summary>
    public sealed class ToolTip : Control
    {
        private Label label = null;

        #region Text

        /// <summary>
        /// Setting text forces AutoSize and refreshes the label, so label.Width, which Show and the
        /// growing hooks read, reflects the new text.
        /// </summary>
        public override string Text
        {
            get { return this.label.Text; }
            set
            {
                this.label.Text = value;
                this.label.AutoSize = true;
                this.label.Refresh();
            }
        }

        #endregion

        private bool isAnimating = false;
        private float timeElapsed = 0F;

        public ToolTip()
        {
            this.label = new Label();
            this.label.AutoSize = true;
            this.label.Parent = this;
            this.label.CenterVertically();

            this.TextFormatFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
        }

        /// <summary>
        /// Width changes by this many units per unit of delta; with delta 0.016 a step moves
        /// (int)16.384 = 16, and the cast drops fractions so a delta below about 0.001 moves
        /// nothing.
        /// </summary>
        private static float animationSpeed = 1024F;

        #region Shrinking

        private static void OnStartShrinking(Control control)
        {
            var thisControl = (ToolTip)control;
            thisControl.isAnimating = true;

            thisControl.timeElapsed = 0F;
        }

        private static void OnShrinkingStep(Control control, float delta)
        {
            control.Width -= (int)(ToolTip.animationSpeed * delta);

            var thisControl = (ToolTip)control;
            thisControl.timeElapsed += delta;
            // If the shrink runs past 5 accumulated delta, the width is forced to 0, which makes
            // IsShrinkingFinished return true.
            if (thisControl.timeElapsed > 5F)
            {
                control.Width = 0;
                control.IsVisible = false;
            }
        }

        private static bool IsShrinkingFinished(Control control)
        {
            return control.Width <= 0;
        }

        private static void OnShrinkingFinished(Control control)
        {
            control.Width = 0;
            control.IsVisible = false;
            var thisControl = (ToolTip)control;
            thisControl.isAnimating = false;

            // Finishing an animated shrink also removes the tooltip from UIEnvironment, which the
            // non-animated Hide path does not do.
            UIEnvironment.RemoveControl(control);
        }

        #endregion

        #region Growing

        private static void OnStartGrowing(Control control)
        {
            var thisControl = (ToolTip)control;
            thisControl.isAnimating = true;
            control.IsVisible = true;

            thisControl.timeElapsed = 0F;
        }

        private static void OnGrowingStep(Control control, float delta)
        {
            control.Width += (int)(ToolTip.animationSpeed * delta);

            var thisControl = (ToolTip)control;
            thisControl.timeElapsed += delta;
            if (thisControl.timeElapsed > 5F)
            {
                control.Width = thisControl.label.Width;
                control.IsVisible = true;
            }
        }

        private static bool IsGrowingFinished(Control control)
        {
            var thisControl = (ToolTip)control;
            // Growth stops at the label width plus 6; for a 100-wide label, any width of 106 or
            // more counts as finished and OnGrowingFinished sets exactly 106.
            return control.Width >= thisControl.label.Width + 6;
        }

        private static void OnGrowingFinished(Control control)
        {
            var thisControl = (ToolTip)control;
            control.Width = thisControl.label.Width + 6;
            thisControl.isAnimating = false;
        }

        #endregion

        public void Show(bool animate = false)
        {
            if (!animate)
            {
                this.Width = this.label.Width;
                this.IsVisible = true;
            }
            else
            {
                Animate(OnStartGrowing, OnGrowingStep, IsGrowingFinished, OnGrowingFinished);
            }
        }

        public void Hide(bool animate = false)
        {
            if (!animate)
            {
                this.Width = 0;
                this.IsVisible = false;
            }
            else
            {
                Animate(OnStartShrinking, OnShrinkingStep, IsShrinkingFinished, OnShrinkingFinished);
            }
        }

        protected override void OnDrawText(Renderer renderer, string overrideText = null)
        {
            if (this.isAnimating)
                overrideText = string.Empty;

            base.OnDrawText(renderer, overrideText);
        }
    }
}
