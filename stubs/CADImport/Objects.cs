// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System.Collections.Generic;

namespace CADImport
{
	/// <summary>Extended data of one application: its name and records.</summary>
	public class Xtome
	{
		public string Name = string.Empty;
		public List<Xdata> Records = new List<Xdata>();
		public List<Xdata> fvf { get { return Records; } }
	}

	/// <summary>One extended data record: group code fvj, value fvk.</summary>
	public class Xdata
	{
		public int fvj;
		public object fvk;
	}

	/// <summary>Non-graphic objects of a drawing.</summary>
	public class ab
	{
		/// <summary>An object (an XRECORD): handle adn, reactors cnm, extension dictionary ads,
		/// owner cnl, kind cnp, cloning flag cnn and its group code / value pairs cno.</summary>
		public class hd
		{
			public ulong adn;
			public List<ulong> cnm = new List<ulong>();
			public ulong ads;
			public ulong cnl;
			public int cnn;
			public List<KeyValuePair<int, object>> cno = new List<KeyValuePair<int, object>>();

			public virtual SpecialType cnp { get { return SpecialType.XRecord; } }

			/// <summary>True when the group code carries text.</summary>
			public bool acg(int code)
			{
				return code >= 0 && code <= 9 || code >= 100 && code <= 109 || code >= 300 && code <= 309 ||
					code >= 410 && code <= 419 || code >= 430 && code <= 439 || code >= 470 && code <= 479 ||
					code >= 999 && code <= 1003;
			}
		}

		/// <summary>A dictionary entry: name cmr, handle cms.</summary>
		public class gz
		{
			public string cmr;
			public ulong cms;
		}

		/// <summary>A dictionary: hard owner flag cok (0 or 1) and entries coj.</summary>
		public class hf : hd
		{
			public int cok;
			public List<gz> coj = new List<gz>();

			public override SpecialType cnp { get { return SpecialType.Dictionary; } }
		}

		/// <summary>A spatial filter: boundary cnv, normal cnw, origin cnx, clip display cny,
		/// front clip cnz/coa, back clip cob/coc and its two matrices cod, coe.</summary>
		public class he : hd
		{
			public List<DPoint> cnv = new List<DPoint>();
			public DPoint cnw = new DPoint(0, 0, 1);
			public DPoint cnx;
			public int cny;
			public bool cnz;
			public double coa;
			public bool cob;
			public double coc;
			public CADMatrix cod = new CADMatrix();
			public CADMatrix coe = new CADMatrix();

			public override SpecialType cnp { get { return SpecialType.SpatialFilter; } }
		}

		/// <summary>A scale: flags con, name com, paper and drawing units cop, coq, unit scale coo.</summary>
		public class hg : hd
		{
			public int con;
			public string com = string.Empty;
			public double cop = 1;
			public double coq = 1;
			public bool coo;

			public override SpecialType cnp { get { return SpecialType.Scale; } }
		}

		/// <summary>MText context data.</summary>
		public class hh : hd
		{
			public override SpecialType cnp { get { return SpecialType.MtextContextData; } }
		}
	}
}
