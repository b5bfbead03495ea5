// Stand-in for the CADImport library, which can't be had: the base of the trim tools.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CADImport
{
	/// <summary>Cuts entities where the segments of a cutting polyline cross them (in XY) and
	/// removes the piece that holds the picked point.</summary>
	public abstract class TrimToolBase
	{
		private const double Eps = 1e-9;
		private readonly List<DPoint[]> edges = new List<DPoint[]>();

		protected TrimToolBase(CADImage image, CADPolyLine trimTool)
		{
			Image = image;
			List<DPoint> points = trimTool.Entities.Cast<CADVertex>().Select(v => v.Point).ToList();
			for (int i = 1; i < points.Count; i++)
				edges.Add(new[] { points[i - 1], points[i] });
			if (trimTool.Closed && points.Count > 2)
				edges.Add(new[] { points[points.Count - 1], points[0] });
		}

		public CADImage Image { get; private set; }

		public abstract bool Trim(CADEntity entityToTrim, DPoint mousePoint);

		/// <summary>Cuts a line; a middle piece leaves the first part in the line and adds the last.</summary>
		protected bool TrimCurve(CADLine line, DPoint mousePoint)
		{
			List<double> cuts = SegmentCuts(line.Point, line.Point1).Where(t => t > Eps && t < 1 - Eps).ToList();
			double from, to;
			if (!Piece(cuts, Nearest(line.Point, line.Point1, mousePoint), 1, out from, out to))
				return false;
			DPoint start = line.Point, end = line.Point1;
			if (from > 0)
				line.Point1 = At(start, end, from);
			else
				line.Point = At(start, end, to);
			if (from > 0 && to < 1)
			{
				CADLine rest = new CADLine { Point = At(start, end, to), Point1 = end };
				CopyProperties(line, rest);
				AddEntity(rest);
			}
			return true;
		}

		/// <summary>Cuts an arc as a line is cut; a full circle needs two crossings and is replaced
		/// by an arc for what is left.</summary>
		protected bool TrimCurve(CADCircle circle, DPoint mousePoint)
		{
			CADArc arc = circle as CADArc;
			double start = arc != null ? arc.StartParam : 0;
			double span = arc != null ? Norm(arc.EndParam - start) : 360;
			if (span == 0)
				span = 360;
			List<double> cuts = new List<double>();
			foreach (DPoint[] e in edges)
				foreach (double u in CircleCuts(e[0], e[1], circle.Point, circle.Radius))
				{
					double a = Norm(Angle(circle.Point, At(e[0], e[1], u)) - start);
					if (arc == null || (a > Eps && a < span - Eps))
						cuts.Add(a);
				}
			double pick = Norm(Angle(circle.Point, mousePoint) - start);
			if (arc == null)
			{
				double keepStart, keepEnd;
				if (!Rest(cuts, pick, out keepStart, out keepEnd))
					return false;
				CADArc rest = new CADArc { Point = circle.Point, Radius = circle.Radius, StartParam = keepStart, EndParam = keepEnd };
				CopyProperties(circle, rest);
				Image.RemoveEntity(circle);
				AddEntity(rest);
				return true;
			}
			if (pick > span)
				pick = pick - span < 360 - pick ? span : 0;
			double from, to;
			if (!Piece(cuts, pick, span, out from, out to))
				return false;
			double end = arc.EndParam;
			if (from > 0)
				arc.EndParam = Norm(start + from);
			else
				arc.StartParam = Norm(start + to);
			if (from > 0 && to < span)
			{
				CADArc rest = new CADArc { Point = arc.Point, Radius = arc.Radius, StartParam = Norm(start + to), EndParam = end };
				CopyProperties(arc, rest);
				AddEntity(rest);
			}
			return true;
		}

		/// <summary>Cuts a polyline along its straight segments; a closed one needs two crossings and
		/// becomes one open polyline.</summary>
		protected bool TrimPolyline(CADPolyLine polyline, DPoint mousePoint)
		{
			List<DPoint> points = polyline.Entities.Cast<CADVertex>().Select(v => v.Point).ToList();
			bool closed = polyline.Closed && points.Count > 2;
			if (closed)
				points.Add(points[0]);
			int n = points.Count - 1;
			if (n < 1)
				return false;
			List<double> cuts = new List<double>();
			double pick = 0, best = double.MaxValue;
			for (int i = 0; i < n; i++)
			{
				cuts.AddRange(SegmentCuts(points[i], points[i + 1]).Select(t => i + t));
				double t0 = Nearest(points[i], points[i + 1], mousePoint);
				double d = Distance(At(points[i], points[i + 1], t0), mousePoint);
				if (d < best)
				{
					best = d;
					pick = i + t0;
				}
			}
			if (closed)
			{
				double keepStart, keepEnd;
				if (!Rest(cuts.Select(s => s >= n - Eps ? 0 : s).ToList(), pick, out keepStart, out keepEnd))
					return false;
				SetPoints(polyline, Part(points, keepStart, keepEnd < keepStart ? keepEnd + n : keepEnd, n));
				polyline.Closed = false;
				return true;
			}
			cuts = cuts.Where(s => s > Eps && s < n - Eps).ToList();
			double from, to;
			if (!Piece(cuts, pick, n, out from, out to))
				return false;
			List<DPoint> last = Part(points, to, n, n);
			SetPoints(polyline, from > 0 ? Part(points, 0, from, n) : last);
			if (from > 0 && to < n)
			{
				CADPolyLine rest = new CADPolyLine(polyline.EntType) { Flags = polyline.Flags };
				SetPoints(rest, last);
				CopyProperties(polyline, rest);
				AddEntity(rest);
			}
			return true;
		}

		/// <summary>Registers a new polyline with the drawing (handle, points) without putting it
		/// into a layout.</summary>
		protected void PrepareEntity(CADPolyLine polyline)
		{
			Image.Converter.Register(polyline);
			polyline.PolyPoints = polyline.Entities.Cast<CADVertex>().Select(v => v.Point).ToList();
		}

		/// <summary>Puts an entity into the current layout.</summary>
		protected void AddEntity(CADEntity entity)
		{
			Image.CurrentLayout.PaperSpaceBlock.AddEntity(entity);
		}

		/// <summary>The cut piece around pick: the crossings next to it, or the ends 0 and length.</summary>
		private static bool Piece(List<double> cuts, double pick, double length, out double from, out double to)
		{
			from = 0;
			to = length;
			if (cuts.Count == 0)
				return false;
			foreach (double c in cuts)
			{
				if (c <= pick && c > from)
					from = c;
				if (c > pick && c < to)
					to = c;
			}
			return true;
		}

		/// <summary>On a closed curve: the rest that is kept, from the crossing after the picked piece
		/// round to the crossing before it; false with fewer than two crossings.</summary>
		private static bool Rest(List<double> cuts, double pick, out double keepStart, out double keepEnd)
		{
			cuts = cuts.Distinct().OrderBy(c => c).ToList();
			keepStart = keepEnd = 0;
			if (cuts.Count < 2)
				return false;
			int k = cuts.FindLastIndex(c => c <= pick);
			keepEnd = k < 0 ? cuts[cuts.Count - 1] : cuts[k];
			keepStart = k < 0 || k == cuts.Count - 1 ? cuts[0] : cuts[k + 1];
			return true;
		}

		/// <summary>Parameters (0..1) on a segment where the cutting edges cross it.</summary>
		private IEnumerable<double> SegmentCuts(DPoint a, DPoint b)
		{
			foreach (DPoint[] e in edges)
			{
				double dx = b.X - a.X, dy = b.Y - a.Y, ex = e[1].X - e[0].X, ey = e[1].Y - e[0].Y;
				double den = dx * ey - dy * ex;
				if (Math.Abs(den) < Eps)
					continue;
				double t = ((e[0].X - a.X) * ey - (e[0].Y - a.Y) * ex) / den;
				double u = ((e[0].X - a.X) * dy - (e[0].Y - a.Y) * dx) / den;
				if (t >= -Eps && t <= 1 + Eps && u >= -Eps && u <= 1 + Eps)
					yield return t;
			}
		}

		/// <summary>Parameters (0..1) on the segment a-b where it crosses a circle.</summary>
		private static IEnumerable<double> CircleCuts(DPoint a, DPoint b, DPoint center, double radius)
		{
			double dx = b.X - a.X, dy = b.Y - a.Y, fx = a.X - center.X, fy = a.Y - center.Y;
			double qa = dx * dx + dy * dy, qb = 2 * (fx * dx + fy * dy), qc = fx * fx + fy * fy - radius * radius;
			double disc = qb * qb - 4 * qa * qc;
			if (qa < Eps || disc < 0)
				yield break;
			foreach (double u in new[] { (-qb - Math.Sqrt(disc)) / (2 * qa), (-qb + Math.Sqrt(disc)) / (2 * qa) }.Distinct())
				if (u >= -Eps && u <= 1 + Eps)
					yield return u;
		}

		private static List<DPoint> Part(List<DPoint> points, double from, double to, int n)
		{
			List<DPoint> part = new List<DPoint> { PointAt(points, from, n) };
			for (int i = (int)Math.Floor(from) + 1; i < to - Eps; i++)
				part.Add(points[i % n]);
			part.Add(PointAt(points, to, n));
			return part;
		}

		private static DPoint PointAt(List<DPoint> points, double s, int n)
		{
			int i = Math.Max(0, (int)Math.Ceiling(s) - 1);
			return At(points[i % n], points[i % n + 1], s - i);
		}

		private static void SetPoints(CADPolyLine polyline, List<DPoint> points)
		{
			polyline.Entities.Clear();
			foreach (DPoint p in points)
				polyline.Entities.Add(new CADVertex { Point = p });
			polyline.PolyPoints = points;
		}

		private static void CopyProperties(CADPenLine source, CADPenLine target)
		{
			target.Layer = source.Layer;
			target.Color = source.Color;
			target.LineType = source.LineType;
			target.LineWeight = source.LineWeight;
			target.LineTypeScale = source.LineTypeScale;
			target.ZThick = source.ZThick;
			target.Extrusion = source.Extrusion;
		}

		private static double Nearest(DPoint a, DPoint b, DPoint p)
		{
			double dx = b.X - a.X, dy = b.Y - a.Y, len = dx * dx + dy * dy;
			return len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len));
		}

		private static DPoint At(DPoint a, DPoint b, double t)
		{
			return new DPoint(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t, a.Z + (b.Z - a.Z) * t);
		}

		private static double Distance(DPoint a, DPoint b)
		{
			return Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
		}

		private static double Angle(DPoint center, DPoint p)
		{
			return Math.Atan2(p.Y - center.Y, p.X - center.X) * 180 / Math.PI;
		}

		private static double Norm(double degrees)
		{
			double a = degrees % 360;
			return a < 0 ? a + 360 : a;
		}
	}
}
