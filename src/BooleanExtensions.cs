using System;
namespace TaldaRa.Calc
{
    /// <summary>
    /// Some extension functions for bools
    /// </summary>
    public static class BooleanExtensions
    {
        /// <summary>
        /// Converts a Boole variable to Double (0.0 or 1.0).
        /// </summary>
        public static Double doubleVal(this Boolean me)
        {
            // False maps to 0 and true to 1, so a flag can multiply a term to switch it off or on
            // within a formula.
            if (me == false)
            {
                return 0;
            }
            else
            {
                return 1.0;
            }
        }
    }
}
