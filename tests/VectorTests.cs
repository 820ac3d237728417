/*
 * Exercises Vector with xUnit facts: construction from several array types, integer ranges and
 * concatenation, 1-based indexing, select and resize, arithmetic with its division special cases,
 * masks and the 1e-05 logical threshold, element functions, reductions and what they return on an
 * empty vector, comparison and printing. Assert.Throws checks the exact exception type, so the
 * size-mismatch checks fix plain Exception.
 */
using System;
using TaldaRa.Calc;
using Xunit;
using static TaldaRa.Calc.Tests.Build;

namespace TaldaRa.Calc.Tests
{
    public class VectorTests
    {
        [Fact]
        public void V1_BuildVectors()
        {
            // One integer gives zeros, and an integer with a double fills with that value. Int and
            // float arrays are converted, and a null double array gives an empty vector.
            Assert.Equal(V(0, 0, 0), new Vector(3));
            Assert.Equal(V(7, 7), new Vector(2, 7.0));
            Assert.Equal(V(1, 2), new Vector(new int[] { 1, 2 }));
            Assert.Equal(V(1.5, 2), new Vector(new float[] { 1.5f, 2f }));
            Assert.Equal(0, new Vector((double[])null).size);
            // Two integers give the inclusive range from the first to the second: 3, 4, 5.
            Assert.Equal(V(3, 4, 5), new Vector(3, 5));
            // An array of vectors is concatenated in order.
            Assert.Equal(V(1, 2, 3), new Vector(new[] { V(1), V(2, 3) }));
            Assert.Equal(V(2), (Vector)2.0);
            Assert.Equal(V(0, 0), Vector.zeros(2));
            Assert.Equal(V(1, 1, 1), Vector.ones(3));

            var source = V(1, 2);
            // Writing into the copy leaves the source unchanged.
            var copy = new Vector(source);
            copy[1] = 9;
            Assert.Equal(V(1, 2), source);

            var random = Vector.rand(20);
            Assert.Equal(20, random.size);
            Assert.All(random.ToArray(), x => Assert.InRange(x, 0.0, 0.999999999));
        }

        [Fact]
        public void V2_IndexAndReshape()
        {
            var v = V(1, 2, 3, 4, 5, 6, 7, 8, 9);
            // Indexing starts at 1, and a long index reads and writes the same element.
            Assert.Equal(2, v[2]);
            v[3L] = 30;
            Assert.Equal(30, v[3L]);
            // select(start, end) includes both ends; select(start, step, end) steps from 2 by 3
            // and gives 2, 5, 8.
            Assert.Equal(V(2, 30, 4), v.select(2, 4));
            Assert.Equal(V(2, 5, 8), v.select(2, 3, 9));
            Assert.Equal(v, v.T);
            Assert.Equal(v, v.squeeze());

            var r = V(1, 2);
            // Growing pads with zeros, and shrinking drops the trailing elements.
            r.resize(3);
            Assert.Equal(V(1, 2, 0), r);
            r.resize(1);
            Assert.Equal(V(1), r);
        }

        [Fact]
        public void V2_SelectStepBelowOneIsEmptyAndEndsOutsideThrow()
        {
            var v = V(1, 2, 3);
            // A step of zero gives an empty vector. A start of 0 or an end past the last element
            // throws.
            Assert.Equal(0, v.select(1, 0, 3).size);
            Assert.Throws<Exception>(() => v.select(0, 2));
            Assert.Throws<Exception>(() => v.select(1, 4));
        }

        [Fact]
        public void V3_Arithmetic()
        {
            var a = V(1, 2, 3);
            var b = V(4, 5, 6);
            Assert.Equal(V(5, 7, 9), a + b);
            Assert.Equal(V(-3, -3, -3), a - b);
            // * multiplies element by element for vectors, as pointMult does.
            Assert.Equal(V(4, 10, 18), a * b);
            Assert.Equal(V(4, 10, 18), a.pointMult(b));
            Assert.Equal(V(4, 2.5, 2), b / a);
            Assert.Equal(V(2, 3, 4), a + 1);
            Assert.Equal(V(2, 3, 4), 1 + a);
            Assert.Equal(V(0, 1, 2), a - 1);
            Assert.Equal(V(9, 8, 7), 10 - a);
            Assert.Equal(V(-1, -2, -3), -a);
            Assert.Equal(V(2, 4, 6), a * 2);
            Assert.Equal(V(2, 4, 6), 2 * a);
            Assert.Equal(V(0.5, 1, 1.5), a / 2);
            Assert.Equal(V(6, 3, 2), 6 / a);
            Assert.Equal(V(2, 4, 8), 2 ^ a);
            Assert.Equal(V(1, 4, 9), a ^ 2);
            // Each element is raised to the matching exponent: 2^5 = 32 and 3^6 = 729.
            Assert.Equal(V(1, 32, 729), Vector.pointPow(a, b));
        }

        [Fact]
        public void V3_DivisionSpecialCases()
        {
            // A zero denominator element gives +Inf whatever the numerator.
            // Infinities are compared exactly, as Equals lets a NaN pass for any value.
            Assert.Equal(R(inf, inf, 2), V(-1, 0, 4).pointDiv(V(0, 0, 2)).ToArray());
            // Dividing by zero or an infinity, or dividing zero or an infinity, fills +Inf.
            Assert.Equal(R(inf, inf), (V(-1, 2) / 0).ToArray());
            // A negative infinite divisor also fills +Inf.
            Assert.Equal(R(inf, inf), (V(-1, 2) / double.NegativeInfinity).ToArray());
            Assert.Equal(R(inf, inf), (0 / V(-1, 2)).ToArray());
            Assert.Equal(R(inf, inf), (inf / V(-1, 2)).ToArray());
            // Infinite and NaN elements become 0.
            Assert.Equal(V(0, 0, 2), V(inf, double.NaN, 4) / 2);
            Assert.Equal(V(0, 0, 2), 4 / V(inf, double.NaN, 2));
        }

        [Fact]
        public void V3_to_V6_DifferentSizesThrow()
        {
            var a = V(1, 2);
            var b = V(1, 2, 3);
            // Every size-mismatch case throws plain Exception.
            Assert.Throws<Exception>(() => a + b);
            Assert.Throws<Exception>(() => a - b);
            Assert.Throws<Exception>(() => a * b);
            Assert.Throws<Exception>(() => a / b);
            Assert.Throws<Exception>(() => Vector.pointPow(a, b));
            Assert.Throws<Exception>(() => a | b);
            Assert.Throws<Exception>(() => a & b);
            Assert.Throws<Exception>(() => a > b);
            Assert.Throws<Exception>(() => a < b);
            Assert.Throws<Exception>(() => Vector.max(a, b));
            Assert.Throws<Exception>(() => Vector.min(a, b));
            Assert.Throws<Exception>(() => Vector.dot(a, b));
            Assert.Throws<Exception>(() => a.dot(b));
        }

        [Fact]
        public void V4_Masks()
        {
            var a = V(1, 5, 3);
            // Masks hold 1 where the comparison holds: only 5 > 2 and only 1 < 2.
            Assert.Equal(V(0, 1, 0), a > V(2, 2, 3));
            Assert.Equal(V(1, 0, 0), a < V(2, 2, 3));
            Assert.Equal(V(0, 1, 0), a > 3);
            Assert.Equal(V(1, 0, 0), a < 3);
        }

        [Fact]
        public void V4_LogicalThresholdIsOneEMinus5()
        {
            var x = V(0, 1e-6, 1e-5, 1, 0);
            var y = V(0, 0, 0, 0, 2);
            // | is false only when both magnitudes are below 1e-05.
            Assert.Equal(V(0, 0, 1, 1, 1), x | y);
            // & is true only when both magnitudes exceed 1e-05.
            Assert.Equal(V(0, 0, 0, 1, 1), V(1, 1, 1e-5, -2, 3) & V(0, 1e-6, 1, 2, 3));
        }

        [Fact]
        public void V5_ElementFunctions()
        {
            Assert.Equal(V(1, 2), V(-1, 2).abs());
            // diff gives differences of neighbours, 4 - 1 = 3 and 9 - 4 = 5, and a one-element
            // vector gives an empty result.
            Assert.Equal(V(3, 5), V(1, 4, 9).diff());
            Assert.Equal(0, V(1).diff().size);
            Assert.Equal(V(1, 3, -2), V(1.4, 2.6, -2.2).round());
            // Vector.log10 gives 0 for 0 and for -5, while Matrix.log10 gives +Infinity for 0.
            Assert.Equal(V(2, 0, 0), V(100, 0, -5).log10());
            Assert.Equal(R(2, inf), V(4, -1).sqrt().ToArray());
            Assert.Equal(V(1, 0, 0), V(double.NaN, inf, 1).isnan());
            // isinf marks both infinities, and isnan marks only NaN.
            Assert.Equal(V(0, 1, 1, 0), V(double.NaN, inf, double.NegativeInfinity, 1).isinf());

            var original = V(1, 1, 1, 1, 1, 1);
            // jitter returns a new vector, leaves the original unchanged, and keeps each value
            // within 0.5 of its source.
            var jittered = original.jitter(0.5);
            Assert.Equal(V(1, 1, 1, 1, 1, 1), original);
            Assert.Equal(6, jittered.size);
            Assert.All(jittered.ToArray(), x => Assert.InRange(x, 0.5, 1.4999999));
        }

        [Fact]
        public void V6_Reductions()
        {
            var v = V(1, 2, 3);
            Assert.Equal(6, v.sum());
            Assert.Equal(14, v.sum(x => x * x));
            // A null function makes sum return 0 and filter return an empty vector.
            Assert.Equal(0, v.sum(null));
            Assert.Equal(V(2, 4, 6), v.filter(x => x * 2));
            Assert.Equal(0, v.filter(null).size);
            // zeroCount counts values within the tolerance of zero, so 0.0005 counts and 1 does
            // not.
            Assert.Equal(2, V(0, 0.0005, 1).zeroCount());
            Assert.Equal(2, v.mean());
            // std() divides by n - 1: squared deviations 1 + 0 + 1 = 2, and 2 / 2 = 1. std(1)
            // divides by n: sqrt(2 / 3).
            Assert.Equal(1, v.std(), 6);
            Assert.Equal(Math.Sqrt(2.0 / 3), v.std(1), 6);
            Assert.Equal(3, V(2, 3, 1).max());
            Assert.Equal(1, V(2, 3, 1).min());
            Assert.Equal(V(4, 2), Vector.max(V(1, 2), V(4, 0)));
            Assert.Equal(V(1, 0), Vector.min(V(1, 2), V(4, 0)));
            // allTrue holds when every element is nonzero, so -2 counts as true.
            Assert.True(V(1, -2).allTrue);
            Assert.False(V(1, 0).allTrue);
            // 1*4 + 2*5 + 3*6 = 32.
            Assert.Equal(32, Vector.dot(v, V(4, 5, 6)));
            Assert.Equal(32, v.dot(V(4, 5, 6)));
        }

        [Fact]
        public void V6_EmptyVectorGivesZeroAndAllTrue()
        {
            // An empty vector gives 0 for mean, std, max and min, and allTrue is true.
            var empty = new Vector(0);
            Assert.Equal(0, empty.mean());
            Assert.Equal(0, empty.std());
            Assert.Equal(0, empty.max());
            Assert.Equal(0, empty.min());
            Assert.True(empty.allTrue);
        }

        [Fact]
        public void V7_CompareAndPrint()
        {
            Assert.True(V(1, 2) != V(1.0011, 2));
            Assert.False(V(1, 2).Equals(V(1, 2, 3)));
            // ToString prints "|size| " followed by the values to six decimals, and negative
            // infinity prints as "Inf".
            Assert.Equal("|2| {1.500000, Inf}" + Environment.NewLine, V(1.5, double.NegativeInfinity).ToString());
            Assert.Equal(new double[] { 1.5, 2 }, V(1.5, 2).ToArray());
            Assert.Equal(new float[] { 1.5f, 2f }, V(1.5, 2).ToFloatArray());
        }

        [Fact]
        public void V7_ToleranceIsInclusiveAndNullsCompare()
        {
            // A difference of exactly 0.001 counts as equal.
            Assert.True(V(0) == V(0.001));
            Vector none = null;
            Assert.True(none == null);
            Assert.False(none != null);
            Assert.False(V(1) == none);
            Assert.True(none != V(1));
            Assert.False(V(1).Equals(null));
        }
    }
}
