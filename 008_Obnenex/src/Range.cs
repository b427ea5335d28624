/*
 * Provides tolerant comparison, clamping, linear rescaling and distance for straight ranges that
 * do not wrap.
 */
using System;

namespace Obnenex
{
	public class Range
	{
		public static int Compare(double value1, double value2)
		{
			// Values within double.Epsilon of each other on either side count as equal.
			return value1 < value2 - double.Epsilon ? -1 : value1 > value2 + double.Epsilon ? 1 : 0;
		}

		public static double Clip(double value, double min, double max)
		{
			return Compare(value, min) < 0 ? min : Compare(value, max) > 0 ? max : value;
		}

		public static double Scale(double value, double fromMinValue, double fromMaxValue, double toMinValue, double toMaxValue, bool negate, bool clipRange)
		{
			// This is a linear map. For example, 50 from [−100, 100] to [−1, 1] gives 0.5, and
			// negate mirrors it to −0.5. fromMin must differ from fromMax.
			value = toMinValue + (value - fromMinValue) * (toMaxValue - toMinValue) / (fromMaxValue - fromMinValue);
			if (negate) value = toMinValue + toMaxValue - value;
			return clipRange ? Clip(value, toMinValue, toMaxValue) : value;
		}

		public static double GetDistance(double value1, double value2)
		{
			return Math.Abs(value1 - value2);
		}
	}
}
