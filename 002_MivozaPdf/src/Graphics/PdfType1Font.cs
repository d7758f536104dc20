/*
 * Represents a simple single-byte font that is either rebuilt from an existing font dictionary or
 * built from AFM or PFM metrics, optionally with an embedded program. Both construction paths set
 * FontDictionary and the encoding and then call LoadFontMetrics, which reads the descriptor back
 * out of FontDictionary, so the dictionary has to be in place first. charWidths holds up to 256
 * widths indexed by encoded byte. GetCharWidth encodes a character and looks up its first byte,
 * while CapHeight and LineHeight scale by Size.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Pcl;
namespace Mivoza.Pdf.Graphics
{
	public class PdfType1Font : PdfFont
	{
		private double[] charWidths;
		internal PdfType1Font(PdfCosDictionary dictionary)
		{
			FontDictionary = dictionary;
			// Widths are laid out from FirstChar upward. For example, FirstChar 32 with Widths
			// [250 333] puts 250 at charWidths[32] and 333 at charWidths[33]. Codes not covered
			// stay 0, and with no Widths array charWidths stays null.
			PdfCosArray widthsArray = dictionary[PdfNames.Widths] as PdfCosArray;
			if (widthsArray != null)
			{
				double[] widthValues = widthsArray.ToDoubleArray();
				int firstChar = dictionary.GetInt("/FirstChar", 0);
				int lastChar = dictionary.GetInt("/LastChar", 255);
				charWidths = new double[256];
				// Starting at max(firstChar, 0) and stopping below 256 keeps every index inside
				// the array. The break ends the copy once the Widths array runs out before
				// LastChar, and missing FirstChar and LastChar default to 0 and 255.
				for (int i = Math.Max(firstChar, 0); i <= lastChar && i < charWidths.Length; i++)
				{
					long widthIndex = (long)i - firstChar;
					if (widthIndex < 0 || widthIndex >= widthValues.Length)
					{
						break;
					}
					charWidths[i] = widthValues[widthIndex];
				}
			}
			encoding = PdfEncoding.FromCosObject(dictionary[PdfNames.Encoding]);
			LoadFontMetrics();
		}
		/// <summary>
		/// Both factories forward to the stream constructor, and only the isAfm flag differs
		/// between them.
		/// </summary>
		public static PdfType1Font CreateWithAfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
		{
			return new PdfType1Font(metricsStream, true, fontStream, size, embed);
		}
		public static PdfType1Font CreateWithPfmMetrics(Stream metricsStream, Stream fontStream, double size, bool embed)
		{
			return new PdfType1Font(metricsStream, false, fontStream, size, embed);
		}
		private PdfCosDictionaryContainer CreateFontDictionary(AfmFontMetrics metrics, Stream fontStream)
		{
			// Every code from 0 to 255 gets a width, and codes the metrics lack take SpaceWidth
			// instead. AfmParser sets SpaceWidth from code 32 and leaves it 0 when code 32 is
			// absent.
			charWidths = new double[256];
			int code = 0;
			while (code < 256)
			{
				if (metrics.Widths.ContainsKey(code))
				{
					charWidths[code] = metrics.Widths[code];
				}
				else
				{
					charWidths[code] = metrics.SpaceWidth;
				}
				code++;
			}
			PdfCosDictionaryContainer descriptor = new PdfCosDictionaryContainer();
			descriptor[PdfNames.Type] = PdfNames.FontDescriptor;
			descriptor[PdfNames.FontName] = new PdfCosName("/" + PdfByteUtility.EscapeName(metrics.FontName));
			descriptor[PdfNames.CapHeight] = new PdfCosNumber(metrics.CapHeight);
			descriptor[PdfNames.Ascent] = new PdfCosNumber(metrics.Ascender);
			descriptor[PdfNames.Descent] = new PdfCosNumber(metrics.Descender);
			descriptor[PdfNames.ItalicAngle] = new PdfCosNumber(metrics.ItalicAngle);
			descriptor[PdfNames.StemV] = new PdfCosNumber(metrics.StdVW);
			descriptor[PdfNames.FontBBox] = new PdfCosArray(metrics.FontBBox);
			descriptor[PdfNames.Flags] = new PdfCosNumber((double)metrics.Flags);
			// Embedding happens only when a stream is passed in. PfbReader returns the program
			// together with three segment lengths, which become Length1 to Length3. The block
			// stream is disposed after FlateEncode has produced the stream data.
			if (fontStream != null)
			{
				int[] lengths = new int[3];
				PdfBlockStream blockStream = PfbReader.ReadFontProgram(fontStream, out lengths);
				PdfCosStream fontFile = new PdfCosStream();
				fontFile.InternalStream = StreamFilters.FlateEncode(blockStream);
				blockStream.Dispose();
				fontFile[PdfNames.Filter] = PdfNames.FlateDecode;
				fontFile[PdfNames.Length1] = new PdfCosNumber((double)lengths[0]);
				fontFile[PdfNames.Length2] = new PdfCosNumber((double)lengths[1]);
				fontFile[PdfNames.Length3] = new PdfCosNumber((double)lengths[2]);
				descriptor[PdfNames.FontFile] = fontFile;
			}
			PdfCosDictionaryContainer font = new PdfCosDictionaryContainer();
			font[PdfNames.Type] = PdfNames.Font;
			font[PdfNames.Subtype] = PdfNames.Type1;
			font[PdfNames.BaseFont] = new PdfCosName("/" + PdfByteUtility.EscapeName(metrics.FontName));
			font[PdfNames.Name] = new PdfCosName("/" + PdfByteUtility.EscapeName(metrics.FontName));
			// WinAnsiEncoding with FirstChar 0 and LastChar 255 matches the 256-entry Widths array
			// and the PdfWinAnsiEncoding that the stream constructor sets. That keeps
			// GetCharWidth's byte index aligned with /Widths.
			font[PdfNames.Encoding] = PdfNames.WinAnsiEncoding;
			font[PdfNames.FirstChar] = new PdfCosNumber(0.0);
			font[PdfNames.LastChar] = new PdfCosNumber(255.0);
			PdfCosArray widthsArray = new PdfCosArray(charWidths);
			font[PdfNames.Widths] = widthsArray;
			font[PdfNames.FontDescriptor] = descriptor;
			return font;
		}
		private void LoadFontMetrics()
		{
			// Without a descriptor, fontMetrics is left as it was. Missing numeric keys read as 0,
			// and a missing FontBBox becomes four zeros.
			PdfCosDictionary descriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
			if (descriptor != null)
			{
				// Substring(1) drops the first character of the stored name, so the default "/"
				// reduces to nothing before unescaping.
				string fontName = PdfByteUtility.UnescapeName(descriptor.GetString("/FontName", "/").Substring(1));
				PdfCosArray fontBBox = descriptor[PdfNames.FontBBox] as PdfCosArray;
				if (fontBBox == null)
				{
					fontBBox = new PdfCosArray(new double[4]);
				}
				double ascent = descriptor.GetNumber("/Ascent", 0.0);
				double descent = descriptor.GetNumber("/Descent", 0.0);
				double leading = descriptor.GetNumber("/Leading", 0.0);
				double capHeight = descriptor.GetNumber("/CapHeight", 0.0);
				double xHeight = descriptor.GetNumber("/XHeight", 0.0);
				double stemV = descriptor.GetNumber("/StemV", 0.0);
				double stemH = descriptor.GetNumber("/StemH", 0.0);
				double avgWidth = descriptor.GetNumber("/AvgWidth", 0.0);
				double maxWidth = descriptor.GetNumber("/MaxWidth", 0.0);
				fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, fontBBox.ToDoubleArray());
			}
		}
		internal override double CapHeight
		{
			get
			{
				double height = 750.0;
				PdfCosDictionary descriptor = FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				// A missing or negative CapHeight falls back to Ascent and then to 750, in
				// thousandths of the size. For example, Size 12 with CapHeight 700 gives 12 × 700
				// / 1000 = 8.4.
				height = descriptor != null ? descriptor.GetNumber("/CapHeight", -1.0) : -1.0;
				if (height < 0.0)
				{
					height = descriptor != null ? descriptor.GetNumber("/Ascent", -1.0) : -1.0;
					if (height < 0.0)
					{
						height = 750.0;
					}
				}
				return base.Size * height / 1000.0;
			}
		}
		internal override double LineHeight
		{
			get
			{
				// The line height is the font size itself, with no leading added from the
				// descriptor.
				return base.Size;
			}
		}
		internal override bool IsSimpleFont
		{
			get
			{
				return true;
			}
		}
		internal PdfType1Font(Stream metricsStream, bool isAfm, Stream fontStream, double size, bool embed)
		{
			// Size is set before anything else, and FontDictionary before LoadFontMetrics, because
			// LoadFontMetrics reads the descriptor from it.
			Size = size;
			AfmFontMetrics metrics;
			if (isAfm)
			{
				metrics = AfmParser.Parse(metricsStream);
			}
			else
			{
				PfmParser pfmParser = new PfmParser("");
				metrics = pfmParser.Parse(metricsStream);
			}
			// With embed false a null stream is passed, so no FontFile entry is written even when
			// fontStream is given.
			FontDictionary = CreateFontDictionary(metrics, (!embed) ? null : fontStream);
			encoding = PdfWinAnsiEncoding.Instance;
			LoadFontMetrics();
		}
		internal override byte[] EncodeTextOperand(string text)
		{
			// Text is wrapped as a PDF literal string after EscapeText's conversion and then
			// encoded.
			text = "(" + EscapeText(text) + ")";
			byte[] bytes = encoding.Encode(text);
			return bytes;
		}
		internal override double GetCharWidth(char ch)
		{
			// Only the first encoded byte is used as the index. The width comes back unscaled in
			// the /Widths units, and 0 when no widths are loaded or the byte falls beyond the
			// array.
			byte[] bytes = encoding.Encode(ch.ToString());
			double result = 0.0;
			if (charWidths != null && (int)bytes[0] < charWidths.Length)
			{
				result = charWidths[(int)bytes[0]];
			}
			return result;
		}
	}
}
