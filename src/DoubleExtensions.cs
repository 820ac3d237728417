using System;
namespace TaldaRa.Calc
{
    /// <summary>
    /// Additional functions for Double variables.
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// The minimum absolute difference between Double values to use in comparisons
        /// </summary>
        public const Double epsilon = 0.001;

        /// <summary>
        /// Log10 function, accessible by using .log10() on a Double object
        /// </summary>
        public static Double log10(this Double me)
        {
            // Zero gives negative infinity and a negative value gives NaN; both pass through to
            // the caller unchanged.
            return Math.Log10(me);
        }

        /// <summary>
        /// Power function, accessible by using .power() on a Double object
        /// </summary>
        public static Double power(this Double me, Double power)
        {
            return Math.Pow(me, power);
        }

        /// <summary>
        /// Returns True if the absolute difference between two values is at most epsilon
        /// </summary>
        public static bool IsEqualTo(this Double me, Double other)
        {
            // The tolerance is absolute, not relative, so 1000.0005 equals 1000.0 but 0.0005 also
            // equals 0.0009. A NaN operand always gives false, even against itself.
            return (Math.Abs(me - other) <= epsilon);
        }
    }
}
