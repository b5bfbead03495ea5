/*
 * Writes a CADImage drawing as ASCII DXF text, where each item is a group-code line followed by a
 * value line. SaveToStream fixes the section order (header, classes, tables, blocks, entities,
 * objects, EOF). All output goes through the shared StreamWriter sw into a memory buffer, which is
 * copied to the caller's stream at the end. Handles come from NextHandle, counting up from the
 * converter's highest handle. blockHandles gives each block one handle when its BLOCK_RECORD is
 * written, so tables must come before the blocks, entities and objects that refer to blocks.
 * Fields such as ownerTag, isPaperSpace and hasActiveViewport change how the shared writers behave
 * while a section is written.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using ConvSection = CADImport.FaceModule.ConvSection;

namespace CADImport.Export.DirectCADtoDXF
{
	/// <summary>
	/// Reads the drawing through awu, mostly through its Converter, and writes the DXF text through
	/// sw. Every Write method assumes SaveToStream has already created sw.
	/// </summary>
	public class CADtoDXF : CADExport
	{
		private static string BlockRecordName = "BLOCK_RECORD";
		private static string AppIdName = "APPID";
		private static string AcadAppName = "ACAD";
		private static string DimStyleName = "DIMSTYLE";
		/// <summary>
		/// Largest number of characters WriteLongString puts in one group before it starts the
		/// next. Escape sequences count as one character each when chunks are cut.
		/// </summary>
		private static int MaxTextLength = 250;
		private static string TitleVar = "$TITLE";
		private static string SubjectVar = "$SUBJECT";
		private static string AuthorVar = "$AUTHOR";
		private static string KeywordsVar = "$KEYWORDS";
		private static string CommentsVar = "$COMMENTS";
		private static string LastSavedByVar = "$LASTSAVEDBY";
		private static string CustomPropertyTagVar = "$CUSTOMPROPERTYTAG";
		private static string CustomPropertyVar = "$CUSTOMPROPERTY";
		/// <summary>
		/// Indexed by (int)EntityType + 1, in step with DxfSubClassNames. Index 6 is POLYLINE,
		/// which WritePolyline uses directly. Empty entries give an empty entity name.
		/// </summary>
		private static string[] DxfEntityNames = new string[] { "#ENTITY", "LINE", "SOLID", "CIRCLE", "ARC", "ELLIPSE", "POLYLINE", "LWPOLYLINE", "SPLINE", "INSERT", "DIMENSION", "MTEXT", "TEXT", "ATTDEF", "ATTRIB", "3DFACE", "POINT", "HATCH", "VIEWPORT", "LEADER", "HATCH", "HATCH", "IMAGE", "HATCH", "MPOLYGON", "REGION", "3DSOLID", "BODY", "LWPOLYLINE", "HATCH", "OLE2FRAME", "POLYLINE", "TRACE", "INSERT", "ACAD_TABLE", "SHAPE", "HELIX", "", "", "", "", "WIPEOUT", "TOLERANCE", "MLINE", "XREF", "ACAD_PROXY_ENTITY", "", "", "", "#PATTERN", "HATCH", "ARC_DIMENSION", "LARGE_RADIAL_DIMENSION", "SURFACE", "MESH", "RAY", "XLINE" };
		/// <summary>
		/// Subclass names for the same index as DxfEntityNames. StartRecordSubClass prefixes each
		/// with AcDb, so index 6 gives AcDb3dPolyline.
		/// </summary>
		private static string[] DxfSubClassNames = new string[] { "#Entity", "Line", "Trace", "Circle", "Circle", "Ellipse", "3dPolyline", "Polyline", "Spline", "BlockReference", "Dimension", "MText", "Text", "Text", "Text", "Face", "Point", "Hatch", "Viewport", "Leader", "Hatch", "Hatch", "RasterImage", "Hatch", "MPolygon", "ModelerGeometry", "ModelerGeometry", "ModelerGeometry", "Polyline", "Hatch", "Ole2Frame", "Polyline", "Trace", "MInsertBlock", "Table", "Shape", "Spline", "", "", "", "", "Wipeout", "Fcf", "Mline", "Xref", "ProxyEntity", "", "", "", "#Pattern", "Hatch", "Dimension", "Dimension", "Surface", "SubDMesh", "Ray", "Xline" };

		/// <summary>
		/// Built by the constructors only when their Protection check matches. When it is set, it
		/// is written as an extra block and inserted nine times over model space by WriteEntities.
		/// </summary>
		internal CADBlock watermarkBlock;
		/// <summary>
		/// Group code for an object's own handle. It is 5 normally and is switched to 105 while the
		/// DIMSTYLE table records are written.
		/// </summary>
		private int ownerTag;
		/// <summary>
		/// Last handle given out. It starts at the converter's MaxHandle, so new handles continue
		/// above the drawing's existing ones; MaxHandle 0x2F gives 0x30 first.
		/// </summary>
		private ulong lastHandle;
		/// <summary>
		/// Key used in blockHandles when a block record is written for a null block. It is created
		/// and disposed within SaveToStream.
		/// </summary>
		private CADBlock emptyBlock;
		/// <summary>
		/// Handle that WriteMLine gives to the STANDARD multiline style when the drawing has none.
		/// WriteObjects reuses it, so the MLINESTYLE object matches the references already written.
		/// It stays zero until needed.
		/// </summary>
		private ulong defaultMLineStyleHandle;
		/// <summary>
		/// Set by WriteViewport when a viewport with ID 1 is written. WriteLayoutEntities resets it
		/// for each layout and adds a viewport when it stays false.
		/// </summary>
		private bool hasActiveViewport;
		/// <summary>
		/// When true, WriteEntityBase adds group 67 = 1 to each entity header. It is set from the
		/// layout being written.
		/// </summary>
		private bool isPaperSpace;
		/// <summary>
		/// Single writer for all output. It is created in SaveToStream, so every Write method needs
		/// SaveToStream to be running.
		/// </summary>
		private StreamWriter sw;
		/// <summary>
		/// Written as a 999 comment line at the top of the file when it is not empty. SetDXFComment
		/// replaces it.
		/// </summary>
		private string dxfComment = "Created in CAD .NET, a product by Example Vendor Ltd. www.vendor.example";
		/// <summary>
		/// Map from block to handle, filled by WriteBlockRecord and read by GetHandle. A block
		/// without an entry is referred to with handle 0.
		/// </summary>
		private Dictionary<CADBlock, ulong> blockHandles = new Dictionary<CADBlock, ulong>();
		/// <summary>
		/// Defaults to ACR2000. Through the setter, only the four versions it accepts can be stored
		/// here.
		/// </summary>
		private DWGVersion version = DWGVersion.ACR2000;

		public DWGVersion Version
		{
			get { return version; }
			// Values other than ACR2000, ACR2004, ACR2007 and ACR2010 are ignored and keep the
			// current version, so setting ACR14 leaves ACR2000.
			set
			{
				if (value != DWGVersion.ACR2000 && value != DWGVersion.ACR2004 &&
					value != DWGVersion.ACR2007 && value != DWGVersion.ACR2010)
					return;
				version = value;
			}
		}

        internal string XDataAppName { get; set; }
        /// <summary>
        /// Recomputed on each read. Output before 2007 with no stored code page falls back to the
        /// system ANSI code page.
        /// </summary>
        public int CodePage => GetCodePage();

		/// <summary>
		/// Called with a block and the name it is written under. Block records and block
		/// definitions both use IterateBlockNames, so they visit the same blocks in the same order.
		/// </summary>
		internal delegate void BlockVisitor(CADBlock block, string name);

		/// <summary>
		/// Sets the handle counter. When Protection.bnh is below 1, img.sg is set, or
		/// Protection.bnp is empty, it builds watermarkBlock with one light gray MText entity. A
		/// bnh above 0 selects the other text and a height of 0.06.
		/// </summary>
		public CADtoDXF(CADImage img) : base(img)
		{
			ownerTag = 5;
			lastHandle = awu.Converter.MaxHandle;
            int lic = Protection.bnh;
            if (lic < 1 || img.sg || Protection.bnp == string.Empty)
            {
                watermarkBlock = new CADBlock();
                watermarkBlock.Name = "defender";
                watermarkBlock.LineWeight = 0;
                CADMText t = new CADMText();
                t.RectWidth = 0.5f; t.LineSpacingFactor = 1f;
                t.LineWeight = 0; t.Height = 0.05; t.Color = Color.LightGray;
                t.Text = CADConst.fqn;
                if (lic > 0) { t.Text = "Enterprise license is required"; t.Height = 0.06f; }
                watermarkBlock.AddEntity(t);
            }
            // This constructor has no version parameter, so this passes the field's own value
            // through the setter and keeps ACR2000.
            Version = version;
		}

		/// <summary>
		/// Same setup as the other constructor, with the two texts held as constants. The version
		/// argument goes through the setter, so an unsupported value leaves ACR2000.
		/// </summary>
		public CADtoDXF(CADImage img, DWGVersion version = DWGVersion.ACR2000)
			: base(img)
		{
			ownerTag = 5;
			lastHandle = awu.Converter.MaxHandle;
            int lic = Protection.bnh;
            if (lic < 1 || img.sg || Protection.bnp == string.Empty)
            { 
                const string Defend1 = "Trial version CAD .NET - www.vendor.example";
                const string Defend2 = "Enterprise license is required";

                watermarkBlock = new CADBlock();
                watermarkBlock.Name = "defender";
                watermarkBlock.LineWeight = 0;
                CADMText t = new CADMText();
                t.RectWidth = 0.5f; t.LineSpacingFactor = 1f;
                t.LineWeight = 0; t.Height = 0.05; t.Color = Color.LightGray;
                t.Text = Defend1;
                if (lic > 0) { t.Text = Defend2; t.Height = 0.06f; }
                watermarkBlock.AddEntity(t);
            }
            Version = version;
		}

		#region  SaveToFile

		/// <summary>Saves current drawing as dxf file to stream.</summary>
		/// <param name="wr">target stream.</param>
		public override void SaveToStream(System.IO.Stream wr)
		{
			// Everything is written to memory first because WriteEOF seeks back into the output to
			// fill in $HANDSEED, which needs a seekable stream.
			MemoryStream sm = new MemoryStream();
			// Version 2007 and later are written as UTF-8 without a byte order mark, and
			// EncodeString then leaves text unchanged above 2004. Earlier versions use the drawing
			// code page.
			if (Version >= DWGVersion.ACR2007)
			{
				UTF8Encoding enc = new UTF8Encoding(false);
				sw = new StreamWriter(sm, enc);
			}
			else
				sw = new StreamWriter(sm, Encoding.GetEncoding(CodePage));
            // Created before the tables so that WriteBlockRecord has a key for a null model or
            // paper space block.
            emptyBlock = new CADBlock();
			// The order matters. Block records in TABLES assign the handles that BLOCKS, ENTITIES
			// and OBJECTS look up through GetHandle. The returned position of the $HANDSEED value
			// is filled in last.
			long ndx = WriteHeader();
			WriteClasses();
			WriteTables();
			WriteBlocks();
			WriteEntities();
			WriteObjects();
			WriteEOF(ndx);
			// Copies the whole buffer to the caller's stream; that stream is not closed here.
			sm.WriteTo(wr);
			sm.Close();
			sm.Dispose();
            emptyBlock.Dispose();
            emptyBlock = null;
		}

		internal ulong NextHandle()
		{
			// No handle is reused during a save. Each call uses up one handle, including calls
			// made only for a default record.
			lastHandle += 1;
			return lastHandle;
		}

		/// <summary>
		/// Writes the EOF marker. When a $HANDSEED placeholder was recorded, it then seeks back to
		/// it and rewrites the code 5 line with the next handle as 16 hex digits. The placeholder
		/// was 0 padded to 16 characters, so the new value overwrites it byte for byte; 0x1A3
		/// becomes 00000000000001A3.
		/// </summary>
		private void WriteEOF(long Index)
		{
			StartRecord("EOF");
			if (Index > 0)
			{
				// AutoFlush was turned on in WriteHeader, so the base stream position matches the
				// text written and this write lands on the placeholder.
				sw.BaseStream.Seek(Index, SeekOrigin.Begin);
				WriteString(5, NextHandle().ToString("X16"));
			}
		}

		#endregion

		#region Objects

		/// <summary>
		/// Writes one LAYOUT object owned by the layout dictionary, where num is the 1-based order
		/// given by WriteObjects. Limits come from the layout's box, with 14 and 15 as 3D extents
		/// using z1 and z2. Group 330 points to the layout's paper space block record, so that
		/// record must already be written or the handle is 0.
		/// </summary>
		private void WriteLayout(CADLayout layout, ulong owner, int num)
		{
			WriteString(0, "LAYOUT");
			WriteEntity(layout, owner);
			StartRecordSubClass("PlotSettings");
			StartRecordSubClass("Layout");
			WriteString(1, EncodeString(layout.Name));
			WriteInt16(70, layout.bpc);
			WriteInt16(71, num);
			DRect bb = layout.Box;
			WritePoint2D(10, new CAD2DPoint(bb.left, bb.bottom));
			WritePoint2D(11, new CAD2DPoint(bb.right, bb.top));
			WritePoint(12, DPoint.Empty);
			WritePoint(14, new DPoint(bb.left, bb.bottom, bb.z1));
			WritePoint(15, new DPoint(bb.right, bb.top, bb.z2));
			WriteDouble(146, 0);		//	Elevation - 0
			WritePoint(13, DPoint.Empty);
			WritePoint(16, new DPoint(1, 0, 0));
			WritePoint(17, new DPoint(0, 1, 0));
			WriteInt16(76, 0);
			WriteHex16(330, GetHandle(layout.PaperSpaceBlock));
			WriteExtendedData(layout);
		}

		/// <summary>
		/// Writes the root dictionary and its named entries first, then each named dictionary
		/// object, the multiline styles, the layouts, the objects from awu.sv.afw and the image
		/// definitions. Dictionary entries are written before the objects they name, using handles
		/// taken in advance from NextHandle.
		/// </summary>
		private void WriteObjects()
		{
			int LayoutsCount = awu.LayoutsCount;
			WriteSection("OBJECTS");
			ulong IDMLStyleDic;
			// The root dictionary has no owner. Its entries follow as 3/350 pairs from the
			// WriteRecord calls below.
			ulong OwnerD = WriteDicRecord(NextHandle(), 0);
			ulong IDGroup, IDMaterial, IDWipeVar;
			ulong IDLayoutDic = 0;
			IDGroup = WriteRecord(AcadAppName + "_GROUP", NextHandle(), false);
			IDMaterial = WriteRecord(AcadAppName + "_MATERIAL", NextHandle(), false);
			IDWipeVar = WriteRecord(AcadAppName + "_WIPEOUT_VARS", NextHandle(), false);
			IDMLStyleDic = WriteRecord(AcadAppName + "_MLINESTYLE", NextHandle(), false);
			if (version > DWGVersion.ACR14 && LayoutsCount >= 1)
			{
				// The layout dictionary reuses the handle of the drawing's Layouts section when it
				// has one, so existing references to it keep pointing at it.
				IDLayoutDic = awu.Converter.GetSection(ConvSection.Layouts).Handle;
				if (IDLayoutDic == 0)
					IDLayoutDic = NextHandle();
				WriteRecord("ACAD_LAYOUT", IDLayoutDic, false);
			}
			WriteDicRecord(IDGroup, OwnerD);
			WriteDicRecord(IDMaterial, OwnerD);
			WriteRecord("WIPEOUTVARIABLES", "WipeoutVariables", IDWipeVar, OwnerD);
			// Group 70 is 1 when wipeout frames are shown, the negation of IsHideWipeouts.
			WriteInt16(70, Convert.ToInt32(!awu.Converter.IsHideWipeouts));
			CADEntityCollection mlineList = awu.sv.GetSection(ConvSection.MLine).Entities;
			int countMLstyles = mlineList.Count;
            WriteDicRecord(IDMLStyleDic, OwnerD);
            // With no styles in the drawing, a STANDARD style with two elements at offsets 0.5 and
            // -0.5 is made. Its handle is the one WriteMLine already gave out, if any, which works
            // because ENTITIES is written before OBJECTS.
            if (countMLstyles == 0)
			{
				// make default
				IDMLStyleDic = WriteRecord("STANDARD", defaultMLineStyleHandle != 0 ? defaultMLineStyleHandle : NextHandle(), false);
				WriteRecord("MLINESTYLE", "MlineStyle", IDMLStyleDic, 0);
				WriteString(2, "STANDARD");
				WriteInt16(70, 0);
				WriteString(3, "");
				WriteInt16(62, 256);
				WriteDouble(51, 90);
				WriteDouble(52, 90);
				WriteInt16(71, 2);
				WriteDouble(49, 0.5);
				WriteInt16(62, 256);
				WriteString(6, CADConst.frw);
				WriteDouble(49, -0.5);
				WriteInt16(62, 256);
				WriteString(6, CADConst.frw);
			}
			else
			{
				CADMLineStyle cms = null;
				CADEntity ent = null;
				// The first pass writes a dictionary entry for each style and the second writes
				// the MLINESTYLE objects. The entries must follow the dictionary header before any
				// other object starts.
				for (int ii = 0; ii < countMLstyles; ii++)
				{
					ent = mlineList[ii];
					if (ent is CADMLineStyle)
						WriteRecord(ent, false);
				}
				for (int ij = 0; ij < countMLstyles; ij++)
				{
					ent = awu.Converter.GetSection(ConvSection.MLine).Entities[ij];
					if (ent is CADMLineStyle)
					{
						cms = ent as CADMLineStyle;
						WriteRecord("MLINESTYLE", "MlineStyle", ent.Handle, IDMLStyleDic);
						WriteString(2, cms.Name);
						WriteInt16(70, (int)cms.Flags);
						WriteString(3, "");
						WriteInt16(62, this.GetACICodeOrRGB(cms.Color));
						WriteDouble(51, 90);
						WriteDouble(52, 90);
						WriteInt16(71, cms.Count);
						// Each element writes its offset, colour and linetype name. An element
						// without a linetype gets an empty name.
						for (int ik = 0; ik < cms.Count; ik++)
						{
							CADMLineEntry cme = cms.Entries[ik] as CADMLineEntry;
							WriteDouble(49, cme.Offset);
							WriteInt16(62, this.GetACICodeOrRGB(cme.Color));
							WriteString(6, GetItemName(cme.LineType, ""));
						}
					}
				}
			}
			if (IDLayoutDic != 0)
			{
				WriteDicRecord(IDLayoutDic, 0);
				// 281 = 1 is the duplicate record cloning flag of the layout dictionary.
				WriteInt16(281, 1);

                // A single layout leaves the layout dictionary without entries. With two or more
                // layouts, the entries are written first and then each LAYOUT object, numbered
                // from 1.
                if (LayoutsCount > 1 || version <= DWGVersion.ACR14)
                {
					for (int k = 0; k < LayoutsCount; k++)
					{
						WriteRecord(awu.Converter.Layouts[k], false);
					}
					for (int i = 0; i < LayoutsCount; i++)
					{
						WriteLayout(awu.Converter.Layouts[i], IDLayoutDic, i + 1);
					}
				}
			}
			// A copy of awu.sv.afw, so removing the root entry does not change the list it came
			// from.
			List<KeyValuePair<ulong, ab.hd>> LObjRec = new List<KeyValuePair<ulong, ab.hd>>();
			LObjRec.AddRange(awu.sv.afw);
			// The first dictionary with no owner handle (cnl 0) is removed because the root
			// dictionary has been written above. The break means only one entry is removed.
			for (int iR = 0; iR < LObjRec.Count; iR++)
			{
				KeyValuePair<ulong, ab.hd> xRec = LObjRec[iR];
				if (xRec.Value.cnl == 0)
				{
					if (xRec.Value.cnp == SpecialType.Dictionary)
					{
						LObjRec.RemoveAt(iR);
						break;
					}
				}
			}

			// Each object is written by the writer for its cnp kind. Any kind not listed is
			// written as an Xrecord.
			for (int i = 0; i < LObjRec.Count; i++)
			{
				ab.hd ent = LObjRec[i].Value;
				switch (ent.cnp)
				{
					case SpecialType.Dictionary:
						WriteDicObject(ent as ab.hf);
						break;
					case SpecialType.SpatialFilter:
						WriteSpFilter(ent as ab.he);
						break;
					case SpecialType.Scale:
						WriteScale(ent as ab.hg);
						break;
					case SpecialType.MtextContextData:
						WriteCData(ent as ab.hh);
						break;
					default:
						WriteNonGraphObj(ent);
						break;
				}
			}
			// images
			for (int iImg = 0; iImg < awu.sv.ImageDefs.Count; iImg++)
				WriteImageDef(iImg);
			WriteSectionEnd();
		}

		private string GetItemName(CADEntity item, string def)
		{
			if (item != null)
				return item.EntName;
			return def;
		}

		#region  WriteRecordObj
        /// <summary>
        /// Writes one dictionary entry: the name under 3 and the handle under 350 for a soft owner
        /// or 360 for a hard owner. It returns the handle so callers can keep it.
        /// </summary>
        private ulong WriteRecord(string name, ulong handle, bool hardOwner = false)
        {
			WriteString(3, name);
			WriteHex16(hardOwner ? 360 : 350, handle);
			return handle;
		}

		private ulong WriteRecord(CADEntity cADEntity, bool hardOwner = false)
		{
			return WriteRecord(cADEntity.EntName, cADEntity.Handle, hardOwner);
		}

		/// <summary>
		/// Starts an object record followed by its AcDb subclass. An ownerHandle of 0 leaves out
		/// the 330 owner line.
		/// </summary>
		private ulong WriteRecord(string type, string subclass, ulong handle, ulong ownerHandle = 0)
		{
			WriteRecord(type, handle, ownerHandle);
			StartRecordSubClass(subclass);
			return handle;
		}

		private ulong WriteDicRecord(ulong handle, ulong ownerHandle = 0)
		{
			return WriteRecord("DICTIONARY", "Dictionary", handle, ownerHandle);
		}

		/// <summary>
		/// The group code for the handle is ownerTag, so records started while the DIMSTYLE table
		/// is written use 105.
		/// </summary>
		private void WriteRecord(string type, ulong handle, ulong ownerHandle)
		{
			StartRecord(type);
			WriteHex16(ownerTag, handle);
			if (ownerHandle != 0)
				WriteHex16(330, ownerHandle);
		}

		private void StartRecord(string type)
		{
			WriteString(0, type);
		}
		#endregion

		#endregion

		#region Entities section

		/// <summary>
		/// Writes model space entities first, then the watermark tiles, then the paper space layout
		/// chosen by GetPaperSpace. isPaperSpace is cleared at the end so it does not affect later
		/// writers.
		/// </summary>
		private void WriteEntities()
		{
			WriteSection("ENTITIES");
			WriteLayoutEntities(awu.Layouts[0]);
			if (watermarkBlock != null)
			{
				DRect box = awu.Layouts[0].Box;
				// A 3 by 3 grid over the model space box. A box of 0..300 by 0..150 gives cells of
				// 100 by 50, shiftX 50 and shiftY 12.5, so the first insert is at (50, 137.5),
				// scaled to 100 by 50 and turned 315 degrees.
				int count = 3;
				double shiftX = (box.right - box.left) / count / 2d;
				double shiftY = (box.top - box.bottom) / count / 4d;
				DPoint cell = new DPoint((box.right - box.left) / count, (box.top - box.bottom) / count, (box.z2 - box.z1) / count);
				for (int col = 0; col < count; col++)
				{
					for (int row = 0; row < count; row++)
					{
						CADInsert insert = new CADInsert();
						insert.Angle = 315f;
						insert.Block = watermarkBlock;
						insert.Scale = new DPoint(cell.X, cell.Y, 1d);
						insert.Point = new DPoint(box.left + col * cell.X + shiftX, box.top - row * cell.Y - shiftY, (box.z1 + box.z2) / 2d);
						WriteEntityObject(insert);
					}
				}
			}
			WriteLayoutEntities(GetPaperSpace());
			isPaperSpace = false;
			WriteSectionEnd();
		}

		/// <summary>
		/// hasActiveViewport is reset for each layout. A null layout, when there is no paper space,
		/// writes nothing.
		/// </summary>
		private void WriteLayoutEntities(CADLayout layout)
		{
			hasActiveViewport = false;
			if (layout == null)
				return;
			isPaperSpace = !layout.IsModel;
			for (int i = 0; i < layout.Count; i++)
				WriteEntityObject(layout.Entities[i]);
			// A paper space layout with no viewport of ID 1 among its entities gets one spanning
			// the whole sheet, showing the model space area bpd of the first layout.
			if (!layout.IsModel && !hasActiveViewport)
			{
				CADViewPort viewport = new CADViewPort();
				DRect box = layout.Box;
				viewport.PSpaceCenter = box.Center;
				viewport.PSpaceWidth = box.Width;
				viewport.PSpaceHeight = box.Height;
				box = awu.Layouts[0].bpd;
				viewport.MSpaceCenter = box.Center;
				viewport.MSpaceHeight = box.Height;
				viewport.Flags = 32800;
				viewport.daw = 1;
				viewport.dax = 1;
				WriteEntityObject(viewport);
			}
		}

		#endregion

		#region Classes

		/// <summary>
		/// Group 91, the instance count, exists only from 2004 on. Group 281 is 1 for classes of
		/// graphic entities.
		/// </summary>
		private void WriteClass(string dxfName, string className, string appName, int flags, bool isEntity, int instanceCount)
		{
			WriteString(0, "CLASS");
			WriteString(1, dxfName);
			WriteString(2, "AcDb" + className);
			WriteString(3, appName);
			WriteInt16(90, flags);
			if (version >= DWGVersion.ACR2004)
				WriteInt16(91, instanceCount);
			WriteInt16(280, 0);
			WriteInt16(281, Convert.ToByte(isEntity));
		}

		/// <summary>
		/// Registers the classes of records that are not built-in DXF types, so readers can resolve
		/// IMAGE, WIPEOUT, MPOLYGON, ACAD_TABLE and the related objects.
		/// </summary>
		private void WriteClasses()
		{
			WriteSection("CLASSES");
			WriteClass("SPATIAL_INDEX", "SpatialIndex", "ObjectDBX Classes", 0, false, 0);
			WriteClass("SPATIAL_FILTER", "SpatialFilter", "ObjectDBX Classes", 0, true, 1);
			WriteClass("IMAGE", "RasterImage", "ISM", 2175, true, 1);
			WriteClass("IMAGEDEF", "RasterImageDef", "ISM", 0, false, 1);
			WriteClass("WIPEOUT", "Wipeout", "\"WipeOut\"", 2175, true, 1);
			WriteClass("WIPEOUTVARIABLES", "WipeoutVariables", "\"Wipeout\"", 0, false, 1);
			WriteClass("MPOLYGON", "MPolygon", "\"AcMPolygonObj15\"", 3071, true, 1);
			WriteClass("TABLESTYLE", "TableStyle", "ObjectDBX Classes", 2047, false, 1);
			WriteClass("ACAD_TABLE", "Table", "ObjectDBX Classes", 1025, true, 1);
			WriteSectionEnd();
		}

		#endregion

		#region WriteTablesObj

		/// <summary>
		/// The model and paper space blocks are written empty under their reserved names, because
		/// their entities go to ENTITIES instead. The remaining blocks follow in the same order as
		/// their block records.
		/// </summary>
		private void WriteBlocks()
		{
			WriteSection("BLOCKS");
			WriteBlock(null, CADConst.frk);
			WriteBlock(null, CADConst.frm);
			IterateBlockNames(new BlockVisitor(WriteBlock));
			WriteSectionEnd();
		}

		/// <summary>
		/// The tables are written in this order: application ids, block records, text styles,
		/// linetypes, layers, viewports, views, UCS, dimension styles. Block records come before
		/// dimension styles so the arrow block handles in WriteDimStyle resolve through
		/// blockHandles.
		/// </summary>
		private void WriteTables()
		{
			WriteSection("TABLES");
			WriteAppIds();
			if (version >= DWGVersion.ACR14)
				WriteBlockRecords();
			WriteTextStyles();
			WriteLineTypes();
			WriteLayers();
			WriteVPortTable();
			WriteViewTable();
			WriteUcsTable();
			if (version >= DWGVersion.ACR14)
				WriteDimStyles();
			WriteSectionEnd();
		}

		/// <summary>
		/// The VIEW table and the UCS table below are written without records.
		/// </summary>
		private void WriteViewTable()
		{
			WriteTableHeader(null, CADConst.fru);
			WriteTableEnd();
		}

		/// <summary>
		/// Writes one *ACTIVE viewport record, built from the layout's active viewport.
		/// </summary>
		private void WriteVPortTable()
		{
			WriteTableHeader(null, CADConst.frs);
			WriteVPort(null);
			WriteTableEnd();
		}

		private void WriteUcsTable()
		{
			WriteTableHeader(null, CADConst.frt);
			WriteTableEnd();
		}

		protected CADViewPort GetActiveViewport()
		{
			return awu.ui(NextHandle());
		}

		/// <summary>
		/// Most view settings are fixed; the centre, direction, target, height, clip planes and
		/// twist come from the active viewport. Group 41 is the aspect ratio, so a width of 420 and
		/// a height of 297 give about 1.414.
		/// </summary>
		private void WriteVPort(CADVPort vport)
		{
			CADViewPort active = GetActiveViewport();
			WriteTableRecord(vport, CADConst.frs, "Viewport", "*ACTIVE", 0);
			WritePoint2D(10, CAD2DPoint.Empty);
			WritePoint2D(11, new CAD2DPoint(1, 1));
			if (version <= DWGVersion.ACR12)
				WritePoint2D(12, active.MSpaceCenter);
			else
				WritePoint(12, active.MSpaceCenter);
			WritePoint2D(13, CAD2DPoint.Empty);
			WritePoint2D(14, new CAD2DPoint(1, 1));
			WritePoint2D(15, new CAD2DPoint(1, 1));
			WritePoint(16, active.ViewDirection);
			WritePoint(17, active.ViewTarget);
			WriteDouble(40, active.PSpaceHeight);
			WriteDouble(41, active.PSpaceWidth / active.PSpaceHeight);
			WriteDouble(42, 50);
			WriteDouble(43, active.FrontClipPlane);
			WriteDouble(44, active.BackClipPlane);
			WriteDouble(50, 0);
			WriteDouble(51, active.ViewTwistAngle);
			WriteInt16(71, 0);
			WriteInt16(72, 100);
			WriteInt16(73, 1);
			WriteInt16(74, 1);
			WriteInt16(75, 0);
			WriteInt16(76, 0);
			WriteInt16(77, 0);
			WriteInt16(78, 0);
		}

		/// <summary>
		/// Writes one LTYPE record and sets the ref flags when the name matches CADConst.frv or
		/// CADConst.frw, ignoring case, so WriteLineTypes can add whichever is missing.
		/// </summary>
		private void WriteRecordLType(CADLineType line, ref bool boolByLayer, ref bool boolByBlock)
		{
			WriteTableRecord(line, CADConst.frq, "Linetype", EncodeString(line.Name), (int)line.Flags);
			if (!boolByLayer)
				boolByLayer = (line.Name.ToUpper() == CADConst.frv.ToUpper());
			if (!boolByBlock)
				boolByBlock = (line.Name.ToUpper() == CADConst.frw.ToUpper());
			int count = line.Lines.Elements.Count;
			double len = 0;
			double ss;
			LTypeElementStruct element;
			StringBuilder sb = new StringBuilder(count);
			// Group 3 is a text sketch of the pattern and 40 is the sum of the absolute dash
			// lengths. Dashes 0.5, -0.25, 0, -0.25 give "_ . " and 1.0.
			for (int i = 0; i < count; i++)
			{
				element = line.Lines.Elements[i];
				ss = element.Dash;
				len += System.Math.Abs(ss);
				if (ss > 0)
					sb.Append('_');
				else if (ss == 0)
					sb.Append('.');
				else
					sb.Append(' ');
			}
			WriteString(3, sb.ToString());
			// 72 is the alignment code 65, the character A.
			WriteInt16(72, 65);
			WriteInt16(73, count);
			WriteDouble(40, len);
			for (int i = 0; i < count; i++)
			{
				element = line.Lines.Elements[i];
				WriteDouble(49, Convert.ToDouble(element.Dash));
				// For shape or text elements, 74 keeps only the low three flag bits. 75 is the
				// shape number; otherwise it is the first character code of the text when flag bit
				// 2 is clear, else 0. 340 is the style handle, and 9 carries the text when bit 2
				// is set.
				if (version > DWGVersion.ACR12)
				{
					// Complex
					WriteInt16(74, element.ComplexType & 7);
					if (element.ComplexType > 0)
					{
						if (element.ShapeNumber > 0)
							WriteInt16(75, (int)element.ShapeNumber);
						else if ((element.ComplexType & 2) == 0 && element.Text != string.Empty)
							WriteInt16(75, (int)element.Text[0]);
						else
							WriteInt16(75, 0);
						WriteHex16(340, GetHandle(element.Style));
						WriteDouble(46, element.Scale);
						WriteDouble(50, element.Rotation);
						WriteDouble(44, element.XOffset);
						WriteDouble(45, element.YOffset);
						if ((element.ComplexType & 2) != 0)
							WriteString(9, element.Text);
					}
				}
			}
			WriteExtendedData(line);
		}

		/// <summary>
		/// Clears bits 32 and 64 from the flags before writing. A ByLayer layer colour is written
		/// as 7, negated when the layer is off; other colours go through WritePColor with the same
		/// sign rule.
		/// </summary>
		private bool WriteLayer(CADLayer cADLayer)
		{
			WriteTableRecord(cADLayer, CADConst.frp, "Layer", ToTableName(cADLayer.Name), cADLayer.Flags & ~96);
			if (cADLayer.Color == CADConst.clByLayer)
			{
				if (cADLayer.Visible)
					WriteInt16(62, 7);
				else
					WriteInt16(62, -7);
			}
			else
				WritePColor(cADLayer.Color, cADLayer.Visible, 0);
			if (cADLayer.cwi != null)
				WriteLType(cADLayer.cwi);
			else if (version <= DWGVersion.ACR12)
				WriteString(6, "CONTINUOUS");
			// After R14, the plotting flag 290 is forced to 0 for the layer whose upper-case name
			// equals CADConst.frn. The line weight and a 390 plot style value of "0" follow.
			if (version > DWGVersion.ACR14)
			{
				if (cADLayer.Name.ToUpper() != CADConst.frn)
					WriteInt16(290, Convert.ToInt32(cADLayer.IsPlotting));
				else
					WriteInt16(290, 0);
				WriteLineWeight(cADLayer.LineWeight);
				WriteString(390, "0");
			}
			WriteExtendedData(cADLayer);
			return true;
		}

		void WriteLType(CADLineType cADLineType)
		{
			if (cADLineType != null)
				WriteString(6, EncodeString(cADLineType.Name.ToUpper()));
		}

		/// <summary>
		/// A line weight of 0 writes nothing, and group 370 is written only from 2000 on.
		/// </summary>
		private void WriteLineWeight(double lw)
		{
			if (lw != 0 && version >= DWGVersion.ACR2000)
				WriteDouble(370, GetLineWeight(lw));
		}

		/// <summary>
		/// Multiplies by 100, floors, caps at 211, and otherwise replaces the value with the table
		/// entry just before the first CADConst.DXFLineWeights entry larger than it. So 0.5 gives
		/// 50, then the entry before the first one above 50. Zero or negative input is returned
		/// unchanged. A value at or above the last entry and below 211 keeps its floored value.
		/// </summary>
		private double GetLineWeight(double lw)
		{
			double nw = lw;
			if (nw <= 0)
				return nw;
			nw = Math.Floor(lw * 100);
			if (nw >= 211)
				nw = 211;
			else
			{
				for (int di = 1; di < CADConst.DXFLineWeights.Length; di++)
				{
					if (nw < CADConst.DXFLineWeights[di])
					{
						nw = CADConst.DXFLineWeights[di - 1];
						break;
					}
				}
			}
			return nw;
		}

		/// <summary>
		/// Writes a 24-bit true colour under 420 + index with the alpha removed; ARGB FF102030
		/// gives 0x102030 = 1056816.
		/// </summary>
		private void WritePColor(Color color, int index)
		{
			int rgb = color.ToArgb() & 0xFFFFFF;
			WriteInt16(420 + index, rgb);
		}

		/// <summary>
		/// The colour index is negated when visible is false, which is how a layer that is off is
		/// stored. ByLayer writes nothing at all.
		/// </summary>
		private void WritePColor(Color color, bool visible, int index)
		{
			if (color != CADConst.clByLayer)
			{
				int sign = visible ? 1 : -1;
				int icolor = GetACICodeOrRGB(color);
				WriteInt16(62 + index, sign * icolor);
				// From 2004 on, a 420 true colour follows the index whenever the index does not
				// map back to exactly the same ARGB value, so the exact colour is kept.
				if (Version >= DWGVersion.ACR2004)
				{
					if (CADConverter.IntToColor(icolor).ToArgb() != color.ToArgb())
						// Write TrueColour
						WritePColor(color, index);
				}
			}
		}

		/// <summary>
		/// Writes a 1070 code and 1005 handle pair only for a non-zero handle, so a block without a
		/// block record produces no pair.
		/// </summary>
		private void WriteHandleXData(int code, CADEntity entity)
		{
			ulong handle = GetHandle(entity);
			if (handle > 0)
			{
				WriteInt16(1070, code);
				WriteHex16(1005, handle);
			}
		}

		/// <summary>
		/// Flag bit 1 writes an empty name. When the style has its own extended data, that data is
		/// written and the ACAD font xdata is left out. Otherwise, a style with a FontName and a
		/// TrueType or empty primary font gets ACAD xdata carrying the font name.
		/// </summary>
		private void WriteTextStyle(CADStyle cADStyle)
		{
			string name = EncodeString(cADStyle.Name);
			if ((cADStyle.Flags & 1) != 0)
				name = string.Empty;
			WriteTableRecord(cADStyle, CADConst.frr, "TextStyle", name, (int)cADStyle.Flags);
			WriteDouble(40, cADStyle.FixedHeight);
			WriteDouble(41, cADStyle.WidthFactor);
			WriteDouble(50, cADStyle.ObliqueAngle);
			WriteInt16(71, (int)cADStyle.TextGenFlags);
			WriteDouble(42, cADStyle.LastHeightUsed);
			WriteString(3, EncodeString(cADStyle.PrimaryFont));
			WriteString(4, EncodeString(cADStyle.BigFont));
			if (cADStyle.adv.Count > 0)
			{
				WriteExtendedData(cADStyle);
				return;
			}

			if (version >= DWGVersion.ACR14 && cADStyle.FontName != "")
			{
				if ((cADStyle.PrimaryFont == string.Empty) || (cADStyle.PrimaryFont.ToUpper().IndexOf(".TTF") > -1))
				{
					WriteString(1001, AcadAppName);
					WriteString(1000, EncodeString(cADStyle.FontName));
					WriteInt16(1071, 0);
				}
			}
		}

		/// <summary>
		/// A default style named CADConst.frh is written first when the Styles section or that
		/// entry is missing, then every style in the section.
		/// </summary>
		private void WriteTextStyles()
		{
			WriteTableHeader(awu.Converter.GetSection(ConvSection.Styles), CADConst.frr);
			if ((awu.Converter.GetSection(ConvSection.Styles) == null) ||
				(((CADTable)awu.Converter.GetSection(ConvSection.Styles)).cor[CADConst.frh] == null))
			{		// write default text style
				WriteTableRecord(null, CADConst.frr, "TextStyle", CADConst.frh, 0);
				WriteDouble(40, 0);
				WriteDouble(41, 1);
				WriteDouble(50, 0);
				WriteInt16(71, 0);     // text_gen
				WriteDouble(42, 10);          // last height used
				WriteString(3, FontsParameters.sDefaultSHXFont);
				WriteString(4, "");
			}
			int countStyles = awu.Converter.GetCounts(ConvSection.Styles);
			for (int lr = 0; lr < countStyles; lr++)
			{
				WriteTextStyle((CADStyle)awu.Converter.Styles[lr]);
			}
			WriteTableEnd();
		}

		/// <summary>
		/// The linetype named CADConst.frj is written first, then all the others, then records
		/// named CADConst.frv and CADConst.frw if the loop did not write them.
		/// </summary>
		private void WriteLineTypes()
		{
			WriteTableHeader(awu.Converter.GetSection(ConvSection.LTypes), CADConst.frq);
			bool boolByLayer = false, boolByBlock = false;
			CADLineType layerLine = new CADLineType();
			CADGroup lineTypes = awu.Converter.GetSection(ConvSection.LTypes);
			foreach (CADLineType lt in lineTypes.Entities)
				if (lt.Name == CADConst.frj)
				{
					layerLine = lt;
					break;
				}
			// A new CADLineType has no name, so the write is skipped when the loop found nothing.
			if (layerLine.Name != null)
				WriteRecordLType(layerLine, ref boolByLayer, ref boolByBlock);
			foreach (CADLineType lt in lineTypes.Entities)
			{
				if (lt.Name != CADConst.frj)
					WriteRecordLType(lt, ref boolByLayer, ref boolByBlock);
			}
			// The same new object is reused for both added records and renamed between the two
			// writes.
			layerLine = new CADLineType();
			if ((boolByLayer == false))
			{
				layerLine.Name = CADConst.frv;
				WriteRecordLType(layerLine, ref boolByLayer, ref boolByBlock);
			}
			if ((boolByBlock == false))
			{
				layerLine.Name = CADConst.frw;
				WriteRecordLType(layerLine, ref boolByLayer, ref boolByBlock);
			}
			WriteTableEnd();
		}

		/// <summary>
		/// Writes a default layer "0" when the section lacks it, then all the layers.
		/// </summary>
		private void WriteLayers()
		{
			WriteTableHeader(awu.Converter.GetSection(ConvSection.Layers), CADConst.frp);
			if (((CADTable)awu.Converter.GetSection(ConvSection.Layers)).cor["0"] == null)
			{		// write default layer
				WriteTableRecord(null, CADConst.frp, "Layer", "0", 0);
				WriteInt16(62, 7);     // white
				WriteString(6, "Continuous");
				if (version > DWGVersion.ACR14)
				{
					WriteInt16(370, -3);    // lweight default 
					WriteInt16(390, 0);
				}
			}
			int countLayers = awu.Converter.GetCounts(ConvSection.Layers);
			for (int lr = 0; lr < countLayers; lr++)
			{
				WriteLayer((CADLayer)awu.Converter.Layers[lr]);
			}
			WriteTableEnd();
		}

		/// <summary>
		/// Writes the fields this exporter keeps for a dimension style. Arrow blocks are looked up
		/// by name from CADConst.fsp, indexed by arrow type, and written as handle pairs under 343
		/// and 344 through WriteHandleXData.
		/// </summary>
		private bool WriteDimStyle(CADDimensionStyle cADDimensionStyle)
		{
			WriteTableRecord(cADDimensionStyle, DimStyleName, "DimStyle", cADDimensionStyle.Name, 0);

			WriteDouble(41, cADDimensionStyle.ArrowSize);
			WriteDouble(42, cADDimensionStyle.ExtLineOffset);
			WriteDouble(44, cADDimensionStyle.ExtLineExt);
			WriteInt16(73, Convert.ToInt32(cADDimensionStyle.DIMTIH));
			WriteInt16(74, Convert.ToInt32(cADDimensionStyle.DIMTOH));
			WriteInt16(77, Convert.ToInt32(cADDimensionStyle.TextPosVert));
			WriteDouble(140, cADDimensionStyle.TextHeight);
			WriteDouble(141, cADDimensionStyle.SizeCenterMark);
			WriteDouble(144, cADDimensionStyle.DIMLFAC);
			WriteDouble(147, cADDimensionStyle.TextOffset);
			WriteInt16(174, cADDimensionStyle.DIMTIX);
			WriteInt16(271, cADDimensionStyle.DIMDEC);
			// Without a text style, 340 is written as 0 rather than left out.
			if (cADDimensionStyle.TextStyle == null)
				WriteInt16(340, 0);
			else
				WriteHex16(340, cADDimensionStyle.TextStyle.adn);
			WriteHandleXData(343, awu.Converter.BlockByName(CADConst.fsp[(int)cADDimensionStyle.ArrowType1]));
			WriteHandleXData(344, awu.Converter.BlockByName(CADConst.fsp[(int)cADDimensionStyle.ArrowType2]));
			return true;
		}

		private void WriteDimStyles()
		{
			WriteTableHeader(awu.Converter.GetSection(ConvSection.DimStyles), DimStyleName);
			// Records inside the DIMSTYLE table use 105 for their handle. The table header above
			// already used 5, and ownerTag is set back before ENDTAB.
			ownerTag = 105;
            if (version >= DWGVersion.ACR2000)
            {
				WriteInt16(70, 1);
                StartRecordSubClass("DimStyleTable");
				WriteInt16(71, 0);
			}
            // Writes a default style named CADConst.frh with a text style handle of 0 when the
            // drawing lacks it.
            if ((awu.Converter.GetSection(ConvSection.DimStyles) == null) ||
				(((CADTable)awu.Converter.GetSection(ConvSection.DimStyles)).cor[CADConst.frh] == null))
			{		// write default dimstyle
				WriteTableRecord(null, DimStyleName, "DimStyle", CADConst.frh, 0);
				WriteString(340, "0");
			}
			if (awu.Converter.GetSection(ConvSection.DimStyles) != null)
			{
				for (int lr = 0; lr < awu.Converter.GetSection(ConvSection.DimStyles).Count; lr++)
				{
					WriteDimStyle(
						(CADDimensionStyle)(awu.Converter.GetSection(ConvSection.DimStyles).Entities[lr]));
				}
			}
			ownerTag = 5;
			WriteTableEnd();
		}

		/// <summary>
		/// The model space record uses the first layout's PaperSpaceBlock and the paper space
		/// record uses the block of GetPaperSpace's layout. Each record assigns the handle that
		/// BLOCK, LAYOUT and dimension style references use later.
		/// </summary>
		private void WriteBlockRecords()
		{
			WriteTableHeader(null, BlockRecordName);
            WriteBlockRecord(awu.Layouts[0].PaperSpaceBlock, CADConst.frk);	// *model_space
			CADBlock pBlock;
			CADLayout paperSpace = GetPaperSpace();
			if (paperSpace != null)
				pBlock = paperSpace.PaperSpaceBlock;
			else
				pBlock = null;
			WriteBlockRecord(pBlock, CADConst.frm);	// *paper_space
			IterateBlockNames(new BlockVisitor(WriteBlockRecord));
			WriteTableEnd();
		}

		/// <summary>
		/// Entries named ACAD are removed from the drawing's own APPID table before writing, which
		/// changes the drawing itself. CADConst.fry is written by EnsureAcadAppId when the table
		/// lacks it. Names in CADConst.ExtendedTomesNames are added after the drawing's records
		/// unless a record already has that name.
		/// </summary>
		private void WriteAppIds()
		{
			WriteTableHeader(null, AppIdName);
			List<string> names = new List<string>();
			names.AddRange(CADConst.ExtendedTomesNames);
			CADTable table = (awu.sv.GetSection(ConvSection.Tables) as CADSection).cor[AppIdName] as CADTable;
			RemoveAcadAppId(table);
			if (table == null || table.Count == 0)
				WriteAcadAppId();
			else
			{
				EnsureAcadAppId(table);
				foreach (CADPenTableItem item in table.buu)
				{
					WriteTableRecord(item, AppIdName, "RegApp", item.aes, 0);
					if (names.Contains(item.aes))
						names.Remove(item.aes);
				}
			}
			foreach (string name in names)
				WriteTableRecord(new CADPenTableItem(), AppIdName, "RegApp", name, 0);
			WriteTableEnd();
		}

		/// <summary>
		/// Changes the table's buu list in place.
		/// </summary>
		private void RemoveAcadAppId(CADTable table)
		{
			if (table == null)
				return;
			for (int i = 0; i < table.buu.Count; i++)
			{
				if (((CADPenTableItem)table.buu[i]).Name == AcadAppName)
					table.buu.RemoveAt(i);
			}
		}

		private void EnsureAcadAppId(CADTable table)
		{
			if (table == null)
				return;
			bool found = false;
			foreach (CADPenTableItem item in table.buu)
			{
				if (item.Name == CADConst.fry)
					found = true;
			}
			if (!found)
				WriteAcadAppId();
		}

		/// <summary>
		/// Table header: TABLE, its name, a handle (a new one when group is null) and the
		/// AcDbSymbolTable subclass.
		/// </summary>
		private void WriteTableHeader(CADGroup group, string name)
		{
			WriteString(0, "TABLE");
			WriteString(2, name);
			WriteEntity(group, 0);
			StartRecordSubClass("SymbolTable");
		}

		private void WriteAcadAppId()
		{
			WriteTableRecord(null, AppIdName, "RegApp", CADConst.fry, 0);
		}

		private void WriteTableEnd()
		{
			WriteString(0, "ENDTAB");
		}

		private void WriteSection(string name)
		{
			WriteString(0, "SECTION");
			WriteString(2, name);
		}

		private void WriteSectionEnd()
		{
			WriteString(0, "ENDSEC");
		}
		#endregion

		#region WriteHeader header

		/// <summary>
		/// Maps the version to $ACADVER. Every version up to R12 shares AC1009, and R13 shares
		/// AC1014 with R14.
		/// </summary>
		private string GetVersionString()
		{
			switch (version)
			{
				case DWGVersion.ACR9:
				case DWGVersion.ACR10:
				case DWGVersion.ACR11:
				case DWGVersion.ACR12:
					return "AC1009";
				case DWGVersion.ACR13:
				case DWGVersion.ACR14:
					return "AC1014";
				case DWGVersion.ACR2000:
					return "AC1015";
				case DWGVersion.ACR2004:
					return "AC1018";
				case DWGVersion.ACR2007:
					return "AC1021";
				case DWGVersion.ACR2010:
					return "AC1024";
				default:
					return "";
			}
		}

		/// <summary>
		/// Writes the header variables in a fixed order. Returns the stream position of the tag
		/// line under $HANDSEED, or 0 when none was written.
		/// </summary>
		private long WriteHeader()
		{
			DRect box;
			long handSeedPos = 0;
			if (dxfComment != string.Empty)
				WriteString(999, dxfComment);
			WriteSection("HEADER");
			WriteString(9, "$ACADVER");
			WriteString(1, GetVersionString());
			WriteString(9, "$DWGCODEPAGE");
			// The code page name comes from CADConst.ftj for the same code page that SaveToStream
			// uses for versions before 2007.
			string codePageName = CADConst.ftj(CodePage);
			WriteString(3, codePageName);
			// Document properties are written only from 2004 on.
			if (awu.Converter.DWGPROPS != null && Version >= DWGVersion.ACR2004)
				WriteDwgProps(awu.Converter.DWGPROPS);
			WriteString(9, "$CECOLOR");
			WriteInt16(62, GetACICodeOrRGB(awu.Converter.agw.color));
			WriteString(9, "$CLAYER");
			WriteString(8, EncodeString(awu.Converter.agw.layer));
			WriteString(9, "$CELTYPE");
			WriteString(6, EncodeString(awu.Converter.agw.ELType));
			WriteString(9, "$CELTSCALE");
			WriteDouble(40, awu.Converter.agw.ELTScale);
			WriteString(9, "$CELWEIGHT");
			// The current line weight is adjusted by GetLineWeight and written as an integer.
			WriteInt16(370, (int)Math.Floor(GetLineWeight(awu.Converter.agw.ELWeight)));
			WriteString(9, "$DIMSTYLE");
			WriteString(2, EncodeString(awu.Converter.HeadStruct.DimStyle));
			WriteString(9, "$DIMALT");
			WriteInt16(70, Convert.ToInt32(awu.Converter.agw.fuw.Alt));
			WriteString(9, "$DIMALTF");
			WriteDouble(40, awu.Converter.agw.fuw.AltF);
			WriteString(9, "$DIMAPOST");
			WriteString(1, awu.Converter.agw.fuw.APost);
			WriteString(9, "$DIMASZ");
			WriteDouble(40, awu.Converter.agw.fuw.Asz);
			WriteString(9, "$DIMCLRD");
			WriteInt16(70, GetACICodeOrRGB(awu.Converter.agw.fuw.ClrD));
			WriteString(9, "$DIMCLRE");
			WriteInt16(70, GetACICodeOrRGB(awu.Converter.agw.fuw.ClrE));
			WriteString(9, "$DIMCLRT");
			WriteInt16(70, GetACICodeOrRGB(awu.Converter.agw.fuw.ClrT));
			WriteString(9, "$DIMEXE");
			WriteDouble(40, awu.Converter.agw.fuw.Exe);
			WriteString(9, "$DIMEXO");
			WriteDouble(40, awu.Converter.agw.fuw.Exo);
			WriteString(9, "$DIMGAP");
			WriteDouble(40, awu.Converter.agw.fuw.Gap);
			WriteString(9, "$DIMLFAC");
			WriteDouble(40, awu.Converter.agw.fuw.LFac);
			WriteString(9, "$DIMDEC");
			WriteInt16(70, awu.Converter.agw.fuw.Dec);
			WriteString(9, "$DIMTAD");
			WriteInt16(70, awu.Converter.agw.fuw.Tad);
			WriteString(9, "$DIMTIH");
			WriteInt16(70, Convert.ToInt32(awu.Converter.agw.fuw.Tih));
			WriteString(9, "$DIMTIX");
			WriteInt16(70, awu.Converter.agw.fuw.Tix);
			WriteString(9, "$DIMTOH");
			WriteInt16(70, Convert.ToInt32(awu.Converter.agw.fuw.Toh));
			WriteString(9, "$DIMPOST");
			WriteString(1, awu.Converter.agw.fuw.Post);
			// Arrow names come from CADConst.fsp. An index out of range gives the first name for
			// $DIMBLK and an empty name for the others.
			WriteString(9, "$DIMBLK");
			WriteString(1, GetArrowName(awu.Converter.agw.fuw.Blk, CADConst.fsp[0]));
			WriteString(9, "$DIMBLK1");
			WriteString(1, GetArrowName(awu.Converter.agw.fuw.Blk1, ""));
			WriteString(9, "$DIMBLK2");
			WriteString(1, GetArrowName(awu.Converter.agw.fuw.Blk2, ""));
			WriteString(9, "$DIMLDRBLK");
			WriteString(1, GetArrowName(awu.Converter.agw.fuw.LrBlk, ""));
			WriteString(9, "$DIMTXT");
			WriteDouble(40, awu.Converter.agw.fuw.Txt);
			WriteString(9, "$DIMTXSTY");
			WriteString(7, EncodeString(awu.Converter.agw.DimTextStyle));
			WriteString(9, "$TEXTSIZE");
			WriteDouble(40, awu.Converter.agw.TextSize);
			WriteString(9, "$TEXTSTYLE");
			WriteString(7, EncodeString(awu.Converter.agw.TextStyle));
			WriteString(9, "$LUPREC");
			WriteInt16(70, awu.Converter.agw.LUPrec);
			if (version > DWGVersion.ACR12)
			{
				WriteString(9, "$HANDSEED");
				// From here on, AutoFlush keeps BaseStream.Position in step with the text written,
				// so the recorded position is exact.
				sw.AutoFlush = true;
				handSeedPos = sw.BaseStream.Position;
				// Placeholder of 0 padded to 16 characters, the same width WriteEOF writes.
				WriteString(5, string.Format("{0, 16:D}", 0));
			}
			WriteString(9, "$FILLETRAD");
			WriteDouble(40, awu.Converter.HeadStruct.FilledRadius);
			WriteString(9, "$INSUNITS");
			WriteInt16(70, (int)awu.Converter.HeadStruct.InsUnits);
			box = awu.Extents;
			WriteString(9, "$LIMMIN");
			WritePoint2D(10, new CAD2DPoint(box.left, box.bottom));
			WriteString(9, "$LIMMAX");
			WritePoint2D(10, new CAD2DPoint(box.right, box.top));
			WriteString(9, "$LTSCALE");
			WriteDouble(40, awu.Converter.LScale);
			WriteString(9, "$MEASUREMENT");
			WriteInt16(70, Convert.ToInt32(awu.Converter.HeadStruct.Measurement));
			WriteString(9, "$ATTMODE");
			WriteInt16(70, (int)awu.Converter.HeadStruct.fux);
			WriteString(9, "$PDMODE");
			WriteInt16(70, awu.Converter.HeadStruct.PointDisplayMode);
			WriteString(9, "$PDSIZE");
			WriteDouble(40, awu.Converter.HeadStruct.PointDisplaySize);
			// Paper limits come from the second layout's box and are left out when there is only
			// one layout.
			if (awu.Converter.LayoutsCount > 1 && awu.Layouts[1] != null)
			{
				box = awu.Layouts[1].Box;
				WriteString(9, "$PLIMMIN");
				WritePoint2D(10, new CAD2DPoint(box.left, box.bottom));
				WriteString(9, "$PLIMMAX");
				WritePoint2D(10, new CAD2DPoint(box.right, box.top));
			}
			WriteString(9, "$TILEMODE");
			// 1 when the current layout is model space.
			WriteInt16(70, Convert.ToInt32(awu.CurrentLayout.IsModel));
			WriteString(9, "$PSLTSCALE");
			WriteInt16(70, Convert.ToInt32(awu.sv.HeadStruct.PSLTScale));
			WriteString(9, "$UCSORG");
			WritePoint(10, awu.Converter.agw.UCSORG);
			WriteString(9, "$UCSXDIR");
			WritePoint(10, awu.Converter.agw.UCSXDir);
			WriteString(9, "$UCSYDIR");
			WritePoint(10, awu.Converter.agw.UCSYDir);
			WriteSectionEnd();
			return handSeedPos;
		}

		/// <summary>
		/// Before 2007, a stored code page of 0 is replaced by the ANSI code page from GetACP. From
		/// 2007 on, 0 stays 0.
		/// </summary>
		private int GetCodePage()
		{
			int codePage = awu.Converter.HeadStruct.CodePage;
			if (codePage == 0 && Version < DWGVersion.ACR2007)
				codePage = (int)CADImport.Extensions.WinApiModule.GDIApi.GetACP();
			return codePage;
		}

		/// <summary>
		/// Empty title, subject, author, keywords and hyperlink base are left out, while
		/// $LASTSAVEDBY is always written. Each custom property writes its tag and its value as
		/// separate variables, each only when it is not empty.
		/// </summary>
		private void WriteDwgProps(DWGProps props)
		{
			if (props.Title != string.Empty)
			{
				WriteString(9, TitleVar);
				WriteString(1, EncodeString(props.Title));
			}
			if (props.Subject != string.Empty)
			{
				WriteString(9, SubjectVar);
				WriteString(1, EncodeString(props.Subject));
			}
			if (props.Author != string.Empty)
			{
				WriteString(9, AuthorVar);
				WriteString(1, EncodeString(props.Author));
			}
			if (props.Keywords != string.Empty)
			{
				WriteString(9, KeywordsVar);
				WriteString(1, EncodeString(props.Keywords));
			}
			if (props.Comments.Count > 0)
			{
				WriteString(9, CommentsVar);
				WriteString(1, JoinComments(props.Comments));
			}
			WriteString(9, LastSavedByVar);
			WriteString(1, EncodeString(props.SavedBy));
			for (int i = 0; i < props.Other.Count; i++)
			{
				if (props.Other.Keys[i] != string.Empty)
				{
					WriteString(9, CustomPropertyTagVar);
					WriteString(1, props.Other.Keys[i]);
				}
				if (props.Other.Values[i] != string.Empty)
				{
					WriteString(9, CustomPropertyVar);
					WriteString(1, props.Other.Values[i]);
				}
			}
			if (props.HyperlinkBase != string.Empty)
			{
				WriteString(9, "$HYPERLINKBASE");
				WriteString(1, EncodeString(props.HyperlinkBase));
			}
		}

		/// <summary>
		/// Each comment is followed by the separator, including the last one: ["a", "b"] gives
		/// "a^M^Jb^M^J".
		/// </summary>
		private string JoinComments(List<string> comments)
		{
			string result = string.Empty;
			string separator = "^M^J";
			foreach (string comment in comments)
				result = result + comment + separator;
			return result;
		}

		private string GetArrowName(byte index, string def)
		{
			if (index < CADConst.fsp.Length)
				return CADConst.fsp[index];
			return def;
		}

		/// <summary>
		/// Delegates to the simple exporter's ColorToDXF, so both exporters map colours the same
		/// way.
		/// </summary>
		private int GetACICodeOrRGB(Color color)
		{
			return CADImport.Export.SimpleCADtoDXF.DXFExport.ColorToDXF(color);
		}

		/// <summary>
		/// Encodes with code page 0, which takes the default branch of EncodeString and writes
		/// characters outside 32..126 as \U+ escapes; "Ä" becomes "\U+00C4". Up to R14, '#' and
		/// spaces also become underscores.
		/// </summary>
		private string ToTableName(string name)
		{
			string result = EncodeString(name, 0);
			if (version <= DWGVersion.ACR14)
			{
				if (result.IndexOf('#') > -1)
					result = result.Replace('#', '_');
				if (result.IndexOf(' ') > -1)
					result = result.Replace(' ', '_');
			}
			return result;
		}

		#endregion

		#region Blocks

		/// <summary>
		/// Returns the current layout when it is not the first layout, otherwise the second layout
		/// if there is one, otherwise null.
		/// </summary>
		private CADLayout GetPaperSpace()
		{
			CADLayout layout = null;
			if (awu.CurrentLayout != awu.Layouts[0])
				layout = awu.CurrentLayout;
			else if (awu.LayoutsCount > 1)
				layout = awu.Layouts[1];
			return layout;
		}

		/// <summary>
		/// Calls action for each block that is saved, with the name it is saved under.
		/// </summary>
		private void IterateBlockNames(BlockVisitor action)
		{
			CADBlock block;
			string name;
			int i;
			// Skips blocks marked SpecPaperSpace and the model or paper space blocks, matched by
			// name after PrefixPaperSpace. Names are upper-cased up to R14, and an empty name is
			// replaced by the block's hash code.
			for (i = 0; i < awu.sv.GetCounts(ConvSection.Blocks); i++)
			{
				block = (CADBlock)awu.sv.Blocks[i];
				if (!block.SpecPaperSpace)
				{
					name = PrefixPaperSpace(block.Name);
					if (Version <= DWGVersion.ACR14)
						name = name.ToUpper();
					if ((name == "$MODEL_SPACE") || (name == "*MODEL_SPACE"))
						continue;
					if ((name == "$PAPER_SPACE") || (name == "*PAPER_SPACE"))
						continue;
					if (name == string.Empty) name = block.GetHashCode().ToString();
					action(block, EncodeString(name));
				}
			}
			// The watermark block comes after the drawing's blocks.
			if (watermarkBlock != null)
			  action(watermarkBlock, EncodeString(watermarkBlock.Name));
			// Paper space blocks of the other layouts get CADConst.frm plus the layout index. The
			// layout GetPaperSpace picked is skipped, as it was already written under the plain
			// name. With three layouts and model space current, only layout 2 is visited, as frm +
			// "2".
			for (i = 1; i < awu.Converter.LayoutsCount; i++)
			{
				if (awu.Layouts[i] != GetPaperSpace())
                action(awu.Layouts[i].PaperSpaceBlock, CADConst.frm + i.ToString());
			}
		}

		private void WriteBlockRecord(CADBlock block, string name)
		{
            if (block == null)
                block = emptyBlock;
			WriteString(0, BlockRecordName);
			ulong nid;
            // One handle per block is kept in blockHandles, so a block's BLOCK_RECORD and every
            // later reference to it (GetHandle) use the same value. A null block maps to the shared
            // emptyBlock.
            if (!blockHandles.TryGetValue(block, out nid))
			{
                nid = NextHandle();
                blockHandles.Add(block, nid);
			}
			WriteHex16(5, nid);
			StartRecordSubClass("SymbolTableRecord");
			StartRecordSubClass("BlockTableRecord");
			WriteString(2, name);
		}

		/// <summary>
		/// Up to R14 the name is upper-cased.
		/// </summary>
		private void WriteBlockBegin(string name, int flag, CADBlock block)
		{
			WriteEntityHeader(block, "BLOCK");
			StartRecordSubClass("BlockBegin");
			if (version > DWGVersion.ACR14)
				WriteString(2, name);
			else
				// v12 name to upper case
				WriteString(2, name.ToUpper());
			WriteInt16(70, flag);
		}

		private void WriteEntityHeader(CADEntity entity, string key)
		{
			WriteEntityBase(entity, key, "");
		}

		private void WriteReactors(List<ulong> ids)
		{
			if (ids.Count > 0)
			{
				WriteString(102, "{ACAD_REACTORS");
				for (int i = 0; i < ids.Count; i++)
					WriteHex16(330, ids[i]);
				WriteString(102, "}");
			}
		}

		private void WriteXDIC(ulong handle)
		{
			if (handle > 0)
			{
				WriteString(102, "{ACAD_XDICTIONARY");
				WriteHex16(360, handle);
				WriteString(102, "}");
			}
		}

		/// <summary>
		/// Writes the handle, the extension dictionary when adq is non-zero, AcDbEntity, the paper
		/// space marker and the layer. An empty layer argument takes the entity's own layer, or
		/// "0".
		/// </summary>
		private void WriteEntityBase(CADEntity entity, string key, string layer)
		{
			WriteString(0, key);
			WriteEntity(entity, 0);
            if (entity != null)
                WriteXDIC(entity.adq);
			StartRecordSubClass("Entity");
			if (isPaperSpace)
				WriteInt16(67, 1);
			if (layer.Length < 1)
				layer = GetLayerName(entity);
			WriteString(8, layer);
		}

		/// <summary>
		/// Layer names go through ToTableName so they match the names written in the LAYER table.
		/// </summary>
		private string GetLayerName(CADEntity entity)
		{
			if (entity != null && entity.Layer != null)
			{
				return ToTableName(entity.Layer.Name);
			}
			return "0";
		}

		/// <summary>
		/// A null block writes only a BLOCK at the origin and ENDBLK; this is used for the model
		/// and paper space blocks. Otherwise it writes the base point, name, xref path, extended
		/// data and each entity in order. ENDBLK always gets a new handle.
		/// </summary>
		private void WriteBlock(CADBlock cADBlock, string name)
		{
			if (cADBlock != null)
			{
				WriteBlockBegin(name, (int)cADBlock.Flags, cADBlock);
				WritePoint(10, cADBlock.Offset);
				WriteString(3, name);
				WriteString(1, cADBlock.XrefPath);
				WriteExtendedData(cADBlock);
				for (int i = 0; i < cADBlock.Count; i++)
				{
					WriteEntityObject(cADBlock.Entities[i]);
				}
			}
			else
			{
				WriteBlockBegin(name, 0, cADBlock);
				WritePoint2D(10, CAD2DPoint.Empty);
			}
			WriteEntityHeader(null, "ENDBLK");
			StartRecordSubClass("BlockEnd");
		}
		#endregion

		#region Write primitives

		/// <summary>
		/// Writes x, y and z under v, v+10 and v+20, so 10 gives 10, 20 and 30.
		/// </summary>
		private void WritePoint(int v, DPoint p)
		{
			WriteDouble(v, p.X);
			WriteDouble(v + 10, p.Y);
			WriteDouble(v + 20, p.Z);
		}

		private void WritePoint2D(int v, DPoint p)
		{
			WriteDouble(v, p.X);
			WriteDouble(v + 10, p.Y);
		}

		private void WritePoint2D(int v, CAD2DPoint p)
		{
			WriteDouble(v, p.X);
			WriteDouble(v + 10, p.Y);
		}

		/// <summary>
		/// Formatted with CADConst.fta as the format provider.
		/// </summary>
		private void WriteDouble(int v, double d)
		{
			WriteTag(v);
			sw.WriteLine(d.ToString(CADConst.fta));
		}

		/// <summary>
		/// When the item's aes text contains '|', flag 16 is added. A negative flag leaves out
		/// group 70.
		/// </summary>
		private void WriteTableRecord(CADEntity entity, string recordName, string type, string name, int flag)
		{
			WriteString(0, recordName);
			WriteEntity(entity, 0);
			StartRecordSubClass("SymbolTableRecord");
			StartRecordSubClass(type + "TableRecord");
			WriteString(2, EncodeString(name));
			CADPenTableItem tableItem = entity as CADPenTableItem;
			if ((tableItem != null) && tableItem.aes != null &&
				tableItem.aes.Contains("|"))
				flag = flag | 16;
			if (flag >= 0)
				WriteInt16(70, flag);
		}

		/// <summary>
		/// Subclass markers are written only from R14 on.
		/// </summary>
		private void StartRecordSubClass(string typ)
		{
			if (version >= DWGVersion.ACR14)
				WriteString(100, "AcDb" + typ);
		}

		/// <summary>
		/// Any int is written in full, despite the method's name; the value is not narrowed to 16
		/// bits.
		/// </summary>
		private void WriteInt16(int v, int Value)
		{
			WriteTag(v);
			sw.WriteLine(Value.ToString());
		}

		/// <summary>
		/// A null entity or one without a handle gets a new handle, so every record carries one.
		/// The 330 owner line is written only from 2000 on and only for a non-zero owner.
		/// </summary>
		private void WriteEntity(CADEntity value, ulong owner)
		{
			if (version >= DWGVersion.ACR14)
			{
				ulong nValue = GetIdValue(value);
				if (nValue == 0)
					nValue = NextHandle();
				WriteHex16(ownerTag, nValue);
				if (version >= DWGVersion.ACR2000 && owner > 0)
					WriteHex16(330, owner);
			}
		}

		private ulong GetIdValue(CADEntity value)
		{
			if (value != null)
				return value.Handle;
			return 0;
		}

		/// <summary>
		/// Writes hex without leading zeros. X10 is only a minimum width, so longer handles are not
		/// cut. 0x1A gives "000000001A" and then "1A"; 0 gives "0".
		/// </summary>
		private void WriteHex16(int v, ulong value)
		{
            WriteTag(v);
            string hs = value.ToString("X10", CADConst.fta).TrimStart(new char[] { '0' });
            if (hs == string.Empty)
                hs = "0";
            sw.WriteLine(hs);
		}
		
		/// <summary>
		/// Writes binary data as hex with no separators, so {0x0A, 0xFF} gives "0AFF". Null or
		/// empty data writes an empty value.
		/// </summary>
		private void WriteHex16(int v, byte[] value)
		{
			string s;
			if (value != null && value.Length > 0)
				s = BitConverter.ToString(value);
			else
				s = "";
			WriteString(v, s.Replace("-", ""));
		}

		/// <summary>
		/// Shortens each escape sequence to one marker character so WriteLongString can cut chunks
		/// by character count without splitting an escape. CADConst.fqv and fqw become fqs. fqy
		/// becomes fqt, the four characters after each fqt are removed, and then fqt also becomes
		/// fqs.
		/// </summary>
		private string CollapseEscapes(string value)
		{
			string ret = value;
			ret = ret.Replace(CADConst.fqv, CADConst.fqs);
			ret = ret.Replace(CADConst.fqw, CADConst.fqs);
			ret = ret.Replace(CADConst.fqy, CADConst.fqt);
			int ndx = 0;
			while (ndx < ret.Length)
			{
				ndx = ret.IndexOf(CADConst.fqt, ndx);
				if (ndx == -1)
					break;
				ret = ret.Remove(ndx += 1, 4);
			}
			ret = ret.Replace(CADConst.fqt, CADConst.fqs);
			return ret;
		}

		/// <summary>
		/// Rebuilds a collapsed chunk from astr, the part of the original text not yet written. At
		/// each marker, the two original characters at that position, or seven when the second is
		/// 'U', replace the marker. Positions in value and astr stay aligned because each
		/// replacement restores the original length. The restored prefix is then cut off astr, so
		/// the next call starts at the next chunk.
		/// </summary>
		private string RestoreEscapes(string value, ref string astr)
		{
			string s;
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i].ToString() == CADConst.fqs)
				{
					s = astr.Substring(i, 2).ToUpper();
					if (s[1] == 'U')
						s = astr.Substring(i, 7);
					value = value.Remove(i, 1);
					value = value.Insert(i, s);
					i += s.Length - 1;
				}
			}
			astr = astr.Substring(value.Length, astr.Length - value.Length);
			return value;
		}

		/// <summary>
		/// Writes every chunk of MaxTextLength collapsed characters except the last under v, and
		/// the rest under code 1. 600 collapsed characters give ceil(2.4) - 1 = 2 chunks under v,
		/// then the remaining original text under 1. An empty or short text gives no chunk.
		/// </summary>
		private void WriteLongString(int v, string value)
		{
			string sValue = CollapseEscapes(value);
			int chunkCount = (int)Math.Ceiling((double)sValue.Length / MaxTextLength) - 1;
			for (int i = 0; i < chunkCount; i++)
			{
				string s = sValue.Substring(i * MaxTextLength, MaxTextLength);
				WriteString(v, RestoreEscapes(s, ref value));
			}
			WriteString(1, value);
		}

		private void WriteString(int v, string value)
		{
			WriteTag(v);
			sw.WriteLine(value);
		}

		/// <summary>
		/// Right-aligns the tag to width 3, so 5 becomes "  5" and 1001 stays "1001".
		/// </summary>
		private void WriteTag(int v)
		{
			sw.WriteLine(string.Format("{0, 3:D}", v));
		}
		#endregion

		#region Specific CADEntity
		/// <summary>
		/// Keeps at most 2049 characters after R14 and 255 before.
		/// </summary>
		public void SetDXFComment(string comment)
		{
			int maxLength = version > DWGVersion.ACR14 ? 2049 : 255;
			maxLength = Math.Min(comment.Length, maxLength);
			dxfComment = comment.Substring(0, maxLength);
		}

		/// <summary>
		/// Chooses the writer from EntType. Polylines and inserts return early because they write
		/// their own extended data before their vertices or attributes. Every other case writes it
		/// here, after the entity's fields.
		/// </summary>
		private void WriteEntityObject(CADEntity entity)
		{
			switch (entity.EntType)
			{
				case EntityType.Line:
					WriteLine((CADLine)entity);
					break;
				case EntityType.MLine:
					WriteMLine((CADMLine)entity);
					break;
				case EntityType.Point:
					WritePointEntity((CADPoint)entity);
					break;
				case EntityType.Solid:
				case EntityType.Trace:
					WriteSolid((CADSolid)entity);
					break;
				case EntityType.Circle:
					WriteCircle((CADCircle)entity);
					break;
				case EntityType.Arc:
					WriteArc((CADArc)entity);
					break;
				case EntityType.Ellipse:
					WriteEllipse((CADEllipse)entity);
					break;
				case EntityType.Polyline:
				case EntityType.LWPolyline:
				case EntityType.DWGPolyline:
					WritePolyline((CADPolyLine)entity);
					return;
				case EntityType.Spline:
					WriteSpline((CADSpline)entity);
					break;
				case EntityType.Helix:
					WriteHelix((CADHelix)entity);
					break;
				case EntityType.Insert:
				case EntityType.MInsert:
					WriteInsert((CADInsert)entity);
					return;
				case EntityType.Text:
				case EntityType.Attdef:
				case EntityType.Attrib:
					WriteText((CADText)entity);
					break;
				case EntityType.Shape:
					WriteShape((CADShape)entity);
					break;
				case EntityType.MText:
					WriteMText((CADMText)entity);
					break;
				case EntityType.Dimension:
					WriteRecordDimension((CADDimension)entity);
					break;
				case EntityType.DimensionArc:
					WriteArcDimension((CADDimensionArc)entity);
					break;
				case EntityType.DimensionRadialLarge:
					WriteLargeRadialDimension((CADDimensionRadialLarge)entity);
					break;
				case EntityType.Tolerance:
					WriteTolerance((CADTolerance)entity);
					break;
				case EntityType._3DFace:
					Write3Dface((CAD3dFace)entity);
					break;
				case EntityType.Leader:
					WriteLeader((CADLeader)entity);
					break;
				case EntityType.Hatch:
				case EntityType.PolyPolygon:
				case EntityType.CurvePolygon:
				case EntityType.GradientPolygon:
				case EntityType.MPolygon:
					WritePolygon((CADPolyPolygon)entity);
					break;
				case EntityType.Viewport:
					WriteViewport((CADViewPort)entity);
					break;
				case EntityType.Region:
				case EntityType._3DSolid:
				case EntityType.Body:
				case EntityType.Proxy:
				case EntityType.Surface:
					WriteOleEntity(entity.Entities);
					break;
				case EntityType.FlatPoly:
					WriteFlatPoly((FlatPoly)entity);
					break;
				case EntityType.FlatHatch:
					WriteFlatHatch((FlatHatch)entity);
					break;
				case EntityType.ImageEnt:
				case EntityType.Wipeout:
					WriteImageWipeout((CADWipeout)entity);
					break;
				case EntityType.Ole2Frame:
					WriteOle2Frame((CADOLE2Frame)entity);
					break;
				case EntityType.Ray:
				case EntityType.Xline:
					WriteRay((CADRay)entity);
					break;
				case EntityType.Mesh:
					WriteMesh((CADMesh)entity);
					break;
			}
			WriteExtendedData(entity);
		}

		/// <summary>
		/// Writes version 2, blend crease 0 and subdivision level 0, then the vertex list under
		/// 92/10 and the face index list under 93/90 as stored.
		/// </summary>
		private void WriteMesh(CADMesh mesh)
		{
			WriteEntityHeader(mesh, DxfEntityNames[(int)mesh.EntType + 1]);
			StartRecordSubClass(DxfSubClassNames[(int)mesh.EntType + 1]);

			WriteInt16(71, 2);
			WriteInt16(72, 0);
			WriteInt16(91, 0);
			WriteInt16(92, mesh.Vertices.Count);
			for (int i = 0; i < mesh.Vertices.Count; i++)
				WritePoint(10, mesh.Vertices[i]);
			WriteInt16(93, mesh.VertexIndices.Count);
			for (int i = 0; i < mesh.VertexIndices.Count; i++)
				WriteInt16(90, mesh.VertexIndices[i]);
		}

		/// <summary>
		/// The ACAD DSTYLE xdata overrides dimension variables by their group codes: 176 for the
		/// dimension line colour, 340 for the text style (only when it has a handle), 40 for
		/// overall scale and 140 for text height.
		/// </summary>
		private void WriteTolerance(CADTolerance cADPlotEntity)
		{
			WritePlotEntity(cADPlotEntity);
			WriteString(3, EncodeString(cADPlotEntity.DimStyle.Name));
			WritePoint(10, cADPlotEntity.Point);
			WriteString(1, cADPlotEntity.RealText);
			if (cADPlotEntity.HasSecond)
				WritePoint(11, cADPlotEntity.Point1);
			WriteExtrusionIf(cADPlotEntity.Extrusion);
			WriteString(1001, AcadAppName);
			WriteString(1000, "DSTYLE");
			WriteString(1002, "{");
			WriteInt16(1070, 176);
			WriteInt16(1070, GetACICodeOrRGB(cADPlotEntity.DimlineColor));
			ulong ret = GetHandle(cADPlotEntity.Style);
			if (ret > 0)
			{
				WriteInt16(1070, 340);
				WriteHex16(1005, ret);
			}
			WriteInt16(1070, 40);
			WriteDouble(1040, cADPlotEntity.DimScaleOverall);
			WriteInt16(1070, 140);
			WriteDouble(1040, cADPlotEntity.Height);
			WriteString(1002, "}");
		}

		/// <summary>
		/// Blocks use their handle from blockHandles, or 0 when no record was written for them.
		/// Other entities use their own Handle.
		/// </summary>
		private ulong GetHandle(CADEntity cADEntity)
		{
			if (cADEntity == null)
				return 0;
			else if (cADEntity is CADBlock)
			{
				ulong ret;
				if (!blockHandles.TryGetValue((CADBlock)cADEntity, out ret))
					ret = 0;
				return ret;
			}
			else
				return cADEntity.Handle;
		}

		private void WriteShape(CADShape cADPlotEntity)
		{
			WritePlotEntity(cADPlotEntity);
			WritePoint(10, cADPlotEntity.Point);
			WriteDouble(40, cADPlotEntity.Height);
			WriteString(2, cADPlotEntity.ShapeName);
			WriteDouble(50, cADPlotEntity.Rotation);
			WriteDouble(41, cADPlotEntity.XScale);
			WriteDouble(51, cADPlotEntity.ObliqueAngle);
		}

		/// <summary>
		/// Each IMAGEDEF is written with its file name and zero image and pixel sizes. Its handle
		/// is the one the IMAGE entity writes under 340.
		/// </summary>
		private void WriteImageDef(int iimg)
		{
			WriteString(0, "IMAGEDEF");
			WriteEntity(awu.Converter.ImageDefs[iimg], 0);
			StartRecordSubClass("RasterImageDef");
			WriteInt16(90, 0);	// Class version
			WriteString(1, ((CADImageDef)awu.Converter.ImageDefs[iimg]).FileName);
			WritePoint2D(10, new CAD2DPoint(0, 0));
			WritePoint2D(11, new CAD2DPoint(0, 0));
			WriteInt16(280, 1);
			WriteInt16(281, 2);
		}

		/// <summary>
		/// Group 90 is the total size of both byte lists, which follow as hex chunks of dhg bytes
		/// each.
		/// </summary>
		private void WriteOle2Frame(CADOLE2Frame cADOLE2Frame)
		{
			WritePlotEntity(cADOLE2Frame);
			WriteInt16(70, (int)cADOLE2Frame.dhc);
			if (cADOLE2Frame.dhf != string.Empty)
				WriteString(3, cADOLE2Frame.dhf);
			WritePoint(10, cADOLE2Frame.Point);
			WritePoint(11, cADOLE2Frame.Point1);
			WriteInt16(71, (int)cADOLE2Frame.dhb);        // type of data
			WriteInt16(90, cADOLE2Frame.dgw.Count + cADOLE2Frame.dgv.Count);
			WriteOle2Data(cADOLE2Frame.dgw, cADOLE2Frame.dhg);
			WriteOle2Data(cADOLE2Frame.dgv, cADOLE2Frame.dhg);
			WriteString(1, "OLE");
		}

		/// <summary>
		/// Writes full chunks while more than pSize bytes remain, then the rest as one chunk, so
		/// 300 bytes with a pSize of 127 give 127, 127 and 46. An empty list writes one empty 310
		/// line.
		/// </summary>
		private void WriteOle2Data(List<byte> bPack, int pSize)
		{
			int j = 0;
			for (int i = bPack.Count - pSize; j < i; j += pSize)
			{
				WriteHex16(310, bPack.GetRange(j, pSize).ToArray());
			}
			WriteHex16(310, bPack.GetRange(j, bPack.Count - j).ToArray());
		}

		/// <summary>
		/// Group 340 is the IMAGEDEF handle for images and 0 for wipeouts. Brightness and contrast
		/// are fixed at 50 and fade at 0. Clip points follow only when a clipping boundary type is
		/// set.
		/// </summary>
		private bool WriteImageWipeout(CADWipeout cADWipeout)
		{
			WritePlotEntity(cADWipeout);
			WritePoint(10, cADWipeout.Point);
			WritePoint(11, cADWipeout.UVector);
			WritePoint(12, cADWipeout.VVector);
			WritePoint2D(13, cADWipeout.Size);
			ulong ID = 0;
			if (cADWipeout.EntType == EntityType.ImageEnt && ((CADImageEnt)cADWipeout).ImageDef != null)
				ID = ((CADImageEnt)cADWipeout).ImageDef.Handle;
			WriteHex16(340, ID);
			WriteInt16(70, cADWipeout.Flags);
			WriteInt16(280, Convert.ToInt32(cADWipeout.IsUseClipping));
			WriteInt16(281, 50);
			WriteInt16(282, 50);
			WriteInt16(283, 0);
			WriteHex16(360, 0UL);
			if (cADWipeout.ClippingBoundaryType != 0)
			{
				WriteInt16(71, (int)cADWipeout.ClippingBoundaryType);
				WriteInt16(91, cADWipeout.ClipPoints.Count);
				for (int i = 0; i < cADWipeout.ClipPoints.Count; i++)
				{
					WritePoint2D(14, (CAD2DPoint)cADWipeout.ClipPoints[i]);
				}
			}
			return true;
		}

		/// <summary>
		/// Finds the object name by position: the runtime type's index in CADConst.fsn selects the
		/// name in CADConst.fsm, so both arrays must list the type at the same index. Reactors, the
		/// extension dictionary and the owner follow, each only when present.
		/// </summary>
		private void WriteRecordObj(ab.hd ro, string SubClass)
		{
			WriteString(0, CADConst.fsm[Array.IndexOf(CADConst.fsn, ro.GetType())]);
			WriteHex16(5, ro.adn);
			WriteReactors(ro.cnm);
			WriteXDIC(ro.ads);
			if (ro.cnl > 0)
				WriteHex16(330, ro.cnl);
			if (SubClass != string.Empty)
				StartRecordSubClass(SubClass);
		}

		/// <summary>
		/// Writes an Xrecord with cnn under 280, then each cno pair in order. Entries for which
		/// acg(key) is true are passed through CADConst.ftn and EncodeString as text.
		/// </summary>
		private void WriteNonGraphObj(ab.hd ro)
		{
			WriteRecordObj(ro, "Xrecord");
			WriteInt16(280, ro.cnn);
			foreach (KeyValuePair<int, object> kvp in ro.cno)
			{
				if (ro.acg(kvp.Key))
					WriteTags1000_1071_Value(kvp.Key, EncodeString(CADConst.ftn((string)kvp.Value)));
				else
					WriteTags1000_1071_Value(kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// Chooses the value type from the group code range: handles as hex, binary chunks,
		/// strings, doubles, 16-bit and 32-bit integers. The handle and binary tests come first, so
		/// 1004 and 1005 are not caught by the 999..1009 string range. A code outside every range,
		/// such as 180, writes nothing.
		/// </summary>
		private void WriteTags1000_1071_Value(int group, object value)
		{
			if (group >= 160 && group <= 169 || group >= 320 && group <= 369 ||
				group >= 390 && group <= 399 || group >= 450 && group <= 459 ||
				group == 480 || group == 481 || group == 1005)     // uint64
			{
				WriteHex16(group, (ulong)value);
				return;
			}
			if (group >= 310 && group <= 319 || group == 1004)    // bin stream
			{
				WriteHex16(group, (byte[])value);
				return;
			}
			if (group >= 0 && group <= 9 || group >= 100 && group <= 109 ||
				group >= 300 && group <= 309 || group >= 410 && group <= 419 ||
				group >= 430 && group <= 439 || group >= 470 && group <= 479 ||
				group >= 999 && group <= 1009)
			{
				WriteString(group, EncodeString((string)value));
				return;
			}
			if (group >= 10 && group <= 59 || group >= 110 && group <= 149 ||
				group >= 210 && group <= 239 || group >= 460 && group <= 469 ||
				group >= 1010 && group <= 1059)
			{
				WriteDouble(group, (double)value);
				return;
			}
			if (group >= 60 && group <= 79 || group >= 170 && group <= 179 ||
				group >= 270 && group <= 299 || group >= 370 && group <= 389 ||
				group >= 400 && group <= 409 || group >= 1060 && group <= 1070)
			{
				WriteInt16(group, Convert.ToInt16(value));
				return;
			}
			if (group >= 90 && group <= 99 || group >= 420 && group <= 429 ||
				group >= 440 && group <= 449 || group == 1071)	// Int32
			{
				WriteInt16(group, (int)value);
			}
		}

		private void WriteDicObject(ab.hf acObject)
		{
			WriteRecordObj(acObject, "Dictionary");
			if (acObject.cok == 1)
				WriteInt16(280, (int)acObject.cok);
			WriteInt16(281, acObject.cnn);
			// cok 0 gives 350 and cok 1 gives 360 for every entry.
			int i = 350 + acObject.cok * 10;	// 350 / 360
			foreach (ab.gz kvp in acObject.coj)
			{
				WriteString(3, EncodeString(kvp.cmr));
				WriteHex16(i, kvp.cms);
			}
		}

		/// <summary>
		/// Writes the boundary points under 10 with their count in 70, then the normal and origin.
		/// The display flag follows, then the front and back clip flags, each followed by its
		/// distance when set, and finally two matrices.
		/// </summary>
		private void WriteSpFilter(ab.he acObject)
		{
			WriteRecordObj(acObject, "SpatialFilter");
			WriteInt16(70, acObject.cnv.Count);
			foreach (DPoint pt in acObject.cnv)
				WritePoint2D(10, new CAD2DPoint(pt));
			WritePoint(210, acObject.cnw);
			WritePoint(11, acObject.cnx);
			WriteInt16(71, acObject.cny);
			WriteInt16(72, Convert.ToInt32(acObject.cnz));
			if (acObject.cnz)
				WriteDouble(40, acObject.coa);
			WriteInt16(73, Convert.ToInt32(acObject.cob));
			if (acObject.cob)
				WriteDouble(41, acObject.coc);
			WriteMatrix3(acObject.cod);
			WriteMatrix3(acObject.coe);
		}

		private void WriteScale(ab.hg acObject)
		{
			WriteRecordObj(acObject, "Scale");
			WriteInt16(70, acObject.con);
			WriteString(300, acObject.com);
			WriteDouble(140, acObject.cop);
			WriteDouble(141, acObject.coq);
			WriteInt16(290, Convert.ToInt32(acObject.coo));
		}

		private void WriteCData(ab.hh acObject)
		{
			WriteRecordObj(acObject, string.Empty);
			foreach (KeyValuePair<int, object> kvp in acObject.cno)
			{
				if (acObject.acg(kvp.Key))
					WriteTags1000_1071_Value(kvp.Key, EncodeString((string)kvp.Value));
				else
					WriteTags1000_1071_Value(kvp.Key, kvp.Value);
			}
		}

		/// <summary>
		/// Writes 12 values under 40: for each i from 0 to 2, Data[i], Data[i+4], Data[i+8] and
		/// then Data[i+12].
		/// </summary>
		private void WriteMatrix3(CADMatrix m3)
		{
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					WriteDouble(40, m3.Data[j * 4 + i]);
				}
				WriteDouble(40, m3.Data[i + 12]);
			}
		}

		/// <summary>
		/// For each application, writes the 1001 name when the tome has records, then each item by
		/// code. The codes in the first case group are skipped. 1003 is resolved from a handle to a
		/// layer name and dropped when no layer has that handle. Any code not listed writes
		/// nothing.
		/// </summary>
		private void WriteExtendedData(CADEntity entity)
		{
			for (int i = 0; i < entity.ExtendedData.Count; i++)
			{
				Xtome tome = entity.adv[i];
				if (tome.Records.Count > 0)
					WriteString(1001, EncodeString(tome.Name));
				for (int j = 0; j < tome.fvf.Count; j++)
				{
					Xdata xdata = tome.fvf[j];
					switch (xdata.fvj)
					{
						case 1001:
						case 1006:
						case 1007:
						case 1008:
						case 1009:
						case 1014:
						case 1015:
						case 1016:
						case 1017:
						case 1018:
						case 1019:
						case 1034:
						case 1035:
						case 1036:
						case 1037:
						case 1038:
						case 1039:
							continue;
						case 1000:
							WriteString(xdata.fvj, EncodeString((string)xdata.fvk));
							break;
						case 1002:
							WriteString(xdata.fvj, xdata.fvk.ToString());
							break;
						case 1003:
							CADLayer l = awu.sv.afq.buu[(ulong)xdata.fvk] as CADLayer;
							if (l == null)
								continue;
							WriteString(xdata.fvj, l.Name);
							break;
						case 1004:
							WriteHex16(xdata.fvj, (byte[])xdata.fvk);
							break;
						case 1005:
							WriteHex16(xdata.fvj, (ulong)xdata.fvk);
							break;
						case 1010:
						case 1011:
						case 1012:
						case 1013:
						case 1020:
						case 1021:
						case 1022:
						case 1023:
						case 1030:
						case 1031:
						case 1032:
						case 1033:
						case 1040:
						case 1041:
						case 1042:
							WriteDouble(xdata.fvj, (double)xdata.fvk);
							break;
						case 1070:
							WriteInt16(xdata.fvj, Convert.ToInt16(xdata.fvk));
							break;
						case 1071:
							WriteInt16(xdata.fvj, (int)xdata.fvk);
							break;
					}
				}
			}
		}

		/// <summary>
		/// For each hatch, Counts holds a boundary count followed by one point count per boundary,
		/// and a boundary count of 0 ends the list. Each hatch is a SOLID fill whose boundaries are
		/// closed polygons of line edges. Counts {2, 4, 3} gives one hatch with loops over points
		/// 0–3 and 4–6; the first loop has edges 0-1, 1-2, 2-3 and 3-0.
		/// </summary>
		private bool WriteFlatHatch(FlatHatch cADFlatHatch)
		{
			int firstPoint = 0;
			int pointCount;
			for (int i = 0; i < cADFlatHatch.Counts.Count; )
			{
				int boundaryCount = cADFlatHatch.Counts[i];
				i++;
				if (boundaryCount == 0) break;
				WritePlotEntity(cADFlatHatch);
				WritePoint(10, new DPoint(0, 0, 0));
				WritePoint(210, new DPoint(0, 0, 1));
				WriteString(2, "SOLID");
				WriteInt16(70, 1);
				WriteInt16(71, 0);
				WriteInt16(91, boundaryCount);
				for (int ik = 0; ik < boundaryCount; ik++)
				{
					WriteInt16(92, 1);
					pointCount = cADFlatHatch.Counts[i];
					i++;
					WriteInt16(93, pointCount);
					for (int ii = firstPoint + 1; ii < firstPoint + pointCount; ii++)
					{
						WriteInt16(72, 1);
						WritePoint2D(10, cADFlatHatch.GetXY(ii - 1));
						WritePoint2D(11, cADFlatHatch.GetXY(ii));
					}
					WriteInt16(72, 1);
					WritePoint2D(10, cADFlatHatch.GetXY(firstPoint + pointCount - 1));
					WritePoint2D(11, cADFlatHatch.GetXY(firstPoint));
					WriteInt16(97, 0);

					// firstPoint moves through GetXY by each boundary's point count, so points are
					// shared across all hatches in order.
					firstPoint = firstPoint + pointCount;
				}
				WriteInt16(75, 0);
				WriteInt16(76, 1);
				WriteInt16(98, 0);
			}
			return true;
		}

		private bool WriteFlatPoly(FlatPoly cADFlatPoly)
		{
			int firstPoint = 0;
			// Counts {4, 2, 1} gives points 0–3 as one entity with 90 = 4, then a LINE from point
			// 4 to point 5, and skips point 6.
			for (int i = 0; i < cADFlatPoly.Counts.Count; i++)
			{
				int pointCount = cADFlatPoly.Counts[i];
				// Runs of 3 or more points become polylines and runs of 2 become LINE. Shorter
				// runs write nothing but still move firstPoint forward past their points.
				if (pointCount > 2)
				{
					WritePlotEntity(cADFlatPoly);
					WriteInt16(90, pointCount);
					for (int ij = firstPoint; ij < firstPoint + pointCount; ij++)
						WritePoint2D(10, cADFlatPoly.GetXY(ij));
				}
				else if (pointCount == 2)
				{
					WritePlotEntity(cADFlatPoly, "LINE", "Line");
					WritePoint2D(10, cADFlatPoly.GetXY(firstPoint));
					WritePoint2D(11, cADFlatPoly.GetXY(firstPoint + 1));
				}
				firstPoint = firstPoint + pointCount;
			}
			return true;
		}

		/// <summary>
		/// Region, solid, body, proxy and surface entities are written as their sub-entities, each
		/// under its own type.
		/// </summary>
		private bool WriteOleEntity(CADEntityCollection entities)
		{
			for (int i = 0; i < entities.Count; i++)
			{
				if (entities[i] is CADPolyLine)
					WritePolyline((CADPolyLine)entities[i]);
				else
					WriteEntityObject(entities[i]);
			}
			return true;
		}

		/// <summary>
		/// Viewport ID 1 marks the layout's active viewport. After R14 the model space view fields
		/// follow directly, with 340 as the clip boundary handle. Before that, they are packed into
		/// ACAD MVIEW xdata.
		/// </summary>
		private bool WriteViewport(CADViewPort cADViewport)
		{
			if (!hasActiveViewport)
				hasActiveViewport = cADViewport.ThisID == 1;
			WritePlotEntity(cADViewport);
			WritePoint(10, cADViewport.PSpaceCenter);
			WriteDouble(40, cADViewport.PSpaceWidth);
			WriteDouble(41, cADViewport.PSpaceHeight);
			WriteInt16(68, cADViewport.StatusField);
			WriteInt16(69, cADViewport.ThisID);
			if (version > DWGVersion.ACR14)
			{
				WritePoint(12, cADViewport.MSpaceCenter);
				WritePoint(16, cADViewport.ViewDirection);
				WritePoint(17, cADViewport.ViewTarget);
				WriteDouble(42, 50);
				WriteDouble(43, cADViewport.FrontClipPlane);
				WriteDouble(44, cADViewport.BackClipPlane);
				WriteDouble(45, cADViewport.MSpaceHeight);
				WriteDouble(51, cADViewport.ViewTwistAngle);
				WriteInt16(90, cADViewport.Flags);
				WriteHex16(340, GetHandle(cADViewport.GetBoundary(awu.Converter)));
			}
			else
			{
				WriteString(1001, AcadAppName);
				WriteString(1000, "MVIEW");
				WriteString(1002, "{");
				WriteInt16(1070, 16);
				WritePoint(1010, cADViewport.ViewTarget);
				WritePoint(1010, cADViewport.ViewDirection);
				WriteDouble(1040, cADViewport.ViewTwistAngle);
				WriteDouble(1040, cADViewport.MSpaceHeight);
				WriteDouble(1040, cADViewport.MSpaceCenter.X);
				WriteDouble(1040, cADViewport.MSpaceCenter.Y);
				WriteDouble(1040, 50);		// Lens Length
				WriteDouble(1040, cADViewport.FrontClipPlane);
				WriteDouble(1040, cADViewport.BackClipPlane);
				WriteString(1002, "}");
			}
			return true;
		}

		/// <summary>
		/// bFlagMP starts true for MPOLYGON; for curve polygons it takes cab instead. It picks
		/// between hatch fields and MPOLYGON fields, chooses the closing fields (98 seed count, or
		/// fill colour and offset), and from 2004 on decides whether gradient data follows. bFlagGr
		/// becomes true when any curve boundary has flag bit 4, and then group 47 is added.
		/// </summary>
		private bool WritePolygon(CADPolyPolygon cADPolygon)
		{
			bool bFlagGr = false;
			CADCurvePolygon cADCurve = cADPolygon as CADCurvePolygon;
			bool bFlagMP = cADPolygon is CADMPolygon;
			WritePlotEntity(cADPolygon);
			if (cADPolygon is CADCurvePolygon)
			{
				bFlagMP = cADCurve.cab;
				WritePoint(10, cADCurve.Elevation);
				WritePoint(210, cADCurve.Extrusion);
			}
			else
			{
				WritePoint(10, new DPoint(0, 0, 0));
				WritePoint(210, new DPoint(0, 0, 1));
			}
			// A polygon that is not a hatch is written as a SOLID fill. A hatch writes its pattern
			// name, with solid flag 1 only when HatchStyle is 0.
			if (!bFlagMP)
			{
				if ((cADPolygon.EntType != EntityType.Hatch))
				{
					WriteString(2, "SOLID");
					WriteInt16(70, 1);
				}
				else
				{
					CADHatch cADHatch = (CADHatch)cADPolygon;
					WriteString(2, cADHatch.HatchName);
					WriteInt16(70, (cADHatch.HatchStyle != 0 ? 0 : 1));
				}
				WriteInt16(71, 0);
			}
			else
			{
				CADMPolygon cADHatch = (CADMPolygon)cADPolygon;
				WriteString(2, cADHatch.HatchName);
				WriteInt16(71, (cADHatch.HatchStyle != 0 ? 0 : 1));
			}
			// write boundary object
			if (cADPolygon is CADCurvePolygon)
			{
				WriteInt16(91, cADCurve.BoundaryData.Count);
				for (int i = 0; i < cADCurve.BoundaryData.Count; i++)
				{
					WriteBoundary(cADCurve.BoundaryData[i], ref bFlagGr, bFlagMP);
				}
				if (bFlagMP == false)
					WriteInt16(75, 0);
				// Pattern lines follow only for hatches or MPOLYGONs that have pattern data.
				// Otherwise 76 = 1 ends the pattern part.
				if (((cADPolygon.EntType == EntityType.Hatch) || bFlagMP) &&
					((CADHatch)cADPolygon).HatchPatternData.Count > 0)
					WriteHatch(cADPolygon as CADHatch);
				else
					WriteInt16(76, 1);
			}
			else
			{
				WriteInt16(91, cADPolygon.Boundaries.Count);
				for (int i = 0; i < cADPolygon.Boundaries.Count; i++)
					WriteBoundary(cADPolygon.Boundaries[i]);
				WriteInt16(75, 0);
				WriteInt16(76, 1);
			}
			if (bFlagMP)
			{
				CADMPolygon cADMP = (CADMPolygon)cADPolygon;
				int iFillColor = GetACICodeOrRGB(cADMP.FillColor);
				// The fill colour code is 63 from 2004 on and 94 before.
				WriteInt16((version >= DWGVersion.ACR2004 ? 63 : 94), iFillColor);
				WritePoint2D(11, (DPoint)cADMP.Offset);
				WriteInt16(99, 0);
			}
			else
			{
				if (bFlagGr)
					WriteDouble(47, 1E-06);
				WriteInt16(98, 0);
			}
			if (version >= DWGVersion.ACR2004)
			{
				if (bFlagMP || CheckGradientPolygon(cADPolygon))
				{
					CADGradientPolygon cADGradient = cADPolygon as CADGradientPolygon;
					WriteInt16(450, bFlagMP ? 0 : 1);
					WriteInt16(451, 0);
					// The angle is stored in degrees and written in radians, so 45 gives about
					// 0.7854. Group 461 is 1 when bzt is false.
					WriteDouble(460, cADGradient.bzs * System.Math.PI / 180.0);
					WriteDouble(461, Convert.ToDouble(!cADGradient.bzt));
					WriteInt16(452, 1);
					WriteDouble(462, 1);
					WriteInt16(453, 2);	// two colors
					WriteDouble(463, 0);
					// The colours are written as 24-bit RGB, without alpha.
					WriteInt16(421, cADGradient.Color.ToArgb() & 0xFFFFFF);
					WriteDouble(463, 1);
					WriteInt16(421, cADGradient.GradientColor.ToArgb() & 0xFFFFFF);
					WriteString(470, cADGradient.GradientName);
				}
			}
			return true;
		}

		/// <summary>
		/// True for gradient polygons with a non-empty gradient name.
		/// </summary>
		private static bool CheckGradientPolygon(CADPolyPolygon cADPolygon)
		{
			return (cADPolygon is CADGradientPolygon) &&
				(((CADGradientPolygon)cADPolygon).GradientName != null &&
				((CADGradientPolygon)cADPolygon).GradientName != string.Empty);
		}

		/// <summary>
		/// With flag bit 2 set and at least one item, the first item is written as a polyline path.
		/// Otherwise each item is an edge: 1 line, 2 arc, 3 ellipse, 4 spline. numFix is set when
		/// bit 4 is present, which tells WritePolygon to write group 47.
		/// </summary>
		private void WriteBoundary(CAD2DBoundaryList boundary, ref bool numFix, bool isMPolygon)
		{
			WriteInt16(92, boundary.ddp);
			numFix = numFix || (boundary.ddp & 4) != 0;
			if ((boundary.ddp & 2) != 0 && boundary.Count > 0)
			{
				// polyline
				CAD2DPolyline cADPoly = (CAD2DPolyline)boundary[0];
				bool bulge = cADPoly.Bulges != null;
				if (bulge)
					bulge = cADPoly.Bulges.Count > 0;
				// MPOLYGON writes 73 = 1 before the bulge flag in 72; hatches write the bulge flag
				// and then the closed flag.
				if (isMPolygon)
				{
					WriteInt16(73, 1);
					WriteInt16(72, bulge ? 1 : 0);
				}
				else
				{
					WriteInt16(72, Convert.ToInt32(bulge));
					WriteInt16(73, Convert.ToInt32(cADPoly.Closed));
				}
				WriteInt16(93, cADPoly.dda.Count);
				for (int i = 0; i < cADPoly.dda.Count; i++)
				{
					WritePoint2D(10, cADPoly.dda[i]);
					// Bulge values are read from dcx whenever Bulges is non-empty.
					if (bulge)
						WriteDouble(42, Convert.ToDouble(cADPoly.dcx[i]));
				}
				// For an MPOLYGON, the polyline boundary gets no 97 source-object count.
				if (!isMPolygon)
				{
					WriteInt16(97, 0);
					return;
				}
			}
			else
			{
				WriteInt16(93, boundary.Count);
				for (int i = 0; i < boundary.Count; i++)
				{
					CAD2DCurve curve = boundary[i];
					WriteInt16(72, (int)curve.EdgeType);
					switch (curve.EdgeType)
					{
						case 1:
							WritePoint2D(10, curve.StartPoint);
							WritePoint2D(11, curve.EndPoint);
							break;
						case 2:
							WritePoint2D(10, ((CAD2DArc)curve).CenterPoint);
							WriteDouble(40, ((CAD2DArc)curve).Radius);
							WriteDouble(50, ((CAD2DArc)curve).StartParam);
							WriteDouble(51, ((CAD2DArc)curve).EndParam);
							WriteInt16(73, Convert.ToInt32(((CAD2DArc)curve).CounterClockWise));
							break;
						case 3:
							WritePoint2D(10, ((CAD2DEllipse)curve).CenterPoint);
							WritePoint2D(11, ((CAD2DEllipse)curve).dcu);
							WriteDouble(40, ((CAD2DEllipse)curve).Radius);
							WriteDouble(50, ((CAD2DEllipse)curve).StartParam);
							WriteDouble(51, ((CAD2DEllipse)curve).EndParam);
							// Ellipse edges are always written as counter-clockwise.
							WriteInt16(73, 1);
							break;
						case 4:
							CAD2DSpline cs = (CAD2DSpline)curve;
							WriteInt16(94, cs.Degree);
							// Spline edges are written as neither rational nor periodic, without
							// weights.
							WriteInt16(73, 0);
							WriteInt16(74, 0);
							WriteInt16(95, cs.ddh.Count);
							WriteInt16(96, cs.ddg.Count);
							for (int j = 0; j < cs.ddh.Count; j++)
							{
								WriteDouble(40, cs.ddh[j]);
							}
							for (int j = 0; j < cs.ddg.Count; j++)
							{
								WritePoint2D(10, cs.ddg[j]);
							}
							break;
					}
				}
				WriteInt16(97, 0);
			}
		}

		/// <summary>
		/// Closes a point list into line edges, with the last edge running from the final point
		/// back to the first. 3 points give edges 0-1, 1-2 and 2-0, and 93 is the point count.
		/// </summary>
		private void WriteBoundary(CADCollection<CAD2DPoint> boundary)
		{
			WriteInt16(92, 1);
			WriteInt16(93, boundary.Count);
			for (int i = 1; i < boundary.Count; i++)
			{
				WriteInt16(72, 1);
				WritePoint2D(10, boundary[i - 1]);
				WritePoint2D(11, boundary[i]);
			}
			WriteInt16(72, 1);
			WritePoint2D(10, boundary[boundary.Count - 1]);
			WritePoint2D(11, boundary[0]);
			WriteInt16(97, 0);
		}

		/// <summary>
		/// Group 76 is 0 for a null or USER pattern name (any case) and 1 otherwise. Pattern angle
		/// and scale are fixed at 0 and 1. Each line writes its angle, base point, offset and
		/// dashes as floats.
		/// </summary>
		private void WriteHatch(CADHatch cADHatch)
		{
			if (cADHatch.HatchName == null)
				WriteInt16(76, 0);
			else
				WriteInt16(76, Convert.ToInt32(cADHatch.HatchName.ToUpper() != "USER"));
			WriteDouble(52, 0.0);
			WriteDouble(41, 1.0);
			WriteInt16(77, 0);
			WriteInt16(78, cADHatch.HatchPatternData.Count);
			int i = 0;
			for (; i < cADHatch.HatchPatternData.Count; i++)
			{
				HatchPatternData hpt = cADHatch.HatchPatternData[i];
				WriteDouble(53, (double)(hpt.lineAngle));
				WriteDouble(43, hpt.baseP.X);
				WriteDouble(44, hpt.baseP.Y);
				WriteDouble(45, hpt.offset.X);
				WriteDouble(46, hpt.offset.Y);
				CADCollection<double> lines = hpt.lines;
				if (lines != null)
				{
					WriteInt16(79, lines.Count);
					// Dashes are written in reverse when the angle, reduced mod 360 into [0, 360),
					// is 180 or more. 225 is reversed, -90 becomes 270 and is reversed, and 90 is
					// not.
					if (hpt.lineAngle - System.Math.Floor((double)(hpt.lineAngle / 360f)) * 360.0 >= 180.0)
					{
						for (int j = lines.Count - 1; j >= 0; j--)
						{
							WriteDouble(49, Convert.ToSingle(lines[j]));
						}
					}
					else
					{
						for (int j = 0; j < lines.Count; j++)
						{
							WriteDouble(49, Convert.ToSingle(lines[j]));
						}
					}
				}
				else
				{
					WriteInt16(79, 0);
				}
			}
		}

		/// <summary>
		/// The style name is CADConst.frh. When the leader has its own extended data, the DSTYLE
		/// overrides are left out and WriteEntityObject writes that data afterwards. The overrides
		/// carry arrow scale under 40, arrow size under 41 and, when the insert's block has a
		/// record, the arrow block handle under 341.
		/// </summary>
		private bool WriteLeader(CADLeader cADLeader)
		{
			WritePlotEntity(cADLeader);
			WriteString(3, CADConst.frh);
			WriteInt16(71, Convert.ToInt32(cADLeader.Arrowhead));
			WriteInt16(72, Convert.ToInt32(cADLeader.IsSpline));
			WriteInt16(73, 0);
			WriteInt16(74, 0);
			WriteDouble(40, 1.0);
			WriteDouble(41, 1.0);
			WriteInt16(76, cADLeader.ControlCount);	// vertexes count
			for (int i = 0; i < cADLeader.ControlCount; i++)
			{
				WritePoint(10, cADLeader.Controls[i]);
			}
			WriteInt16(340, 0);
			if (cADLeader.ExtendedData.Count > 0)
				return true;
			WriteString(1001, AcadAppName);
			WriteString(1000, "DSTYLE");
			WriteString(1002, "{");
			WriteInt16(1070, 40);
			WriteDouble(1040, cADLeader.ArrowScale);
			WriteInt16(1070, 41);
			WriteDouble(1040, cADLeader.ArrowSize);
			ulong nblockID = GetHandle(cADLeader.Insert.Block);
			if (nblockID > 0)
			{
				WriteInt16(1070, 341);
				WriteHex16(1005, nblockID);
			}
			WriteString(1002, "}");
			return true;
		}

		private bool Write3Dface(CAD3dFace cAD3dFace)
		{
			WritePlotEntity(cAD3dFace);
			WritePoint(10, cAD3dFace.Point);
			WritePoint(11, cAD3dFace.Point1);
			WritePoint(12, cAD3dFace.Point2);
			WritePoint(13, cAD3dFace.Point3);
			WriteInt16(70, cAD3dFace.Flags);
			return true;
		}

		/// <summary>
		/// A dimension without a block writes nothing and returns false, so callers skip their
		/// subclass data. Attachment point 71 is fixed at 5, and group 12 is the point after
		/// extrusion. The block name goes through PrefixPaperSpace, as block names do in
		/// IterateBlockNames.
		/// </summary>
		private bool WriteStandardDimension(CADDimension cADDim)
		{
			if (cADDim.Block == null) return false;
			WritePlotEntity(cADDim);
			if (cADDim.TextOverride != string.Empty)
				WriteString(1, EncodeString(cADDim.TextOverride));
			if (cADDim.Style != null)
				WriteString(3, EncodeString(cADDim.Style.Name));
			WriteString(2, PrefixPaperSpace(cADDim.Block.Name));
			WritePoint(10, cADDim.DefPoint);
			WritePoint(11, cADDim.MiddlePoint);
			WriteExtrusionIf(cADDim.Extrusion);
			WriteInt16(70, (int)cADDim.Flags);
			WriteInt16(71, 5);
			WriteDouble(42, cADDim.cxj);
			WriteExtrudedPoint(12, cADDim.Point, cADDim.Extrusion);
			return true;
		}

		private bool WriteRecordDimension(CADDimension cADDimension)
		{
			string[] tDim = new string[] { "Aligned", "Aligned", "2LineAngular", "Diametric", "Radial", "3PointAngular", "Ordinate" };
			if (!WriteStandardDimension(cADDimension))
				return false;
			// The low five flag bits select the type, so flags 33 give 1 and AcDbAlignedDimension.
			// Types 0..6 get a subclass from tDim, and case 9 adds its own.
			int iSpec = cADDimension.Flags & 0x1F;
			if (iSpec > -1 && iSpec < 7)
				StartRecordSubClass(tDim[iSpec] + "Dimension");
			switch (iSpec)
			{
				case 0:
					WritePoint(13, cADDimension.LinDefPoint1);
					WritePoint(14, cADDimension.LinDefPoint2);
					WriteDouble(50, cADDimension.cxi);
					StartRecordSubClass("RotatedDimension");
					break;
				case 1:
				case 6:
					WritePoint(13, cADDimension.LinDefPoint1);
					WritePoint(14, cADDimension.LinDefPoint2);
					break;
				case 2:
				case 5:
					WritePoint(13, cADDimension.LinDefPoint1);
					WritePoint(14, cADDimension.LinDefPoint2);
					WritePoint(15, cADDimension.RadDefPoint);
					WritePoint(16, cADDimension.ArcDefPoint);
					break;
				case 3:
				case 4:
					WritePoint(15, cADDimension.RadDefPoint);
					WriteDouble(40, cADDimension.LeaderLength);
					break;
				case 9:
					StartRecordSubClass("RadialDimensionLarge");
					WritePoint(13, cADDimension.LinDefPoint1);
					WritePoint(14, cADDimension.LinDefPoint2);
					WritePoint(15, cADDimension.RadDefPoint);
					WriteDouble(40, cADDimension.LeaderLength);
					break;
			}
			return true;
		}

		private bool WriteArcDimension(CADDimensionArc cADDimensionArc)
		{
			if (!WriteStandardDimension(cADDimensionArc))
				return false;
			StartRecordSubClass("ArcDimension");
			WritePoint(13, cADDimensionArc.LinDefPoint1);
			WritePoint(14, cADDimensionArc.LinDefPoint2);
			WritePoint(15, cADDimensionArc.RadDefPoint);
			WriteDouble(40, cADDimensionArc.LeaderLength);
			WritePoint(16, cADDimensionArc.ArcDefPoint);
			WritePoint(17, cADDimensionArc.ArcDefPoint2);
			return true;
		}

		private bool WriteLargeRadialDimension(CADDimensionRadialLarge cADDimensionRadialLarge)
		{
			if (!WriteStandardDimension(cADDimensionRadialLarge))
				return false;
			StartRecordSubClass("RadialDimensionLarge");
			WritePoint(13, cADDimensionRadialLarge.LinDefPoint1);
			WritePoint(14, cADDimensionRadialLarge.LinDefPoint2);
			WritePoint(15, cADDimensionRadialLarge.RadDefPoint);
			WriteDouble(40, cADDimensionRadialLarge.LeaderLength);
			return true;
		}

		/// <summary>
		/// Text goes through WriteLongString, so long text is split into groups under 3 with the
		/// last part under 1. A background flag of 16 is changed to 19 on the entity itself before
		/// writing. A flag of 2, or no background colour, leaves out the background groups.
		/// </summary>
		private bool WriteMText(CADMText cADMText)
		{
			WritePlotEntity(cADMText);
			WritePoint(10, cADMText.Point);
			WriteDouble(40, cADMText.Height);
			WriteLongString(3, GetEncodedText(cADMText));
			WriteDouble(50, cADMText.Angle);
			WriteDouble(41, cADMText.RectWidth);
			if (cADMText.Style != null)
				WriteString(7, EncodeString(cADMText.Style.Name));
			WriteInt16(71, (int)cADMText.Align);
			if (cADMText.HasSecond)
				WritePoint(11, cADMText.cqv);
			WriteExtrusionIf(cADMText.Extrusion);
			WriteInt16(73, (int)cADMText.LineSpacingStyle);
			WriteDouble(44, cADMText.LineSpacingFactor);
			if (cADMText.HasBackgroundColor && cADMText.BackgroundFlags != 2)
			{
				if (cADMText.BackgroundFlags == 16) cADMText.BackgroundFlags = 19;
				WriteInt16(90, cADMText.BackgroundFlags);
				WritePColor(cADMText.BackgroundColor, true, 1);

				WriteDouble(45, cADMText.BackgroundScaleFactor);
				WriteInt16(441, cADMText.BackgroundTransparency);
			}
			return true;
		}

		/// <summary>
		/// Attributes take their position from cse instead of Point. TEXT ends with AcDbText and
		/// 73. Attributes and attribute definitions write the tag, flags and 74, and definitions
		/// also write the tag under 3.
		/// </summary>
		private bool WriteText(CADText cADText)
		{
			WritePlotEntity(cADText);
			if (cADText is CADAttrib)
				WritePoint(10, cADText.cse);
			else
				WritePoint(10, cADText.Point);
			WriteDouble(40, cADText.Height);
			WriteString(1, GetEncodedText(cADText));
			WriteDouble(50, cADText.Rotation);
			WriteDouble(41, cADText.csd);
			WriteDouble(51, cADText.ObliqueAngle);
			WriteString(7, EncodeString(cADText.Style.Name));
			WriteInt16(71, (int)cADText.Generation);
			WriteInt16(72, (int)cADText.HAlign);
			if (cADText.HasSecond)
				WritePoint(11, cADText.Point1);
			WriteExtrusionIf(cADText.Extrusion);
			if (cADText.EntType == EntityType.Text)
			{
				StartRecordSubClass("Text");
				WriteInt16(73, (int)cADText.VAlign);
			}
			else
			{
				if (cADText.EntType == EntityType.Attrib)
				{
					StartRecordSubClass("Attribute");
				}
				else
				{
					StartRecordSubClass("AttributeDefinition");
					WriteString(3, EncodeString(((CADAttdef)cADText).Tag));
				}
				WriteString(2, EncodeString(((CADAttdef)cADText).Tag));
				WriteInt16(70, (int)((CADAttdef)cADText).Flags);
				WriteInt16(74, (int)cADText.VAlign);
			}
			return true;
		}

		/// <summary>
		/// An insert without a block writes nothing. The block name is encoded and then
		/// upper-cased. With attributes, 66 = 1 announces them; they follow the insert's own
		/// extended data and are closed by SEQEND.
		/// </summary>
		private bool WriteInsert(CADInsert cADInsert)
		{
			if (cADInsert.Block == null)
				return false;
			int attribCount = cADInsert.Attribs.Count;
			WritePlotEntity(cADInsert);
			if (attribCount > 0)
				WriteInt16(66, 1);
			WriteString(2, EncodeString(cADInsert.Block.Name).ToUpper());
			WritePoint(10, cADInsert.cph);
			WriteDouble(41, cADInsert.Scale.X);
			WriteDouble(42, cADInsert.Scale.Y);
			WriteDouble(43, cADInsert.Scale.Z);
			if (cADInsert.Angle != 0f)
				WriteDouble(50, cADInsert.Angle);
			WriteExtrusionIf(cADInsert.Extrusion);
			if (cADInsert is CADMInsert)
			{
				CADMInsert cADMInsert = cADInsert as CADMInsert;
				WriteInt16(70, (int)cADMInsert.NumCols);
				WriteInt16(71, (int)cADMInsert.NumRows);
				WriteDouble(44, cADMInsert.ColSpacing);
				WriteDouble(45, cADMInsert.RowSpacing);
			}
			WriteExtendedData(cADInsert);
			if (attribCount > 0)
			{
				for (int i = 0; i < attribCount; i++)
					WriteText((CADAttrib)cADInsert.Attribs[i]);
				WriteEntityHeader(null, "SEQEND");
			}
			return true;
		}

		/// <summary>
		/// The full spline definition is written only when the knot count is at most the control
		/// count plus 4, such as 12 knots with 8 controls. Otherwise only PolyPoints are written,
		/// as fit points. Tangents and fit points are added when IsByAngles is set. Up to R12 the
		/// spline becomes a polyline.
		/// </summary>
		private bool WriteSpline(CADSpline cADSpline)
		{
			if (version > DWGVersion.ACR12)
			{
				WritePlotEntity(cADSpline);
				WriteInt16(70, cADSpline.Flags);
				WriteInt16(71, (int)cADSpline.Degree);
				if (cADSpline.Knots.Count <= cADSpline.ControlCount + 4)
				{
					WriteInt16(72, cADSpline.Knots.Count);
					WriteInt16(73, cADSpline.ControlCount);
					WriteInt16(74, cADSpline.FitCount);
					WriteDouble(42, cADSpline.cux);
					WriteDouble(43, cADSpline.cuw);
					if (cADSpline.IsByAngles)
					{
						WriteDouble(44, cADSpline.cuv);
						WritePoint(12, cADSpline.BeginningTangent);
						WritePoint(13, cADSpline.EndingTangent);
					}
					for (int i = 0; i < cADSpline.Knots.Count; i++)
						WriteDouble(40, cADSpline.Knots[i]);
					for (int i = 0; i < cADSpline.ControlCount; i++)
						WritePoint(10, cADSpline.Controls[i]);
					for (int i = 0; i < cADSpline.Weights.Count; i++)
						WriteDouble(41, Convert.ToSingle(cADSpline.Weights[i]));
					if (cADSpline.IsByAngles)
					{
						for (int i = 0; i < cADSpline.FitCount; i++)
							WritePoint(11, cADSpline.Fit[i]);
					}
				}
				else
				{
					WriteInt16(74, cADSpline.PolyPoints.Count);
					for (int i = 0; i < cADSpline.PolyPoints.Count; i++)
						WritePoint(11, cADSpline.PolyPoints[i]);
				}
			}
			else
				WritePolyline(cADSpline);
			return true;
		}

		/// <summary>
		/// Written as a spline followed by AcDbHelix. Group 290 is 1 when Clockweise is false, and
		/// 12 is left out when din is empty.
		/// </summary>
		private void WriteHelix(CADHelix cADHelix)
		{
			WriteSpline(cADHelix);
			StartRecordSubClass("Helix");
			WritePoint(10, cADHelix.Point);
			WritePoint(11, cADHelix.Start);
			if (cADHelix.din != DPoint.Empty)
				WritePoint(12, cADHelix.din);
			WriteDouble(40, cADHelix.Radius);
			WriteDouble(41, cADHelix.Turns);
			WriteDouble(42, cADHelix.TurnHeight);
			WriteInt16(290, Convert.ToInt32(!cADHelix.Clockweise));
		}

		/// <summary>
		/// Picks the vertex subclass: a face record when cvv is 128 in a polyface mesh, a mesh
		/// vertex when bit 64 is set in a polygon mesh, otherwise a polyface, 3D or 2D vertex. The
		/// point goes through CADConst.ftj with the polyline's extrusion. Widths and bulge are
		/// written only when non-zero, and face indices only when at least one is non-zero.
		/// </summary>
		private void WriteVertex(CADVertex vertex, bool isPolyFace, bool isMesh, CADPolyLine polyline, string layer)
		{
			WriteEntityBase(null, "VERTEX", layer);
			if (isPolyFace && vertex.cvv == 128)
				StartRecordSubClass("FaceRecord");
			else
			{
				StartRecordSubClass("Vertex");
				if (isMesh && (vertex.cvv & 64) != 0)
					StartRecordSubClass("PolygonMeshVertex");
				else if (isPolyFace && vertex.cvv != 128)
					StartRecordSubClass("PolyFaceMeshVertex");
				else if (polyline.Is3dPolyLine)
				{
					WriteLType(polyline.aim);
					StartRecordSubClass("3dPolylineVertex");
				}
				else
					StartRecordSubClass("2dVertex");
			}
			WritePColor(polyline.Color, true, 0);
			DPoint point = vertex.Point;
			CADConst.ftj(ref point, polyline.Extrusion);
			WritePoint(10, point);
			if (vertex.StartWidth != 0f)
				WriteDouble(40, vertex.StartWidth);
			if (vertex.EndWidth != 0f)
				WriteDouble(41, vertex.EndWidth);
			if (vertex.Bulge != 0)
				WriteDouble(42, vertex.Bulge);
			WriteInt16(70, (int)vertex.Flags);
			if (vertex.PolyFaceVertexIndex1 != 0 || vertex.PolyFaceVertexIndex2 != 0 ||
				vertex.PolyFaceVertexIndex3 != 0 || vertex.PolyFaceVertexIndex4 != 0)
			{
				WriteInt16(71, vertex.PolyFaceVertexIndex1);
				WriteInt16(72, vertex.PolyFaceVertexIndex2);
				WriteInt16(73, vertex.PolyFaceVertexIndex3);
				WriteInt16(74, vertex.PolyFaceVertexIndex4);
			}
		}

		/// <summary>
		/// An empty polyline writes nothing and returns false. The record kind comes from EntType,
		/// possibly changed below. LWPOLYLINE writes its vertices inline, while the other kinds
		/// write VERTEX records ended by SEQEND.
		/// </summary>
		private bool WritePolyline(CADPolylineBase polylineBase)
		{
			CADPolyLine polyline = polylineBase as CADPolyLine;
			bool result = polyline.Count > 0 || polyline.PolyPoints.Count > 0;
			if (!result)
				return result;
			int count;
			CADVertex vertex;
			EntityType entType = polyline.EntType;
			// When HeadStruct.Version is 3 or less, a flat polyline with any width becomes
			// LWPOLYLINE, such as three vertices at Z 0 where one has StartWidth 0.5. A vertex
			// with non-zero Z stops the scan and keeps the type.
			if (entType != EntityType.LWPolyline && awu.Converter.HeadStruct.Version <= 3)
			{
				bool is3d = false;
				bool hasWidth = false;
				for (int i = 0; i < polyline.Count; i++)
				{
					vertex = (CADVertex)polyline.Vertexes[i];
					if (vertex.Point.Z != 0)
					{
						is3d = true;
						break;
					}
					if (!hasWidth)
					{
						if (vertex.cvt != 0 || vertex.StartWidth != 0f || vertex.EndWidth != 0f)
							hasWidth = true;
					}
				}
				if (!is3d)
				{
					if (hasWidth)
						entType = EntityType.LWPolyline;
				}
			}
			switch (entType)
			{
				case EntityType.Polyline:
				case EntityType.DWGPolyline:
					bool isMesh = polyline.IsPolygonMesh;
					bool isPolyFace = polyline.IsPolyFaceMesh;
					if (isMesh)
						WritePlotEntity(polyline, DxfEntityNames[6], "PolygonMesh");
					else if (isPolyFace)
						WritePlotEntity(polyline, DxfEntityNames[6], "PolyFaceMesh");
					else if (polyline.Is3dPolyLine)
						WritePlotEntity(polyline, DxfEntityNames[6], "3dPolyline");
					else
						WritePlotEntity(polyline, DxfEntityNames[6], "2dPolyline");
					WriteInt16(66, 1);
					WritePoint(10, DPoint.Empty);
					WriteThickness(polyline.ZThick);
					WriteInt16(70, polyline.Flags);
					if (polyline.GlobalWidth == 0f)
					{
						WriteDouble(40, polyline.ajk);
						WriteDouble(41, polyline.ajl);
					}
					else
					{
						WriteDouble(40, polyline.GlobalWidth);
						WriteDouble(41, polyline.GlobalWidth);
					}
					if (polyline.aje > 0)
						WriteInt16(71, polyline.aje);
					if (polyline.ajf > 0)
						WriteInt16(72, polyline.ajf);
					count = polyline.Count;
					if (polyline.ajg > 0)
						WriteInt16(73, polyline.ajg);
					if (polyline.ajh > 0)
						WriteInt16(74, polyline.ajh);
					// Extended data is written before the vertices, which is why WriteEntityObject
					// returns early for polylines.
					WriteExtendedData(polyline);
					for (int i = 0; i < count; i++)
						WriteVertex((CADVertex)polyline.Entities[i], isPolyFace, isMesh, polyline, GetLayerName(polylineBase));
					WriteEntityHeader(null, "SEQEND");
					break;
				case EntityType.LWPolyline:
					WritePlotEntity(polyline, entType);
					WriteThickness(polyline.ZThick);
					// Elevation 38 is taken from the first vertex's Z, and vertex positions come
					// from cwb in 2D.
					if (polyline.Count > 0)
						WriteDouble(38, ((CADVertex)polyline.Entities[0]).Point.Z);
					WriteInt16(90, polyline.Count);
					WriteInt16(70, polyline.Flags);
					if (polyline.GlobalWidth != 0f)
						WriteDouble(43, polyline.GlobalWidth);
					count = polyline.Count;
					for (int i = 0; i < count; i++)
					{
						vertex = (CADVertex)polyline.Entities[i];
						WritePoint2D(10, new DPoint(vertex.cwb.X, vertex.cwb.Y, 0));
						if (vertex.StartWidth != 0f || vertex.EndWidth != 0f)
						{
							WriteDouble(40, vertex.StartWidth);
							WriteDouble(41, vertex.EndWidth);
						}
						if (vertex.Bulge != 0)
							WriteDouble(42, vertex.Bulge);
					}
					WriteExtrusionIf(polyline.Extrusion);
					WriteExtendedData(polyline);
					break;
				// Any other kind, such as a spline or ellipse passed in up to R12, is written as a
				// 3D polyline from its PolyPoints, with flag 8 added and vertex flag 32.
				default:
					WritePlotEntity(polyline, DxfEntityNames[6], "3dPolyline");
					WriteInt16(66, 1);
					WritePoint(10, DPoint.Empty);
					WriteThickness(polyline.ZThick);
					WriteInt16(70, polyline.Flags | 8);
					count = polyline.PolyPoints.Count;
					WriteExtendedData(polyline);
					for (int i = 0; i < count; i++)
					{
						WriteEntityHeader(null, "VERTEX");
						StartRecordSubClass("Vertex");
						StartRecordSubClass("3dPolylineVertex");
						WritePoint(10, polyline.PolyPoints[i]);
						WriteInt16(70, 32);
					}
					WriteEntityHeader(null, "SEQEND");
					break;
			}
			return result;
		}

		/// <summary>
		/// The centre and the major axis end are extruded. Start and end parameters are written in
		/// radians only when they differ by more than 1e-6; otherwise they are left out.
		/// </summary>
		private bool WriteEllipse(CADEllipse cADEllipse)
		{
			if (version > DWGVersion.ACR12)
			{
				WritePlotEntity(cADEllipse);
				WriteThickness(cADEllipse.ZThick);
				WriteExtrudedPoint(10, cADEllipse.Point, cADEllipse.Extrusion);
				WriteExtrudedPoint(11, cADEllipse.RadPt, cADEllipse.Extrusion);
				WriteDouble(40, cADEllipse.Ratio);
				if (Math.Abs(cADEllipse.StartParam - cADEllipse.EndParam) > 1e-06)
				{
					WriteDouble(41, (float)CADMath.Radian(cADEllipse.StartParam));
					WriteDouble(42, (float)CADMath.Radian(cADEllipse.EndParam));
				}
			}
			else
				WritePolyline(cADEllipse);
			return true;
		}

		private bool WriteArc(CADArc cADArc)
		{
			WritePlotEntity(cADArc);
			WriteThickness(cADArc.ZThick);
			WritePoint(10, cADArc.Point);
			WriteDouble(40, cADArc.Radius);
			// The arc angles follow in their own AcDbArc subclass, after the circle fields.
			StartRecordSubClass("Arc");
			WriteDouble(50, cADArc.StartParam);
			WriteDouble(51, cADArc.EndParam);
			return true;
		}

		private bool WriteCircle(CADCircle cADCircle)
		{
			WritePlotEntity(cADCircle);
			WriteThickness(cADCircle.ZThick);
			WritePoint(10, cADCircle.Point);
			WriteDouble(40, cADCircle.Radius);
			return true;
		}

		private bool WriteSolid(CADSolid cADSolid)
		{
			WritePlotEntity(cADSolid);
			WriteExtrudedPoint(10, cADSolid.Point, cADSolid.Extrusion);
			WriteExtrudedPoint(11, cADSolid.Point1, cADSolid.Extrusion);
			WriteExtrudedPoint(12, cADSolid.Point2, cADSolid.Extrusion);
			WriteExtrudedPoint(13, cADSolid.Point3, cADSolid.Extrusion);
			return true;
		}

		private bool WriteLine(CADLine cADLine)
		{
			WritePlotEntity(cADLine);
			WriteThickness(cADLine.ZThick);
			WritePoint(10, cADLine.Point);
			WritePoint(11, cADLine.Point1);
			return true;
		}

		private bool WriteRay(CADRay cADRay)
		{
			WritePlotEntity(cADRay);
			WriteThickness(cADRay.ZThick);
			WritePoint(10, cADRay.StartPoint);
			WritePoint(11, cADRay.Direction);
			return true;
		}

		private bool WriteMLine(CADMLine cADMLine)
		{
			WritePlotEntity(cADMLine);
			int entriesCount;
			if (cADMLine.Style != null)
			{
				WriteString(2, EncodeString(cADMLine.Style.Name));
				WriteHex16(340, cADMLine.Style.adn);
				entriesCount = cADMLine.Style.Entries.Count;
			}
			else
			{
				CADEntity style = null;
				CADGroup mlineSection = awu.Converter.GetSection(ConvSection.MLine);
				// Without its own style, the multiline refers to the drawing's STANDARD style when
				// there is one. Otherwise it refers to one new handle with no entries, which
				// WriteObjects gives the STANDARD style it makes up when there are no styles.
				if (mlineSection is CADTable && ((CADTable)mlineSection).cor.TryGetValue("STANDARD", out style))
				{
					WriteString(2, style.EntName);
					WriteHex16(340, style.Handle);
					entriesCount = ((CADMLineStyle)style).Entries.Count;
				}
				else
				{
					if (defaultMLineStyleHandle == 0)
						defaultMLineStyleHandle = NextHandle();
					WriteString(2, "STANDARD");
					WriteHex16(340, defaultMLineStyleHandle);
					entriesCount = 0;
				}
			}
			// Group 73 is the element count of the style referred to. Each vertex writes position,
			// direction and miter, then for each element its parameter count and values, followed
			// by 75 = 0 for no fill parameters.
			WriteDouble(40, cADMLine.ScaleFactor);
			WriteInt16(70, (int)cADMLine.Justify);
			WriteInt16(71, (int)cADMLine.Flags);
			WriteInt16(72, cADMLine.Items.Count);
			WriteInt16(73, entriesCount);
			WritePoint(10, cADMLine.cph);
			WriteExtrusionIf(cADMLine.Extrusion);
			foreach (MVertex mVertex in cADMLine.Items)
			{
				WritePoint(11, mVertex.Point);
				WritePoint(12, mVertex.Direction);
				WritePoint(13, mVertex.Miter);
				foreach (CADCollection<double> parameters in mVertex.Params)
				{
					WriteInt16(74, parameters.Count);
					foreach (double value in parameters)
						WriteDouble(41, value);
					WriteInt16(75, 0);
				}
			}
			return true;
		}

		private bool WritePointEntity(CADPoint cADPoint)
		{
			WritePlotEntity(cADPoint);
			WriteThickness(cADPoint.ZThick);
			WritePoint(10, cADPoint.Point);
			return true;
		}

		private void WritePlotEntity(CADPlotEntity entity)
		{
			WritePlotEntity(entity, entity.EntType);
		}

		/// <summary>
		/// The DXF name and subclass are looked up at (int)type + 1 in the two name arrays.
		/// </summary>
		private void WritePlotEntity(CADPlotEntity entity, EntityType type)
		{
			WritePlotEntity(entity, DxfEntityNames[(int)type + 1], DxfSubClassNames[(int)type + 1], type);
		}

		/// <summary>
		/// An extruded point is transformed by CADExtrusion.DoExtrusion before writing. With no
		/// extrusion the point is written as stored.
		/// </summary>
		private void WriteExtrudedPoint(int code, DPoint point, DPoint extrusion)
		{
			DPoint extruded = point;
			if (DPoint.Extruded(extrusion))
			{
				CADExtrusion.DoExtrusion(ref extruded, extrusion);
				WritePoint(code, extruded);
				return;
			}
			WritePoint(code, point);
		}

		private void WritePlotEntity(CADPlotEntity entity, string name, string subClass)
		{
			WritePlotEntity(entity, name, subClass, entity.EntType);
		}

		/// <summary>
		/// Passing EntityType.Entity means the entity's own type is used. Writes the header, then
		/// subclass, visibility, weight, colour, linetype scale and linetype. Arcs, circles,
		/// ellipses and solids also write their extrusion here.
		/// </summary>
		private void WritePlotEntity(CADPlotEntity entity, string name, string subClass, EntityType type)
		{
			if (type == EntityType.Entity)
				type = entity.EntType;
			WriteEntityHeader(entity, name);
			StartRecordSubClass(subClass);
			if (type == EntityType.MPolygon)
				WriteInt16(70, 1);
			WriteInvisible(!entity.Visibility);
			WriteLineWeight(entity.LineWeight);
			WritePColor(entity.Color, true, 0);
			WriteLineTypeScale(entity.LineTypeScale);
			if (entity is CADPenLine)
				WriteLType(((CADPenLine)entity).LineType);
			if (type == EntityType.Arc || type == EntityType.Circle || type == EntityType.Ellipse || type == EntityType.Solid)
				WriteExtrusionIf((entity as CADPenLine).Extrusion);
		}

		private void WriteThickness(double thickness)
		{
			if (thickness != 0)
				WriteDouble(39, thickness);
		}

		private void WriteInvisible(bool invisible)
		{
			if (invisible)
				WriteInt16(60, 1);
		}

		private void WriteExtrusionIf(DPoint extrusion)
		{
			if (DPoint.Extruded(extrusion))
				WritePoint(210, extrusion);
		}

		/// <summary>
		/// A scale of 1 is the default and is left out.
		/// </summary>
		private void WriteLineTypeScale(double scale)
		{
			if (scale != 1)
				WriteDouble(48, scale);
		}

		/// <summary>
		/// When the name contains CADConst.fri with text after it, the result is CADConst.fri, then
		/// "0", then that text; anything before the first occurrence is dropped. A name that ends
		/// right at CADConst.fri, or does not contain it, is returned unchanged.
		/// </summary>
		private string PrefixPaperSpace(string name)
		{
			int ndx = name.IndexOf(CADConst.fri);
			int end;
			string result;
			if (ndx < 0)
				result = name;
			else
			{
				end = ndx + CADConst.fri.Length;
				if (name.Length > end)
					result = CADConst.fri + "0" + name.Substring(end, name.Length - end);
				else
					return name;
			}
			return result;
		}

		/// <summary>
		/// Takes the entity's text, applies CADConst.ftn, then escapes it by the drawing's code
		/// page. For code pages other than 932, 936, 949 and 950, each character from 128 up
		/// becomes \U+ with four hex digits, so é gives \U+00E9.
		/// </summary>
		private string GetEncodedText(CADEntity entity)
		{
			int index, length;
			byte charSetIndex;
			string mTextValue;
            switch (entity.EntType)
            {
                case EntityType.Attdef:
                case EntityType.Attrib:
                    mTextValue = ((CADAttdef)entity).Value;
                    break;
                case EntityType.Text:
                    mTextValue = ((CADText)entity).Text;
                    break;
                case EntityType.MText:
                case EntityType.Tolerance:
                    mTextValue = ((CADMText)entity).RealText;
                    break;
                default:
                    mTextValue = string.Empty;
                    break;
            }
            mTextValue = CADConst.ftn(mTextValue);
            switch (awu.Converter.CodePage)
            {
                case 932:
                    charSetIndex = 1;
                    break;
                case 936:
                    charSetIndex = 5;
                    break;
                case 949:
                    charSetIndex = 3;
                    break;
                case 950:
                    charSetIndex = 2;
                    break;
                default:
                    ushort symbol = 0;
                    string result = "";
                    for (int j = 0; j < mTextValue.Length; j++)
                    {
                        symbol = Convert.ToUInt16(mTextValue[j]);
                        if (symbol < 128)
                            result += mTextValue[j];
                        else
                            result += "\\U+" + string.Format("{0:X4}", symbol);
                    }
                    return result;
            }
			// For double-byte code pages, printable ASCII bytes, spaces and a lone final byte are
			// kept. Any other byte starts a pair, written as \M+, the charset index and both bytes
			// in hex; bytes 0x82 0xA0 under 932 give \M+182A0.
			Encoding encoding = Encoding.GetEncoding(awu.Converter.HeadStruct.CodePage);
			byte[] bytes = encoding.GetBytes(mTextValue.ToCharArray());
			index = 0;
			length = bytes.Length;
			mTextValue = string.Empty;
			while (index < length)
			{
				if (bytes[index] >= 33 && bytes[index] <= 126 || bytes[index] == 32 || index + 1 >= length)
				{
					mTextValue += (char)bytes[index];
					index++;
				}
				else
				{
					mTextValue = mTextValue + "\\M+" + charSetIndex + string.Format("{0:X2}{1:X2}", bytes[index], bytes[index + 1]);
					index += 2;
				}
			}
            return mTextValue;
        }

		/// <summary>
		/// Above 2004 the file is UTF-8, so text is kept as it is.
		/// </summary>
		private string EncodeString(string text)
		{
			if (Version > DWGVersion.ACR2004)
				return text;
			return EncodeString(text, GetCodePage());
		}

		/// <summary>
		/// Encoding.GetEncoding runs before the switch, so codePage must be one the runtime knows
		/// even for the default branch. In the default branch, characters outside 32..126 become
		/// \U+ escapes, so a tab gives \U+0009.
		/// </summary>
		private string EncodeString(string text, int codePage)
		{
			string result = string.Empty;
			byte charSetIndex;
			Encoding encoding = Encoding.GetEncoding(codePage);
			char[] chars = text.ToCharArray();
			switch (codePage)
			{
				case 932:
					charSetIndex = 1;
					break;
				case 936:
					charSetIndex = 5;
					break;
				case 949:
					charSetIndex = 3;
					break;
				case 950:
					charSetIndex = 2;
					break;
				default:
					for (int i = 0; i < text.Length; i++)
					{
						int symbol = text[i];
						if (symbol >= 32 && symbol <= 126)
							result += text[i];
						else
							result = result + "\\U+" + string.Format("{0:X4}", symbol);
					}
					return result;
			}
			// For double-byte code pages, a character that encodes to one byte in 32..127 is kept.
			// Another single byte is written as \M+, the charset index, the byte and 00. A
			// two-byte character is written as \M+, the index and both bytes.
			for (int i = 0, count = chars.Length; i < count; i++)
			{
				byte[] bytes = encoding.GetBytes(chars, i, 1);
				if (bytes.Length == 1)
				{
					if (bytes[0] >= 32 && bytes[0] <= 127)
						result += chars[i];
					else
						result = result + "\\M+" + charSetIndex + string.Format("{0:X2}{1:X2}", bytes[0], 0);
				}
				else
					result = result + "\\M+" + charSetIndex + string.Format("{0:X2}{1:X2}", bytes[0], bytes[1]);
			}
			return result;
		}

		#endregion
	}
}
