/*
 * Trims a CAD entity against the polyline given to the constructor, picking a trim routine by
 * entity type, and swaps splines for a converted polyline only when trimming succeeds.
 */
using CADImport;
using Professional = CADImport.Professional;

namespace App.CadEditing
{
    internal class CadTrimTool : TrimToolBase
    {
        #region constructor
        public CadTrimTool(CADImage image, CADPolyLine trimTool) :
            base(image, trimTool)
        {
        }
        #endregion

        #region Methodes

        public override bool Trim(CADEntity entityToTrim, DPoint mousePoint)
        {
            switch (entityToTrim.EntType)
            {
                case EntityType.Line:
                    return TrimCurve(entityToTrim as CADLine, mousePoint);

                case EntityType.Polyline:

                case EntityType.LWPolyline:
                    // Both polyline kinds share the polyline routine.
                    return TrimPolyline(entityToTrim as CADPolyLine, mousePoint);

                case EntityType.Circle:

                case EntityType.Arc:
                    // Circles and arcs both go through the curve routine as CADCircle.
                    return TrimCurve(entityToTrim as CADCircle, mousePoint);

                case EntityType.Spline:
                    // A spline is trimmed as a polyline conversion, prepared before trimming.
                    CADPolyLine crvNew = Professional.Tool.ConvertSplineToPoly(entityToTrim as CADSpline);
                    PrepareEntity(crvNew);

                    if (TrimPolyline(crvNew, mousePoint))
                    {
                        // The original spline is removed and replaced only on success; on failure
                        // it stays in the image.
                        Image.RemoveEntity(entityToTrim);
                        AddEntity(crvNew);

                        return true;
                    }
                    else
                        return false;

                default:
                    // Any other entity type is left alone and reports false.
                    return false;

            }

        }

        #endregion

    }

}
