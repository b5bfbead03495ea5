/*
 * Shared numeric limits and format-name strings; the class is abstract and holds only static
 * members.
 */
namespace App.Cgm
{
	internal abstract class CgmConstants
	{
		public const double DivUpdateProgress = 30.0;

		public static readonly string cnstFormat1;

		public static readonly string cnstFormat2;

		public static readonly string cnstFormat3;

		public const int cnstMaxWord = 32704;

		public const int maxintatom = 49152;

		public static readonly string cnstFormat4;

		public static readonly string cnstFormat5;

		/// <summary>
		/// A4 sheet size in millimetres, as in ISO 216.
		/// </summary>
		public const double cnstA4Width = 210.0;

		public const double cnstA4Height = 297.0;

		/// <summary>
		/// Exactly 1/16384, so multiplying by it divides by 16384.
		/// </summary>
		public const double cnstDigitDiv = 6.103515625E-05;

		public static readonly string constProfileId;

		/// <summary>
		/// Sets the readonly strings once, before any of them is first read.
		/// </summary>
		static CgmConstants()
		{
			cnstFormat1 = "MIL-D-28003";
			cnstFormat2 = "UG180";
			cnstFormat3 = "WEBCGM";
			cnstFormat4 = "ISODRAW";
			cnstFormat5 = "MIL-D-28003A/BASIC-1.2";
			constProfileId = "PROFILEID:";
		}
	}
}
