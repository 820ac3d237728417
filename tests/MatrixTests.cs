/*
 * Exercises Matrix with xUnit facts and theories: construction, shape and row or column selection,
 * broadcasting addition and subtraction, products, element-wise operations and masks, reductions,
 * LU decomposition with inverse, solve and determinant, comparison and printing, and subtraction
 * of a Matrix3D. A, B and Singular are expression-bodied properties, so each access builds a new
 * matrix and one test's writes cannot reach another. Rows and columns are numbered from 1. Where
 * an exception is expected, Assert.Throws checks the exact type, so the tests fix whether
 * ArgumentException, NotSupportedException or plain Exception is thrown.
 */
using System;
using TaldaRa.Calc;
using Xunit;
using static TaldaRa.Calc.Tests.Build;

namespace TaldaRa.Calc.Tests
{
    public class MatrixTests
    {
        // det 3; with b = (1, 2, 3) the solution is (6, -7, -1). Pivoting keeps its rows in place.
        static Matrix A => M(R(4, 3, 2), R(2, 1, 3), R(3, 2, 1));
        // A with rows 1 and 2 swapped: decompose swaps them back, so perm is {2, 1, 3}.
        static Matrix B => M(R(2, 1, 3), R(4, 3, 2), R(3, 2, 1));
        /// <summary>
        /// The second row is twice the first, so the determinant is zero.
        /// </summary>
        static Matrix Singular => M(R(1, 2), R(2, 4));

        [Fact]
        public void M1_BuildMatrices()
        {
            // The two-argument constructor fills with zeros, and the three-argument one fills with
            // the given value.
            Assert.Equal(M(R(0, 0, 0), R(0, 0, 0)), new Matrix(2, 3));
            Assert.Equal(M(R(7, 7, 7), R(7, 7, 7)), new Matrix(2, 3, 7.0));
            // Each vector becomes one row, in order.
            Assert.Equal(M(R(1, 2), R(3, 4)), new Matrix(new[] { V(1, 2), V(3, 4) }));
            Assert.Equal(M(R(2)), (Matrix)2.0);
            Assert.Equal(M(R(1, 2, 3)), (Matrix)V(1, 2, 3));
            Assert.Equal(M(R(1, 0, 0), R(0, 1, 0), R(0, 0, 1)), Matrix.Identity(3));
            Assert.Equal(new Matrix(2, 2), Matrix.zeros(2, 2));
            Assert.Equal(M(R(1, 1), R(1, 1)), Matrix.ones(2, 2));

            // Writing into the copy and into the matrix cast from a vector leaves both sources
            // unchanged, so neither shares storage with its source.
            var source = M(R(1, 2));
            var copy = new Matrix(source);
            copy[1][1] = 9;
            var row = V(1, 2);
            var fromRow = (Matrix)row;
            fromRow[1][1] = 9;
            Assert.Equal(M(R(1, 2)), source);
            Assert.Equal(V(1, 2), row);

            // size gives (rows, columns), and every random entry lies in [0, 1).
            var random = Matrix.rand(3, 4);
            Assert.Equal(V(3, 4), random.size);
            Assert.All(random.ToArray(), r => Assert.All(r, x => Assert.InRange(x, 0.0, 0.999999999)));
        }

        [Fact]
        public void M2_ShapeAndParts()
        {
            var m = M(R(1, 2, 3), R(4, 5, 6), R(7, 8, 9));
            Assert.Equal(3, m.Rows);
            Assert.Equal(3, m.Columns);
            Assert.Equal(V(3, 3), m.size);
            Assert.Equal(V(4, 5, 6), m[2]);
            Assert.Equal(M(R(1, 4), R(2, 5), R(3, 6)), M(R(1, 2, 3), R(4, 5, 6)).T);
            // A vector mask keeps the rows whose entry is nonzero, so 2 counts as true and rows 1
            // and 3 remain.
            Assert.Equal(M(R(1, 2, 3), R(7, 8, 9)), m.select(V(1, 0, 2)));
            // select(2, 3) keeps columns 2 through 3, both ends included.
            Assert.Equal(M(R(2, 3), R(5, 6), R(8, 9)), m.select(2, 3));
        }

        [Fact]
        public void M2_AllZeroMaskSelectsNoRows()
        {
            // An all-zero mask gives a 0x0 matrix, not one with zero rows and two columns.
            var none = M(R(1, 2), R(3, 4)).select(V(0, 0));
            Assert.Equal(0, none.Rows);
            Assert.Equal(0, none.Columns);
        }

        [Fact]
        public void M3_AddAndSubtract()
        {
            var a = M(R(1, 2), R(3, 4));
            var b = M(R(10, 20), R(30, 40));
            Assert.Equal(M(R(11, 22), R(33, 44)), a + b);
            Assert.Equal(M(R(9, 18), R(27, 36)), b - a);
            Assert.Equal(M(R(2, 3), R(4, 5)), a + 1);
            Assert.Equal(M(R(2, 3), R(4, 5)), 1 + a);
            Assert.Equal(M(R(0, 1), R(2, 3)), a - 1);
            Assert.Equal(M(R(0, -1), R(-2, -3)), 1 - a);
            Assert.Equal(M(R(-1, -2), R(-3, -4)), -a);
            // old_minus_operator subtracts element by element, left minus right: 1 - 10 = -9.
            Assert.Equal(M(R(-9, -18), R(-27, -36)), Matrix.old_minus_operator(a, b));
            // A column plus a vector gives the table of sums, with entry (i, j) equal to column[i]
            // + vector[j]: 1 + 10 = 11 and 2 + 30 = 32.
            Assert.Equal(M(R(11, 21, 31), R(12, 22, 32)), Matrix.old_plus_operator(M(R(1), R(2)), V(10, 20, 30)));
        }

        // Each case is one branch of Matrix + Matrix, in branch order; minus mirrors it.
        public static TheoryData<Matrix, Matrix, Matrix, Matrix> Broadcasts => new TheoryData<Matrix, Matrix, Matrix, Matrix>
        {
            // 1x1 right operand is a scalar
            { M(R(1, 2)), M(R(10)), M(R(11, 12)), M(R(-9, -8)) },
            // row plus column
            { M(R(1, 2, 3)), M(R(10), R(20)), M(R(11, 12, 13), R(21, 22, 23)), M(R(-9, -8, -7), R(-19, -18, -17)) },
            // matrix plus row
            { M(R(1, 2), R(3, 4)), M(R(10, 20)), M(R(11, 22), R(13, 24)), M(R(-9, -18), R(-7, -16)) },
            // matrix plus column
            { M(R(1, 2), R(3, 4)), M(R(10), R(20)), M(R(11, 12), R(23, 24)), M(R(-9, -8), R(-17, -16)) },
        };

        [Theory]
        [MemberData(nameof(Broadcasts))]
        public void M3_BroadcastBranches(Matrix left, Matrix right, Matrix sum, Matrix difference)
        {
            // In the row-plus-column case, (1, 2, 3) + (10; 20) gives a 2x3 result whose row i
            // adds the i-th entry of the column, so the second row is 21, 22, 23.
            Assert.Equal(sum, left + right);
            Assert.Equal(difference, left - right);
        }

        [Fact]
        public void M3_WithVectorMatchesColumnsFirstThenRows()
        {
            var square = M(R(1, 2), R(3, 4));
            // The length of (10, 20) matches the column count, so it is added to each row: 3 + 10
            // = 13 and 4 + 20 = 24.
            Assert.Equal(M(R(11, 22), R(13, 24)), square + V(10, 20));
            Assert.Equal(M(R(-9, -18), R(-7, -16)), square - V(10, 20));
            var tall = M(R(1, 2, 3), R(4, 5, 6));
            // The length of (10, 20) does not match the three columns but matches the two rows, so
            // each row gets one value: row 2 becomes 4 + 20, 5 + 20 and 6 + 20.
            Assert.Equal(M(R(11, 12, 13), R(24, 25, 26)), tall + V(10, 20));
            Assert.Equal(M(R(-9, -8, -7), R(-16, -15, -14)), tall - V(10, 20));
        }

        [Fact]
        public void M3_IncompatibleSizesThrow()
        {
            var a = M(R(1, 2), R(3, 4));
            var c = M(R(1, 2, 3), R(4, 5, 6), R(7, 8, 9));
            // The operators throw ArgumentException, and the old_ methods throw plain Exception.
            Assert.Throws<ArgumentException>(() => a + c);
            Assert.Throws<ArgumentException>(() => a - c);
            Assert.Throws<ArgumentException>(() => a + V(1, 2, 3));
            Assert.Throws<ArgumentException>(() => a - V(1, 2, 3));
            Assert.Throws<Exception>(() => Matrix.old_minus_operator(a, c));
            Assert.Throws<Exception>(() => Matrix.old_plus_operator(a, V(1, 2)));
        }

        [Fact]
        public void M4_Multiply()
        {
            var a = M(R(1, 2, 3), R(4, 5, 6));
            var b = M(R(1, 0), R(0, 1), R(1, 1));
            // Standard product of a 2x3 and a 3x2 matrix: entry (1, 1) is 1*1 + 2*0 + 3*1 = 4.
            Assert.Equal(M(R(4, 5), R(10, 11)), a * b);
            Assert.Equal(M(R(4, 5), R(10, 11)), Matrix.Multiply(a, b));
            Assert.Equal(M(R(2, 4, 6), R(8, 10, 12)), a * 2);
            Assert.Equal(M(R(2, 4, 6), R(8, 10, 12)), 2 * a);
            // A column times a vector gives their outer product: 2 * 4 = 8.
            Assert.Equal(M(R(3, 4), R(6, 8)), M(R(1), R(2)) * V(3, 4));
        }

        [Fact]
        public void M4_WrongShapesThrow()
        {
            var a = M(R(1, 2, 3), R(4, 5, 6));
            // The inner dimensions of 2x3 times 2x3 disagree, and so do those of 2x3 times a
            // two-element vector.
            Assert.Throws<Exception>(() => a * a);
            Assert.Throws<Exception>(() => a * V(1, 2));
        }

        [Fact]
        public void M5_ElementWise()
        {
            var a = M(R(1, 2), R(4, 8));
            var b = M(R(2, 2), R(2, 4));
            Assert.Equal(M(R(2, 4), R(8, 32)), a.pointMult(b));
            Assert.Equal(M(R(0.5, 1), R(2, 2)), a.pointDiv(b));
            Assert.Equal(M(R(0.5, 1), R(2, 2)), a / b);
            Assert.Equal(M(R(0.5, 1), R(2, 4)), a / 2);
            Assert.Equal(M(R(8, 4), R(2, 1)), 8 / a);
            // ^ raises element by element, 8^2 = 64 and 2^8 = 256, and pointPow uses the elements
            // of b as exponents: 8^4 = 4096.
            Assert.Equal(M(R(1, 4), R(16, 64)), a ^ 2);
            Assert.Equal(M(R(2, 4), R(16, 256)), 2 ^ a);
            Assert.Equal(M(R(1, 4), R(16, 4096)), Matrix.pointPow(a, b));
            Assert.Equal(M(R(2, 3), R(5, 9)), a.filter(x => x + 1));
            // log10 of 0 gives +Infinity, and sqrt of -1 gives +Infinity. ToArray is used so that
            // these values are compared exactly.
            Assert.Equal(new[] { R(0, inf), R(2, 3) }, M(R(1, 0), R(100, 1000)).log10().ToArray());
            Assert.Equal(new[] { R(2, inf) }, M(R(4, -1)).sqrt().ToArray());
            // min and max pick per element: 4 against 2 gives 2 for min and 4 for max.
            Assert.Equal(M(R(1, 2), R(2, 4)), a.min(b));
            Assert.Equal(M(R(2, 2), R(4, 8)), a.max(b));
        }

        [Fact]
        public void M5_DivisionSpecialCases()
        {
            var m = M(R(-1, 0), R(2, 4));
            // Infinities are compared exactly, as Equals lets a NaN pass for any value.
            var allInf = new[] { R(inf, inf), R(inf, inf) };
            // A zero divisor element gives +Inf, even 0 / 0 and a negative numerator.
            Assert.Equal(new[] { R(inf, inf), R(1, 2) }, m.pointDiv(M(R(0, 0), R(2, 2))).ToArray());
            // Zero or infinite scalars on either side fill +Inf.
            Assert.Equal(allInf, (m / 0).ToArray());
            // A negative infinite divisor also gives +Inf, not -Inf or zero.
            Assert.Equal(allInf, (m / double.NegativeInfinity).ToArray());
            // A zero or infinite numerator fills the whole result, even where m has nonzero
            // elements.
            Assert.Equal(allInf, (0 / m).ToArray());
            Assert.Equal(allInf, (inf / m).ToArray());
            // Infinite and NaN elements give 0; a zero element divides the scalar normally.
            var odd = M(R(inf, double.NaN, 4));
            // inf / 2 and NaN / 2 both give 0, and 4 / 2 = 2.
            Assert.Equal(M(R(0, 0, 2)), odd / 2);
            Assert.Equal(M(R(0, 0, 2)), 8 / M(R(inf, double.NaN, 4)));
            // -8 divided by a zero element keeps its sign and gives -Infinity, unlike pointDiv,
            // which gives +Inf for any zero divisor element.
            Assert.Equal(double.NegativeInfinity, (-8 / M(R(0)))[1][1]);
        }

        [Fact]
        public void M5_M6_DifferentSizesThrow()
        {
            var a = M(R(1, 2));
            var b = M(R(1, 2), R(3, 4));
            Assert.Throws<Exception>(() => a.pointMult(b));
            Assert.Throws<Exception>(() => a / b);
            Assert.Throws<Exception>(() => Matrix.pointPow(a, b));
            // Only min and max throw ArgumentException; the other element-wise operations throw
            // plain Exception.
            Assert.Throws<ArgumentException>(() => a.min(b));
            Assert.Throws<ArgumentException>(() => a.max(b));
            Assert.Throws<Exception>(() => a > b);
            Assert.Throws<Exception>(() => a < b);
            Assert.Throws<Exception>(() => a | b);
            Assert.Throws<Exception>(() => a & b);
        }

        [Fact]
        public void M6_Masks()
        {
            var a = M(R(1, 3), R(2, 0));
            var b = M(R(2, 2), R(2, 2));
            // Masks hold 1 where the comparison holds and 0 elsewhere, and a scalar on the left
            // mirrors it: 2 < a matches a > 2.
            Assert.Equal(M(R(0, 1), R(0, 0)), a > b);
            Assert.Equal(M(R(1, 0), R(0, 1)), a < b);
            Assert.Equal(M(R(0, 1), R(0, 0)), a > 2);
            Assert.Equal(M(R(1, 0), R(0, 1)), a < 2);
            Assert.Equal(M(R(0, 1), R(0, 0)), 2 < a);
            Assert.Equal(M(R(1, 0), R(0, 1)), 2 > a);
            // Magnitudes below 1e-05 are false for |, and only those above it are true for &.
            var x = M(R(0, 1e-6, 1e-5, 1, 1e-5));
            var y = M(R(0, 0, 0, 1, 1));
            // Entry 3 of | is 1 because 1e-5 is not below the threshold. Entry 5 of & is 0 because
            // 1e-5 does not exceed it, even though 1 does.
            Assert.Equal(M(R(0, 0, 1, 1, 1)), x | y);
            Assert.Equal(M(R(0, 0, 0, 1, 0)), x & y);
        }

        [Fact]
        public void M7_Reductions()
        {
            var a = M(R(1, 2, 3), R(4, 5, 6));
            // Dimension 1 sums down each column and gives one value per column; dimension 2 sums
            // across each row.
            Assert.Equal(V(5, 7, 9), a.sum(1));
            Assert.Equal(V(6, 15), a.sum(2));
            // The function is applied before summing: 1 + 16 = 17 for column 1.
            Assert.Equal(V(17, 29, 45), a.sum(x => x * x, 1));
            Assert.Equal(V(14, 77), a.sum(x => x * x, 2));
            Assert.Equal(V(2.5, 3.5, 4.5), a.mean(1));
            Assert.Equal(V(2, 5), a.mean(2));

            var c = M(R(1, 2), R(2, 4), R(3, 6));
            // std() divides by n - 1, so column (1, 2, 3) gives 1; std(1) divides by n.
            Assert.Equal(V(1, 2), c.std());
            Assert.Equal(V(Math.Sqrt(2.0 / 3), 2 * Math.Sqrt(2.0 / 3)), c.std(1));
            // std(0, 2) works across each row: (1, 2, 3) and (4, 5, 6) both give 1.
            Assert.Equal(V(1, 1), a.std(0, 2));
        }

        [Fact]
        public void M8_Decompose()
        {
            // The largest magnitude in column 1 of B is 4, in row 2, so that row is pivoted first.
            // perm becomes {2, 1, 3}, and the single swap makes toggle -1.
            var lum = B.decompose(out int[] perm, out int toggle);
            Assert.Equal(new[] { 2, 1, 3 }, perm);
            Assert.Equal(-1, toggle);
            // lum holds both factors. lower has a unit diagonal, with multipliers 2/4 = 0.5 and
            // 3/4 = 0.75, and upper starts with the pivot row (4, 3, 2).
            Assert.Equal(M(R(1, 0, 0), R(0.5, 1, 0), R(0.75, 0.5, 1)), lum.lower());
            Assert.Equal(M(R(4, 3, 2), R(0, -0.5, 2), R(0, 0, -1.5)), lum.upper());
            // Row i of the matrix has its 1 in column perm[i].
            Assert.Equal(M(R(0, 1, 0), R(1, 0, 0), R(0, 0, 1)), Matrix.permArrayToMatrix(perm));
            // L times U rebuilds B in pivoted order, and unPermute restores the original row
            // order.
            Assert.Equal(B, (lum.lower() * lum.upper()).unPermute(perm));
        }

        [Fact]
        public void M8_UnPermuteUndoesTheRowOrder()
        {
            // Rows that came from original rows 2, 3 and 1 are put back in order.
            Assert.Equal(M(R(3), R(1), R(2)), M(R(1), R(2), R(3)).unPermute(new[] { 2, 3, 1 }));
        }

        [Fact]
        public void M8_DecomposeSingularIsNullAndNonSquareThrows()
        {
            // A singular matrix makes decompose return null, while a non-square one throws.
            Assert.Null(Singular.decompose(out _, out _));
            Assert.Throws<Exception>(() => M(R(1, 2, 3), R(4, 5, 6)).decompose(out _, out _));
        }

        [Fact]
        public void M9_Inverse()
        {
            // det(A) = 3, so every entry of the inverse is a multiple of 1/3.
            var expected = M(R(-5.0 / 3, 1.0 / 3, 7.0 / 3), R(7.0 / 3, -2.0 / 3, -8.0 / 3), R(1.0 / 3, 1.0 / 3, -2.0 / 3));
            Assert.Equal(expected, A.inverse());
            // The product is compared with the identity through the tolerant Equals.
            Assert.Equal(Matrix.Identity(3), B.inverse() * B);
            // inverse throws for a singular matrix, where decompose returns null.
            Assert.Throws<Exception>(() => Singular.inverse());
        }

        [Fact]
        public void M10_Solve()
        {
            Assert.Equal(V(6, -7, -1), A.solve(V(1, 2, 3)));
            // B is A with rows 1 and 2 swapped, so swapping the first two entries of b gives the
            // same solution.
            Assert.Equal(V(6, -7, -1), B.solve(V(2, 1, 3)));
            Assert.Null(Singular.solve(V(1, 2)));
        }

        [Fact]
        public void M11_MatrixDeterminant()
        {
            // The swap done during decomposition of B flips the sign, so det(B) = -3. Singular
            // throws instead of returning 0.
            Assert.Equal(3, A.MatrixDeterminant(), 9);
            Assert.Equal(-3, B.MatrixDeterminant(), 9);
            Assert.Throws<Exception>(() => Singular.MatrixDeterminant());
        }

        [Fact]
        public void M12_CompareAndPrint()
        {
            var a = M(R(1, 2));
            // 1.0011 differs from 1 by more than 0.001, so the matrices are unequal; matrices of
            // different shapes are never equal.
            Assert.True(a != M(R(1.0011, 2)));
            Assert.False(a.Equals(M(R(1, 2), R(3, 4))));
            var nl = Environment.NewLine;
            // ToString prints "|rows,cols|, " followed by the values to four decimals.
            // ToCSharpString prints a C# array initialiser with three decimals.
            Assert.Equal("|1,2|, {  1.0000   2.5000  }, " + nl, M(R(1, 2.5)).ToString());
            Assert.Equal("new double[][] {new double[] {    1.000,    2.500,  }, " + nl + "}" + nl, M(R(1, 2.5)).ToCSharpString());
            Assert.Equal(new[] { new double[] { 1, 2 } }, a.ToArray());
        }

        [Fact]
        public void M12_ToleranceIsInclusiveAndNullsCompare()
        {
            // A difference of exactly 0.001 still counts as equal, and two empty 0x0 matrices are
            // equal.
            Assert.True(M(R(0)) == M(R(0.001)));
            Assert.True(new Matrix(0, 0) == new Matrix(0, 0));
            Matrix none = null;
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.False(M(R(1)) == none);
            Assert.True(none != M(R(1)));
            Assert.False(M(R(1)).Equals(null));
        }

        // One case per shape branch of Matrix - Matrix3D, with M2's pages as flat data.
        public static TheoryData<Matrix, Matrix3D, Matrix3D> Minus3D => new TheoryData<Matrix, Matrix3D, Matrix3D>
        {
            // 1x1xS: the S values are subtracted along the rows
            { M(R(1, 2), R(3, 4)), new Matrix3D(1, 1, 2, new double[] { 1, 2 }), new Matrix3D(2, 2, 1, new double[] { 0, 0, 2, 2 }) },
            // same rows and columns
            { M(R(1, 2), R(3, 4)), Matrix3D.ones(2, 2, 1), new Matrix3D(2, 2, 1, new double[] { 0, 1, 2, 3 }) },
            // row matrix and column
            { M(R(1, 2, 3)), new Matrix3D(2, 1, 1, new double[] { 10, 20 }), new Matrix3D(2, 3, 1, new double[] { -9, -8, -7, -19, -18, -17 }) },
            // same rows: page k subtracts column k
            { M(R(1, 2), R(3, 4)), new Matrix3D(2, 3, 1, new double[] { 1, 2, 3, 4, 5, 6 }),
              new Matrix3D(2, 2, 3, new double[] { 0, 1, -1, 0, -1, 0, -2, -1, -2, -1, -3, -2 }) },
            // same columns: page k subtracts row k
            { M(R(1, 2), R(3, 4), R(5, 6)), new Matrix3D(2, 2, 1, new double[] { 1, 1, 2, 2 }),
              new Matrix3D(3, 2, 2, new double[] { 0, 1, 2, 3, 4, 5, -1, 0, 1, 2, 3, 4 }) },
        };

        [Theory]
        [MemberData(nameof(Minus3D))]
        public void M13_MatrixMinusMatrix3D(Matrix m1, Matrix3D m2, Matrix3D expected)
        {
            // In the 1x1x2 case, (1, 2) is subtracted from each row, so row 2 becomes (3 - 1, 4 -
            // 2) = (2, 2). In the same-rows case, page 1 is m1 minus column (1; 4), which gives
            // (0, 1; -1, 0).
            Assert.Equal(expected, m1 - m2);
        }

        [Fact]
        public void M13_UnsupportedAndIncompatibleShapesThrow()
        {
            var a = M(R(1, 2), R(3, 4));
            // With depth 1, a 1x2 or 2x1 block against a 2x2 matrix is not supported, while 3x3
            // fits no branch and throws ArgumentException.
            Assert.Throws<NotSupportedException>(() => a - Matrix3D.ones(1, 2, 1));
            Assert.Throws<NotSupportedException>(() => a - Matrix3D.ones(2, 1, 1));
            Assert.Throws<ArgumentException>(() => a - Matrix3D.ones(3, 3, 1));
        }
    }
}
