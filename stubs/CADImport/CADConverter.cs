// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System;
using System.Collections.Generic;
using System.Drawing;
using CADImport.FaceModule;

namespace CADImport
{
	/// <summary>Header values (HEADER section), at the usual DXF defaults.</summary>
	public class CADHeadStruct
	{
		public string DimStyle = CADConst.frh;
		public double FilledRadius;
		public int InsUnits;
		public int Measurement;
		/// <summary>Attribute display mode.</summary>
		public int fux = 1;
		public int PointDisplayMode;
		public double PointDisplaySize;
		public bool PSLTScale = true;
		/// <summary>0: the current culture's ANSI code page.</summary>
		public int CodePage;
		public int Version;
	}

	/// <summary>Dimension header values.</summary>
	public class CADDimVars
	{
		public bool Alt, Tih = true, Toh = true;
		public double AltF = 25.4, Asz = 0.18, Exe = 0.18, Exo = 0.0625, Gap = 0.09, LFac = 1, Txt = 0.18;
		public string APost = string.Empty, Post = string.Empty;
		public Color ClrD = CADConst.clByLayer, ClrE = CADConst.clByLayer, ClrT = CADConst.clByLayer;
		public int Dec = 4, Tad, Tix;
		public byte Blk, Blk1, Blk2, LrBlk;
	}

	/// <summary>Current drawing settings of the header.</summary>
	public class CADCurrentVars
	{
		public Color color = CADConst.clByLayer;
		public string layer = "0";
		public string ELType = CADConst.frv;
		public double ELTScale = 1;
		public double ELWeight = -1;
		public CADDimVars fuw = new CADDimVars();
		public string DimTextStyle = CADConst.frh;
		public double TextSize = 0.2;
		public string TextStyle = CADConst.frh;
		public int LUPrec = 4;
		public DPoint UCSORG;
		public DPoint UCSXDir = new DPoint(1, 0, 0);
		public DPoint UCSYDir = new DPoint(0, 1, 0);
	}

	/// <summary>Holds a drawing's sections and gives its objects their handles.</summary>
	public class CADConverter
	{
		private static readonly Color[] palette = MakePalette();
		private readonly Dictionary<ConvSection, CADSection> sections = new Dictionary<ConvSection, CADSection>();
		private ulong maxHandle;

		public List<CADLayout> Layouts = new List<CADLayout>();
		public CADLayout CurrentLayout;
		public CADHeadStruct HeadStruct = new CADHeadStruct();
		public CADCurrentVars agw = new CADCurrentVars();
		public DWGProps DWGPROPS;
		public double LScale = 1;
		public bool IsHideWipeouts;
		public CADEntityCollection ImageDefs = new CADEntityCollection();
		/// <summary>Non-graphic objects by handle.</summary>
		public Dictionary<ulong, ab.hd> afw = new Dictionary<ulong, ab.hd>();
		/// <summary>Every object of the drawing that has a handle.</summary>
		public CADSection afq = new CADSection();

		public CADConverter()
		{
			foreach (ConvSection s in Enum.GetValues(typeof(ConvSection)))
				sections[s] = new CADTable { Converter = this };
			CADLayout model = new CADLayout { Name = "Model", IsModel = true };
			model.PaperSpaceBlock.Name = CADConst.frk;
			GetSection(ConvSection.Layouts).AddEntity(model);
			Layouts.Add(model);
			CurrentLayout = model;
		}

		public ulong MaxHandle { get { return maxHandle; } }
		public int LayoutsCount { get { return Layouts.Count; } }
		public int CodePage { get { return HeadStruct.CodePage; } }
		public CADEntityCollection Layers { get { return GetSection(ConvSection.Layers).Entities; } }
		public CADEntityCollection Styles { get { return GetSection(ConvSection.Styles).Entities; } }
		public CADEntityCollection Blocks { get { return GetSection(ConvSection.Blocks).Entities; } }

		public CADGroup GetSection(ConvSection section)
		{
			return sections[section];
		}

		public int GetCounts(ConvSection section)
		{
			return sections[section].Count;
		}

		public CADBlock BlockByName(string name)
		{
			return ((CADSection)GetSection(ConvSection.Blocks)).cor[name] as CADBlock;
		}

		/// <summary>Gives an object a handle when it has none, and takes a group's entities in with it.</summary>
		public void Register(CADEntity entity)
		{
			if (entity.Handle == 0)
				entity.Handle = ++maxHandle;
			else if (entity.Handle > maxHandle)
				maxHandle = entity.Handle;
			if (!afq.Entities.Contains(entity))
				afq.Entities.Add(entity);
			CADGroup group = entity as CADGroup;
			if (entity is CADLayout)
				group = ((CADLayout)entity).PaperSpaceBlock;
			if (group != null && group.Converter == null)
			{
				group.Converter = this;
				if (group != entity)
					Register(group);
				foreach (CADEntity e in group.Entities)
					Register(e);
			}
		}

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
