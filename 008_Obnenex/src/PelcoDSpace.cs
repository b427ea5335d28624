/*
 * Gives the pan, tilt and zoom units of this space and converts them to and from GenericSpace. Pan
 * and tilt are circles of 36000 whose CwMax equals the length, so positions lie in [0, 36000].
 * Circle.Scale moves them into and out of the generic [−1, 1] window. Speed conversions take a
 * compliant flag that chooses between the ±0x3F and ±0xFE ranges. Tilt differs from the generic
 * tilt in both its direction flag and its CwMax sign, so tilt speeds and positions are negated on
 * the way through.
 */
using System;

namespace Obnenex
{
	public class PelcoDSpace
	{
		public class Pan
		{
			public const double CircleLength = 36000;
			/// <summary>
			/// Setting CwMax to the full length makes the Circle.Clip window [0, 36000], which is
			/// also what Min and Max report.
			/// </summary>
			public const double CwMax = CircleLength;
			public const double MaxSpeed = 0x3F;
			/// <summary>
			/// This is the speed bound used when compliant is false; the compliant path uses
			/// MaxSpeed.
			/// </summary>
			public const double MaxNoncompliantSpeed = 0xFE;

			#region Direction

			public static bool Cw { get { return true; } }
			public static bool ContinuousCw { get { return Cw; } }

			public static double Min { get { return Cw ? 0 : CwMax; } }
			public static double Max { get { return Cw ? CwMax : CwMax * 2; } }

			#endregion

			#region Speed

			public static bool IsRightDirection(double speed) { return ContinuousCw ? speed > 0 : speed < 0; }
			public static bool IsLeftDirection(double speed) { return ContinuousCw ? speed < 0 : speed > 0; }
			public static int LeftSign { get { return ContinuousCw ? -1 : 1; } }
			public static int RightSign { get { return -LeftSign; } }

			public class Speed
			{
				public static double ConvertToGeneric(double speed, bool compliant = true)
				{
					// Compliant speeds scale ±0x3F to ±1, so 0x3F gives 1 and anything faster
					// clips to 1. The other path spreads ±0xFE over the same ±1.
					if (compliant)
					{
						return Range.Scale(speed, -MaxSpeed, MaxSpeed, -GenericSpace.Pan.MaxSpeed, GenericSpace.Pan.MaxSpeed, ContinuousCw != GenericSpace.Pan.ContinuousCw, true);
					}
					return Range.Scale(speed, -MaxNoncompliantSpeed, MaxNoncompliantSpeed, -GenericSpace.Pan.MaxSpeed, GenericSpace.Pan.MaxSpeed, ContinuousCw != GenericSpace.Pan.ContinuousCw, true);
				}

				public static double ConvertFromGeneric(double genericSpeed, bool compliant = true)
				{
					if (compliant)
					{
						// Generic 0.5 yields 31.5 on this path and 127 on the noncompliant path.
						// The result is not rounded.
						return Range.Scale(genericSpeed, -GenericSpace.Pan.MaxSpeed, GenericSpace.Pan.MaxSpeed, -MaxSpeed, MaxSpeed, ContinuousCw != GenericSpace.Pan.ContinuousCw, true);
					}
					return Range.Scale(genericSpeed, -GenericSpace.Pan.MaxSpeed, GenericSpace.Pan.MaxSpeed, -MaxNoncompliantSpeed, MaxNoncompliantSpeed, ContinuousCw != GenericSpace.Pan.ContinuousCw, true);
				}
			}

			#endregion

			#region Position

			/// <summary>
			/// Wraps at 0 and 36000: 35900 moved by 200 gives 100.
			/// </summary>
			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax); }

			public class Position
			{
				public static double ConvertToGeneric(double position, bool forcePositive = false)
				{
					// 9000 maps to 0.5. 27000 maps to 1.5, which is past the generic window, so it
					// wraps to −0.5.
					return Circle.Scale(position, CircleLength, CwMax, GenericSpace.Pan.CircleLength, GenericSpace.Pan.CwMax, true, forcePositive);
				}

				public static double ConvertFromGeneric(double genericPosition, bool forcePositive = false)
				{
					// Generic −0.5 scales to −9000, below the window's lower end of 0, so Clip
					// adds a circle and returns 27000. After clipping the value is already
					// nonnegative, so forcePositive changes nothing here.
					return Circle.Scale(genericPosition, GenericSpace.Pan.CircleLength, GenericSpace.Pan.CwMax, CircleLength, CwMax, true, forcePositive);
				}
			}

			#endregion

			#region Translation

			public class Translation
			{
				public static double ConvertToGeneric(double translation)
				{
					// No clipping is applied, so a translation of 72000 becomes 4.
					return Circle.Scale(translation, CircleLength, CwMax, GenericSpace.Pan.CircleLength, GenericSpace.Pan.CwMax);
				}

				public static double ConvertFromGeneric(double genericTranslation)
				{
					return Circle.Scale(genericTranslation, GenericSpace.Pan.CircleLength, GenericSpace.Pan.CwMax, CircleLength, CwMax);
				}
			}

			#endregion
		}

		public class Tilt
		{
			public const double CircleLength = 36000;
			public const double CwMax = CircleLength;
			public const double MaxSpeed = 0x3F;
			public const double MaxNoncompliantSpeed = 0xFE;

			#region Direction

			public static bool Cw { get { return true; } }
			/// <summary>
			/// This ContinuousCw is true while the generic tilt's is false, so speed conversions
			/// negate.
			/// </summary>
			public static bool ContinuousCw { get { return Cw; } }

			public static double Min { get { return Cw ? 0 : CwMax; } }
			public static double Max { get { return Cw ? CwMax : CwMax * 2; } }

			#endregion

			#region Speed

			/// <summary>
			/// ContinuousCw is true, so negative speeds are up and UpSign is −1.
			/// </summary>
			public static bool IsUpDirection(double speed) { return ContinuousCw ? speed < 0 : speed > 0; }
			public static bool IsDownDirection(double speed) { return ContinuousCw ? speed > 0 : speed < 0; }
			public static int UpSign { get { return ContinuousCw ? -1 : 1; } }
			public static int DownSign { get { return -UpSign; } }

			public class Speed
			{
				public static double ConvertToGeneric(double speed, bool compliant = true)
				{
					if (compliant)
					{
						// Scales and then mirrors within ±1: 0x3F becomes 1 and then −1, so a
						// positive speed here is a negative generic speed.
						return Range.Scale(speed, -MaxSpeed, MaxSpeed, -GenericSpace.Tilt.MaxSpeed, GenericSpace.Tilt.MaxSpeed, ContinuousCw != GenericSpace.Tilt.ContinuousCw, true);
					}
					return Range.Scale(speed, -MaxNoncompliantSpeed, MaxNoncompliantSpeed, -GenericSpace.Tilt.MaxSpeed, GenericSpace.Tilt.MaxSpeed, ContinuousCw != GenericSpace.Tilt.ContinuousCw, true);
				}

				public static double ConvertFromGeneric(double genericSpeed, bool compliant = true)
				{
					if (compliant)
					{
						return Range.Scale(genericSpeed, -GenericSpace.Tilt.MaxSpeed, GenericSpace.Tilt.MaxSpeed, -MaxSpeed, MaxSpeed, ContinuousCw != GenericSpace.Tilt.ContinuousCw, true);
					}
					return Range.Scale(genericSpeed, -GenericSpace.Tilt.MaxSpeed, GenericSpace.Tilt.MaxSpeed, -MaxNoncompliantSpeed, MaxNoncompliantSpeed, ContinuousCw != GenericSpace.Tilt.ContinuousCw, true);
				}
			}

			#endregion

			#region Position

			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax); }

			public class Position
			{
				public static double ConvertToGeneric(double position, bool forcePositive = false)
				{
					// CwMax is positive while the generic tilt's is negative, so positions flip as
					// well: 9000 becomes −0.5.
					return Circle.Scale(position, CircleLength, CwMax, GenericSpace.Tilt.CircleLength, GenericSpace.Tilt.CwMax, true, forcePositive);
				}

				public static double ConvertFromGeneric(double genericPosition, bool forcePositive = false)
				{
					// Generic −0.5 flips to 9000. Generic 0.5 gives −9000, which wraps to 27000.
					return Circle.Scale(genericPosition, GenericSpace.Tilt.CircleLength, GenericSpace.Tilt.CwMax, CircleLength, CwMax, true, forcePositive);
				}
			}

			#endregion

			#region Translation

			public class Translation
			{
				public static double ConvertToGeneric(double translation)
				{
					return Circle.Scale(translation, CircleLength, CwMax, GenericSpace.Tilt.CircleLength, GenericSpace.Tilt.CwMax);
				}

				public static double ConvertFromGeneric(double genericTranslation)
				{
					return Circle.Scale(genericTranslation, GenericSpace.Tilt.CircleLength, GenericSpace.Tilt.CwMax, CircleLength, CwMax);
				}
			}

			#endregion
		}

		public class Zoom
		{
			public const double Min = 0;
			/// <summary>
			/// Zoom runs from 0 to 0xFFFF, and Move clamps at both ends.
			/// </summary>
			public const double Max = 0xFFFF;
			public const double MaxSpeed = 100;

			#region Speed

			public static bool IsTeleDirection(double speed) { return speed > 0; }
			public static bool IsWideDirection(double speed) { return speed < 0; }

			public class Speed
			{
				public static double ConvertToGeneric(double speed)
				{
					return Range.Scale(speed, -MaxSpeed, MaxSpeed, -GenericSpace.Zoom.MaxSpeed, GenericSpace.Zoom.MaxSpeed, false, true);
				}

				public static double ConvertFromGeneric(double genericSpeed, bool compliant = true)
				{
					return Range.Scale(genericSpeed, -GenericSpace.Zoom.MaxSpeed, GenericSpace.Zoom.MaxSpeed, -MaxSpeed, MaxSpeed, false, true);
				}
			}

			#endregion

			#region Position

			public static double Move(double position, double translation) { return Range.Clip(position + translation, Min, Max); }

			public class Position
			{
				public static double ConvertToGeneric(double position)
				{
					// 0xFFFF maps to 1, and half of it maps to 0.5.
					return Range.Scale(position, Min, Max, GenericSpace.Zoom.Min, GenericSpace.Zoom.Max, false, true);
				}

				public static double ConvertFromGeneric(double genericPosition)
				{
					return Range.Scale(genericPosition, GenericSpace.Zoom.Min, GenericSpace.Zoom.Max, Min, Max, false, true);
				}
			}

			#endregion

			#region Translation

			public class Translation
			{
				public static double ConvertToGeneric(double translation)
				{
					// ±0xFFFF maps onto ±1, and anything beyond is clipped.
					return Range.Scale(translation, -Max, Max, -GenericSpace.Zoom.Max, GenericSpace.Zoom.Max, false, true);
				}

				public static double ConvertFromGeneric(double genericTranslation)
				{
					return Range.Scale(genericTranslation, -GenericSpace.Zoom.Max, GenericSpace.Zoom.Max, -Max, Max, false, true);
				}
			}

			#endregion
		}
	}
}
