/*
 * Writes a DXF text that holds only an ENTITIES section. SaveToStream passes itself to each
 * DXFFigure's ExportAsDXF, and the figure writes its entity through the public Add helpers, which
 * all end in AddString. The writer field is the only shared state and is set only while
 * SaveToStream runs, so the helpers work only from inside a figure's export.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace CADImport.Export.SimpleCADtoDXF
{
        /// <summary>
        /// A point of a simple figure.
        /// </summary>
        public class DXFPoint :ICloneable
        {
            public double X;
            public double Y;
            public double Z;

	        public DXFPoint()
	        	{}

	        public DXFPoint(double x, double y, double z)
            	{X = x; Y = y; Z = z;}

            public object Clone()
            {
            	return new DXFPoint(X, Y, Z);
            }
        }

        /// <summary>
        /// What a figure exports: point is the position (or start), point1 the end.
        /// </summary>
        public class DXFData
        {
            public DXFPoint point = new DXFPoint();
            public DXFPoint point1 = new DXFPoint();
            public Color color = CADConst.clByLayer;
            public double thickness;
        }

        public abstract class DXFFigure
        {
            /// <summary>
            /// The second constructor keeps the given reference, so figures built from one DXFData
            /// share it. The first constructor gives each figure its own data, with both points at
            /// the origin and the colour ByLayer.
            /// </summary>
            public DXFData data;

	        public DXFFigure()
	        	{data = new DXFData();}

	        public DXFFigure(DXFData aData)
	        	{data = aData;}

            abstract public void ExportAsDXF(DXFExport ADXFExport);
        }

        /// <summary>
        /// Writes simple figures as DXF group code / value pairs.
        /// </summary>
        public class DXFExport
        {
            private TextWriter writer;

            /// <summary>
            /// Writes an ENTITIES section holding each figure, then EOF.
            /// </summary>
            public void SaveToStream(Stream stream, IEnumerable<DXFFigure> figures)
            {
                // leaveOpen is true, so the caller's stream stays open afterwards; ASCII encoding
                // turns any non-ASCII character into '?'.
                writer = new StreamWriter(stream, Encoding.ASCII, 1024, true);
                AddString(0, "SECTION");
                AddString(2, "ENTITIES");
                foreach (DXFFigure figure in figures)
                    figure.ExportAsDXF(this);
                AddString(0, "ENDSEC");
                AddString(0, "EOF");
                // The writer is never disposed, so without this flush the buffered pairs would not
                // reach the stream.
                writer.Flush();
                writer = null;
            }

            /// <summary>
            /// Starts an entity: code 0 must come first, and every entity is put on layer 0.
            /// </summary>
            public void AddName(string name, string subclass)
            {
                AddString(0, name);
                AddString(100, "AcDbEntity");
                AddString(8, "0");
                AddString(100, subclass);
            }

            public void AddColor(DXFData data)
            {
                AddString(62, ColorToDXF(data.color).ToString(CultureInfo.InvariantCulture));
            }

            public void AddThickness(DXFData data)
            {
                AddDouble(39, data.thickness);
            }

            public void AddLTypeScale()
            {
                AddDouble(48, 1);
            }

            /// <summary>
            /// The Y and Z group codes are the X code plus 10 and plus 20, so code 10 writes 10,
            /// 20, 30 and code 11 writes 11, 21, 31.
            /// </summary>
            public void Add3DPoint(int code, DXFPoint point)
            {
                AddDouble(code, point.X);
                AddDouble(code + 10, point.Y);
                AddDouble(code + 20, point.Z);
            }

            /// <summary>
            /// 256 for ByLayer, else the index (1..255) of the nearest colour of the index palette.
            /// </summary>
            public static int ColorToDXF(Color color)
            {
                // Color's == also compares whether a colour is named, so a colour with the same
                // ARGB values that was made another way does not count as ByLayer.
                if (color == CADConst.clByLayer)
                    return 256;
                int best = 1;
                int bestDistance = int.MaxValue;
                // Index 0 is never tried, the strict < keeps the lowest index on a tie, and alpha
                // is ignored.
                for (int i = 1; i < 256; i++)
                {
                    Color c = CADConverter.IntToColor(i);
                    int dr = c.R - color.R, dg = c.G - color.G, db = c.B - color.B;
                    // This is the squared RGB distance, at most 3 × 255² = 195075, so int cannot
                    // overflow; (250, 10, 0) against (255, 0, 0) gives 25 + 100 + 0 = 125.
                    int distance = dr * dr + dg * dg + db * db;
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        best = i;
                    }
                }
                return best;
            }

            private void AddDouble(int code, double value)
            {
                // The invariant culture keeps '.' as the decimal separator whatever the machine's
                // culture, so 0.5 is written as 0.5, never 0,5.
                AddString(code, value.ToString(CultureInfo.InvariantCulture));
            }

            private void AddString(int code, string value)
            {
                writer.WriteLine(code.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine(value);
            }
        }
}
