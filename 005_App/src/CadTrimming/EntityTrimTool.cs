/*
 * Trims a CAD entity chosen by its entity type: lines, circles and arcs go to curve trimming,
 * polylines to polyline trimming, and splines are trimmed as a converted polyline.
 */
using CADImport;
using CADImport.Professional;

namespace CadTrimming
{
	internal class EntityTrimTool : TrimToolBase
	{
	public EntityTrimTool(CADImage image, CADPolyLine trimTool) : base(image, trimTool)
	{
	}
	public override bool Trim(CADEntity entityToTrim, DPoint mousePoint)
	{
		switch (entityToTrim.EntType)
		{
				case EntityType.Line:
					return this.TrimCurve(entityToTrim as CADLine, mousePoint);
				case EntityType.Polyline:
				case EntityType.LWPolyline:
					return TrimPolyline(entityToTrim as CADPolyLine, mousePoint);
				case EntityType.Circle:
				case EntityType.Arc:
					return this.TrimCurve(entityToTrim as CADCircle, mousePoint);
				case EntityType.Spline:
				{
					CADPolyLine polyline = Tool.ConvertSplineToPoly(entityToTrim as CADSpline);
					PrepareEntity(polyline);
					// The image changes only if trimming succeeds; otherwise the converted
					// polyline is dropped and the spline stays.
					if (TrimPolyline(polyline, mousePoint))
					{
						this.Image.RemoveEntity(entityToTrim);
						AddEntity(polyline);
						return true;
					}
					return false;
				}
		}
		// Any other entity type is left untouched and reported as not trimmed.
		return false;
	}
	}
}
