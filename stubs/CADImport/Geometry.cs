// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System;

namespace CADImport
{
	public struct DPoint
	{
		public double X, Y, Z;

		public static readonly DPoint Empty = new DPoint(0, 0, 0);

		public DPoint(double x, double y, double z)
		{
			X = x; Y = y; Z = z;
		}

		/// <summary>True when the extrusion direction is other than the Z axis.</summary>
		public static bool Extruded(DPoint extrusion)
		{
			return !(extrusion.X == 0 && extrusion.Y == 0 && (extrusion.Z == 1 || extrusion.Z == 0));
		}

		public static bool operator ==(DPoint a, DPoint b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
		public static bool operator !=(DPoint a, DPoint b) { return !(a == b); }
		public override bool Equals(object obj) { return obj is DPoint && this == (DPoint)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
	}

	public struct CAD2DPoint
	{
		public double X, Y;

		public static readonly CAD2DPoint Empty = new CAD2DPoint(0, 0);

		public CAD2DPoint(double x, double y)
		{
			X = x; Y = y;
		}

		public CAD2DPoint(DPoint point) : this(point.X, point.Y)
		{
		}
	}

	public struct DRect
	{
		public double left, top, right, bottom, z1, z2;

		public DRect(double left, double top, double right, double bottom, double z1, double z2)
		{
			this.left = left; this.top = top; this.right = right; this.bottom = bottom; this.z1 = z1; this.z2 = z2;
		}

		public double Width { get { return right - left; } }
		public double Height { get { return top - bottom; } }
		public DPoint Center { get { return new DPoint((left + right) / 2, (top + bottom) / 2, (z1 + z2) / 2); } }
	}

	public class CADMatrix
	{
		/// <summary>A 4x4 matrix in column-major order; identity when new.</summary>
		public double[] Data = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
	}

	public static class CADMath
	{
		public static double Radian(double degrees)
		{
			return degrees * Math.PI / 180.0;
		}
	}

	public static class CADExtrusion
	{
		/// <summary>Takes a point from the object coordinate system of an extrusion direction to world
		/// coordinates (the arbitrary axis algorithm of the DXF format).</summary>
		public static void DoExtrusion(ref DPoint point, DPoint extrusion)
		{
			double len = Math.Sqrt(extrusion.X * extrusion.X + extrusion.Y * extrusion.Y + extrusion.Z * extrusion.Z);
			if (len == 0)
				return;
			DPoint n = new DPoint(extrusion.X / len, extrusion.Y / len, extrusion.Z / len);
			DPoint ax = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64
				? Cross(new DPoint(0, 1, 0), n) : Cross(new DPoint(0, 0, 1), n);
			double l = Math.Sqrt(ax.X * ax.X + ax.Y * ax.Y + ax.Z * ax.Z);
			ax = new DPoint(ax.X / l, ax.Y / l, ax.Z / l);
			DPoint ay = Cross(n, ax);
			point = new DPoint(point.X * ax.X + point.Y * ay.X + point.Z * n.X,
				point.X * ax.Y + point.Y * ay.Y + point.Z * n.Y,
				point.X * ax.Z + point.Y * ay.Z + point.Z * n.Z);
		}

		private static DPoint Cross(DPoint a, DPoint b)
		{
			return new DPoint(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}
	}
}
