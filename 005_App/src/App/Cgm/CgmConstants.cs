/*
 * Shared CGM constants: numeric limits, A4 page size and profile name strings; the class is
 * abstract, so it cannot be instantiated and is used only through its members.
 */
namespace App.Cgm
{
    abstract class CgmConstants
    {
        public const double DivUpdateProgress = 30;
        public const int cnstMaxWord = 32704;
        public const int maxintatom = 49152;
        /// <summary>
        /// A4 width and height in millimetres, written as float literals and widened to double.
        /// </summary>
        public const double cnstA4Width = 210.0f;
        public const double cnstA4Height = 297.0f;
        public const double cnstDigitDiv = 6.103515625e-05;
        /// <summary>
        /// These are static readonly rather than const, so callers read them at run time instead of
        /// copying them in when compiled.
        /// </summary>
        public static readonly string cnstFormat1 = "MIL-D-28003";
        public static readonly string cnstFormat2 = "UG180";
        public static readonly string cnstFormat3 = "WEBCGM";
        public static readonly string cnstFormat4 = "ISODRAW";
        public static readonly string cnstFormat5 = "MIL-D-28003A/BASIC-1.2";
        public static readonly string constProfileId = "PROFILEID:";
    }
}
