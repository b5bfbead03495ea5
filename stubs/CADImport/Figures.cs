// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CADImport
{
	public class CADPenLine : CADPlotEntity
	{
		public CADLineType LineType;
		public DPoint Extrusion = new DPoint(0, 0, 1);
		public double ZThick;
	}

	public class CADLine : CADPenLine
	{
		public DPoint Point;
		public DPoint Point1;

		public override EntityType EntType { get { return EntityType.Line; } }
		public override IEnumerable<DPoint> BoxPoints() { return new[] { Point, Point1 }; }
	}

	public class CADPoint : CADPenLine
	{
		public DPoint Point;

		public override EntityType EntType { get { return EntityType.Point; } }
		public override IEnumerable<DPoint> BoxPoints() { return new[] { Point }; }
	}

	public class CADCircle : CADPenLine
	{
		public DPoint Point;
		public double Radius;

		public override EntityType EntType { get { return EntityType.Circle; } }

		public override IEnumerable<DPoint> BoxPoints()
		{
			return new[] { new DPoint(Point.X - Radius, Point.Y - Radius, Point.Z), new DPoint(Point.X + Radius, Point.Y + Radius, Point.Z) };
		}
	}

	/// <summary>An arc from StartParam to EndParam, in degrees, counter-clockwise.</summary>
	public class CADArc : CADCircle
	{
		public double StartParam;
		public double EndParam;

		public override EntityType EntType { get { return EntityType.Arc; } }
	}

	public class CADPolylineBase : CADPenLine
	{
		public List<DPoint> PolyPoints = new List<DPoint>();

		public override IEnumerable<DPoint> BoxPoints() { return PolyPoints; }
	}

	public class CADVertex : CADEntity
	{
		public DPoint Point;
		public DPoint cwb { get { return Point; } }
		public int Flags;
		public int cvv { get { return Flags; } }
		/// <summary>Width of the vertex's segment when both ends share it.</summary>
		public double cvt;
		public double StartWidth;
		public double EndWidth;
		public double Bulge;
		public int PolyFaceVertexIndex1, PolyFaceVertexIndex2, PolyFaceVertexIndex3, PolyFaceVertexIndex4;

		public override EntityType EntType { get { return EntityType.Vertex; } }
	}

	/// <summary>A polyline: its vertices are its Entities; LWPolyline or Polyline by its kind.</summary>
	public class CADPolyLine : CADPolylineBase
	{
		private readonly EntityType entType;

		public int Flags;
		public double GlobalWidth;
		public double ajk, ajl;
		public int aje, ajf, ajg, ajh;
		/// <summary>Line type of the vertices of a 3D polyline.</summary>
		public CADLineType aim;

		public CADPolyLine() : this(EntityType.LWPolyline)
		{
		}

		/// <summary>A polyline of a kind: LWPolyline, Polyline or DWGPolyline.</summary>
		public CADPolyLine(EntityType kind)
		{
			entType = kind;
		}

		public override EntityType EntType { get { return entType; } }
		public CADEntityCollection Vertexes { get { return Entities; } }
		public bool Closed { get { return (Flags & 1) != 0; } set { Flags = value ? Flags | 1 : Flags & ~1; } }
		public bool Is3dPolyLine { get { return (Flags & 8) != 0; } }
		public bool IsPolygonMesh { get { return (Flags & 16) != 0; } }
		public bool IsPolyFaceMesh { get { return (Flags & 64) != 0; } }

		public override IEnumerable<DPoint> BoxPoints()
		{
			foreach (CADEntity e in Entities)
				yield return ((CADVertex)e).Point;
		}
	}

	public class CADSpline : CADPolylineBase
	{
		public int Flags;
		public int Degree = 3;
		public List<double> Knots = new List<double>();
		public List<DPoint> Controls = new List<DPoint>();
		public List<double> Weights = new List<double>();
		public List<DPoint> Fit = new List<DPoint>();
		/// <summary>Knot, control and fit tolerances.</summary>
		public double cux = 1e-10, cuw = 1e-10, cuv = 1e-10;
		public DPoint BeginningTangent;
		public DPoint EndingTangent;

		public override EntityType EntType { get { return EntityType.Spline; } }
		public int ControlCount { get { return Controls.Count; } }
		public int FitCount { get { return Fit.Count; } }
		public bool IsByAngles { get { return Fit.Count > 0; } }

		public override IEnumerable<DPoint> BoxPoints() { return Controls.Count > 0 ? Controls : Fit; }
	}

	public class CADHelix : CADSpline
	{
		public DPoint Point;
		public DPoint Start;
		public DPoint din;
		public double Radius;
		public double Turns;
		public double TurnHeight;
		public bool Clockweise;

		public override EntityType EntType { get { return EntityType.Helix; } }
	}

	public class CADEllipse : CADPolylineBase
	{
		public DPoint Point;
		/// <summary>End of the major axis, relative to the centre.</summary>
		public DPoint RadPt;
		public double Ratio = 1;
		public double StartParam;
		public double EndParam;

		public override EntityType EntType { get { return EntityType.Ellipse; } }

		public override IEnumerable<DPoint> BoxPoints()
		{
			double r = Math.Sqrt(RadPt.X * RadPt.X + RadPt.Y * RadPt.Y);
			return new[] { new DPoint(Point.X - r, Point.Y - r, Point.Z), new DPoint(Point.X + r, Point.Y + r, Point.Z) };
		}
	}

	public class CADSolid : CADPenLine
	{
		public DPoint Point, Point1, Point2, Point3;

		public override EntityType EntType { get { return EntityType.Solid; } }
		public override IEnumerable<DPoint> BoxPoints() { return new[] { Point, Point1, Point2, Point3 }; }
	}

	public class CAD3dFace : CADSolid
	{
		public int Flags;

		public override EntityType EntType { get { return EntityType._3DFace; } }
	}

	public class CADRay : CADPenLine
	{
		public DPoint StartPoint;
		public DPoint Direction;

		public override EntityType EntType { get { return EntityType.Ray; } }
	}

	public class CADShape : CADPenLine
	{
		public DPoint Point;
		public double Height;
		public string ShapeName = string.Empty;
		public double Rotation;
		public double XScale = 1;
		public double ObliqueAngle;

		public override EntityType EntType { get { return EntityType.Shape; } }
	}

	public class CADText : CADPenLine
	{
		public DPoint Point;
		public DPoint Point1;
		public double Height = 0.2;
		public string Text = string.Empty;
		public double Rotation;
		/// <summary>Width factor.</summary>
		public double csd = 1;
		public double ObliqueAngle;
		public CADStyle Style = new CADStyle { Name = CADConst.frh };
		public int Generation;
		public int HAlign;
		public int VAlign;
		public bool HasSecond;

		public override EntityType EntType { get { return EntityType.Text; } }
		/// <summary>Insertion point.</summary>
		public DPoint cse { get { return Point; } }
		public override IEnumerable<DPoint> BoxPoints() { return new[] { Point }; }
	}

	public class CADAttdef : CADText
	{
		public string Tag = string.Empty;
		public int Flags;
		public string Value { get { return Text; } set { Text = value; } }

		public override EntityType EntType { get { return EntityType.Attdef; } }
	}

	public class CADAttrib : CADAttdef
	{
		public override EntityType EntType { get { return EntityType.Attrib; } }
	}

	public class CADMText : CADPenLine
	{
		public DPoint Point;
		public double Height = 0.2;
		public string Text = string.Empty;
		public string RealText { get { return Text; } set { Text = value; } }
		public double Angle;
		public double RectWidth;
		public CADStyle Style;
		public int Align = 1;
		public bool HasSecond;
		/// <summary>Direction of the text.</summary>
		public DPoint cqv = new DPoint(1, 0, 0);
		public int LineSpacingStyle = 1;
		public double LineSpacingFactor = 1;
		public bool HasBackgroundColor;
		public int BackgroundFlags;
		public Color BackgroundColor = CADConst.clByLayer;
		public double BackgroundScaleFactor = 1.5;
		public int BackgroundTransparency;

		public override EntityType EntType { get { return EntityType.MText; } }
		public override IEnumerable<DPoint> BoxPoints() { return new[] { Point }; }
	}

	public class CADTolerance : CADMText
	{
		public CADDimensionStyle DimStyle = new CADDimensionStyle { Name = CADConst.frh };
		public DPoint Point1;
		public Color DimlineColor = CADConst.clByLayer;
		public double DimScaleOverall = 1;

		public override EntityType EntType { get { return EntityType.Tolerance; } }
	}

	public class CADInsert : CADPenLine
	{
		public CADBlock Block;
		public double Angle;
		public DPoint Scale = new DPoint(1, 1, 1);
		public DPoint Point;
		public DPoint cph { get { return Point; } set { Point = value; } }
		public CADEntityCollection Attribs = new CADEntityCollection();

		public override EntityType EntType { get { return EntityType.Insert; } }

		public override IEnumerable<DPoint> BoxPoints()
		{
			yield return Point;
			if (Block != null)
				foreach (CADEntity e in Block.Entities)
					foreach (DPoint p in e.BoxPoints())
						yield return new DPoint(Point.X + (p.X - Block.Offset.X) * Scale.X, Point.Y + (p.Y - Block.Offset.Y) * Scale.Y, Point.Z + (p.Z - Block.Offset.Z) * Scale.Z);
		}
	}

	public class CADMInsert : CADInsert
	{
		public int NumCols = 1, NumRows = 1;
		public double ColSpacing, RowSpacing;

		public override EntityType EntType { get { return EntityType.MInsert; } }
	}

	public class CADDimension : CADPenLine
	{
		public CADBlock Block;
		public string TextOverride = string.Empty;
		public CADDimensionStyle Style;
		public DPoint DefPoint, MiddlePoint, Point, LinDefPoint1, LinDefPoint2, RadDefPoint, ArcDefPoint;
		public int Flags;
		/// <summary>Measured value.</summary>
		public double cxj;
		/// <summary>Rotation angle of a linear dimension.</summary>
		public double cxi;
		public double LeaderLength;

		public override EntityType EntType { get { return EntityType.Dimension; } }
		public override IEnumerable<DPoint> BoxPoints() { return new[] { DefPoint, MiddlePoint, LinDefPoint1, LinDefPoint2 }; }
	}

	public class CADDimensionArc : CADDimension
	{
		public DPoint ArcDefPoint2;

		public override EntityType EntType { get { return EntityType.DimensionArc; } }
	}

	public class CADDimensionRadialLarge : CADDimension
	{
		public override EntityType EntType { get { return EntityType.DimensionRadialLarge; } }
	}

	public class CADLeader : CADPenLine
	{
		public bool Arrowhead = true;
		public bool IsSpline;
		public List<DPoint> Controls = new List<DPoint>();
		public double ArrowScale = 1;
		public double ArrowSize = 0.18;
		public CADInsert Insert = new CADInsert();

		public override EntityType EntType { get { return EntityType.Leader; } }
		public int ControlCount { get { return Controls.Count; } }
		public override IEnumerable<DPoint> BoxPoints() { return Controls; }
	}

	public class MVertex
	{
		public DPoint Point, Direction, Miter;
		public List<CADCollection<double>> Params = new List<CADCollection<double>>();
	}

	public class CADMLine : CADPenLine
	{
		public CADMLineStyle Style;
		public double ScaleFactor = 1;
		public int Justify;
		public int Flags;
		public List<MVertex> Items = new List<MVertex>();
		public DPoint cph;

		public override EntityType EntType { get { return EntityType.MLine; } }
	}

	public class CADViewPort : CADPenLine
	{
		public DPoint PSpaceCenter, MSpaceCenter;
		public double PSpaceWidth, PSpaceHeight, MSpaceHeight;
		public int Flags;
		public int daw, dax;
		public DPoint ViewDirection = new DPoint(0, 0, 1);
		public DPoint ViewTarget;
		public double FrontClipPlane, BackClipPlane, ViewTwistAngle;
		public int StatusField;
		public int ThisID;
		/// <summary>The entity that clips the viewport, or null.</summary>
		public CADEntity Boundary;

		public override EntityType EntType { get { return EntityType.Viewport; } }
		public CADEntity GetBoundary(CADConverter converter) { return Boundary; }
	}

	public class CADWipeout : CADPenLine
	{
		public DPoint Point, UVector = new DPoint(1, 0, 0), VVector = new DPoint(0, 1, 0);
		public CAD2DPoint Size;
		public int Flags = 7;
		public bool IsUseClipping;
		public int ClippingBoundaryType;
		public List<CAD2DPoint> ClipPoints = new List<CAD2DPoint>();

		public override EntityType EntType { get { return EntityType.Wipeout; } }
	}

	public class CADImageEnt : CADWipeout
	{
		public CADImageDef ImageDef;

		public override EntityType EntType { get { return EntityType.ImageEnt; } }
	}

	public class CADOLE2Frame : CADPenLine
	{
		/// <summary>OLE version, data type, descriptive text, chunk size and the two data buffers.</summary>
		public int dhc = 2, dhb = 2;
		public string dhf = string.Empty;
		public int dhg = 127;
		public List<byte> dgw = new List<byte>(), dgv = new List<byte>();
		public DPoint Point, Point1;

		public override EntityType EntType { get { return EntityType.Ole2Frame; } }
	}

	public class CADMesh : CADPenLine
	{
		public List<DPoint> Vertices = new List<DPoint>();
		public List<int> VertexIndices = new List<int>();

		public override EntityType EntType { get { return EntityType.Mesh; } }
	}

	/// <summary>Flat polylines: Counts holds the point count of each run, GetXY the points.</summary>
	public class FlatPoly : CADPenLine
	{
		public List<int> Counts = new List<int>();
		public List<CAD2DPoint> Points = new List<CAD2DPoint>();

		public override EntityType EntType { get { return EntityType.FlatPoly; } }
		public CAD2DPoint GetXY(int index) { return Points[index]; }
	}

	public class FlatHatch : FlatPoly
	{
		public override EntityType EntType { get { return EntityType.FlatHatch; } }
	}
}
