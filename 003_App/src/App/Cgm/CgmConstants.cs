namespace App.Cgm
{
	/// <summary>
	/// Holds only constants, and being abstract it cannot be instantiated directly, so members are
	/// read through the type name.
	/// </summary>
	abstract class CgmConstants
	{
		#region Define constant
		/// <summary>
		/// update progress divident.
		/// </summary>
		public const double DivUpdateProgress = 30;

		/// <summary>
		/// max word size
		/// </summary>
		public const int cnstMaxWord =32*1024-64;

		/// <summary>
		/// Atom size limit of 49152, which is 48 * 1024 and above the 32704 word limit.
		/// </summary>
		public const int maxintatom = 49152;

		/// <summary>
		///  output format of ali file.
		/// </summary>
		public static readonly string cnstFormat1 = "MIL-D-28003";
		/// <summary>
		/// Profile names are static readonly rather than const, so other assemblies read them at
		/// run time instead of compiling the values in.
		/// </summary>
		public static readonly string cnstFormat2 = "UG180";
		public static readonly string cnstFormat3 = "WEBCGM";
		public static readonly string cnstFormat4 = "ISODRAW";
		public static readonly string cnstFormat5 = "MIL-D-28003A/BASIC-1.2";

		/// <summary>
		/// A4 width of paper
		/// </summary>
		public const double cnstA4Width = 210;
		
		/// <summary>
		/// A4 height of paper
		/// </summary>
		public const double cnstA4Height = 297;


		/// <summary>
		/// constant of finger real divident;
		/// </summary>
		public const double cnstDigitDiv = 6.103515625e-5;

		/// <summary>
		/// Ap file PROFILEID property, define PROFILEID length first that follow with serial No.
		/// </summary>
		public static readonly string constProfileId = "PROFILEID:";
	
		#endregion
	}
}
