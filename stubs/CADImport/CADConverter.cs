// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System;
using System.Drawing;

namespace CADImport
{
	public class CADConverter
	{
		private static readonly Color[] palette = MakePalette();

		/// <summary>The colour of an index of the 255-colour DXF palette (1..255).</summary>
		public static Color IntToColor(int index)
		{
			if (index < 1 || index > 255)
				return index == 256 ? CADConst.clByLayer : Color.Black;
			return palette[index];
		}

		private static Color[] MakePalette()
		{
			Color[] p = new Color[256];
			p[0] = Color.Black;
			p[1] = Color.FromArgb(255, 0, 0);
			p[2] = Color.FromArgb(255, 255, 0);
			p[3] = Color.FromArgb(0, 255, 0);
			p[4] = Color.FromArgb(0, 255, 255);
			p[5] = Color.FromArgb(0, 0, 255);
			p[6] = Color.FromArgb(255, 0, 255);
			p[7] = Color.FromArgb(255, 255, 255);
			p[8] = Color.FromArgb(128, 128, 128);
			p[9] = Color.FromArgb(192, 192, 192);
			// 10..249: 24 hues 15 degrees apart, five shades each, full and half saturation.
			int[] values = { 255, 204, 153, 127, 76 };
			for (int i = 10; i < 250; i++)
			{
				double hue = (i - 10) / 10 * 15.0;
				double v = values[(i % 10) / 2];
				double s = i % 2 == 0 ? 1.0 : 0.5;
				p[i] = FromHsv(hue, s, v);
			}
			int[] grays = { 51, 91, 132, 173, 214, 255 };
			for (int i = 0; i < grays.Length; i++)
				p[250 + i] = Color.FromArgb(grays[i], grays[i], grays[i]);
			return p;
		}

		private static Color FromHsv(double hue, double s, double v)
		{
			double c = v * s, x = c * (1 - Math.Abs(hue / 60 % 2 - 1)), m = v - c;
			double r = 0, g = 0, b = 0;
			switch ((int)(hue / 60))
			{
				case 0: r = c; g = x; break;
				case 1: r = x; g = c; break;
				case 2: g = c; b = x; break;
				case 3: g = x; b = c; break;
				case 4: r = x; b = c; break;
				default: r = c; b = x; break;
			}
			return Color.FromArgb((int)Math.Round(r + m), (int)Math.Round(g + m), (int)Math.Round(b + m));
		}
	}
}
