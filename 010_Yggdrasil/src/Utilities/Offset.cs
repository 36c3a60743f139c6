using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Yggdrasil.Utilities
{
    /// <summary>
    /// Defines an offset that can be applied to numeric values
    /// through the + and - operators.
    /// </summary>
    public sealed class Offset
    {
        /// <summary>
        /// Gets or sets the offsetted value.
        /// </summary>
        public Single Value { get; set; }

        /// <summary>
        /// Gets or sets whether the offset is a percentage or
        /// an absolute value.
        /// </summary>
        public Boolean IsPercentage { get; set; }

        /// <summary>
        /// Initializes the offset value.
        /// </summary>
        public Offset()
        {
            Value = 0.0f;
            IsPercentage = false;
        }

        /// <summary>
        /// Initializes the offset value.
        /// </summary>
        /// <param name="value">The value to initialize the offset with.</param>
        /// <param name="isPercentage">Indicates whether the value is a percentage or absolute.</param>
        public Offset(Single value, Boolean isPercentage)
        {
            this.Value = value;
            this.IsPercentage = isPercentage;
        }

        /// <summary>
        /// Calculates the offset value given the input value.
        /// </summary>
        /// <param name="inputValue">The input value to calculate the offset from.</param>
        /// <param name="offset">The offset itself.</param>
        /// <returns>A <see cref="Single" /> containing the offset amount.</returns>
        public static Single CalculateOffsetValue(Single inputValue, Offset offset)
        {
            // A percentage is a fraction of the input, not 0–100. For example, Value 0.5 with
            // input 200 gives 100. A null offset throws.
            return offset.IsPercentage ? (inputValue * offset.Value) : offset.Value;
        }

        /// <summary>
        /// Calculates the total value from the supplied input value.
        /// </summary>
        /// <param name="inputValue">The input value to calculate the total amount from.</param>
        /// <param name="offset">The offset value.</param>
        /// <returns>A <see cref="Single" /> containing the total amount.</returns>
        public static Single CalculateTotalValue(Single inputValue, Offset offset)
        {
            // For example, input 200 with a 0.5 percentage gives 300, and an absolute offset of 10
            // gives 210.
            return inputValue + CalculateOffsetValue(inputValue, offset);
        }

        /// <summary>
        /// Finds the value that results from the input value plus the specified offset.
        /// </summary>
        /// <param name="inputValue">The input value.</param>
        /// <param name="offset">The offset to find the resultant value from.</param>
        /// <returns>A <see cref="Single" /> containing the sum between the input value and the offset value.</returns>
        public static Single operator +(Single inputValue, Offset offset)
        {
            return CalculateTotalValue(inputValue, offset);
        }

        /// <summary>
        /// Finds the value that results from the input value plus the specified offset.
        /// </summary>
        /// <param name="inputValue">The input value.</param>
        /// <param name="offset">The offset to find the resultant value from.</param>
        /// <returns>An <see cref="Int32" /> containing the total amount.</returns>
        public static Int32 operator +(Int32 inputValue, Offset offset)
        {
            // The cast truncates toward zero. For example, 5 plus a 0.1 percentage is 5.5, which
            // returns 5.
            return (Int32)CalculateTotalValue(inputValue, offset);
        }

        /// <summary>
        /// Finds the value obtained by subtracting the input value by the specified offset.
        /// </summary>
        /// <param name="inputValue">The input value.</param>
        /// <param name="offset">The offset to find the resultant value from.</param>
        /// <returns>A <see cref="Single" /> containing the difference between the input value and the offset value.</returns>
        public static Single operator -(Single inputValue, Offset offset)
        {
            // The offset is computed from the input itself. For example, 200 minus a 0.5
            // percentage gives 100.
            return inputValue - CalculateOffsetValue(inputValue, offset);
        }

        /// <summary>
        /// Finds the value obtained by subtracting the input value by the specified offset.
        /// </summary>
        /// <param name="inputValue">The input value.</param>
        /// <param name="offset">The offset to find the resultant value from.</param>
        /// <returns>An <see cref="Int32" /> containing the difference between the input value and the offset value.</returns>
        public static Int32 operator -(Int32 inputValue, Offset offset)
        {
            // The cast truncates toward zero. For example, 5 minus a 0.1 percentage is 4.5, which
            // returns 4.
            return (Int32)(inputValue - CalculateOffsetValue(inputValue, offset));
        }
    }
}
