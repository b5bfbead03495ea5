/*
 * Builds a drawing with a vertical cutter polyline from (5, -10) to (5, 10) and five entities it
 * crosses. It runs a different trim tool on each entity with a pick point and prints each result,
 * then writes the drawing and three simple figures as two DXF files. The extern alias keeps the
 * two CadTrimming.EntityTrimmer types apart: Trim006:: picks the one from the aliased reference.
 */
extern alias Trim006;
using System;
using System.IO;
using CADImport;
using CADImport.Export.DirectCADtoDXF;
using CADImport.Export.SimpleCADtoDXF;

/// <summary>The host: builds a drawing, trims it with each trim tool, writes it as DXF, and writes
/// simple DXF figures. Arguments: [folder] [version, ACR2000 when none].</summary>
static class Program
{
	static DPoint P(double x, double y)
	{
		return new DPoint(x, y, 0);
	}

	static CADPolyLine Poly(params DPoint[] points)
	{
		CADPolyLine poly = new CADPolyLine();
		foreach (DPoint p in points)
			poly.Entities.Add(new CADVertex { Point = p });
		return poly;
	}

	static void Main(string[] args)
	{
		string folder = args.Length > 0 ? args[0] : ".";
		// An unknown version name makes Enum.Parse throw ArgumentException, and the match is
		// case-sensitive.
		DWGVersion version = args.Length > 1 ? (DWGVersion)Enum.Parse(typeof(DWGVersion), args[1]) : DWGVersion.ACR2000;

		CADImage image = new CADImage();
		CADBlock model = image.Layouts[0].PaperSpaceBlock;
		// The cutter crosses the line at (5, 0), the circle at (5, 1) and (5, 5), the arc's upper
		// half at (5, -1) and the polyline's first segment at (5, 6); every pick point lies off x
		// = 5.
		CADPolyLine cutter = Poly(P(5, -10), P(5, 10));
		CADLine line = new CADLine { Point = P(0, 0), Point1 = P(10, 0) };
		CADCircle circle = new CADCircle { Point = P(5, 3), Radius = 2 };
		CADArc arc = new CADArc { Point = P(5, -3), Radius = 2, StartParam = 0, EndParam = 180 };
		CADPolyLine poly = Poly(P(0, 6), P(10, 6), P(10, 8));
		CADSpline spline = new CADSpline();
		spline.Controls.AddRange(new[] { P(0, -6), P(3, -3), P(7, -3), P(10, -6) });
		// Four control points and eight clamped knots (4 + 3 + 1) make one cubic Bézier segment
		// from (0, -6) to (10, -6), which crosses x = 5 at (5, -3.75); the pick point is its end.
		spline.Knots.AddRange(new double[] { 0, 0, 0, 0, 1, 1, 1, 1 });
		foreach (CADEntity entity in new CADEntity[] { cutter, line, circle, arc, poly, spline })
			model.AddEntity(entity);

		Console.WriteLine("002 EntityTrimmer, line at (8, 0): " + new CadTrimming.EntityTrimmer(image, cutter).Trim(line, P(8, 0)));
		Console.WriteLine("003 CadTrimTool, circle at (3, 3): " + new App.CadEditing.CadTrimTool(image, cutter).Trim(circle, P(3, 3)));
		Console.WriteLine("004 EntityTrimmer, arc at (6.4, -1.6): " + new App.CadEditing.Trimming.EntityTrimmer(image, cutter).Trim(arc, P(6.4, -1.6)));
		Console.WriteLine("005 EntityTrimTool, LW polyline at (1, 6): " + new CadTrimming.EntityTrimTool(image, cutter).Trim(poly, P(1, 6)));
		Console.WriteLine("006 EntityTrimmer, spline at (10, -6): " + new Trim006::CadTrimming.EntityTrimmer(image, cutter).Trim(spline, P(10, -6)));

		// The export runs after all five trims, so it writes the entities as the trims left them;
		// File.Create replaces any existing file.
		string drawing = Path.Combine(folder, "drawing.dxf");
		CADtoDXF export = new CADtoDXF(image, version);
		using (FileStream stream = File.Create(drawing))
			export.SaveToStream(stream);
		Console.WriteLine("Wrote " + drawing + " (" + export.Version + ")");

		DXFLine figure = new DXFLine { StartPoint = new DXFPoint(0, 0, 0), EndPoint = new DXFPoint(4, 2, 0) };
		DXFLine moved = (DXFLine)figure.Clone();
		moved.StartPoint.Y += 5;
		moved.EndPoint.Y += 5;
		DXFPixel pixel = new DXFPixel { Point = new DXFPoint(2, 1, 0) };
		string figures = Path.Combine(folder, "figures.dxf");
		using (FileStream stream = File.Create(figures))
			new DXFExport().SaveToStream(stream, new DXFFigure[] { figure, moved, pixel });
		Console.WriteLine("Wrote " + figures);
	}
}
