/*
 * Builds small drawings with the library's entity classes, exports them through Dxf, and checks
 * the written group codes. The checks cover records, version rules, text escaping, handles, the
 * comment limit, lineweights, polyline kinds, the watermark, custom properties, hatch boundaries
 * and multiline styles. Each test builds its own image, adds entities to the first layout's
 * PaperSpaceBlock, and reads the pairs back.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using CADImport;
using CADImport.Export.DirectCADtoDXF;
using CADImport.FaceModule;
using Xunit;

public class DxfExportTests
{
	/// <summary>
	/// Always an open polyline; the values are x, y pairs.
	/// </summary>
	static CADPolyLine Poly(EntityType kind, params double[] xy) => TrimTests.Poly(kind, false, xy);

	[Fact]
	public void DrawingIsExportedWithItsRecords()
	{
		var image = new CADImage();
		var layer = new CADLayer { Name = "Parts", Color = Color.FromArgb(255, 0, 0) };
		image.Converter.GetSection(ConvSection.Layers).AddEntity(layer);
		var block = new CADBlock { Name = "Bolt" };
		block.AddEntity(new CADCircle { Radius = 0.5 });
		image.Converter.GetSection(ConvSection.Blocks).AddEntity(block);
		CADBlock model = image.Layouts[0].PaperSpaceBlock;
		model.AddEntity(new CADLine { Point = new DPoint(1, 2, 0), Point1 = new DPoint(30, 15, 0), Layer = layer });
		model.AddEntity(new CADCircle { Point = new DPoint(5, 5, 0), Radius = 2 });
		model.AddEntity(new CADArc { Point = new DPoint(6, 6, 0), Radius = 3, StartParam = 10, EndParam = 80 });
		model.AddEntity(Poly(EntityType.LWPolyline, 0, 0, 4, 0, 4, 3));
		model.AddEntity(new CADText { Point = new DPoint(2, 9, 0), Text = "Note", Height = 0.5 });
		model.AddEntity(new CADInsert { Block = block, Point = new DPoint(7, 1, 0) });

		var dxf = Dxf.Export(image);

		// The layer record is the run from the pair with code 2 and value "Parts" up to the next
		// code 0. Pure red must come out as color index 1 in group 62.
		var layerRecord = dxf.SkipWhile(p => !(p.Key == 2 && p.Value == "Parts")).TakeWhile(p => p.Key != 0).ToList();
		Assert.Equal("1", layerRecord.Get(62));
		var line = Dxf.Entities(dxf, "LINE").Single();
		Assert.Equal("Parts", line.Get(8));
		// Whole coordinates are written with no decimal part, so 1.0 reads back as "1".
		Assert.Equal(new[] { "1", "2", "30", "15" }, new[] { line.Get(10), line.Get(20), line.Get(11), line.Get(21) });
		Assert.Equal("2", Dxf.Entities(dxf, "CIRCLE").Single().Get(40));
		var arc = Dxf.Entities(dxf, "ARC").Single();
		// Start and end angles are written unchanged, 10 and 80.
		Assert.Equal(new[] { "3", "10", "80" }, new[] { arc.Get(40), arc.Get(50), arc.Get(51) });
		var poly = Dxf.Entities(dxf, "LWPOLYLINE").Single();
		Assert.Equal("3", poly.Get(90));
		// Group 90 holds the vertex count, and group 10 repeats once per vertex, giving the X
		// values 0, 4, 4.
		Assert.Equal(new[] { "0", "4", "4" }, poly.Where(p => p.Key == 10).Select(p => p.Value));
		Assert.Equal("Note", Dxf.Entities(dxf, "TEXT").Single().Get(1));
		// The INSERT carries the block name in upper case, while the BLOCK record keeps "Bolt"
		// (checked below). The filter keeps other INSERT records from breaking the match.
		var insert = Dxf.Entities(dxf, "INSERT").First(r => r.Get(2) == "BOLT");
		Assert.Equal("7", insert.Get(10));
		Assert.Contains(dxf, p => p.Key == 0 && p.Value == "BLOCK");
		Assert.Contains(dxf, p => p.Key == 2 && p.Value == "Bolt");
		Assert.Equal("EOF", dxf.Last().Value);
	}

	[Fact]
	public void VersionTakesOnlyTheWrittenVersions()
	{
		var export = new CADtoDXF(new CADImage(), DWGVersion.ACR2007);
		// ACR12 is not written, so the setter leaves the value at ACR2007.
		export.Version = DWGVersion.ACR12;
		Assert.Equal(DWGVersion.ACR2007, export.Version);
		export.Version = DWGVersion.ACR2010;
		Assert.Equal(DWGVersion.ACR2010, export.Version);
		Assert.Equal("AC1024", Dxf.Export(export).First(p => p.Key == 1).Value);
		// ACR14 passed to the constructor becomes ACR2000.
		Assert.Equal(DWGVersion.ACR2000, new CADtoDXF(new CADImage(), DWGVersion.ACR14).Version);
	}

	[Fact]
	public void TextBeyondAsciiIsEscapedBelowACR2007()
	{
		var image = new CADImage();
		var block = new CADBlock { Name = "Blöck" };
		image.Converter.GetSection(ConvSection.Blocks).AddEntity(block);
		image.Layouts[0].PaperSpaceBlock.AddEntity(new CADInsert { Block = block });
		string Name(DWGVersion v) => Dxf.Entities(Dxf.Export(image, v), "INSERT").First().Get(2);
		// Below ACR2007, ö is written as \U+00F6 inside the upper-cased name. At ACR2007 the file
		// is UTF-8 and the plain Ö is kept.
		Assert.Equal("BL\\U+00F6CK", Name(DWGVersion.ACR2004));
		Assert.Equal("BLÖCK", Name(DWGVersion.ACR2007));
	}

	[Fact]
	public void HandSeedIsAboveEveryHandle()
	{
		var image = new CADImage();
		image.Layouts[0].PaperSpaceBlock.AddEntity(new CADLine { Point1 = new DPoint(1, 1, 0) });
		var dxf = Dxf.Export(image);
		int at = dxf.FindIndex(p => p.Value == "$HANDSEED");
		// The seed is hexadecimal. It is the value right after the $HANDSEED name.
		ulong seed = ulong.Parse(dxf[at + 1].Value, NumberStyles.HexNumber);
		// Every handle in groups 5 and 105 is parsed as hex, and ulong.Parse throws on any other
		// text. The seed's own pair is skipped because it is also stored under group 5.
		ulong max = dxf.Where((p, i) => (p.Key == 5 || p.Key == 105) && i != at + 1).Max(p => ulong.Parse(p.Value, NumberStyles.HexNumber));
		Assert.True(seed > max);
	}

	[Fact]
	public void CommentIsCutToItsLimit()
	{
		var export = new CADtoDXF(new CADImage());
		export.SetDXFComment(new string('c', 3000));
		// The comment is the first pair, and 3000 characters come back as 2049.
		Assert.Equal(2049, Dxf.Export(export).First().Value.Length);
	}

	[Fact]
	public void LineWeightsSnapToTheTable()
	{
		var image = new CADImage();
		image.Layouts[0].PaperSpaceBlock.AddEntity(new CADLine { LineWeight = 0.27 });
		image.Layouts[0].PaperSpaceBlock.AddEntity(new CADLine { LineWeight = 3 });
		var lines = Dxf.Entities(Dxf.Export(image), "LINE");
		// Group 370 is in hundredths of a millimetre. 0.27 gives 27, which is snapped to 25. 3
		// gives 300, which lies above the largest table value and becomes 211. Records come back
		// in the order the lines were added.
		Assert.Equal("25", lines[0].Get(370));
		Assert.Equal("211", lines[1].Get(370));
	}

	[Fact]
	public void PolylineIsWrittenByItsKind()
	{
		var image = new CADImage();
		image.Layouts[0].PaperSpaceBlock.AddEntity(Poly(EntityType.LWPolyline, 0, 0, 1, 1));
		image.Layouts[0].PaperSpaceBlock.AddEntity(Poly(EntityType.Polyline, 2, 2, 3, 3, 4, 2));
		var dxf = Dxf.Export(image);
		Assert.Single(Dxf.Entities(dxf, "LWPOLYLINE"));
		Assert.Single(Dxf.Entities(dxf, "POLYLINE"));
		// Only the Polyline kind uses VERTEX records, so the X values 2, 3, 4 all belong to it.
		// The LWPolyline's vertices stay inside its own record.
		Assert.Equal(new[] { "2", "3", "4" }, Dxf.Entities(dxf, "VERTEX").Select(v => v.Get(10)));
		Assert.Single(Dxf.Entities(dxf, "SEQEND"));
	}

	[Fact]
	public void WatermarkIsInsertedOverTheDrawing()
	{
		var image = new CADImage();
		image.Layouts[0].PaperSpaceBlock.AddEntity(new CADLine { Point1 = new DPoint(300, 150, 0) });
		var export = new CADtoDXF(image);
		Assert.NotNull(export.watermarkBlock);
		// The inserts of the watermark block are picked by name from the other INSERT records.
		var marks = Dxf.Entities(Dxf.Export(export), "INSERT").Where(r => r.Get(2) == "DEFENDER").ToList();
		Assert.Equal(9, marks.Count);
		// The first mark must sit at 50, 137.5 with rotation 315 for this 300 by 150 line.
		Assert.Equal(new[] { "50", "137.5", "315" }, new[] { marks[0].Get(10), marks[0].Get(20), marks[0].Get(50) });
	}

	[Fact]
	public void CustomPropertyTagIsTheKey()
	{
		var image = new CADImage();
		image.Converter.DWGPROPS = new DWGProps();
		image.Converter.DWGPROPS.Other.Add("Client", "Acme");
		var dxf = Dxf.Export(image, DWGVersion.ACR2004);
		// Finds the first pair whose value equals the name exactly, so "$CUSTOMPROPERTY" does not
		// match "$CUSTOMPROPERTYTAG". It returns the value of the pair after it.
		string After(string name) => dxf[dxf.FindIndex(p => p.Value == name) + 1].Value;
		Assert.Equal("Client", After("$CUSTOMPROPERTYTAG"));
		Assert.Equal("Acme", After("$CUSTOMPROPERTY"));
	}

	[Fact]
	public void FlatHatchesCloseEachBoundaryAtItsFirstPoint()
	{
		var image = new CADImage();
		var hatch = new FlatHatch();
		// Six points make two triangles, at x 0 and x 10, and the counts turn them into two HATCH
		// records.
		hatch.Counts.AddRange(new[] { 1, 3, 1, 3, 0 });
		foreach (double x in new double[] { 0, 10 })
			hatch.Points.AddRange(new[] { new CAD2DPoint(x, 0), new CAD2DPoint(x + 4, 0), new CAD2DPoint(x, 3) });
		image.Layouts[0].PaperSpaceBlock.AddEntity(hatch);
		var hatches = Dxf.Entities(Dxf.Export(image), "HATCH");
		Assert.Equal(2, hatches.Count);
		// The first group 10 lies before the boundary edges and is skipped. Edges then run 10→14,
		// 14→10, 10→10 in X, so the last edge goes from (10, 3) back to the first point (10, 0).
		var starts = hatches[1].Where(p => p.Key == 10).Skip(1).Select(p => p.Value);
		var ends = hatches[1].Where(p => p.Key == 11).Select(p => p.Value);
		Assert.Equal(new[] { "10", "14", "10" }, starts);
		Assert.Equal(new[] { "14", "10", "10" }, ends);
	}

	[Fact]
	public void MultilineWithoutStyleRefersToTheWrittenStandardStyle()
	{
		var image = new CADImage();
		image.Layouts[0].PaperSpaceBlock.AddEntity(new CADMLine());
		var dxf = Dxf.Export(image);
		string style = Dxf.Entities(dxf, "MLINE").Single().Get(340);
		int at = dxf.FindIndex(p => p.Key == 0 && p.Value == "MLINESTYLE");
		// The pair right after the MLINESTYLE start is that object's handle, and the MLINE's group
		// 340 must point to it.
		Assert.Equal(style, dxf[at + 1].Value);
	}
}
