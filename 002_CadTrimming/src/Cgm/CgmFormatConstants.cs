/*
 * Shared constants for the Cgm code: five format name strings, a profile id prefix, integer
 * limits, a progress divisor, A4 page size and a fixed fraction.
 */
namespace Cgm
{
	internal abstract class CgmFormatConstants
	{
			
		public static readonly string cnstFormat1	= "MIL-D-28003";
		public static readonly string cnstFormat2	= "UG180";
		public static readonly string cnstFormat3	= "WEBCGM";
		public static readonly string cnstFormat4	= "ISODRAW";
		public static readonly string cnstFormat5	= "MIL-D-28003A/BASIC-1.2";
		public static readonly string constProfileId= "PROFILEID:";
		
		public const	int		cnstMaxWord			= 32704;
		public const	int		maxintatom			= 49152;

		public const	double	DivUpdateProgress	= 30;
		/// <summary>
		/// A4 sheet width and height in millimetres.
		/// </summary>
		public const	double	cnstA4Width			= 210;
		public const	double	cnstA4Height		= 297;
		/// <summary>
		/// 1/16384, about 0.000061; the double cast is needed because integer division 1/16384
		/// would yield zero.
		/// </summary>
		public const	double	cnstDigitDiv		= 1 / (double) (16*1024);

	}
}
