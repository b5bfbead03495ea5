/*
 * Checks the simple exporter: DXFFigure objects written as ASCII ENTITIES text, color mapping to
 * palette indices, and Clone giving the copy its own point objects.
 */
using System.Drawing;
using System.IO;
using System.Text;
using CADImport;
using CADImport.Export.SimpleCADtoDXF;
using Xunit;

public class SimpleDxfTests
{
	[Fact]
	public void LineAndPixelAreWrittenAsEntities()
	{
		var line = new DXFLine { StartPoint = new DXFPoint(1, 2, 0), EndPoint = new DXFPoint(3.5, 4, 0) };
		var pixel = new DXFPixel { Point = new DXFPoint(5, 6, 0) };
		var stream = new MemoryStream();
		new DXFExport().SaveToStream(stream, new DXFFigure[] { line, pixel });
		// Line ends are reduced to \n so the expected text is platform-independent.
		string text = Encoding.ASCII.GetString(stream.ToArray()).Replace("\r\n", "\n");
		Assert.Contains("0\nSECTION\n2\nENTITIES\n0\nLINE\n", text);
		// Each point is written as X, Y, Z with codes 10/20/30, or 11/21/31 for the end point. Z
		// is written even when 0, and 3.5 keeps its decimal point.
		Assert.Contains("10\n1\n20\n2\n30\n0\n11\n3.5\n21\n4\n31\n0\n", text);
		Assert.Contains("0\nPOINT\n", text);
		Assert.Contains("10\n5\n20\n6\n30\n0\n", text);
		Assert.EndsWith("0\nENDSEC\n0\nEOF\n", text);
	}

	[Fact]
	public void ColorToDXFGivesByLayerOrNearestPaletteIndex()
	{
		Assert.Equal(256, DXFExport.ColorToDXF(CADConst.clByLayer));
		Assert.Equal(1, DXFExport.ColorToDXF(Color.FromArgb(255, 0, 0)));
		// clByLayer maps to 256. Pure red maps to 1, and the nearly pure blue (10, 5, 250) maps to
		// 5.
		Assert.Equal(5, DXFExport.ColorToDXF(Color.FromArgb(10, 5, 250)));
	}

	[Fact]
	public void CloneGivesNewPoints()
	{
		var line = new DXFLine { StartPoint = new DXFPoint(1, 2, 3), EndPoint = new DXFPoint(4, 5, 6) };
		var copy = (DXFLine)line.Clone();
		Assert.NotSame(line.StartPoint, copy.StartPoint);
		Assert.NotSame(line.EndPoint, copy.EndPoint);
		// Changing the copy's point must leave the original at 1, so the points are not shared.
		copy.StartPoint.X = 9;
		Assert.Equal(1, line.StartPoint.X);
		Assert.Equal(6, copy.EndPoint.Z);
	}
}
