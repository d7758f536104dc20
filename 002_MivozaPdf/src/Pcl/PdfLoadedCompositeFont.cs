/*
 * Reads an existing composite (Type0) font dictionary for width measurement and text encoding,
 * without loading any font program. The constructor fills a code-to-width map and the font metrics
 * from the first descendant font. GetCharWidth then looks codes up in that map, falling back to
 * /DW (1000 by default). Text is written as an escaped literal string encoded with Identity-H.
 */
namespace Mivoza.Pdf.Pcl
{
    using Mivoza.Pdf.Core;
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Core.Encodings;
    using Mivoza.Pdf.Graphics;
    using System.Collections.Generic;
    


    internal class PdfLoadedCompositeFont : PdfFont
    {
        /// <summary>
        /// Maps char codes to widths in thousandths of text space. It is filled once in
        /// BuildFontMetrics.
        /// </summary>
        private Dictionary<int, int> widths;

		private int defaultWidth;

        internal PdfLoadedCompositeFont(PdfCosDictionary fontDictionary)
        {
            this.FontDictionary = fontDictionary;
			this.widths = new Dictionary<int, int>();
			this.defaultWidth = 1000;
            this.BuildFontMetrics();
        }

        internal override double CapHeight
        {
            get
            {                double height = 750.0;
				PdfCosDictionary descriptor = null;
				// Like BuildFontMetrics, this getter checks for a missing
				// /DescendantFonts, descendant or descriptor.
				PdfCosArray descendants = this.FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
				PdfCosDictionary cidFont = descendants != null ? descendants[0] as PdfCosDictionary : null;
				descriptor = cidFont != null ? cidFont[PdfNames.FontDescriptor] as PdfCosDictionary : null;
				// Unlike PdfTrueTypeFont, /CapHeight is tried before /Ascent, and 750 is the
				// fallback. For example, /CapHeight 700 at Size 10 gives 7.
				height = descriptor != null ? descriptor.GetNumber("/CapHeight", -1.0) : 750.0;
				if (height < 0.0)
				{
					height = descriptor.GetNumber("/Ascent", -1.0);
					if (height < 0.0)
					{
						height = 750.0;
					}
				}
				return this.Size * height / 1000.0;
			}
        }

        /// <summary>
        /// Gets font line height.
        /// </summary>
        internal override double LineHeight
        {
            get
            {
                // Always equals Size; the descriptor's ascent and descent are not taken into
                // account here.
                return this.Size;
            }
        }

        internal override bool IsSimpleFont
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Builds font info.
        /// </summary>
        private void BuildFontMetrics()
        {
            PdfCosDictionary descriptor = null;
			PdfCosArray descendants = this.FontDictionary[PdfNames.DescendantFonts] as PdfCosArray;
			if (descendants != null)
			{
				PdfCosDictionary cidFont = descendants[0] as PdfCosDictionary;
				if (cidFont != null)
				{
					// /DW is read first, so the default stays 1000 when the descendant lacks it.
					this.defaultWidth = cidFont.GetKeyValueAsInt(PdfNames.DW, 1000);
					PdfCosArray widthArray = cidFont[PdfNames.W] as PdfCosArray;
					if (widthArray != null)
					{
						int first, last, width, index, count, rangeCount;
						PdfCosObject item;
						PdfCosArray rangeWidths = null;
						count = widthArray.Length;
						int position = 0;
						// For example, [5 [400 500] 10 12 600] stores 5→400, 6→500 and 10, 11,
						// 12→600. Later entries overwrite earlier ones for the same code.
						while (position + 1 < count)
						{
							first = (int)widthArray.GetElementAsNumber(position);
							item = widthArray[position + 1];
							rangeWidths = item as PdfCosArray;
							if (rangeWidths != null)
							{
								rangeCount = rangeWidths.Length;
								index = 0;
								for (; index < rangeCount; index++)
								{
									width = (int)rangeWidths.GetElementAsNumber(index);
									widths[first + index] = width;
								}
								position += 2;
							}
							else
							{
								if (position + 2 >= count)
								{
									break;
								}
								last = (int)widthArray.GetElementAsNumber(position + 1);
								width = (int)widthArray.GetElementAsNumber(position + 2);
								// Only the "first last w" form is clamped to 0..65535, so a huge
								// range cannot loop past the char range.
								if (first < 0)
								{
									first = 0;
								}
								if (last > (int)char.MaxValue)
								{
									last = (int)char.MaxValue;
								}
								index = first;
								for (; index <= last; index++)
								{
									widths[index] = width;
								}
								position += 3;
							}
						}
					}
					descriptor = cidFont[PdfNames.FontDescriptor] as PdfCosDictionary;
				}
			}
			if (descriptor != null)
			{
				string fontName = PdfByteUtility.UnescapeName(descriptor.GetString("/FontName", "/").Substring(1));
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
				this.fontMetrics = new PdfFontMetrics(fontName, ascent, descent, leading, capHeight, xHeight, stemV, stemH, avgWidth, maxWidth, bbox.ToDoubleArray());
			}
        }

        internal override byte[] EncodeTextOperand(string text)
        {
            byte[] result = null;
			text = "(" + this.EscapeText(text) + ")";
			result = PdfIdentityHEncoding.Instance.Encode(text);
			return result;
        }

        internal override double GetCharWidth(char ch)
        {
            int width = this.defaultWidth;
			// TryGetValue sets width to 0 when the key is missing, so the default has to be
			// assigned again.
			if (!this.widths.TryGetValue((int)ch, out width))
			{
				width = this.defaultWidth;
			}
			return width;
        }
    }
}
