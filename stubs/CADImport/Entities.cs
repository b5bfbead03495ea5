// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CADImport
{
	public class CADCollection<T> : List<T>
	{
	}

	public class CADEntityCollection : CADCollection<CADEntity>
	{
		/// <summary>The entity of a handle, or null.</summary>
		public CADEntity this[ulong handle]
		{
			get { return Find(e => e.Handle == handle); }
		}
	}

	public class CADEntity
	{
		private CADEntityCollection entities;

		public ulong Handle;
		public ulong adn { get { return Handle; } set { Handle = value; } }
		/// <summary>Handle of the entity's extension dictionary, 0 for none.</summary>
		public ulong adq;
		public string Name;
		public string EntName { get { return Name; } }
		public CADLayer Layer;
		public Color Color = CADConst.clByLayer;
		public double LineWeight;
		public double LineTypeScale = 1;
		public bool Visibility = true;
		public List<Xtome> ExtendedData = new List<Xtome>();
		public List<Xtome> adv { get { return ExtendedData; } }

		public virtual EntityType EntType { get { return EntityType.Entity; } }
		public virtual CADEntityCollection Entities { get { return entities ?? (entities = new CADEntityCollection()); } }
		public int Count { get { return Entities.Count; } }

		/// <summary>The points that bound the entity.</summary>
		public virtual IEnumerable<DPoint> BoxPoints() { yield break; }

		public static DRect BoundsOf(IEnumerable<CADEntity> list)
		{
			DRect r = new DRect();
			bool first = true;
			foreach (CADEntity e in list)
				foreach (DPoint p in e.BoxPoints())
				{
					if (first)
						r = new DRect(p.X, p.Y, p.X, p.Y, p.Z, p.Z);
					first = false;
					r.left = Math.Min(r.left, p.X); r.right = Math.Max(r.right, p.X);
					r.bottom = Math.Min(r.bottom, p.Y); r.top = Math.Max(r.top, p.Y);
					r.z1 = Math.Min(r.z1, p.Z); r.z2 = Math.Max(r.z2, p.Z);
				}
			return r;
		}
	}

	public class CADPlotEntity : CADEntity
	{
	}

	/// <summary>An entity group (block, section, table); entities added get handles from the
	/// drawing it belongs to.</summary>
	public class CADGroup : CADEntity
	{
		public CADConverter Converter;

		public virtual void AddEntity(CADEntity entity)
		{
			Entities.Add(entity);
			if (Converter != null)
				Converter.Register(entity);
		}
	}

	public class CADBlock : CADGroup, IDisposable
	{
		public int Flags;
		public DPoint Offset;
		public string XrefPath = string.Empty;
		public bool SpecPaperSpace;

		public override EntityType EntType { get { return EntityType.Block; } }

		public void Dispose()
		{
			Entities.Clear();
		}
	}

	/// <summary>Name lookup of a section: null when the name is absent.</summary>
	public class CADNames
	{
		private readonly CADEntityCollection entities;

		public CADNames(CADEntityCollection entities)
		{
			this.entities = entities;
		}

		public CADEntity this[string name]
		{
			get { return entities.Find(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)); }
		}

		public bool TryGetValue(string name, out CADEntity entity)
		{
			entity = this[name];
			return entity != null;
		}
	}

	public class CADSection : CADGroup
	{
		public CADNames cor { get { return new CADNames(Entities); } }
		public CADEntityCollection buu { get { return Entities; } }
	}

	public class CADTable : CADSection
	{
	}

	public class CADLayout : CADEntity
	{
		public CADBlock PaperSpaceBlock = new CADBlock();
		public bool IsModel;
		/// <summary>Layout flags (DXF group 70).</summary>
		public int bpc;

		public override EntityType EntType { get { return EntityType.Layout; } }
		public override CADEntityCollection Entities { get { return PaperSpaceBlock.Entities; } }
		public DRect Box { get { return BoundsOf(Entities); } }
		public DRect bpd { get { return Box; } }
	}

	public class CADPenTableItem : CADEntity
	{
		public string aes { get { return Name; } set { Name = value; } }
	}

	public class CADLayer : CADPenTableItem
	{
		public int Flags;
		public bool Visible = true;
		public bool IsPlotting = true;
		public CADLineType cwi;

		public override EntityType EntType { get { return EntityType.Layer; } }
	}

	public struct LTypeElementStruct
	{
		public double Dash;
		public int ComplexType;
		public int ShapeNumber;
		public string Text;
		public CADEntity Style;
		public double Scale;
		public double Rotation;
		public double XOffset;
		public double YOffset;
	}

	public class CADLineTypeElements
	{
		public List<LTypeElementStruct> Elements = new List<LTypeElementStruct>();
	}

	public class CADLineType : CADPenTableItem
	{
		public int Flags;
		public CADLineTypeElements Lines = new CADLineTypeElements();

		public override EntityType EntType { get { return EntityType.LineType; } }
	}

	public class CADStyle : CADPenTableItem
	{
		public int Flags;
		public double FixedHeight;
		public double WidthFactor = 1;
		public double ObliqueAngle;
		public int TextGenFlags;
		public double LastHeightUsed = 0.2;
		public string PrimaryFont = "txt";
		public string BigFont = string.Empty;
		public string FontName = string.Empty;

		public override EntityType EntType { get { return EntityType.Style; } }
	}

	public class CADDimensionStyle : CADPenTableItem
	{
		public double ArrowSize = 0.18;
		public double ExtLineOffset = 0.0625;
		public double ExtLineExt = 0.18;
		public bool DIMTIH = true;
		public bool DIMTOH = true;
		public int TextPosVert;
		public double TextHeight = 0.18;
		public double SizeCenterMark = 0.09;
		public double DIMLFAC = 1;
		public double TextOffset = 0.09;
		public int DIMTIX;
		public int DIMDEC = 4;
		public CADStyle TextStyle;
		public int ArrowType1;
		public int ArrowType2;

		public override EntityType EntType { get { return EntityType.DimStyle; } }
	}

	public class CADMLineEntry
	{
		public double Offset;
		public Color Color = CADConst.clByLayer;
		public CADLineType LineType;
	}

	public class CADMLineStyle : CADEntity
	{
		public int Flags;
		public List<CADMLineEntry> Entries = new List<CADMLineEntry>();
		public new int Count { get { return Entries.Count; } }
	}

	public class CADImageDef : CADEntity
	{
		public string FileName = string.Empty;
	}

	public class CADVPort : CADEntity
	{
	}
}
