/*
 * Dispatches a trim request by entity type, with the click point passed along. Lines, circles and
 * arcs go to TrimCurve and both polyline kinds go to TrimPolyline. Splines are first converted to
 * a polyline, and any other type returns false.
 */
using CADImport;
using CADImport.Professional;

namespace CadTrimming
{
    class EntityTrimmer : TrimToolBase
    {
        public EntityTrimmer(CADImage image, CADPolyLine trimTool) : base(image, trimTool) { }

        public override bool Trim(CADEntity entityToTrim, DPoint mousePoint)
        {
            switch (entityToTrim.EntType)
            {
                case EntityType.Line:
                    return TrimCurve(entityToTrim as CADLine, mousePoint);
                case EntityType.Polyline:
                case EntityType.LWPolyline:
                    return TrimPolyline(entityToTrim as CADPolyLine, mousePoint);
                case EntityType.Circle:
                case EntityType.Arc:
                    return TrimCurve(entityToTrim as CADCircle, mousePoint);
                case EntityType.Spline:
                    // A spline is trimmed as its polyline approximation, so a successful trim
                    // turns the curve into segments.
                    CADPolyLine poly = Tool.ConvertSplineToPoly(entityToTrim as CADSpline);
                    PrepareEntity(poly);
                    // On failure the spline stays in the image and false is returned. On success
                    // the original spline is removed and the trimmed polyline added in its place.
                    if (TrimPolyline(poly, mousePoint))
                    {
                        Image.RemoveEntity(entityToTrim);
                        AddEntity(poly);
                        return true;
                    }
                    return false;
                default:
                    return false;
            }
        }
    }
}
