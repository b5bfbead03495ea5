// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System.Drawing;

namespace CADImport
{
	public static class CADConst
	{
		/// <summary>Sentinel colour that means "by layer".</summary>
		public static readonly Color clByLayer = Color.FromArgb(1, 255, 255, 255);
	}
}
