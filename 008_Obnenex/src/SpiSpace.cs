/*
 * Gives this space's pan, tilt and zoom units and converts them to and from GenericSpace. Pan and
 * tilt are 360-unit circles with CwMax 180; positions pass through Circle.Scale and speeds through
 * Range.Scale. Tilt's positive CwMax is opposite to the generic tilt's negative one, so tilt
 * positions and translations change sign on conversion while tilt speeds do not. Zoom runs from 1
 * to 100, and its position and translation conversions take a maxFactor that replaces 100 as the
 * upper end of the scale.
 */
using System;

namespace Obnenex
{
	public class SpiSpace
	{
		public class Pan
		{
			public const double CircleLength = 360;
			/// <summary>
			/// The window is [−180, 180], as Min and Max report.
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

			public static bool IsRightDirection(double speed) { return ContinuousCw ? speed > 0 : speed < 0; }
			public static bool IsLeftDirection(double speed) { return ContinuousCw ? speed < 0 : speed > 0; }
			public static int LeftSign { get { return ContinuousCw ? -1 : 1; } }
			public static int RightSign { get { return -LeftSign; } }

			public class Speed
			{
				public static double ConvertToGeneric(double speed)
				{
					// Pan runs in the same sense as the generic pan, so 100 gives 1 and −30 gives
					// −0.3.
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
			/// Wraps: 180 moved by 1 becomes −179.
			/// </summary>
			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax); }

			public class Position
			{
				public static double ConvertToGeneric(double position, bool forcePositive = false)
				{
					// Pan −90 scales to −0.5, and forcePositive makes that 1.5.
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
					// No clipping is applied, so 360 becomes 2, not 0.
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
			/// ContinuousCw is the inverse of Cw, so it is false and matches the generic tilt;
			/// speeds therefore convert without negation.
			/// </summary>
			public static bool ContinuousCw { get { return !Cw; } }

			public static double Min { get { return Cw ? -CwMax : CwMax; } }
			public static double Max { get { return Cw ? CwMax : CwMax * 3; } }

			#endregion

			#region Speed

			/// <summary>
			/// Positive speeds are up, and UpSign is 1.
			/// </summary>
			public static bool IsUpDirection(double speed) { return ContinuousCw ? speed < 0 : speed > 0; }
			public static bool IsDownDirection(double speed) { return ContinuousCw ? speed > 0 : speed < 0; }
			public static int UpSign { get { return ContinuousCw ? -1 : 1; } }
			public static int DownSign { get { return -UpSign; } }

			public class Speed
			{
				public static double ConvertToGeneric(double speed)
				{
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
					// The positive CwMax against the generic tilt's negative one flips positions:
					// 45 becomes −0.25.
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
					// Translations flip as well and are left unclipped: 540 becomes −3.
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
			/// Zoom starts at 1, not 0, so position conversions are offset by Min.
			/// </summary>
			public const double Min = 1;
			public const double Max = 100;
			public const double MaxSpeed = 100;

			#region Speed

			public static bool IsTeleDirection(double speed) { return speed > 0; }
			public static bool IsWideDirection(double speed) { return speed < 0; }

			public class Speed
			{
				public static double ConvertToGeneric(double speed)
				{
					// Speed scales ±Max, which is 100, to ±1, so 50 becomes 0.5.
					return Range.Scale(speed, -Max, Max, -GenericSpace.Zoom.Max, GenericSpace.Zoom.Max, false, true);
				}

				public static double ConvertFromGeneric(double genericSpeed)
				{
					return Range.Scale(genericSpeed, -GenericSpace.Zoom.Max, GenericSpace.Zoom.Max, -Max, Max, false, true);
				}
			}

			#endregion

			#region Position

			/// <summary>
			/// Clamps to [1, 100] whatever maxFactor a caller passes to the conversions.
			/// </summary>
			public static double Move(double position, double translation) { return Range.Clip(position + translation, Min, Max); }

			public class Position
			{
				public static double ConvertToGeneric(double position, double maxFactor = Max)
				{
					// maxFactor replaces Max as the top of the source range. With the default,
					// 50.5 gives (50.5 − 1) / 99 = 0.5. With maxFactor 30, 15.5 gives 0.5 and
					// anything above 30 clips to 1.
					return Range.Scale(position, Min, maxFactor, GenericSpace.Zoom.Min, GenericSpace.Zoom.Max, false, true);
				}

				public static double ConvertFromGeneric(double genericPosition, double maxFactor = Max)
				{
					// This is the inverse mapping onto [1, maxFactor]: generic 0.5 gives 50.5 with
					// the default.
					return Range.Scale(genericPosition, GenericSpace.Zoom.Min, GenericSpace.Zoom.Max, Min, maxFactor, false, true);
				}
			}
			
			#endregion

			#region Translation

			public class Translation
			{
				public static double ConvertToGeneric(double translation, double maxFactor = Max)
				{
					// Both ends follow maxFactor. With the default of 100 the mapping is
					// symmetric ±100 to ±1.
					return Range.Scale(translation, -maxFactor, maxFactor, -GenericSpace.Zoom.Max, GenericSpace.Zoom.Max, false, true);
				}

				public static double ConvertFromGeneric(double genericTranslation, double maxFactor = Max)
				{
					// Generic −1 to 1 is spread over ±maxFactor, so 0.5 with maxFactor 30 gives
					// 15.
					return Range.Scale(genericTranslation, -GenericSpace.Zoom.Max, GenericSpace.Zoom.Max, -maxFactor, maxFactor, false, true);
				}
			}
			#endregion
		}
	}
}
