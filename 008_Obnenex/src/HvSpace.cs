using System;

namespace Obnenex
{
	/// <summary>
	/// The Hv coordinate system
	/// </summary>
	public class HvSpace
	{
		#region PanSpace
		/// <summary>
		/// Horizontal position/movement in HvSpace
		/// </summary>
		public class Pan
		{
			#region Constants
			/// <summary>
			/// Pan's circle length is 360 degree
			/// </summary>
			public const double CircleLength = 3600;
			/// <summary>
			/// Clockwise max is 360 degree
			/// </summary>
			public const double CwMax = 3600;

			/// <summary>
			/// Max of speed
			/// </summary>
			public const double MaxSpeed = 100;
			#endregion Constants

			/// <summary>
			/// Clockwise
			/// </summary>
			public static bool Cw { get { return true; } }
			/// <summary>
			/// Same as 'Cw'
			/// </summary>
			public static bool ContinuousCw { get { return Cw; } }

			/// <summary>
			/// Pan min position
			/// </summary>
			public static double Min { get { return Cw ? 0 : CwMax; } }
			/// <summary>
			/// Pan max position
			/// </summary>
			public static double Max { get { return Cw ? 3600 : 7200; } }

			/// <summary>
			/// Right direction or not
			/// </summary>
			public static bool IsRightDirection(double speed) { return ContinuousCw ? speed > 0 : speed < 0; }
			/// <summary>
			/// Left direction or not
			/// </summary>
			public static bool IsLeftDirection(double speed) { return ContinuousCw ? speed < 0 : speed > 0; }

			/// <summary>
			/// Speed sign of left direction
			/// </summary>
			public static int LeftSign { get { return ContinuousCw ? -1 : 1; } }
			/// <summary>
			/// Speed sign of right direction
			/// </summary>
			public static int RightSign { get { return -LeftSign; } }

			/// <summary>
			/// Calculate translation
			/// </summary>
			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax, false); }

			#region Speed
			/// <summary>
			/// Converter of speed
			/// </summary>
			public class Speed
			{
				/// <summary>
				/// Convert from this space to generic
				/// </summary>
				public static double ConvertToGeneric(double speed) { return Range.Scale(speed, -MaxSpeed, MaxSpeed, -1, 1, ContinuousCw != GenericSpace.Pan.ContinuousCw, true); }
				/// <summary>
				/// Convert from generic to this space
				/// </summary>
				public static double ConvertFromGeneric(double genericSpeed) { return Range.Scale(genericSpeed, -1, 1, -MaxSpeed, MaxSpeed, ContinuousCw != GenericSpace.Pan.ContinuousCw, true); }
			}
			#endregion //Speed

			#region Position
			/// <summary>
			/// Converter of position
			/// </summary>
			public class Position
			{
				/// <summary>
				/// Convert from this space to generic
				/// </summary>
				/// <param name="forcePositive">[0, x, 360), (-180, 0, 180)</param>
				public static double ConvertToGeneric(double position, bool forcePositive = false) { return Circle.Scale(position, CircleLength, CwMax, 2, 1, true, forcePositive); }
				/// <summary>
				/// Convert from generic to this space
				/// </summary>
				/// <param name="forcePositive">[0, x, 360), (-180, 0, 180)</param>
				public static double ConvertFromGeneric(double genericPosition, bool forcePositive = false) { return Circle.Scale(genericPosition, 2, 1, CircleLength, CwMax, true, forcePositive); }
			}
			#endregion //Position

			#region Translation
			/// <summary>
			/// Converter of translation
			/// </summary>
			public class Translation
			{
				/// <summary>
				/// Convert from this space to generic
				/// </summary>
				public static double ConvertToGeneric(double translation) { return Circle.Scale(translation, CircleLength, CwMax, 2, 1, false, false); }
				/// <summary>
				/// Convert from generic to this space
				/// </summary>
				public static double ConvertFromGeneric(double genericTranslation) { return Circle.Scale(genericTranslation, 2, 1, CircleLength, CwMax, false, false); }
			}
			#endregion //Translation
		}
		#endregion //PanSpace

		#region TiltSpace
		/// <summary>
		/// Vertical position/movement in HvSpace
		/// </summary>
		public class Tilt
		{
			#region Constants
			/// <summary>
			/// Tilt's circle length is 360 degree
			/// </summary>
			public const double CircleLength = 3600;
			/// <summary>
			/// Clockwise max is 270 degree
			/// </summary>
			public const double CwMax = 2700;

			/// <summary>
			/// Max of speed
			/// </summary>
			public const double MaxSpeed = 100;
			#endregion Constants

			/// <summary>
			/// Clockwise
			/// </summary>
			public static bool Cw { get { return true; } }
			/// <summary>
			/// Opposite of 'Cw'
			/// </summary>
			public static bool ContinuousCw { get { return !Cw; } }

			/// <summary>
			/// Tilt min position
			/// </summary>
			public static double Min { get { return Cw ? -900 : CwMax; } }
			/// <summary>
			/// Tilt max position
			/// </summary>
			public static double Max { get { return Cw ? CwMax : 6300; } }

			/// <summary>
			/// Up direction or not
			/// </summary>
			public static bool IsUpDirection(double speed) { return ContinuousCw ? speed < 0 : speed > 0; }
			/// <summary>
			/// Down direction or not
			/// </summary>
			public static bool IsDownDirection(double speed) { return ContinuousCw ? speed > 0 : speed < 0; }

			/// <summary>
			/// Speed sign of up direction
			/// </summary>
			public static int UpSign { get { return ContinuousCw ? -1 : 1; } }
			/// <summary>
			/// Speed sign of down direction
			/// </summary>
			public static int DownSign { get { return -UpSign; } }

			/// <summary>
			/// Calculate translation
			/// </summary>
			public static double Move(double position, double translation) { return Circle.Clip(position + translation, CircleLength, CwMax, false); }

			#region Speed
			/// <summary>
			/// Converter of speed
			/// </summary>
			public class Speed
			{
				/// <summary>
				/// Convert from this space to generic
				/// </summary>
				public static double ConvertToGeneric(double speed) { return Range.Scale(speed, -MaxSpeed, MaxSpeed, -1, 1, ContinuousCw != GenericSpace.Tilt.ContinuousCw, true); }
				/// <summary>
				/// Convert from generic to this space
				/// </summary>
				public static double ConvertFromGeneric(double genericSpeed) { return Range.Scale(genericSpeed, -1, 1, -MaxSpeed, MaxSpeed, ContinuousCw != GenericSpace.Tilt.ContinuousCw, true); }
			}
			#endregion //Speed

			#region Position
			/// <summary>
			/// Converter of position
			/// </summary>
			public class Position
			{
				/// <summary>
				/// Convert from this space to generic
				/// </summary>
				/// <param name="forcePositive">[0, x, 360), (-180, 0, 180)</param>
				public static double ConvertToGeneric(double position, bool forcePositive = false) { return Circle.Scale(position, CircleLength, CwMax, 2, -1, true, forcePositive); }
				/// <summary>
				/// Convert from generic to this space
				/// </summary>
				/// <param name="forcePositive">[0, x, 360), (-180, 0, 180)</param>
				public static double ConvertFromGeneric(double genericPosition, bool forcePositive = false) { return Circle.Scale(genericPosition, 2, -1, CircleLength, CwMax, true, forcePositive); }
			}
			#endregion //Position

			#region Translation
			/// <summary>
			/// Converter of translation
			/// </summary>
			public class Translation
			{
				/// <summary>
				/// Convert from this space to generic
				/// </summary>
				public static double ConvertToGeneric(double translation) { return Circle.Scale(translation, CircleLength, CwMax, 2, -1, false, false); }
				/// <summary>
				/// Convert from generic to this space
				/// </summary>
				public static double ConvertFromGeneric(double genericTranslation) { return Circle.Scale(genericTranslation, 2, -1, CircleLength, CwMax, false, false); }
			}
			#endregion //Translation
		}
		#endregion //TiltSpace

		#region ZoomSpace
		/// <summary>
		/// Zoom position/movement in HvSpace
		/// </summary>
		public class Zoom
		{
			#region Constants
			/// <summary>
			/// Zoom min resolution
			/// </summary>
			public const double Min = 0;
			/// <summary>
			/// Zoom max resolution
			/// </summary>
			public const double Max = 1000;

			/// <summary>
			/// Max of speed
			/// </summary>
			public const double MaxSpeed = 100;
			#endregion Constants

			/// <summary>
			/// Tele direction or not
			/// </summary>
			public static bool IsTeleDirection(double speed) { return speed > 0; }
			/// <summary>
			/// Wide direction or not
			/// </summary>
			public static bool IsWideDirection(double speed) { return speed < 0; }

			/// <summary>
			/// Calculate translation
			/// </summary>
			public static double Move(double position, double translation) { return Range.Clip(position + translation, Min, Max); }

			#region Speed
			/// <summary>
			/// Converter of speed
			/// </summary>
			public class Speed
			{
				/// <summary>
				/// Convert from this space to generic
				/// </summary>
				public static double ConvertToGeneric(double speed) { return Range.Scale(speed, -MaxSpeed, MaxSpeed, -1, 1, false, true); }
				/// <summary>
				/// Convert from generic to this space
				/// </summary>
				public static double ConvertFromGeneric(double genericSpeed) { return Range.Scale(genericSpeed, -1, 1, -MaxSpeed, MaxSpeed, false, true); }
			}
			#endregion //Speed

			#region Position
			/// <summary>
			/// Converter of position
			/// </summary>
			public class Position
			{
				/// <summary>
				/// Convert from this space to generic
				/// </summary>
				public static double ConvertToGeneric(double position) { return Range.Scale(position, 0, Max, 0, 1, false, true); }
				/// <summary>
				/// Convert from generic to this space
				/// </summary>
				public static double ConvertFromGeneric(double genericPosition) { return Range.Scale(genericPosition, 0, 1, 0, Max, false, true); }
			}
			#endregion //Position

			#region Translation
			/// <summary>
			/// Converter of translation
			/// </summary>
			public class Translation
			{
				/// <summary>
				/// Convert from this space to generic
				/// </summary>
				public static double ConvertToGeneric(double translation) { return Range.Scale(translation, -Max, Max, -1, 1, false, true); }
				/// <summary>
				/// Convert from generic to this space
				/// </summary>
				public static double ConvertFromGeneric(double genericTranslation) { return Range.Scale(genericTranslation, -1, 1, -Max, Max, false, true); }
			}
			#endregion //Translation
		}
		#endregion // ZoomSpace
	}
}
