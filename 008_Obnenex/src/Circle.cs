/*
 * Wraps values into a window one circle wide and converts them between circles of different
 * lengths. Scale multiplies by the ratio of the two lengths and can pass the result to Clip.
 * GetDistance clips both inputs before it takes the shorter arc.
 */
using System;

namespace Obnenex
{
	public class Circle
	{
		public static double Clip(double value, double circleLength, double cwMax, bool forcePositive = false)
		{
			// With cwMax ≥ 0 the window is [cwMax − circleLength, cwMax], both ends included, and
			// values outside it move by whole circles. For example, with length 360 and cwMax 180,
			// 400 loses one 360 and becomes 40, and −540 gains two and becomes 180.
			if (cwMax >= 0)
			{
				var ccwMax = cwMax - circleLength;

				if (value < ccwMax)
				{
					value += circleLength * (int)(((ccwMax - value) / circleLength) + 1 - double.Epsilon);
				}
				else if (value > cwMax)
				{
					value -= circleLength * (int)(((value - cwMax) / circleLength) + 1 - double.Epsilon);
				}
			}
			else
			{
				// A negative cwMax puts the window at [cwMax, cwMax + circleLength] instead.
				var ccwMax = cwMax + circleLength;

				if (value < cwMax)
				{
					value += circleLength * (int)(((cwMax - value) / circleLength) + 1 - double.Epsilon);
				}
				else if (value > ccwMax)
				{
					value -= circleLength * (int)(((value - ccwMax) / circleLength) + 1 - double.Epsilon);
				}
			}
			
			if (forcePositive)
			{
				if (value < -double.Epsilon) value += circleLength;
			}

			return value;
		}

		public static double Scale(double value, double fromCircleLength, double fromCwMax, double toCircleLength, double toCwMax, bool clipCircle = false, bool forcePositive = false)
		{
			value *= toCircleLength / fromCircleLength;
			// When the two cwMax values differ in sign, the value is flipped before any clipping.
			if ((fromCwMax >= 0) != (toCwMax >= 0)) value = -value;
			return clipCircle ? Clip(value, toCircleLength, toCwMax, forcePositive) : value;
		}

		public static double GetDistance(double value1, double value2, double circleLength)
		{
			var distance = Math.Abs(Clip(value1, circleLength, 0, false) - Clip(value2, circleLength, 0, false));
			// Both inputs first land in [−circleLength, 0]. For example, 350 and 10 on a circle of
			// 360 are 340 apart, so 20 is returned.
			return distance > circleLength / 2 ? circleLength - distance : distance;
		}
	}
}
