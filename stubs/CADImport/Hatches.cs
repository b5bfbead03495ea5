// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System.Collections.Generic;
using System.Drawing;

namespace CADImport
{
	/// <summary>Filled polygons: each boundary is a closed ring of points.</summary>
	public class CADPolyPolygon : CADPenLine
	{
		public List<CADCollection<CAD2DPoint>> Boundaries = new List<CADCollection<CAD2DPoint>>();

		public override EntityType EntType { get { return EntityType.PolyPolygon; } }
	}

	/// <summary>Polygons bounded by 2D curves.</summary>
	public class CADCurvePolygon : CADPolyPolygon
	{
		/// <summary>True when written in MPOLYGON form.</summary>
		public bool cab;
		public DPoint Elevation;
		public List<CAD2DBoundaryList> BoundaryData = new List<CAD2DBoundaryList>();

		public override EntityType EntType { get { return EntityType.CurvePolygon; } }

		public override IEnumerable<DPoint> BoxPoints()
		{
			foreach (CAD2DBoundaryList list in BoundaryData)
				foreach (CAD2DCurve curve in list)
					foreach (CAD2DPoint p in curve.Points())
						yield return new DPoint(p.X, p.Y, Elevation.Z);
		}
	}

	public class CADGradientPolygon : CADCurvePolygon
	{
		/// <summary>Gradient angle in degrees, and whether the gradient is shifted.</summary>
		public double bzs;
		public bool bzt;
		public Color GradientColor = Color.White;
		public string GradientName;

		public override EntityType EntType { get { return EntityType.GradientPolygon; } }
	}

	public class CADHatch : CADGradientPolygon
	{
		public string HatchName = "SOLID";
		public int HatchStyle;
		public List<HatchPatternData> HatchPatternData = new List<HatchPatternData>();

		public override EntityType EntType { get { return EntityType.Hatch; } }
	}

	public class CADMPolygon : CADHatch
	{
		public Color FillColor = CADConst.clByLayer;
		public DPoint Offset;

		public CADMPolygon()
		{
			cab = true;
		}

		public override EntityType EntType { get { return EntityType.MPolygon; } }
	}

	public class HatchPatternData
	{
		public double lineAngle;
		public DPoint baseP;
		public DPoint offset;
		public CADCollection<double> lines;
	}

	/// <summary>One boundary path; ddp holds its flags (2: a polyline path).</summary>
	public class CAD2DBoundaryList : List<CAD2DCurve>
	{
		public int ddp = 1;
	}

	/// <summary>A straight edge (edge type 1); the other edge types derive from it.</summary>
	public class CAD2DCurve
	{
		public CAD2DPoint StartPoint;
		public CAD2DPoint EndPoint;

		public virtual int EdgeType { get { return 1; } }
		public virtual IEnumerable<CAD2DPoint> Points() { return new[] { StartPoint, EndPoint }; }
	}

	public class CAD2DPolyline : CAD2DCurve
	{
		public List<CAD2DPoint> dda = new List<CAD2DPoint>();
		public List<double> Bulges = new List<double>();
		public List<double> dcx { get { return Bulges; } }
		public bool Closed = true;

		public override IEnumerable<CAD2DPoint> Points() { return dda; }
	}

	public class CAD2DArc : CAD2DCurve
	{
		public CAD2DPoint CenterPoint;
		public double Radius;
		public double StartParam;
		public double EndParam;
		public bool CounterClockWise = true;

		public override int EdgeType { get { return 2; } }
		public override IEnumerable<CAD2DPoint> Points()
		{
			return new[] { new CAD2DPoint(CenterPoint.X - Radius, CenterPoint.Y - Radius), new CAD2DPoint(CenterPoint.X + Radius, CenterPoint.Y + Radius) };
		}
	}

	public class CAD2DEllipse : CAD2DArc
	{
		/// <summary>End of the major axis, relative to the centre.</summary>
		public CAD2DPoint dcu;

		public override int EdgeType { get { return 3; } }
	}

	public class CAD2DSpline : CAD2DCurve
	{
		public int Degree = 3;
		public List<double> ddh = new List<double>();
		public List<CAD2DPoint> ddg = new List<CAD2DPoint>();

		public override int EdgeType { get { return 4; } }
		public override IEnumerable<CAD2DPoint> Points() { return ddg; }
	}
}
