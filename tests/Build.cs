using TaldaRa.Calc;

namespace TaldaRa.Calc.Tests
{
    /// <summary>
    /// Short literals for the tests: V(1, 2) is a vector, M(R(1, 2), R(3, 4)) a 2x2 matrix; inf is +Infinity.
    /// </summary>
    static class Build
    {
        public const double inf = double.PositiveInfinity;
        public static Vector V(params double[] values) => new Vector(values);
        public static double[] R(params double[] values) => values;
        public static Matrix M(params double[][] rows) => new Matrix(rows);
    }
}
