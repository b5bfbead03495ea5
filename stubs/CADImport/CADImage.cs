// Stand-in for the CADImport library, which can't be had: only the members the parts call.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CADImport
{
	/// <summary>A drawing: a new one is empty, with a model layout (Layouts[0]).</summary>
	public class CADImage
	{
		public CADConverter Converter = new CADConverter();
		/// <summary>Marks a drawing loaded from a protected source.</summary>
		public bool sg;

		public CADConverter sv { get { return Converter; } }
		public List<CADLayout> Layouts { get { return Converter.Layouts; } }
		public int LayoutsCount { get { return Converter.LayoutsCount; } }
		public CADLayout CurrentLayout { get { return Converter.CurrentLayout; } }
		/// <summary>Bounding box of the model layout's entities.</summary>
		public DRect Extents { get { return Layouts[0].Box; } }

		/// <summary>A viewport onto the extents, under the given handle.</summary>
		public CADViewPort ui(ulong handle)
		{
			DRect box = Extents;
			double height = box.Height > 0 ? box.Height : 1;
			double width = box.Width > 0 ? box.Width : height;
			return new CADViewPort { Handle = handle, MSpaceCenter = box.Center, PSpaceCenter = box.Center, PSpaceHeight = height, PSpaceWidth = width, MSpaceHeight = height };
		}

		/// <summary>Takes an entity out of its layout.</summary>
		public void RemoveEntity(CADEntity entity)
		{
			foreach (CADLayout layout in Layouts)
				layout.Entities.Remove(entity);
			Converter.afq.Entities.Remove(entity);
		}
	}

	/// <summary>Base of the exports: holds the drawing as awu.</summary>
	public abstract class CADExport
	{
		public CADImage awu;

		protected CADExport(CADImage image)
		{
			awu = image;
		}

		public abstract void SaveToStream(Stream stream);
	}

	/// <summary>Stands in for the library's licence check: there is no licence, so it always
	/// refuses (no level, no owner).</summary>
	public static class Protection
	{
		public static int bnh { get { return 0; } }
		public static string bnp { get { return string.Empty; } }
	}

	public static class FontsParameters
	{
		public static readonly string sDefaultSHXFont = "txt";
	}

	public class DWGProps
	{
		public string Title = string.Empty, Subject = string.Empty, Author = string.Empty, Keywords = string.Empty;
		public string SavedBy = string.Empty, HyperlinkBase = string.Empty;
		public List<string> Comments = new List<string>();
		public SortedList<string, string> Other = new SortedList<string, string>();
	}
}

namespace CADImport.Extensions.WinApiModule
{
	public static class GDIApi
	{
		/// <summary>The ANSI code page of the current culture.</summary>
		public static uint GetACP()
		{
			return (uint)CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
		}
	}
}
