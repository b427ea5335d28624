/*
 * Defines this space's pan, tilt and zoom units and their conversions to and from GenericSpace.
 * Pan and tilt use circles of 360, sending positions and translations through Circle.Scale and
 * speeds through Range.Scale. Zoom is a 0 to 100 range handled by Range. Tilt has a negative CwMax
 * and both direction flags false, matching the generic tilt, so neither its speeds nor its
 * positions change sign on the way through.
 */
using System;

namespace Obnenex
{
	public class GuiSpace
	{
		public class Pan
		{
			public const double CircleLength = 360;
			public const double CwMax = CircleLength / 2;
			public const double MaxSpeed = 100;

			#region Direction

			public static bool Cw { get { return true; } }
			/// <summary>
			/// ContinuousCw and the sign of CwMax both match the generic pan, so pan speeds and
			/// positions keep their sign in both directions.
			/// </summary>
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
					// Scales ±100 to ±1 and clips, so 150 becomes 1 and −25 becomes −0.25.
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
			/// Wraps within [−180, 180]: −170 moved by −20 gives 170.
			/// </summary>
			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax); }

			public class Position
			{
				public static double ConvertToGeneric(double position, bool forcePositive = false)
				{
					// The result is wrapped into the generic window: 270 scales to 1.5 and wraps
					// to −0.5. With forcePositive it ends as 1.5 again, outside [−1, 1].
					return Circle.Scale(position, CircleLength, CwMax, GenericSpace.Pan.CircleLength, GenericSpace.Pan.CwMax, true, forcePositive);
				}

				public static double ConvertFromGeneric(double genericPosition, bool forcePositive = false)
				{
					// Going back from generic, −0.5 becomes −90, or 270 with forcePositive.
					return Circle.Scale(genericPosition, GenericSpace.Pan.CircleLength, GenericSpace.Pan.CwMax, CircleLength, CwMax, true, forcePositive);
				}
			}

			#endregion

			#region Translation

			public class Translation
			{
				public static double ConvertToGeneric(double translation)
				{
					// No clipping is applied, so translations longer than a circle survive: 720
					// becomes 4.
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
			/// <summary>
			/// A negative CwMax still gives a window of [−180, 180]. Because its sign matches the
			/// generic tilt's, Circle.Scale does not flip tilt values.
			/// </summary>
			public const double CwMax = -CircleLength / 2;
			public const double MaxSpeed = 100;

			#region Direction

			/// <summary>
			/// With Cw false, Min is CwMax and Max is −CwMax, giving −180 and 180.
			/// </summary>
			public static bool Cw { get { return false; } }
			public static bool ContinuousCw { get { return Cw; } }

			public static double Min { get { return Cw ? CwMax * 3 : CwMax; } }
			public static double Max { get { return Cw ? CwMax : -CwMax; } }

			#endregion

			#region Speed

			/// <summary>
			/// ContinuousCw is false, so a positive speed is up and UpSign is 1.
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

			/// <summary>
			/// Wraps through the negative-cwMax branch of Circle.Clip, keeping results in [−180,
			/// 180].
			/// </summary>
			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax); }

			public class Position
			{
				public static double ConvertToGeneric(double position, bool forcePositive = false)
				{
					// Tilt 90 becomes 0.5 and keeps its sign.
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
			/// Zoom runs from 0 to 100, and Move clamps at both ends.
			/// </summary>
			public const double Max = 100;
			public const double MaxSpeed = 100;

			#region Speed

			public static bool IsTeleDirection(double speed) { return speed > 0; }
			public static bool IsWideDirection(double speed) { return speed < 0; }

			public class Speed
			{
				public static double ConvertToGeneric(double speed)
				{
					// Speed is scaled over ±Max and the generic ±Max rather than the MaxSpeed
					// constants. Both pairs are 100 and 1 here, so 50 still maps to 0.5.
					return Range.Scale(speed, -Max, Max, -GenericSpace.Zoom.Max, GenericSpace.Zoom.Max, false, true);
				}

				public static double ConvertFromGeneric(double genericSpeed)
				{
					return Range.Scale(genericSpeed, -GenericSpace.Zoom.Max, GenericSpace.Zoom.Max, -Max, Max, false, true);
				}
			}

			#endregion

			#region Position

			public static double Move(double position, double translation) { return Range.Clip(position + translation, Min, Max); }

			public class Position
			{
				public static double ConvertToGeneric(double position)
				{
					// The mapping is linear: 25 maps to 0.25, and values outside 0 to 100 clip.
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
					// ±100 maps onto ±1, so −40 becomes −0.4.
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
