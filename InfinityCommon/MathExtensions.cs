using System;

namespace InfinityCommon {
    /// <summary>
    /// Math functions called as extension methods on double values.
    /// </summary>
    public static class MathExtensions {
        /// <summary>
        /// Returns the value raised to the given power.
        /// </summary>
        public static double Pow(this double value, double power) {
            // Follows Math.Pow, so a negative value raised to a fractional power gives NaN rather
            // than throwing.
            return Math.Pow(value, power);
        }

        /// <summary>
        /// Returns the absolute value.
        /// </summary>
        public static double Abs(this double value) {
            return Math.Abs(value);
        }
    }
}
