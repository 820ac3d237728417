/*
 * Exercises Matrix3D with xUnit facts that cover building blocks, writing pages and cells,
 * per-page standard deviation, and comparison and printing. The expected values show how a block
 * is laid out: flat data fills each page row by row before the next page starts, and pages, rows
 * and columns are numbered from 1. Each fact builds its own blocks, so no state carries from one
 * test to another.
 */
using System;
using TaldaRa.Calc;
using Xunit;
using static TaldaRa.Calc.Tests.Build;

namespace TaldaRa.Calc.Tests
{
    public class Matrix3DTests
    {
        /// <summary>
        /// Passes the three dimensions and the flat data to the constructor, so a 2x2x1 block needs
        /// exactly four values.
        /// </summary>
        static Matrix3D Flat(int rows, int cols, int depth, params double[] data) => new Matrix3D(rows, cols, depth, data);

        [Fact]
        public void D1_BuildBlocks()
        {
            Assert.Equal(M(R(1, 2), R(3, 4)), Flat(2, 2, 1, 1, 2, 3, 4).getPage(1));
            // The three-argument constructor fills with zeros, and page 3 is the last of the three
            // pages.
            Assert.Equal(M(R(0, 0)), new Matrix3D(1, 2, 3).getPage(3));
            Assert.Equal(M(R(5, 5)), new Matrix3D(1, 2, 2, 5.0).getPage(2));
            var stacked = new Matrix3D(new[] { M(R(1, 2)), M(R(3, 4)) });
            Assert.Equal(Flat(1, 2, 2, 1, 2, 3, 4), stacked);
            Assert.Equal(V(0, 0, 0), new Matrix3D(new Matrix[0]).size);
            Assert.Equal(Flat(1, 1, 1, 2), (Matrix3D)2.0);
            // Identity(2) is asserted to equal a 2x2x2 block in which every cell is one.
            Assert.Equal(new Matrix3D(2, 2, 2, 1.0), Matrix3D.Identity(2));
            Assert.Equal(Flat(1, 2, 1, 0, 0), Matrix3D.zeros(1, 2, 1));
            Assert.Equal(Flat(1, 2, 1, 1, 1), Matrix3D.ones(1, 2, 1));

            // Writing into the copy leaves stacked unchanged, so the copy constructor does not
            // share storage with its source.
            var copy = new Matrix3D(stacked);
            copy.setAt(1, 1, 1, 9);
            Assert.Equal(Flat(1, 2, 2, 1, 2, 3, 4), stacked);

            // size reports (rows, columns, pages), and every page of a random block is checked to
            // lie in [0, 1).
            var random = Matrix3D.rand(2, 3, 2);
            Assert.Equal(V(2, 3, 2), random.size);
            for (int k = 1; k <= 2; k++)
                Assert.All(random.getPage(k).ToArray(), r => Assert.All(r, x => Assert.InRange(x, 0.0, 0.999999999)));
        }

        [Fact]
        public void D1_FlatDataOfWrongLengthThrows()
        {
            // Three values for a four-cell block throw InvalidOperationException, and
            // Assert.Throws requires that exact type.
            Assert.Throws<InvalidOperationException>(() => Flat(2, 2, 1, 1, 2, 3));
        }

        [Fact]
        public void D2_PagesAndCells()
        {
            var block = new Matrix3D(2, 2, 2);
            // setPage writes only the page it is given, so page 1 keeps its zeros.
            block.setPage(2, M(R(1, 2), R(3, 4)));
            Assert.Equal(M(R(1, 2), R(3, 4)), block.getPage(2));
            Assert.Equal(M(R(0, 0), R(0, 0)), block.getPage(1));

            // Row 1: column 1 gets pages (5, 6), column 2 gets pages (7, 8).
            block.setRowValue(1, M(R(5, 6), R(7, 8)));
            // pullvalues(row, column) returns one cell's value on each page in turn.
            Assert.Equal(V(5, 6), block.pullvalues(1, 1));
            Assert.Equal(V(7, 8), block.pullvalues(1, 2));
            block.setRowValue(2, 1, V(9, 10));
            Assert.Equal(V(9, 10), block.pullvalues(2, 1));
            // After this call page 1 is (5, 7; 9, 11): 5 and 7 come from setRowValue on row 1, 9
            // from the vector set on cell (2, 1), and 11 from setAt.
            block.setAt(2, 2, 1, 11);
            Assert.Equal(M(R(5, 7), R(9, 11)), block.getPage(1));
            Assert.Equal(V(2, 2, 2), block.size);
            Assert.Equal(block, block.squeeze());

            // T on a 2x3x2 block returns the 3x2 transpose of page 1, and the zero-filled page 2
            // does not appear in the result.
            Assert.Equal(M(R(1, 4), R(2, 5), R(3, 6)), Flat(2, 3, 2, 1, 2, 3, 4, 5, 6, 0, 0, 0, 0, 0, 0).T);
        }

        [Fact]
        public void D2_SetPageOfWrongSizeThrows()
        {
            Assert.Throws<InvalidOperationException>(() => new Matrix3D(2, 2, 1).setPage(1, M(R(1, 2))));
        }

        [Fact]
        public void D3_StdPageByPage()
        {
            var block = new Matrix3D(new[] { M(R(1, 2), R(2, 4), R(3, 6)), M(R(0, 0), R(0, 3), R(0, 6)) });
            var s = Math.Sqrt(2.0 / 3);
            var h = Math.Sqrt(0.5);
            // std() works down each column of each page and divides by n - 1. For column (1, 2, 3)
            // the mean is 2, the squared deviations sum to 2, 2 / 2 = 1, so the result is 1;
            // column (0, 3, 6) gives 3.
            Assert.Equal(Flat(1, 2, 2, 1, 2, 0, 3), block.std());
            // std(1) divides by n, so column (1, 2, 3) gives sqrt(2 / 3).
            Assert.Equal(Flat(1, 2, 2, s, 2 * s, 0, 3 * s), block.std(1));
            // std(0, 2) works along each row and gives a 3x1x2 block. Row (1, 2) has squared
            // deviations 0.25 + 0.25 = 0.5, and dividing by 1 gives sqrt(0.5).
            Assert.Equal(Flat(3, 1, 2, h, 2 * h, 3 * h, 0, 3 * h, 6 * h), block.std(0, 2));
        }

        [Fact]
        public void D4_CompareAndPrint()
        {
            // The data is the same but the shapes differ, so the blocks are unequal.
            Assert.True(Flat(1, 2, 1, 1, 2) != Flat(2, 1, 1, 1, 2));
            var nl = Environment.NewLine;
            Assert.Equal("ans =" + nl + nl + "ans(:,:,1) =" + nl + nl + "1.000000, 2.000000" + nl + nl
                + "ans(:,:,2) =" + nl + nl + "3.000000, 4.000000" + nl + nl, Flat(1, 2, 2, 1, 2, 3, 4).ToString());
        }

        [Fact]
        public void D4_ToleranceIsExclusiveAndNullsCompare()
        {
            // A difference of exactly 0.001 is unequal here, while Matrix and Vector treat it as
            // equal.
            Assert.True((Matrix3D)0.0 != (Matrix3D)0.001);
            Assert.True((Matrix3D)0.0 == (Matrix3D)0.0009);
            Matrix3D none = null;
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.False((Matrix3D)1.0 == none);
            Assert.True(none != (Matrix3D)1.0);
            Assert.False(((Matrix3D)1.0).Equals(null));
        }
    }
}
