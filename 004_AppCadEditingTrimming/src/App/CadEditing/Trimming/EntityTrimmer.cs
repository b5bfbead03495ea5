/*
 * Routes a trim request by entity type: lines, circles and arcs get a curve trim, polylines a
 * polyline trim, and splines are trimmed as a converted polyline.
 */
using CADImport;
using CADImport.Professional;

namespace App.CadEditing.Trimming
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
                    CADPolyLine buf = Tool.ConvertSplineToPoly(entityToTrim as CADSpline);
                    PrepareEntity(buf);
                    // The converted polyline replaces the spline only when its trim succeeds; on
                    // failure the spline stays in the image.
                    if (TrimPolyline(buf, mousePoint))
                    {
                        Image.RemoveEntity(entityToTrim);
                        AddEntity(buf);
                        return true;
                    }
                    return false;
                // Any other entity type is left untouched and reports false.
                default: return false;
            }
        }
    }
}
