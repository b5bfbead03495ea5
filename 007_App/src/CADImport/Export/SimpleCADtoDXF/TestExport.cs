/*
 * Defines point and line figures that write themselves out as DXF entities. Each ExportAsDXF call
 * emits the entity name and subclass marker, then colour and coordinates, through a DXFExport
 * writer, reading from the data object inherited from DXFFigure. Property setters store clones, so
 * later changes to the caller's point do not move the figure.
 */
using System;

namespace CADImport.Export.SimpleCADtoDXF
{
        public class DXFPixel :DXFFigure
        {
            override public void ExportAsDXF(DXFExport ADXFExport)
            {
                ADXFExport.AddName("POINT","AcDbPoint");
                ADXFExport.AddColor(data);
                // Group code 10 carries the point's coordinates.
                ADXFExport.Add3DPoint(10,data.point);        	
            }

	        public DXFPixel()
	        	{}

	        public DXFPixel(DXFData aData):base(aData)
            	{}
            public DXFPoint Point
            {
        		get
        			{return data.point;}
        		set
					{data.point = (DXFPoint)value.Clone();}
            }
        }
        public class DXFLine :DXFFigure,ICloneable
        {
        	
            public object Clone()
            {
            	// Only the two endpoints are copied into the new line, each as its own clone.
            	DXFLine res = new DXFLine();
                res.StartPoint = (DXFPoint)this.StartPoint.Clone();            
                res.EndPoint = (DXFPoint)this.EndPoint.Clone();
                return res;
            }


            override public void ExportAsDXF(DXFExport ADXFExport)
            {
                ADXFExport.AddName("LINE","AcDbLine");
                ADXFExport.AddColor(data);
                ADXFExport.AddThickness(data);                
        		ADXFExport.AddLTypeScale();        		
                ADXFExport.Add3DPoint(10,data.point);        	
                // The end point goes out under code 11, after the start point under code 10.
                ADXFExport.Add3DPoint(11,data.point1);
            }
       
	        public DXFLine()
	        	{}
	        	
	        public DXFLine(DXFData aData):base(aData)
            	{}
            	
            /// <summary>
            /// Maps to data.point, the same field exported with code 10.
            /// </summary>
            public DXFPoint StartPoint
            {
        		get
        			{return data.point;}
        		set
					{data.point = (DXFPoint)value.Clone();}
            }

            public DXFPoint EndPoint
            {
        		get
        			{return data.point1;}
        		set
					{data.point1 = (DXFPoint)value.Clone();}
            }
        }
}
