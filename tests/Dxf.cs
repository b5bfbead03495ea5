/*
 * Turns an exporter's output into a list of DXF group code and value pairs that tests can query.
 * Export saves to memory, decodes the bytes, and pairs each code line with the line after it.
 * Entities then cuts the ENTITIES section into one group list per record of a type, and Get reads
 * one code from such a list.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CADImport;
using CADImport.Export.DirectCADtoDXF;

/// <summary>Writes a drawing through CADtoDXF and reads back its group code / value pairs.</summary>
static class Dxf
{
	public static List<KeyValuePair<int, string>> Export(CADtoDXF export)
	{
		// The whole drawing is kept in memory so the bytes can be decoded in one piece.
		var stream = new MemoryStream();
		export.SaveToStream(stream);
		// Files for ACR2007 and later are decoded as UTF-8, and earlier ones with the exporter's
		// code page, so non-ASCII names survive the round trip.
		Encoding encoding = export.Version >= DWGVersion.ACR2007 ? Encoding.UTF8 : Encoding.GetEncoding(export.CodePage);
		string[] lines = encoding.GetString(stream.ToArray()).Replace("\r\n", "\n").Split('\n');
		var pairs = new List<KeyValuePair<int, string>>();
		// With a trailing line break, "0\nEOF\n" splits into "0", "EOF", "". The condition i + 1 <
		// Length drops that unpaired last element. Code lines are trimmed and parsed, and
		// int.Parse throws on any other text; value lines are kept untrimmed.
		for (int i = 0; i + 1 < lines.Length; i += 2)
			pairs.Add(new KeyValuePair<int, string>(int.Parse(lines[i].Trim()), lines[i + 1]));
		return pairs;
	}

	public static List<KeyValuePair<int, string>> Export(CADImage image, DWGVersion version = DWGVersion.ACR2000)
	{
		return Export(new CADtoDXF(image, version));
	}

	/// <summary>The groups of each record of a type in the ENTITIES section.</summary>
	public static List<List<KeyValuePair<int, string>>> Entities(List<KeyValuePair<int, string>> pairs, string type)
	{
		// If there is no ENTITIES pair, FindIndex returns -1 and the indexer below throws.
		int start = pairs.FindIndex(p => p.Key == 2 && p.Value == "ENTITIES");
		var result = new List<List<KeyValuePair<int, string>>>();
		// The scan stops at the first ENDSEC after the section start. Each record is the run of
		// pairs up to the next code 0, so VERTEX and SEQEND after a POLYLINE count as records of
		// their own.
		for (int i = start; pairs[i].Value != "ENDSEC"; i++)
			if (pairs[i].Key == 0 && pairs[i].Value == type)
				result.Add(pairs.Skip(i + 1).TakeWhile(p => p.Key != 0).ToList());
		return result;
	}

	public static string Get(this List<KeyValuePair<int, string>> record, int code)
	{
		// Returns the first pair with the code and throws InvalidOperationException if there is
		// none. Codes that repeat, such as vertex X values, need a Where instead.
		return record.First(p => p.Key == code).Value;
	}
}
