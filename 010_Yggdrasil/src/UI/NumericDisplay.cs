/*
 * A text control that shows an integer counting toward a target. Setting Value changes only the
 * target, Update moves the shown number a time-scaled step toward it each frame, and drawing
 * formats the shown number with Format.
 */
namespace Yggdrasil.UI
{
    using System;


    using Lust;

    public sealed class NumericDisplay : Control
    {
        public Int32 Value
        {
            get
            {
                return targetValue;
            }
            set
            {
                targetValue = value;
            }
        }

        public String Format { get; set; }

        private Int32 displayValue = 0;

        private Int32 targetValue = 0;

        #region Constructors and Finalizer

        public NumericDisplay()
        {
            Format = "{0}";
        }

        #endregion

        protected override void OnDrawText(Renderer renderer, String overrideText = null)
        {
            Format = Format ?? "{0}";
            Text = String.Format(Format, displayValue);
            base.OnDrawText(renderer, overrideText);
        }

        public override void Update(Single delta)
        {
            // The rate per second grows with the gap: 100 below 1000, 1000 from 1000, 10000 from
            // 100000 and 100000 from 1000000, but never less than a fifth of the target's
            // magnitude. A rate of 1000 with a delta of 0.25 gives a step of 250.
            Int32 numericDelta = 100;
            Int32 deltaDeterminant = Math.Abs(displayValue - targetValue);
            if (deltaDeterminant >= 1000000)
                numericDelta = 100000;
            else if (deltaDeterminant >= 100000)
                numericDelta = 10000;
            else if (deltaDeterminant >= 1000)
                numericDelta = 1000;

            numericDelta = Math.Max(numericDelta, Math.Abs(targetValue) / 5);
            Int32 step = (Int32)Math.Ceiling(numericDelta * delta);

            // The Min and Max clamps stop the shown value from overshooting the target.
            if (displayValue < targetValue)
                displayValue = Math.Min(targetValue, displayValue + step);
            else if (displayValue > targetValue)
                displayValue = Math.Max(targetValue, displayValue - step);

            base.Update(delta);
        }

        public void ForceFinish()
        {
            displayValue = targetValue;
        }
    }
}
