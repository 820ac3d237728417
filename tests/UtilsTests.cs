/*
 * Checks the static helpers: linspace, SecureRandomGenerator's double and bounded unsigned draws,
 * and the bool and double extension methods, including the 0.001 tolerance of IsEqualTo.
 */
using System;
using TaldaRa.Calc;
using Xunit;
using static TaldaRa.Calc.Tests.Build;

namespace TaldaRa.Calc.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void U1_Linspace()
        {
            // The step is (1 - 0) / (5 - 1) = 0.25, and both ends are included.
            Assert.Equal(V(0, 0.25, 0.5, 0.75, 1), MatrixUtils.linspace(0, 1, 5));
            // Every entry is filled however small the step, and a count of one gives start.
            Assert.Equal(1.0, MatrixUtils.linspace(0, 1, 2001)[2001], 9);
            Assert.Equal(V(2), MatrixUtils.linspace(2, 3, 1));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-1)]
        public void U1_LinspaceCountBelowOneIsEmpty(int count)
        {
            // A count of zero or a negative count gives an empty vector rather than throwing.
            Assert.Equal(0, MatrixUtils.linspace(0, 1, count).size);
        }

        [Fact]
        public void U2_SecureRandomGenerator()
        {
            for (int n = 0; n < 100; n++)
            {
                Assert.InRange(SecureRandomGenerator.NextDouble(), 0.0, 0.999999999);
                // Next(3) returns a uint from 0 to 2, and Next(0) throws DivideByZeroException.
                Assert.InRange(SecureRandomGenerator.Next(3), 0u, 2u);
            }
            Assert.Throws<DivideByZeroException>(() => SecureRandomGenerator.Next(0));
        }

        [Fact]
        public void U3_Extensions()
        {
            Assert.Equal(1.0, true.doubleVal());
            Assert.Equal(0.0, false.doubleVal());
            Assert.Equal(2.0, 100.0.log10());
            // power(3) raises to that exponent: 2^3 = 8.
            Assert.Equal(8.0, 2.0.power(3));
            // The tolerance is 0.001 absolute, inclusive; NaN equals nothing.
            Assert.True(0.0.IsEqualTo(0.001));
            Assert.False(1.0.IsEqualTo(1.0011));
            Assert.False(double.NaN.IsEqualTo(double.NaN));
        }
    }
}
