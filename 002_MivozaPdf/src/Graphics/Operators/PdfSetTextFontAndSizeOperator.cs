using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// Represents Tf.
	/// </summary>
	public class PdfSetTextFontAndSizeOperator : PdfContentStreamOperator
	{
		private PdfCosName fontID;
		private double fontSize;
		private bool registerFont;
		private PdfFont font;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextFontAndSizeOperator" /> class.
		/// </summary>
		public PdfSetTextFontAndSizeOperator()
			: base(PdfContentStreamOperatorType.SetTextFontAndSize)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextFontAndSizeOperator" /> class.
		/// </summary>
		/// <param name="fontID">The font resource ID.</param>
		/// <param name="fontSize">The font size.</param>
		public PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize)
			: base(PdfContentStreamOperatorType.SetTextFontAndSize)
		{
			this.fontID = fontID;
			this.fontSize = fontSize;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSetTextFontAndSizeOperator" /> class.
		/// </summary>
		/// <param name="fontID">The font resource ID.</param>
		/// <param name="fontSize">The font size.</param>
		/// <param name="font">The font.</param>
		internal PdfSetTextFontAndSizeOperator(PdfCosName fontID, double fontSize, PdfFont font)
			: this(fontID, fontSize)
		{
			// Assigning the field directly bypasses the Font setter, so the registration flag
			// stays false.
			this.font = font;
		}

		/// <summary>
		/// Gets or sets the font resource ID.
		/// </summary>
		/// <value>The font resource ID.</value>
		public PdfCosName FontID
		{
			get { return fontID; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("FontID");
				}

				fontID = value;
			}
		}

		/// <summary>
		/// Gets or sets the size of the font.
		/// </summary>
		/// <value>The size of the font.</value>
		public double FontSize
		{
			get { return fontSize; }
			set { fontSize = value; }
		}

		/// <summary>
		/// Gets or sets the font.
		/// </summary>
		/// <value>The font.</value>
		public PdfFont Font
		{
			get { return font; }
			set
			{
				// Registration is flagged only when a different font instance is assigned. A font
				// passed to the internal constructor sets the field directly, so it is not
				// registered.
				registerFont = (value != font);
				font = value;
			}
		}

		internal override void Write(Stream stream)
		{
			// Nothing is written when there is no ID. Otherwise the output is the name, a space,
			// the size, then Tf, for example "/F1 12 Tf".
			if (fontID != null)
			{
				PdfTokenWriter.WriteText(stream, fontID.Value);
				stream.WriteByte(0x20);
				PdfTokenWriter.WriteNumber(stream, fontSize);
				base.Write(stream);
				
				// Writes the font into Resources/Font under the same ID used in the operator,
				// creating either dictionary when it is missing. An existing entry under that ID
				// is replaced.
				if (registerFont && (font != null) && (Context != null))
				{
					PdfCosDictionary resourcesDictionary = Context.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (resourcesDictionary == null)
					{
						resourcesDictionary = new PdfCosDictionary();
						Context.ContentStreamContainer[PdfNames.Resources] = resourcesDictionary;
					}

					PdfCosDictionary fontResourcesDictionary = resourcesDictionary[PdfNames.Font] as PdfCosDictionary;
					if (fontResourcesDictionary == null)
					{
						fontResourcesDictionary = new PdfCosDictionary();
						resourcesDictionary[PdfNames.Font] = fontResourcesDictionary;
					}

					fontResourcesDictionary[fontID] = font.FontDictionary;
				}
			}
		}
	}
}
