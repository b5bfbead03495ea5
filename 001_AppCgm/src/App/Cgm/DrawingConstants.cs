/*
 * Holds shared constants for CGM drawing code: profile name strings, a profile-id prefix, a
 * progress divisor, word and atom limits, A4 page size and a scale factor.
 */
namespace App.Cgm
{
	internal abstract class DrawingConstants
	{
		public static readonly string cnstFormat1 = "MIL-D-28003";

		public static readonly string cnstFormat2 = "UG180";

		public static readonly string cnstFormat3 = "WEBCGM";

		public static readonly string cnstFormat4 = "ISODRAW";

		public static readonly string cnstFormat5 = "MIL-D-28003A/BASIC-1.2";

		public static readonly string constProfileId = "PROFILEID:";

		public const double DivUpdateProgress = 30;

		public const int cnstMaxWord = 32704;

		public const int maxintatom = 49152;

		/// <summary>
		/// A4 sheet size in millimetres, 210 by 297.
		/// </summary>
		public const double cnstA4Width = 210;

		public const double cnstA4Height = 297;

		/// <summary>
		/// Exactly 1/16384, which is 2^-14.
		/// </summary>
		public const double cnstDigitDiv = 0.000061035156250;
	}
}
