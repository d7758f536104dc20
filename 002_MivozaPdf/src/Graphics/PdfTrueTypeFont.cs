/*
 * Wraps a TrueType font for use as a PDF font. It is built either from an existing font dictionary
 * or by loading a font program from a stream, which then generates the dictionary. It serves both
 * simple fonts (/Subtype /TrueType, encoded through a byte encoding and /Widths) and composite
 * fonts (two-byte glyph IDs and the first descendant's /W array). Text widths come from the loaded
 * font program when one is present, and otherwise from flattened width ranges built from the
 * dictionary. Subsetting marks glyphs and characters as used in the shared font program, and for
 * composite fonts it appends any missing glyph widths to /W.
 */
namespace Mivoza.Pdf.Graphics
{
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;
	using Mivoza.Pdf.Core.Encodings;
	using Mivoza.Pdf.Pcl;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text;

	public class PdfTrueTypeFont : PdfFont
	{
		/// <summary>
		/// Null when the font came from a dictionary without a loaded /FontFile2. Width, glyph and
		/// subset methods then fall back to dictionary data or do nothing.
		/// </summary>
		private TrueTypeFontProgram fontProgram;

        /// <summary>
        /// Flat array of (first code, last code, width) triples built by BuildWidthRanges.
        /// GetCharWidth reads it only when fontProgram is null.
        /// </summary>
        private ushort[] widthRanges;

		/// <summary>
		/// When true, AddCharsToSubset also records the characters themselves in the font program,
		/// not just their glyphs.
		/// </summary>
		protected bool enableTextCopy;

		/// <summary>
		/// Set to true by InitializeFont. The Subset setter can only act while this is true.
		/// </summary>
		private bool subset;

		/// <summary>
		/// Comes from the loaded program, or from /BaseFont with its slash and subset tag removed.
		/// The copy constructor does not set it, so Name is null on a copy.
		/// </summary>
		private string fontName;

		/// <summary>
		/// Wraps an existing font dictionary. The font program is parsed from /FontFile2 only when
		/// one is embedded and loadFontProgram is true.
		/// </summary>
		internal PdfTrueTypeFont(PdfCosDictionary fontDictionary, bool loadFontProgram)
        {
            this.FontDictionary = fontDictionary;

            PdfCosDictionary descriptorDictionary = this.FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
            if (descriptorDictionary != null)
            {
                PdfCosStream fontFileStream = descriptorDictionary[PdfNames.FontFile2] as PdfCosStream;
                // Without a program, the name is taken from /BaseFont: "/AAAAAA+Serif" becomes
                // "AAAAAA+Serif" after Substring(1), then "Serif" after the tag is cut at '+'.
                if ((fontFileStream != null) && (loadFontProgram != false))
                {
                    this.fontProgram = new TrueTypeFontFile(fontFileStream.DecodedStream);
                    this.fontProgram.Load();
                    this.fontName = this.fontProgram.FontName;
                }
                else
                {
				    this.fontName = fontDictionary.GetString("/BaseFont", "/").Substring(1);
    				int plusIndex = this.fontName.IndexOf("+");
    				if (plusIndex != -1)
    				{
    					this.fontName = this.fontName.Substring(plusIndex + 1);
    				}
                }
			}

            // /Encoding can be a name, or a dictionary whose /BaseEncoding gives the name. If
            // neither is present, an empty name is passed to PdfEncoding.FromName.
            PdfCosName encodingName = this.FontDictionary[PdfNames.Encoding] as PdfCosName;
            if (encodingName == null)
            {
                PdfCosDictionary encodingDictionary = this.FontDictionary[PdfNames.Encoding] as PdfCosDictionary;
                if (encodingDictionary != null)
                {
                    encodingName = encodingDictionary[PdfNames.BaseEncoding] as PdfCosName;
                }
            }

            string name = (encodingName != null) ? encodingName.Value : "";
            this.encoding = PdfEncoding.FromName(name);
			this.enableTextCopy = true;
			this.BuildFontMetrics();
		}

		internal PdfTrueTypeFont(Stream stream, double size, bool embed) : this(stream, size, embed, false)
		{
		}

		internal PdfTrueTypeFont(Stream stream, double size, bool embed, bool unicode)
		{
			this.Size = size;
			this.fontProgram = new TrueTypeFontFile(stream);
			this.InitializeFont(embed, unicode);
		}

		/// <summary>
		/// Shares the source's font program, dictionary and metrics objects instead of cloning
		/// them, so subsetting either font affects both. The subset flag, width ranges, name and
		/// enableTextCopy keep their defaults.
		/// </summary>
		internal PdfTrueTypeFont(PdfTrueTypeFont font)
		{
			this.Size = font.Size;
			this.fontProgram = font.FontProgram;
			this.FontDictionary = font.FontDictionary;
			this.fontMetrics = font.fontMetrics;
			this.encoding = font.Encoding;
		}

		internal PdfTrueTypeFont(Stream stream, int index, double size, bool embed, bool unicode)
		{
			this.Size = size;
			this.fontProgram = new TrueTypeFontFile(stream);
			(this.fontProgram as TrueTypeFontFile).FontIndex = index;
			this.InitializeFont(embed, unicode);
		}

		internal TrueTypeFontProgram FontProgram
		{
			get
			{
				return this.fontProgram;
			}

			set
			{
				this.fontProgram = value;
			}
		}

		/// <summary>
		/// Whether the font program is embedded (/FontFile2 in the font descriptor, or in the
		/// descendant font's descriptor of a composite font). Switching it off drops the embedded
		/// program, so a viewer uses an installed font of that name; it cannot be switched back on.
		/// </summary>
		internal bool EmbedFont
		{
			get
			{
				PdfCosDictionary descriptor = this.FindFontDescriptor();
				return descriptor != null && descriptor[PdfNames.FontFile2] != null;
			}
			set
			{
				PdfCosDictionary descriptor = this.FindFontDescriptor();
				if (!value && descriptor != null)
				{
					descriptor[PdfNames.FontFile2] = null;
				}
			}
		}

		/// <summary>
		/// Prefers the font's own /FontDescriptor; otherwise it uses the descriptor of the first
		/// /DescendantFonts entry. It returns null when neither exists.
		/// </summary>
		private PdfCosDictionary FindFontDescriptor()
		{
			PdfCosDictionary descriptor = this.FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
			PdfCosArray descendants = this.FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
			if (descriptor == null && descendants != null && descendants.Length > 0)
			{
				PdfCosDictionary cidFont = descendants[0] as PdfCosDictionary;
				descriptor = cidFont != null ? cidFont[PdfNames.FontDescriptor] as PdfCosDictionary : null;
			}
			return descriptor;
		}

		internal bool Subset
		{
			get
			{
				return this.subset;
			}

			set
			{
				// The setter only acts while subset is still true, so once subsetting is switched
				// off it cannot be switched back on.
				if (this.subset)
				{
					this.subset = value;
					this.fontProgram.Subset = this.subset;
					if (!this.subset)
					{
						// Switching subsetting off removes the subset tag from the name, for
						// example "/AAAAAA+Serif" becomes "/Serif". The result is written to both
						// /BaseFont and /Name.
						string baseFont = this.FontDictionary.GetString("/BaseFont", "");
						int plusIndex = baseFont.IndexOf("+");
						if (plusIndex >= 0)
						{
							// The slash is added back only when a tag was removed, because
							// GetString returns the name with its slash.
							baseFont = "/" + baseFont.Substring(plusIndex + 1);
						}
						this.FontDictionary[PdfNames.BaseFont] = new PdfCosName(baseFont);
						this.FontDictionary[PdfNames.Name] = new PdfCosName(baseFont);
					}
				}
			}
		}

		/// <summary>
		/// Height is computed the same way as in PdfLoadedCompositeFont, but /Ascent is tried before
		/// /CapHeight. Simple fonts read their own descriptor, and composite fonts read the first
		/// descendant's descriptor.
		/// </summary>
		internal override double CapHeight
		{
			get
			{
				double height = 750.0;
				PdfCosDictionary descriptor = null;
				if (this.IsSimpleFont)
				{
					descriptor = this.FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
				else
				{
					PdfCosArray descendants = this.FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
					PdfCosDictionary cidFont = descendants[0] as PdfCosDictionary;
					descriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
				height = descriptor.GetNumber("/Ascent", -1.0);
				if (height < 0.0)
				{
					height = descriptor.GetNumber("/CapHeight", -1.0);
					if (height < 0.0)
					{
						height = 750.0;
					}
				}
				// Descriptor values are in thousandths of text space, so /Ascent 800 at Size 12
				// gives 12 * 800 / 1000 = 9.6.
				return this.Size * height / 1000.0;
			}
		}

		/// <summary>Gets font line height.</summary>
		internal override double LineHeight
		{
			get
			{
				double lineHeight = this.Size;
				// The line grows beyond Size only when ascent plus the absolute descent is over
				// 1000 units. For example, 900 + |-250| = 1150 at Size 10 gives 11.5, while a sum
				// of 1000 or less gives exactly Size.
				double extent = this.fontMetrics.Ascent + Math.Abs(this.fontMetrics.Descent);
				if (extent > 1000.0)
				{
					lineHeight = extent / 1000.0 * this.Size;
				}
				return lineHeight;
			}
		}

		internal override bool IsSimpleFont
		{
			get
			{
				return this.FontDictionary.GetString("/Subtype", "") == "/TrueType";
			}
		}

		public string Name
		{
			get
			{
				return this.fontName;
			}
		}

		/// <summary>
		/// The order matters: Load must run before FontName and CreateFontDictionary read the
		/// program, and BuildFontMetrics reads the dictionary that was just created. The unicode
		/// flag only reaches CreateFontDictionary.
		/// </summary>
		private void InitializeFont(bool embed, bool unicode)
		{
			this.subset = true;
			this.enableTextCopy = true;
			// The WinAnsi encoding is set here even for unicode fonts. Composite text goes through
			// glyph IDs, not through this encoding.
			this.encoding = PdfWinAnsiEncoding.Instance;
			this.fontProgram.Load();
			this.fontName = this.fontProgram.FontName;
			this.FontDictionary = this.fontProgram.CreateFontDictionary(embed, unicode);
			this.BuildFontMetrics();
		}

		/// <summary>Builds font info.</summary>
		private void BuildFontMetrics()
		{
			// Widths are built before the descriptor check, so width ranges exist even when no
			// descriptor is found.
			this.BuildWidthRanges();
			PdfCosDictionary descriptor = this.FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
			if (descriptor == null)
			{
				PdfCosArray descendants = this.FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (descendants != null)
				{
					PdfCosDictionary cidFont = descendants[0] as PdfCosDictionary;
					if (cidFont != null)
					{
						descriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
					}
				}
			}
			// With no descriptor anywhere, fontMetrics keeps its previous value. Missing numeric
			// keys become 0, and a missing /FontBBox becomes four zeros.
			if (descriptor != null)
			{
				// The descriptor's /FontName loses its leading slash and has its PDF name escapes
				// decoded.
				string metricsName = PdfByteUtility.UnescapeName(descriptor.GetString("/FontName", "/").Substring(1));
				PdfCosArray bbox = descriptor[PdfNames.FontBBox] as PdfCosArray;
				if (bbox == null)
				{
					bbox = new PdfCosArray(new double[4]);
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
				this.fontMetrics = new PdfFontMetrics(metricsName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, bbox.ToDoubleArray());
			}
		}

		/// <summary>
		/// Flattens the widths into triples of (first code, last code, width) for the linear search
		/// in GetCharWidth. Values are cast to ushort, so negative or fractional widths are
		/// truncated.
		/// </summary>
		private void BuildWidthRanges()
		{
			List<ushort> ranges = new List<ushort>();
			PdfCosArray widthArray = null;
			PdfCosNumber defaultWidth = null;
			PdfCosArray widths = this.FontDictionary[PdfNames.Widths] as PdfCosArray;
			// Simple-font /Widths wins. The descendant's /W and /DW are read only when /Widths is
			// absent.
			if (widths == null)
			{
				PdfCosArray descendants = this.FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				if (descendants != null)
				{
					PdfCosDictionary cidFont = descendants[0] as PdfCosDictionary;
					if (cidFont != null)
					{
						widthArray = cidFont[PdfNames.W] as PdfCosArray;
						defaultWidth = cidFont[PdfNames.DW] as PdfCosNumber;
					}
				}
			}
			if (widths != null)
			{
				// Each /Widths entry becomes a one-code range starting at /FirstChar. For example,
				// /FirstChar 32 with [250 333] gives (32,32,250) and (33,33,333).
				int charCode = this.FontDictionary.GetInt("/FirstChar", 0);
				for (int index = 0; index < widths.Length; index++)
				{
					double width = widths.GetElementAsNumber(index);
					ranges.Add((ushort)charCode);
					ranges.Add((ushort)charCode);
					ranges.Add((ushort)width);
					charCode++;
				}
			}
			else if (widthArray != null)
			{
				ushort first, last, glyphWidth, offset;
				int count, rangeCount;
				PdfCosObject item;
				PdfCosArray rangeWidths = null;
				count = widthArray.Length;
				int position = 0;
				// /W mixes two forms: "first [w1 w2 …]" and "first last w". For example, [1 [500
				// 600] 10 20 700] gives (1,1,500), (2,2,600) and (10,20,700). A trailing
				// incomplete triple is dropped.
				while (position + 1 < count)
				{
					first = (ushort)widthArray.GetElementAsNumber(position);
					item = widthArray[position + 1];
					rangeWidths = item as PdfCosArray;
					if (rangeWidths != null)
					{
						rangeCount = rangeWidths.Length;
						for (offset = 0; offset < rangeCount; offset++)
						{
							glyphWidth = (ushort)rangeWidths.GetElementAsNumber(offset);
							ranges.Add((ushort)(first + offset));
							ranges.Add((ushort)(first + offset));
							ranges.Add(glyphWidth);
						}
						position += 2;
					}
					else
					{
						if (position + 2 >= count)
						{
							break;
						}
						last = (ushort)widthArray.GetElementAsNumber(position + 1);
						glyphWidth = (ushort)widthArray.GetElementAsNumber(position + 2);
						ranges.Add(first);
						ranges.Add(last);
						ranges.Add(glyphWidth);
						position += 3;
					}
				}
			}
			else if (defaultWidth != null)
			{
				// With only /DW, one range covers every 16-bit code.
				ranges.Add((ushort)0);
				ranges.Add(ushort.MaxValue);
				ranges.Add((ushort)defaultWidth.Value);
			}
			this.widthRanges = ranges.ToArray();
		}

		/// <summary>
		/// Returns a composite (unicode, embedded) copy of this font, or this font unchanged when
		/// no program can be found. The program is loaded lazily, first from /FontFile2 and then
		/// from an installed font matching the untagged /BaseFont.
		/// </summary>
		internal PdfTrueTypeFont ToCompositeFont()
		{
			PdfTrueTypeFont font = this;
			if (this.fontProgram == null)
			{
				PdfCosDictionary descriptor = this.FontDictionary[PdfNames.FontDescriptor] as PdfCosDictionary;
				if (descriptor != null)
				{
					PdfCosStream fontFile = descriptor[PdfNames.FontFile2] as PdfCosStream;
					if (fontFile != null)
					{
						this.fontProgram = new TrueTypeFontFile(fontFile.DecodedStream);
						this.fontProgram.Load();
					}
					else
					{
						Stream stream = TrueTypeFontProgram.FindInstalledFont(this.UntaggedBaseFont, 0);
						if (stream != null)
						{
							this.fontProgram = new TrueTypeFontFile(stream);
							this.fontProgram.Load();
							stream = null;
						}
					}
				}
			}
			if (this.fontProgram != null)
			{
				// The constructor is called with loadFontProgram false so it does not parse
				// /FontFile2 again. Its dictionary is then replaced by a freshly created one, and
				// the metrics are rebuilt from it.
				font = new PdfTrueTypeFont(this.FontDictionary, false);
				font.FontProgram = this.fontProgram;
				font.FontDictionary = this.fontProgram.CreateFontDictionary(true, true);
				font.Size = this.Size;
				font.BuildFontMetrics();
			}
			return font;
		}

		/// <summary>Encodes string using current font and font encoding.</summary>
		public override byte[] EncodeString(string text)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			byte[] result = null;
			// Simple fonts go through the byte encoding. Composite fonts with a program write each
			// char as a big-endian two-byte glyph ID (glyph 0x0123 gives 0x01 0x23), and a missing
			// glyph leaves both bytes 0.
			if (this.IsSimpleFont)
			{
				text = this.EscapeText(text);
				result = this.encoding.Encode(text);
			}
			else if (this.fontProgram != null)
			{
				result = new byte[text.Length * 2];
				for (int i = 0; i < text.Length; i++)
				{
					int glyph = this.fontProgram.GetGlyph(text[i]);
					if (glyph >= 0)
					{
						result[2 * i] = (byte)(glyph >> 8 & 255);
						result[2 * i + 1] = (byte)(glyph & 255);
					}
				}
			}
			else
			{
				result = this.encoding.Encode(text);
			}
			return result;
		}

		/// <summary>
		/// Produces the operand bytes for a text-showing operator: an escaped literal string for
		/// simple fonts, or a hex string for composite fonts. The hex digits are ASCII, so the
		/// WinAnsi encoding turns them into bytes.
		/// </summary>
		internal override byte[] EncodeTextOperand(string text)
		{
			byte[] result = null;
			if (this.IsSimpleFont)
			{
				text = "(" + this.EscapeText(text) + ")";
				result = this.encoding.Encode(text);
			}
			else
			{
				StringBuilder builder = new StringBuilder("<");
				int i;
				if (this.fontProgram != null)
				{
					for (i = 0; i < text.Length; i++)
					{
						int glyph = this.fontProgram.GetGlyph(text[i]);
						// Chars with no glyph are skipped here, so the operand can hold fewer
						// codes than the text has chars.
						if (glyph >= 0)
						{
							builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", new object[]
							{
								glyph >> 8 & 255,
								glyph & 255
							});
						}
					}
				}
				else
				{
					// Without a program, each byte produced by the encoding is written as two hex
					// digits.
					result = this.encoding.Encode(text);
					for (int j = 0; j < result.Length; j++)
					{
						builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}", new object[]
						{
							result[j]
						});
					}
				}
				builder.Append(">");
				result = PdfWinAnsiEncoding.Instance.Encode(builder.ToString());
			}
			return result;
		}

		/// <summary>
		/// Writes each non-negative glyph ID as four hex digits inside &lt;…&gt;; negative IDs are
		/// skipped.
		/// </summary>
		internal byte[] EncodeGlyphs(int[] glyphs)
		{
			byte[] result = null;
			StringBuilder builder = new StringBuilder("<");
			for (int i = 0; i < glyphs.Length; i++)
			{
				int glyph = glyphs[i];
				if (glyph >= 0)
				{
					builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", new object[]
					{
						glyph >> 8 & 255,
						glyph & 255
					});
				}
			}
			builder.Append(">");
			result = PdfWinAnsiEncoding.Instance.Encode(builder.ToString());
			return result;
		}

		internal override byte[] EncodeJustifiedText(string text, double width)
		{
			byte[] result = null;
			if (this.IsSimpleFont)
			{
				result = base.EncodeJustifiedText(text, width);
			}
			else
			{
				int spaceCount = 0;
				for (int j = 0; j < text.Length; j++)
				{
					if (text[j] == ' ')
					{
						spaceCount++;
					}
				}
				string spacing = "";
				if (spaceCount > 0)
				{
					// The gap is shared among the spaces and converted to thousandths of text
					// space. For example, width 100, text width 90, 2 spaces and Size 10 give 1000
					// * 10 / 2 / 10 = 500.
					double adjustment = 1000.0 * (width - this.GetTextWidth(text)) / (double)spaceCount / this.Size;
					// The text ">-500<" closes the hex string, puts a TJ number, and reopens the
					// string. A negative TJ number moves the next glyph to the right, which widens
					// the gap before each space.
					spacing = string.Format(CultureInfo.InvariantCulture, ">{0:0.######}<", new object[]
					{
						-adjustment
					});
				}
				StringBuilder builder = new StringBuilder("<");
				for (int k = 0; k < text.Length; k++)
				{
					if (text[k] == ' ')
					{
						builder.Append(spacing);
					}
					// This branch calls fontProgram without a null check, so composite justified
					// text requires a loaded program.
					int glyph = this.fontProgram.GetGlyph(text[k]);
					if (glyph == -1)
					{
						// Unlike EncodeTextOperand, this method writes a missing glyph as 0 so that the
						// count of chars and codes stays aligned with the spaces.
						glyph = 0;
					}
					builder.AppendFormat(CultureInfo.InvariantCulture, "{0:X02}{1:X02}", new object[]
					{
						glyph >> 8 & 255,
						glyph & 255
					});
				}
				builder.Append(">");
				result = PdfWinAnsiEncoding.Instance.Encode(builder.ToString());
			}
			return result;
		}

		internal void AddGlyphsToSubset(int[] glyphs)
		{
			// Simple fonts only mark the glyphs. Composite fonts must also keep /W in step, so
			// each used glyph needs a width entry there.
			this.fontProgram.MarkGlyphsUsed(glyphs);
			if (!this.IsSimpleFont)
			{
				PdfCosArray descendants = this.FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				PdfCosDictionary cidFont = descendants[0] as PdfCosDictionary;
				PdfCosArray widths = cidFont[PdfNames.W] as PdfCosArray;
				for (int i = 0; i < glyphs.Length; i++)
				{
					bool found = false;
					int glyph = glyphs[i];
					if (glyph >= 0)
					{
						// For each glyph, /W is scanned for an entry covering it. A "first last w"
						// entry is skipped with k += 2, and a "first [..]" entry with k++, in both
						// cases plus the loop's own increment.
						for (int k = 0; k < widths.Length; k++)
						{
							double first = widths.GetElementAsNumber(k);
							PdfCosNumber lastNumber = widths.GetElement(k + 1) as PdfCosNumber;
							if (lastNumber != null)
							{
								double last = lastNumber.Value;
								if (first <= (double)glyph && (double)glyph <= last)
								{
									found = true;
									break;
								}
								k += 2;
							}
							else
							{
								PdfCosArray rangeWidths = widths[k + 1] as PdfCosArray;
								if (rangeWidths != null)
								{
									if (first <= (double)glyph && (double)glyph < first + (double)rangeWidths.Length)
									{
										found = true;
										break;
									}
									k++;
								}
							}
						}
						// Uncovered glyphs get a new "glyph [advance]" entry appended to /W. The
						// array is changed in place inside the font dictionary.
						if (!found)
						{
							double glyphWidth = this.fontProgram.GetGlyphAdvance(glyph);
							PdfCosArray widthEntry;
							double[] values = new double[1];
							values[0] = glyphWidth;
							widthEntry = new PdfCosArray(values);
							widths.Add(new PdfCosNumber((double)glyph));
							widths.Add(widthEntry);
						}
					}
				}
			}
		}

		/// <summary>
		/// Characters without a glyph are dropped before marking. Without a program nothing is
		/// recorded at all.
		/// </summary>
		internal override void AddCharsToSubset(string text)
		{
			if (this.fontProgram != null)
			{
				List<int> glyphs = new List<int>();
				for (int i = 0; i < text.Length; i++)
				{
					int glyph = this.fontProgram.GetGlyph(text[i]);
					if (glyph >= 0)
					{
						glyphs.Add(glyph);
					}
				}
				this.AddGlyphsToSubset(glyphs.ToArray());
				if (this.enableTextCopy)
				{
					this.fontProgram.MarkCharsUsed(text);
				}
			}
		}

		/// <summary>
		/// Returns the program's rounded advance, or 0 when no program is loaded. GetGlyphsAdvance
		/// sums these values.
		/// </summary>
		internal ushort GetGlyphAdvance(int glyph)
		{
			ushort width = 0;
			if (this.fontProgram != null)
			{
				width = this.fontProgram.GetRoundedGlyphAdvance(glyph);
			}
			return width;
		}

		internal int GetGlyphsAdvance(int[] glyphs)
		{
			int total = 0;
			for (int i = 0; i < glyphs.Length; i++)
			{
				total += this.GetGlyphAdvance(glyphs[i]);
			}
			return total;
		}

		/// <summary>Gets character em width.</summary>
		public int GetGlyphEmWidth(int glyph)
		{
			int width = 0;
			if (this.fontProgram != null)
			{
				width = this.fontProgram.GetRoundedGlyphAdvance(glyph);
			}
			return width;
		}

		/// <summary>Call this method to indicate what characters will be used in pdf document. Font stream will contain only those characters which were subsetted that reduce file size.</summary>
		public void UpdateCharsSubset(char[] chars)
		{
			string text = new string(chars);
			this.AddCharsToSubset(text);
		}

		/// <summary>Call this method to indicate what characters will be used in pdf document. Font stream will contain only those glyphs which were subsetted that reduce file size.</summary>
		public void UpdateGlyphsSubset(int[] glyphs)
		{
			this.AddGlyphsToSubset(glyphs);
		}

		internal override double GetCharWidth(char ch)
		{
			// With a program, the unrounded advance of the char's glyph is used directly.
			double width = 0.0;
			if (this.fontProgram != null)
			{
				int glyph = this.fontProgram.GetGlyph(ch);
				width = this.fontProgram.GetGlyphAdvance(glyph);
			}
			else
			{
				if (this.widthRanges != null)
				{
					// Linear search over the triples; the first range containing the code wins.
					for (int i = 0; i < this.widthRanges.Length; i += 3)
					{
						if ((int)ch >= (int)this.widthRanges[i] && (int)ch <= (int)this.widthRanges[i + 1])
						{
							width = (double)this.widthRanges[i + 2];
							break;
						}
					}
				}
				// A missing range or a stored width of 0 both fall back to 1000.
				if (width == 0.0)
				{
					width = 1000.0;
				}
			}
			return width;
		}
	}
}
