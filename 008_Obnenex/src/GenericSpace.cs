/*
 * Defines the common units that the other spaces convert through. Pan and tilt are circles of
 * length 2 with positions and speeds in [−1, 1], and zoom positions lie in [0, 1]. This class
 * holds only constants, direction helpers and Move. The conversions live in the other spaces and
 * refer back to these values.
 */
using System;

namespace Obnenex
{
	public class GenericSpace
	{
		public class Pan
		{
			public const double CircleLength = 2;
			public const double CwMax = CircleLength / 2;
			public const double MaxSpeed = 1;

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

			#endregion

			#region Position

			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax); }

			#endregion
		}

		public class Tilt
		{
			public const double CircleLength = 2;
			/// <summary>
			/// The negative CwMax gives the same [−1, 1] window as pan. However, any space whose
			/// tilt CwMax is positive has its tilt positions flipped by Circle.Scale.
			/// </summary>
			public const double CwMax = -CircleLength / 2;
			public const double MaxSpeed = 1;

			#region Direction

			/// <summary>
			/// Cw and ContinuousCw are false, so positive tilt speeds are up. A space whose tilt
			/// ContinuousCw is true has its speeds negated on conversion.
			/// </summary>
			public static bool Cw { get { return false; } }
			public static bool ContinuousCw { get { return Cw; } }

			public static double Min { get { return Cw ? CwMax * 3 : CwMax; } }
			public static double Max { get { return Cw ? CwMax : -CwMax; } }

			#endregion

			#region Speed

			public static bool IsUpDirection(double speed) { return ContinuousCw ? speed < 0 : speed > 0; }
			public static bool IsDownDirection(double speed) { return ContinuousCw ? speed > 0 : speed < 0; }
			public static int UpSign { get { return ContinuousCw ? -1 : 1; } }
			public static int DownSign { get { return -UpSign; } }

			#endregion

			#region Position

			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax); }

			#endregion
		}

		public class Zoom
		{
			public const double Min = 0;
			public const double Max = 1;
			public const double MaxSpeed = 1;

			#region Speed

			public static bool IsTeleDirection(double speed) { return speed > 0; }
			public static bool IsWideDirection(double speed) { return speed < 0; }

			#endregion

			#region Position

			/// <summary>
			/// Zoom clips at 0 and 1 rather than wrapping.
			/// </summary>
			public static double Move(double position, double translation) { return Range.Clip(position + translation, Min, Max); }

			#endregion
		}
	}
}
