using System;
using TaldaRa.Calc;

namespace Example
{
    /// <summary>
    /// Calls the library the way a caller would: solve, inverse, determinant, column statistics
    /// and linspace on one 3x3 matrix.
    /// </summary>
    class Program
    {
        static void Main()
        {
            var A = new Matrix(new double[][] {
                new double[] { 4, 3, 2 },
                new double[] { 2, 1, 3 },
                new double[] { 3, 2, 1 } });
            var b = new Vector(new double[] { 1, 2, 3 });

            Console.WriteLine("A = " + A);
            Console.WriteLine("b = " + b);
            Console.WriteLine("x = A \\ b = " + A.solve(b));
            Console.WriteLine("inverse(A) = " + A.inverse());
            Console.WriteLine("det(A) = " + A.MatrixDeterminant());
            Console.WriteLine("mean(A, 1) = " + A.mean(1));
            Console.WriteLine("std(A) = " + A.std());
            Console.WriteLine("linspace(0, 1, 5) = " + MatrixUtils.linspace(0, 1, 5));
        }
    }
}
