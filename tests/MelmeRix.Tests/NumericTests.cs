/*
 * Exercises small numeric helpers: clamping and range checks, rounding up to steps, rounding to
 * the nearest member of a set, arithmetic on boxed values in a chosen result type, bit helpers and
 * a few geometry formulas.
 */
using System;
using MelmeRix.Geometry;
using MelmeRix.Numeric;
using Xunit;

namespace MelmeRix.Tests
{
	public class NumericTests
	{
		[Fact]
		public void ClampCompareRoundAndCallConditionally()
		{
			// EnsureBetween clamps to the nearer bound. Reversed bounds throw instead of clamping.
			Assert.Equal(3, 5.EnsureBetween(1, 3));
			Assert.Equal(1, 0.EnsureBetween(1, 3));
			// With the flags true, false, a value equal to the upper bound counts as outside.
			Assert.False(2.IsBetween(1, 2, true, false));
			Assert.Throws<ArgumentException>(() => 2.EnsureBetween(3, 1));
			// Both round up, not to nearest: 1.21 goes to the next 0.05 step and 1.2 to the next
			// 0.25 step.
			Assert.Equal(1.25m, 1.21m.RoundUpTo05());
			Assert.Equal(1.25m, 1.2m.RoundUpTo(0.25m));
			Assert.Equal(10, 5.OnlyIf(x => x > 3, x => x * 2, -1));
			// A null receiver yields the fallback -1 without calling the selector.
			Assert.Equal(-1, ((string)null).OnlyIfNotNull(s => s.Length, -1));
		}

		[Fact]
		public void NearestInSetTreatsRoundingErrorAsEqual()
		{
			Assert.Equal(3.0, 2.4.RoundToNearestInSet(1.0, 3.0, 5.0));
			Assert.Equal(3.0, 7.0.RoundToNearestInSet(1.0, 3.0));
			// In double, 0.7 - 0.4 is 0.29999999999999993, a hair nearer 0.0, yet it is treated as
			// a tie and gives 0.6. A 1e-12 offset is large enough to count, so 0.5 - 1e-12 goes to
			// 0.0. The exact tie of 4 between 3 and 5 gives 5.
			Assert.Equal(0.6, (0.7 - 0.4).RoundToNearestInSet(0.0, 0.6));
			Assert.Equal(0.0, (0.5 - 1e-12).RoundToNearestInSet(0.0, 1.0));
			Assert.Equal(5, 4.RoundToNearestInSet(1, 3, 5));
			Assert.Throws<ArgumentException>(() => 1.0.RoundToNearestInSet(new double[0]));
		}

		[Fact]
		public void OperationsOnBoxedNumbersBitsAndGeometry()
		{
			Assert.Equal(3.5, NumericOperations.Add(1, 2.5, typeof(double)));
			// The array overloads fold left, so 10 - 2 - 3 = 5. Each result is boxed in the
			// requested type.
			Assert.Equal(5, NumericOperations.Subtract(new object[] { 10, 2, 3 }, typeof(int)));
			Assert.Equal(24L, NumericOperations.Multiply(new object[] { 2, 3, 4 }, typeof(long)));
			Assert.Equal(new object[] { (byte)3, (sbyte)-1, (short)6, (ushort)2, (short)5 }, new[] { NumericOperations.Add(1, 2, typeof(byte)), NumericOperations.Subtract(1, 2, typeof(sbyte)),
				NumericOperations.Multiply(2, 3, typeof(short)), NumericOperations.Divide(4, 2, typeof(ushort)), NumericOperations.Subtract(new object[] { 10, 2, 3 }, typeof(short)) });
			// An unsupported result type gives null when the last argument is false and throws
			// otherwise.
			Assert.Null(NumericOperations.Add(1, 2, typeof(string), false));
			Assert.Throws<ArgumentOutOfRangeException>(() => NumericOperations.Add(1, 2, typeof(string)));
			Assert.Throws<DivideByZeroException>(() => NumericOperations.Divide(1, 0, typeof(int)));

			Assert.True(BitMask.IsBitSet(0x80000000u, 31));
			Assert.Equal((byte)0xFE, BitMask.ClearBit((byte)0xFF, 0));
			// Short1 reads the second-lowest 16 bits of the 64-bit value.
			Assert.Equal((short)0x0506, new BitField { Long = 0x0102030405060708 }.Short1);

			Assert.Equal(6.0, Area.OfTriangleFromLengthOfSides(3, 4, 5));
			Assert.Equal(5.0, Length.OfDistanceBetween(0, 0, 3, 4));
			// (-1,-1) lies in the third quadrant, so the angle comes back as 225 degrees, not
			// -135. The check is to 9 decimal places.
			Coordinates.CartesianToPolar(-1, -1, out var radius, out var angle);
			Assert.Equal(225.0, Angles.RadiansToDegrees(angle), 9);
		}
	}
}
