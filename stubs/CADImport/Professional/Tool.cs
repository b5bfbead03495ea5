// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System.Collections.Generic;
using System.Linq;

namespace CADImport.Professional
{
	public static class Tool
	{
		private const int Segments = 64;

		/// <summary>A polyline through points on the spline (a rational B-spline of Controls, Knots,
		/// Weights and Degree; through its fit points when it has no control points), closed when
		/// the spline is, with the spline's layer and colour.</summary>
		public static CADPolyLine ConvertSplineToPoly(CADSpline spline)
		{
			CADPolyLine poly = new CADPolyLine { Layer = spline.Layer, Color = spline.Color, Closed = (spline.Flags & 1) != 0 };
			foreach (DPoint p in spline.ControlCount > spline.Degree ? Sample(spline) : spline.Fit)
				poly.Entities.Add(new CADVertex { Point = p });
			return poly;
		}

		private static IEnumerable<DPoint> Sample(CADSpline spline)
		{
			int n = spline.ControlCount, p = spline.Degree;
			List<double> knots = spline.Knots.Count == n + p + 1 ? spline.Knots
				: Enumerable.Range(0, n + p + 1).Select(i => (double)System.Math.Min(System.Math.Max(i - p, 0), n - p)).ToList();
			double t0 = knots[p], t1 = knots[n];
			for (int s = 0; s <= Segments; s++)
				yield return Point(spline, knots, t0 + (t1 - t0) * s / Segments);
		}

		/// <summary>The point of parameter t, by de Boor's algorithm in homogeneous coordinates.</summary>
		private static DPoint Point(CADSpline spline, List<double> knots, double t)
		{
			int n = spline.ControlCount, p = spline.Degree;
			int k = p;
			while (k < n - 1 && t >= knots[k + 1])
				k++;
			double[][] d = new double[p + 1][];
			for (int j = 0; j <= p; j++)
			{
				DPoint c = spline.Controls[k - p + j];
				double w = spline.Weights.Count == n ? spline.Weights[k - p + j] : 1;
				d[j] = new[] { c.X * w, c.Y * w, c.Z * w, w };
			}
			for (int r = 1; r <= p; r++)
				for (int j = p; j >= r; j--)
				{
					int i = k - p + j;
					double den = knots[i + p - r + 1] - knots[i];
					double a = den == 0 ? 0 : (t - knots[i]) / den;
					for (int c = 0; c < 4; c++)
						d[j][c] = (1 - a) * d[j - 1][c] + a * d[j][c];
				}
			return new DPoint(d[p][0] / d[p][3], d[p][1] / d[p][3], d[p][2] / d[p][3]);
		}
	}
}
