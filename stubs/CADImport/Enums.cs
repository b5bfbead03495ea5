// Stand-in for the CADImport library, which can't be had: only the members the parts call.
namespace CADImport
{
	/// <summary>(int)value + 1 is the index of the entity's own name in the DXF name tables.</summary>
	public enum EntityType
	{
		Entity = -1, Line, Solid, Circle, Arc, Ellipse, Polyline, LWPolyline, Spline, Insert, Dimension,
		MText, Text, Attdef, Attrib, _3DFace, Point, Hatch, Viewport, Leader, PolyPolygon,
		CurvePolygon, ImageEnt, GradientPolygon, MPolygon, Region, _3DSolid, Body, FlatPoly, FlatHatch, Ole2Frame,
		DWGPolyline, Trace, MInsert, Table, Shape, Helix, Block, Vertex, Layer, Style,
		Wipeout, Tolerance, MLine, XRef, Proxy, LineType, Layout, DimStyle, Pattern, PatternHatch,
		DimensionArc, DimensionRadialLarge, Surface, Mesh, Ray, Xline
	}

	public enum DWGVersion
	{
		ACR9, ACR10, ACR11, ACR12, ACR13, ACR14, ACR2000, ACR2004, ACR2007, ACR2010
	}

	public enum SpecialType
	{
		XRecord, Dictionary, SpatialFilter, Scale, MtextContextData
	}
}

namespace CADImport.FaceModule
{
	public enum ConvSection
	{
		Layers, LTypes, Styles, DimStyles, Blocks, MLine, Tables, Layouts
	}
}
