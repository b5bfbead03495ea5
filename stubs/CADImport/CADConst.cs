// Stand-in for the CADImport library, which can't be had: only the members the parts call.
// The short names are the library's; each value here is what the DXF format needs, or a neutral
// text of this stand-in where the format needs nothing.
using System;
using System.Drawing;
using System.Globalization;

namespace CADImport
{
	public static class CADConst
	{
		/// <summary>Sentinel colour that means "by layer".</summary>
		public static readonly Color clByLayer = Color.FromArgb(1, 255, 255, 255);

		/// <summary>Invariant number format of DXF values.</summary>
		public static readonly IFormatProvider fta = CultureInfo.InvariantCulture;

		/// <summary>Watermark text of an unlicensed export.</summary>
		public static readonly string fqn = "Unlicensed export";

		public static readonly string frk = "*Model_Space";
		public static readonly string frm = "*Paper_Space";
		public static readonly string fri = "*Paper_Space";
		public static readonly string frh = "Standard";
		public static readonly string frj = "Continuous";
		public static readonly string frv = "ByLayer";
		public static readonly string frw = "ByBlock";
		public static readonly string frn = "DEFPOINTS";
		public static readonly string fry = "ACAD";
		public static readonly string frp = "LAYER";
		public static readonly string frq = "LTYPE";
		public static readonly string frr = "STYLE";
		public static readonly string frs = "VPORT";
		public static readonly string frt = "UCS";
		public static readonly string fru = "VIEW";

		/// <summary>MText escapes: two-character ones (fqv, fqw), the unicode prefix fqy and the two
		/// one-character markers they are collapsed to (fqs, fqt).</summary>
		public static readonly string fqv = "\\P";
		public static readonly string fqw = "\\~";
		public static readonly string fqy = "\\U+";
		public static readonly string fqs = "\u0001";
		public static readonly string fqt = "\u0002";

		/// <summary>Application names registered in every file beside ACAD.</summary>
		public static readonly string[] ExtendedTomesNames = new string[0];

		/// <summary>Line weights of the DXF format, in hundredths of a millimetre.</summary>
		public static readonly int[] DXFLineWeights = { 0, 5, 9, 13, 15, 18, 20, 25, 30, 35, 40, 50, 53, 60, 70, 80, 90, 100, 106, 120, 140, 158, 200, 211 };

		/// <summary>Arrow block names of the DXF format; index 0 is the closed filled arrow.</summary>
		public static readonly string[] fsp = { "", "_ClosedBlank", "_Closed", "_Dot", "_ArchTick", "_Oblique", "_Open", "_Origin", "_Origin2", "_Open90", "_Open30", "_DotSmall", "_DotBlank", "_Small", "_BoxBlank", "_BoxFilled", "_DatumBlank", "_DatumFilled", "_Integral", "_None" };

		/// <summary>Object record names (fsm) of the non-graphic object types (fsn).</summary>
		public static readonly Type[] fsn = { typeof(ab.hd), typeof(ab.hf), typeof(ab.he), typeof(ab.hg), typeof(ab.hh) };
		public static readonly string[] fsm = { "XRECORD", "DICTIONARY", "SPATIAL_FILTER", "SCALE", "ACDB_MTEXTOBJECTCONTEXTDATA_CLASS" };

		/// <summary>The DXF name of a code page.</summary>
		public static string ftj(int codePage)
		{
			return "ANSI_" + (codePage == 0 ? 1252 : codePage);
		}

		/// <summary>Takes a point from object to world coordinates by an extrusion.</summary>
		public static void ftj(ref DPoint point, DPoint extrusion)
		{
			if (DPoint.Extruded(extrusion))
				CADExtrusion.DoExtrusion(ref point, extrusion);
		}

		/// <summary>Text as one DXF value: line breaks become the paragraph escape.</summary>
		public static string ftn(string text)
		{
			if (text == null)
				return string.Empty;
			return text.Replace("\r\n", fqv).Replace("\n", fqv).Replace("\r", fqv);
		}
	}
}
