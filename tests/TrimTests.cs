/*
 * Runs several trim tool implementations against one image with a vertical cutter at x = 5, or
 * edges at 5 and 7. Each test adds entities to the model block, calls Trim with a pick point, and
 * checks the kept geometry and what the model contains. xUnit makes a new instance per test, so
 * every test gets a fresh image. The alias keeps the second CadTrimming.EntityTrimmer apart from
 * the first.
 */
extern alias Trim006;
using System;
using System.Linq;
using CADImport;
using Xunit;

public class TrimTests
{
	readonly CADImage image = new CADImage();
	CADBlock Model => image.Layouts[0].PaperSpaceBlock;

	internal static CADPolyLine Poly(EntityType kind, bool closed, params double[] xy)
	{
		// Closed is set before the vertices are added. An odd number of values makes xy[i + 1]
		// throw.
		var poly = new CADPolyLine(kind) { Closed = closed };
		for (int i = 0; i < xy.Length; i += 2)
			poly.Entities.Add(new CADVertex { Point = new DPoint(xy[i], xy[i + 1], 0) });
		return poly;
	}

	static DPoint P(double x, double y) => new DPoint(x, y, 0);

	static double[] XY(CADPolyLine poly) =>
		poly.Entities.Cast<CADVertex>().SelectMany(v => new[] { Math.Round(v.Point.X, 6), Math.Round(v.Point.Y, 6) }).ToArray();

	T Add<T>(T entity) where T : CADEntity
	{
		Model.AddEntity(entity);
		return entity;
	}

	/// <summary>One vertical cutting edge at x = 5, or two (x = 5 and x = 7) joined at the top.</summary>
	TrimToolBase Tool(string part, bool two = false)
	{
		// The two-edge cutter runs up x = 5, across the top at y = 20, and down x = 7. Its middle
		// span is the piece removed by picks between the edges.
		CADPolyLine cutter = two ? Poly(EntityType.LWPolyline, false, 5, -20, 5, 20, 7, 20, 7, -20) : Poly(EntityType.LWPolyline, false, 5, -20, 5, 20);
		switch (part)
		{
			case "002": return new CadTrimming.EntityTrimmer(image, cutter);
			case "003": return new App.CadEditing.CadTrimTool(image, cutter);
			case "004": return new App.CadEditing.Trimming.EntityTrimmer(image, cutter);
			case "005": return new CadTrimming.EntityTrimTool(image, cutter);
			// Covers "006" and any other text.
			default: return new Trim006::CadTrimming.EntityTrimmer(image, cutter);
		}
	}

	[Fact]
	public void LineIsTrimmedAtThePickedSide()
	{
		var line = Add(new CADLine { Point = P(0, 0), Point1 = P(10, 0) });
		// The pick lies right of x = 5, so that side goes, and the same line object is shortened
		// to end at (5, 0).
		Assert.True(Tool("004").Trim(line, P(8, 0.1)));
		Assert.Equal(P(0, 0), line.Point);
		Assert.Equal(P(5, 0), line.Point1);
		Assert.Same(line, Model.Entities.Single());
	}

	[Fact]
	public void MiddlePieceSplitsALine()
	{
		var line = Add(new CADLine { Point = P(0, 0), Point1 = P(10, 0), Layer = new CADLayer { Name = "L" }, LineWeight = 0.5 });
		// The pick at x = 6 lies between the edges. Only 5..7 is removed, and a new line from 7 to
		// 10 takes the layer and lineweight but gets its own handle.
		Assert.True(Tool("003", true).Trim(line, P(6, 0)));
		var rest = Model.Entities.OfType<CADLine>().Single(l => l != line);
		Assert.Equal(P(5, 0), line.Point1);
		Assert.Equal(new[] { P(7, 0), P(10, 0) }, new[] { rest.Point, rest.Point1 });
		Assert.Same(line.Layer, rest.Layer);
		Assert.Equal(0.5, rest.LineWeight);
		Assert.NotEqual(line.Handle, rest.Handle);
	}

	[Fact]
	public void CircleBecomesAnArc()
	{
		var circle = Add(new CADCircle { Point = P(5, 0), Radius = 2 });
		// A unit circle at the origin never reaches x = 5, so nothing is trimmed. The other circle
		// crosses x = 5 at 90° and 270°, and the pick at angle 0 removes the right half.
		Assert.False(Tool("003").Trim(Add(new CADCircle { Point = P(0, 0), Radius = 1 }), P(1, 0)));
		Assert.True(Tool("003").Trim(circle, P(7, 0)));
		var arc = Model.Entities.OfType<CADArc>().Single();
		Assert.DoesNotContain(circle, Model.Entities);
		Assert.Equal(new[] { 90.0, 270.0 }, new[] { Math.Round(arc.StartParam, 6), Math.Round(arc.EndParam, 6) });
	}

	[Fact]
	public void ArcSplitsAroundTheMiddlePiece()
	{
		var arc = Add(new CADArc { Point = P(6, 0), Radius = 3, StartParam = 0, EndParam = 180 });
		Assert.True(Tool("003", true).Trim(arc, P(6, 3)));
		var rest = Model.Entities.OfType<CADArc>().Single(a => a != arc);
		// The edges lie 1 unit either side of the centre, so cos = ±1/3. x = 7 cuts at acos(1/3) ≈
		// 70.53°, and x = 5 cuts at 180 − 70.53. The pick at 90° removes the span between.
		double cut = Math.Round(Math.Acos(1 / 3.0) * 180 / Math.PI, 6);
		Assert.Equal(new[] { 0, cut, 180 - cut, 180 }, new[] { arc.StartParam, arc.EndParam, rest.StartParam, rest.EndParam }.Select(a => Math.Round(a, 6)));
	}

	[Fact]
	public void OpenPolylineIsCut()
	{
		var poly = Add(Poly(EntityType.LWPolyline, false, 0, 0, 10, 0, 10, 4));
		Assert.True(Tool("003").Trim(poly, P(2, 0)));
		// The pick lies on the part left of x = 5, so the polyline now starts at the crossing (5,
		// 0).
		Assert.Equal(new double[] { 5, 0, 10, 0, 10, 4 }, XY(poly));
	}

	[Fact]
	public void ClosedPolylineOpens()
	{
		var poly = Add(Poly(EntityType.Polyline, true, 0, -1, 10, -1, 10, 1, 0, 1));
		Assert.True(Tool("003").Trim(poly, P(0, 0)));
		Assert.False(poly.Closed);
		// The rectangle is crossed at (5, −1) and (5, 1). Picking its left side leaves an open run
		// around the right side.
		Assert.Equal(new double[] { 5, -1, 10, -1, 10, 1, 5, 1 }, XY(poly));
	}

	[Fact]
	public void SplineIsReplacedByItsTrimmedPolylineOnlyWhenCut()
	{
		var spline = Add(new CADSpline());
		spline.Controls.AddRange(new[] { P(0, 0), P(3, 3), P(7, 3), P(10, 0) });
		// Clamped knots with four controls give a cubic Bézier, which spans x 0..10.
		spline.Knots.AddRange(new double[] { 0, 0, 0, 0, 1, 1, 1, 1 });
		var aside = Add(new CADSpline());
		aside.Controls.AddRange(new[] { P(0, 0), P(1, 2), P(2, 2), P(3, 0) });
		// The second spline spans only x 0..3 and never meets the cutter, so it stays in the
		// model.
		Assert.False(Tool("003").Trim(aside, P(0, 0)));
		Assert.True(Tool("003").Trim(spline, P(0, 0)));
		Assert.Same(aside, Model.Entities.OfType<CADSpline>().Single());
		var poly = Model.Entities.OfType<CADPolyLine>().Single();
		Assert.Equal(new double[] { 5, 10 }, new[] { XY(poly)[0], XY(poly).Reverse().Skip(1).First() });
		// At t = 0.5 the curve is at x = (0 + 9 + 21 + 10) / 8 = 5 and y = (0 + 9 + 9 + 0) / 8 =
		// 2.25. The polyline therefore starts near 2.25, and only 3 decimals are checked because
		// it approximates the curve.
		Assert.Equal(2.25, XY(poly)[1], 3);
	}

	[Theory]
	[InlineData("002"), InlineData("003"), InlineData("004"), InlineData("005"), InlineData("006")]
	public void EachToolTrimsEveryKind(string part)
	{
		var spline = new CADSpline();
		spline.Controls.AddRange(new[] { P(0, 0), P(3, 3), P(7, 3), P(10, 0) });
		CADEntity[] entities =
		{
			new CADLine { Point = P(0, 0), Point1 = P(10, 0) },
			Poly(EntityType.Polyline, false, 0, 1, 10, 1),
			Poly(EntityType.LWPolyline, false, 0, 2, 10, 2),
			new CADCircle { Point = P(5, 0), Radius = 2 },
			new CADArc { Point = P(5, 0), Radius = 3, StartParam = 0, EndParam = 180 },
			spline,
		};
		var tool = Tool(part);
		foreach (CADEntity entity in entities)
			Assert.True(tool.Trim(Add(entity), P(0, 0)), entity.EntType.ToString());
		Assert.False(tool.Trim(Add(new CADText { Point = P(6, 0) }), P(6, 0)));
		// Six replaced or shortened shapes plus the untouched text: each trim keeps the entity
		// count.
		Assert.Equal(7, Model.Count);
		Assert.All(Model.Entities.OfType<CADLine>(), l => Assert.Equal(5, l.Point.X, 6));
	}
}
