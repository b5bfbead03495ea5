/*
 * Trims a picked CAD entity against the polyline trim tool, choosing a routine by entity type.
 * Splines are converted to a polyline first, and that polyline replaces the spline only when the
 * trim succeeds.
 */
using CADImport;
using Professional = CADImport.Professional;

namespace CadTrimming
{
    internal class EntityTrimmer : TrimToolBase
    {
        public EntityTrimmer(CADImage image, CADPolyLine trimTool) : base(image, trimTool)
        {
        }



        /// <summary>
        /// Returns true only when the chosen routine reports a trim. Entity types not listed fall
        /// through and return false.
        /// </summary>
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
                    var poly = Professional.Tool.ConvertSplineToPoly(entityToTrim as CADSpline);
                    PrepareEntity(poly);
                    // The spline is removed only after a successful trim, so a failed attempt
                    // keeps the original spline in the image.
                    if (TrimPolyline(poly, mousePoint))
                    {
                        Image.RemoveEntity(entityToTrim);
                        AddEntity(poly);
                        return true;
                    }
                    return false;
            }
            return false;
        }

    }
}
