/*
 * Describes the pan, tilt and zoom units of this space and converts each of them to and from
 * GenericSpace, which acts as the common scale. Pan and tilt positions and translations go through
 * Circle.Scale, where a mismatch in the sign of CwMax flips the value. Speeds go through
 * Range.Scale and are flipped only when ContinuousCw differs from the generic axis. Zoom is a
 * plain linear range that Range handles throughout. Every member is static and reads only
 * constants, so conversions need no setup and can be called in any order.
 */
using System;

namespace Obnenex
{
	public class DcSpace
	{
		public class Pan
		{
			public const double CircleLength = 360;
			/// <summary>
			/// Positions span [−180, 180], the window that Circle.Clip keeps in Move and that Min
			/// and Max report.
			/// </summary>
			public const double CwMax = CircleLength / 2;
			public const double MaxSpeed = 100;

			#region Direction

			public static bool Cw { get { return true; } }
			public static bool ContinuousCw { get { return Cw; } }

			public static double Min { get { return Cw ? -CwMax : CwMax; } }
			public static double Max { get { return Cw ? CwMax : CwMax * 3; } }

			#endregion

			#region Speed

			/// <summary>
			/// ContinuousCw is true, so positive speeds are right, LeftSign is −1 and RightSign is
			/// 1.
			/// </summary>
			public static bool IsRightDirection(double speed) { return ContinuousCw ? speed > 0 : speed < 0; }
			public static bool IsLeftDirection(double speed) { return ContinuousCw ? speed < 0 : speed > 0; }
			public static int LeftSign { get { return ContinuousCw ? -1 : 1; } }
			public static int RightSign { get { return -LeftSign; } }

			public class Speed
			{
				public static double ConvertToGeneric(double speed)
				{
					// ContinuousCw matches the generic pan, so the sign is kept. A speed of 50
					// maps to 0.5, and anything past ±100 is clipped to ±1.
					return Range.Scale(speed, -MaxSpeed, MaxSpeed, -GenericSpace.Pan.MaxSpeed, GenericSpace.Pan.MaxSpeed, ContinuousCw != GenericSpace.Pan.ContinuousCw, true);
				}

				public static double ConvertFromGeneric(double genericSpeed)
				{
					return Range.Scale(genericSpeed, -GenericSpace.Pan.MaxSpeed, GenericSpace.Pan.MaxSpeed, -MaxSpeed, MaxSpeed, ContinuousCw != GenericSpace.Pan.ContinuousCw, true);
				}
			}

			#endregion

			#region Position

			/// <summary>
			/// Moves wrap rather than stop: 170 moved by 20 gives 190, which Clip turns into −170.
			/// </summary>
			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax); }

			public class Position
			{
				public static double ConvertToGeneric(double position, bool forcePositive = false)
				{
					// Position 90 becomes 90 × 2 / 360 = 0.5, and the sign is kept because both
					// CwMax values are positive. forcePositive turns a negative result such as
					// −0.5 into 1.5.
					return Circle.Scale(position, CircleLength, CwMax, GenericSpace.Pan.CircleLength, GenericSpace.Pan.CwMax, true, forcePositive);
				}

				public static double ConvertFromGeneric(double genericPosition, bool forcePositive = false)
				{
					return Circle.Scale(genericPosition, GenericSpace.Pan.CircleLength, GenericSpace.Pan.CwMax, CircleLength, CwMax, true, forcePositive);
				}
			}

			#endregion

			#region Translation

			public class Translation
			{
				public static double ConvertToGeneric(double translation)
				{
					// No clipping is applied, so a translation of 540 stays 3 instead of wrapping.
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
			public const double CircleLength = 360;
			public const double CwMax = CircleLength / 2;
			public const double MaxSpeed = 100;

			#region Direction

			public static bool Cw { get { return true; } }
			/// <summary>
			/// Unlike pan, ContinuousCw here is the inverse of Cw, so it is false. Positive speeds
			/// are therefore up and UpSign is 1.
			/// </summary>
			public static bool ContinuousCw { get { return !Cw; } }

			public static double Min { get { return Cw ? -CwMax : CwMax; } }
			public static double Max { get { return Cw ? CwMax : CwMax * 3; } }

			#endregion

			#region Speed

			public static bool IsUpDirection(double speed) { return ContinuousCw ? speed < 0 : speed > 0; }
			public static bool IsDownDirection(double speed) { return ContinuousCw ? speed > 0 : speed < 0; }
			public static int UpSign { get { return ContinuousCw ? -1 : 1; } }
			public static int DownSign { get { return -UpSign; } }

			public class Speed
			{
				public static double ConvertToGeneric(double speed)
				{
					// This ContinuousCw and the generic tilt's are both false, so speed keeps its
					// sign: 50 becomes 0.5.
					return Range.Scale(speed, -MaxSpeed, MaxSpeed, -GenericSpace.Tilt.MaxSpeed, GenericSpace.Tilt.MaxSpeed, ContinuousCw != GenericSpace.Tilt.ContinuousCw, true);
				}

				public static double ConvertFromGeneric(double genericSpeed)
				{
					return Range.Scale(genericSpeed, -GenericSpace.Tilt.MaxSpeed, GenericSpace.Tilt.MaxSpeed, -MaxSpeed, MaxSpeed, ContinuousCw != GenericSpace.Tilt.ContinuousCw, true);
				}
			}

			#endregion

			#region Position

			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax); }

			public class Position
			{
				public static double ConvertToGeneric(double position, bool forcePositive = false)
				{
					// Here the sign does flip, because CwMax is positive while the generic tilt's
					// is negative. Position 90 becomes −0.5 even though a speed of 50 maps to
					// +0.5.
					return Circle.Scale(position, CircleLength, CwMax, GenericSpace.Tilt.CircleLength, GenericSpace.Tilt.CwMax, true, forcePositive);
				}

				public static double ConvertFromGeneric(double genericPosition, bool forcePositive = false)
				{
					return Circle.Scale(genericPosition, GenericSpace.Tilt.CircleLength, GenericSpace.Tilt.CwMax, CircleLength, CwMax, true, forcePositive);
				}
			}

			#endregion

			#region Translation

			public class Translation
			{
				public static double ConvertToGeneric(double translation)
				{
					// Translations are flipped for the same reason and are left unclipped: 540
					// becomes −3.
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
			/// <summary>
			/// Zoom positions span 0 to 9999, and Move stops at both ends instead of wrapping.
			/// </summary>
			public const double Min = 0;
			public const double Max = 9999;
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

				public static double ConvertFromGeneric(double genericSpeed)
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
					// The mapping is linear and clipped: 4999.5 maps to 0.5, and negative input
					// clips to 0.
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
					// Translations can be negative, so ±9999 maps onto ±1; a translation of 9999
					// equals the full position span.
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
