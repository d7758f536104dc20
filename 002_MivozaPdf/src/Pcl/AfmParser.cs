/*
 * Parses an AFM metrics stream in three passes over one reader: header keys up to
 * StartCharMetrics, per-character widths up to EndCharMetrics, then a scan for EndFontMetrics.
 * Each pass throws if its closing marker is never reached, and a missing first line or a first
 * line without StartFontMetrics is rejected. Numbers are parsed with the invariant culture, so a
 * period is always the decimal mark.
 */
using System;
using System.IO;
using System.Text;
using System.Globalization;
namespace Mivoza.Pdf.Pcl
{
	internal class AfmParser
	{
		public AfmParser()
		{
		}
		internal static AfmFontMetrics Parse(Stream stream)
		{
			// The reader reads the stream as UTF-8 and is not disposed here.
			StreamReader reader = new StreamReader(stream, Encoding.UTF8);
			string line = reader.ReadLine();
			if (line == null)
			{
				throw new Exception("The AFM stream is empty.");
			}
			if (!line.StartsWith("StartFontMetrics"))
			{
				throw new Exception("The AFM Stream is not valid because it does not starts with StartFontMetrics tag.");
			}
			AfmFontMetrics metrics = new AfmFontMetrics();
			bool startFound = false;
			do
			{
				line = reader.ReadLine();
				if (line == null)
				{
					break;
				}
				string[] tokens = line.Split(new char[]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries);
				// Only lines with at least two space-separated tokens are matched, so a key is
				// recognised only when a value follows it. Unknown keys are ignored, and FontBBox
				// reads four values after the key.
				if (tokens.Length > 1)
				{
					switch (tokens[0])
					{
					case "FontName":
						metrics.FontName = tokens[1];
						break;
					case "FullName":
						metrics.FullName = tokens[1];
						break;
					case "FamilyName":
						metrics.FamilyName = tokens[1];
						break;
					case "Weight":
						metrics.Weight = tokens[1];
						break;
					case "FontBBox":
						metrics.FontBBox = new double[]
						{
							double.Parse(tokens[1], CultureInfo.InvariantCulture),
							double.Parse(tokens[2], CultureInfo.InvariantCulture),
							double.Parse(tokens[3], CultureInfo.InvariantCulture),
							double.Parse(tokens[4], CultureInfo.InvariantCulture)
						};
						break;
					case "EncodingScheme":
						metrics.EncodingScheme = tokens[1];
						break;
					case "CharacterSet":
						metrics.CharacterSet = tokens[1];
						break;
					case "CapHeight":
						metrics.CapHeight = double.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "XHeight":
						metrics.XHeight = double.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "Ascender":
						metrics.Ascender = double.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "Descender":
						metrics.Descender = double.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "StdHW":
						metrics.StdHW = double.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "StdVW":
						metrics.StdVW = double.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "UnderlinePosition":
						metrics.UnderlinePosition = double.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "UnderlineThickness":
						metrics.UnderlineThickness = double.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "ItalicAngle":
						metrics.ItalicAngle = double.Parse(tokens[1], CultureInfo.InvariantCulture);
						break;
					case "IsFixedPitch":
						// Only the exact lowercase text "true" sets fixed pitch.
						metrics.IsFixedPitch = (tokens[1] == "true");
						break;
					case "StartCharMetrics":
						// Finding StartCharMetrics ends the header loop, and reaching end of
						// stream ends it too but leaves startFound false.
						startFound = true;
						break;
					}
				}
			}
			while (!startFound);
			if (!startFound)
			{
				throw new Exception("The StartCharMetrics section is missing in AFM stream.");
			}
			bool endCharFound = false;
			double spaceWidth = 0.0;
			double maxWidth = 0.0;
			// firstChar starts at 999 and lastChar at 0, so the first character processed replaces
			// them. If no character lines follow, these starting values are what gets stored.
			int firstChar = 999;
			int lastChar = 0;
			while (true)
			{
				line = reader.ReadLine();
				if (line == null)
				{
					break;
				}
				if (line.StartsWith("EndCharMetrics"))
				{
					endCharFound = true;
					break;
				}
				// Splitting on spaces and semicolons turns "C 32 ; WX 250 ; N space ;" into [C,
				// 32, WX, 250, N, space]. That line gives code 32 with width 250.
				string[] parts = line.Split(new char[]
				{
					' ',
					';'
				}, StringSplitOptions.RemoveEmptyEntries);
				// code is reset to 0 for each line, and the scan stops at the first WX after its
				// width is stored. A C token that comes after WX is therefore never read.
				int code = 0;
				for (int i = 0; i < parts.Length; i++)
				{
					if (parts[i] == "C")
					{
						code = int.Parse(parts[i + 1], CultureInfo.InvariantCulture);
					}
					else if (parts[i] == "WX")
					{
						metrics.Widths[code] = double.Parse(parts[i + 1], CultureInfo.InvariantCulture);
						break;
					}
				}
				// Unencoded characters (C -1) still have their width stored under key -1, but they
				// do not affect the space width, the first and last codes or the maximum width.
				if (code != -1)
				{
					if (code == 32)
					{
						spaceWidth = metrics.Widths[code];
					}
					if (code < firstChar)
					{
						firstChar = code;
					}
					if (code > lastChar)
					{
						lastChar = code;
					}
					if (metrics.Widths[code] > maxWidth)
					{
						maxWidth = metrics.Widths[code];
					}
				}
			}
			// These totals are stored before the EndCharMetrics check, so they are already set on
			// the metrics object if that check throws.
			metrics.SpaceWidth = spaceWidth;
			metrics.FirstChar = firstChar;
			metrics.LastChar = lastChar;
			metrics.MaxWidth = maxWidth;
			if (!endCharFound)
			{
				throw new Exception("The EndCharMetrics section is missing in AFM stream.");
			}
			bool endFontFound = false;
			// Lines after EndCharMetrics, such as kerning data, are read past and ignored; only
			// the EndFontMetrics marker is looked for.
			while (true)
			{
				line = reader.ReadLine();
				if (line == null)
				{
					break;
				}
				if (line.StartsWith("EndFontMetrics"))
				{
					endFontFound = true;
					break;
				}
			}
			if (!endFontFound)
			{
				throw new Exception("The EndFontMetrics section is missing in AFM stream.");
			}
			return metrics;
		}
	}
}
