/*
 * Computes a cumulative growth total for each key from three integer coefficients. Each step i,
 * from 1 up to the given data value, adds primary + secondary*i + tertiary, and CalculateGrowth
 * returns the sum of those steps.
 */
namespace Yggdrasil.Mechanics.Growth
{
    using System;
    using System.Collections.Generic;

    using SolnoLix.Core.Math;

    public sealed class CurveGrowthHandler<TKey> : GrowthHandlerBase<TKey, Int32>
    {
        // Declared in parentheses: primary coefficient, secondary coefficient, and tertiary coefficient.
        private Dictionary<TKey, Tuple<Int32, Int32, Int32>> curves;

        public CurveGrowthHandler(params KeyValuePair<TKey, Tuple<Int32, Int32, Int32>>[] newCurves)
        {
            curves = new Dictionary<TKey, Tuple<Int32, Int32, Int32>>();
            foreach (KeyValuePair<TKey, Tuple<Int32, Int32, Int32>> curvePair in newCurves)
                curves.Add(curvePair.Key, curvePair.Value);
        }

        private static Int32 CalculateCurveValue(Int32 index, Int32 primary, Int32 secondary, Int32 tertiary)
        {
            if (index == 0)
                return 0;

            return primary + secondary * index + tertiary;
        }

        /// <summary>
        /// With coefficients (10, 5, 2), the steps are 17, 22 and 27, so index 3 totals 66. An
        /// index of 0 or below returns 0.
        /// </summary>
        private static Int32 CalculateTotalCurveValue(Int32 index, Int32 primary, Int32 secondary, Int32 tertiary)
        {
            Int32 previousCurveValue = 0;
            Int32 runningCurveValue = 0;
            for (Int32 i = 1; i <= index; i++)
            {
                runningCurveValue = previousCurveValue + CalculateCurveValue(i, primary, secondary, tertiary);
                previousCurveValue = runningCurveValue;
            }

            return runningCurveValue;
        }

        public override Int32 CalculateGrowth(TKey key, Int32 data)
        {
            // A key that was never registered throws KeyNotFoundException here.
            Tuple<Int32, Int32, Int32> parameters = curves[key];
            return CalculateTotalCurveValue(data, parameters.Item1, parameters.Item2, parameters.Item3);
        }
    }
}
