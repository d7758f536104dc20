/*
 * Holds the state shared by a parser and every nested form parser during one extraction. That
 * state is the resource dictionary currently in use, the decoder and metrics caches keyed by font
 * dictionary, the encodings given to new decoders, the options read by glyph layout, and the set
 * of forms being parsed.
 */
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics;
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	internal class TextExtractionContext
	{
		private PdfCosDictionary resources;

		private Dictionary<PdfCosDictionary, PdfFontDecoder> fontDecoders;

		private Dictionary<PdfCosDictionary, PdfFontMetrics> fontMetrics;

		private PdfEncodingCollection encodings;

		private PdfTextExtractionOptions options;

		private HashSet<PdfCosStream> activeForms;

		internal PdfCosDictionary Resources
		{
			get
			{
				return resources;
			}
			set
			{
				resources = value;
			}
		}

		internal Dictionary<PdfCosDictionary, PdfFontDecoder> FontDecoders => fontDecoders;

		internal Dictionary<PdfCosDictionary, PdfFontMetrics> FontMetrics => fontMetrics;

		internal HashSet<PdfCosStream> ActiveForms => activeForms;

		internal PdfEncodingCollection Encodings
		{
			get
			{
				return encodings;
			}
			set
			{
				encodings = value;
			}
		}

		internal PdfTextExtractionOptions Options
		{
			get
			{
				return options;
			}
			set
			{
				options = value;
			}
		}

		/// <summary>
		/// Encodings and options are not set here and stay null until assigned. A null Options
		/// turns off area filtering.
		/// </summary>
		internal TextExtractionContext(PdfCosDictionary resources)
		{
			this.resources = resources;

			fontDecoders = new Dictionary<PdfCosDictionary, PdfFontDecoder>();

			fontMetrics = new Dictionary<PdfCosDictionary, PdfFontMetrics>();

			activeForms = new HashSet<PdfCosStream>();
		}
	}
}
