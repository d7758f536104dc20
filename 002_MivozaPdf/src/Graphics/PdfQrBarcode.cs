/*
 * Encodes the barcode's text or binary data through a parser and draws the resulting matrix as
 * filled squares. Height, width and Render each parse the current data again, so changes made
 * between these calls are picked up and they need no fixed call order. Binary data, when set, is
 * parsed as bytes and overrides both the text and the character set. UTF-8 text is passed to the
 * parser as bytes with the UTF-8 preamble in front, and other character sets pass the text string
 * together with the chosen set.
 */
using System;
using System.Text;

using Mivoza.Pdf.Pcl;
using QrBarcode = Mivoza.Pdf.Pcl.BarcodeWriteUtility;

namespace Mivoza.Pdf.Graphics
{
	public class PdfQrBarcode : Pdf2DBarcode
	{
		#region Constructors

		/// <summary>
		/// Defaults are error-correction level L, the ISO-8859-1 character set and a single space
		/// as data.
		/// </summary>
		public PdfQrBarcode()
		{
			this.errorCorrectionLevel = PdfQrBarcodeErrorCorrectionLevel.L;
			this.characterSet = PdfQrBarcodeCharacterSet.ISO88591;
			this.data = " ";
			this.parser = new QrBarcode();
		}

		#endregion

		#region Properties

		public PdfQrBarcodeErrorCorrectionLevel ErrorCorrectionLevel
		{ 
			get { return errorCorrectionLevel; }
			set { errorCorrectionLevel = value; }
		}

		public PdfQrBarcodeCharacterSet CharacterSet
		{ 
			get { return characterSet; }
			set { characterSet = value; }
		}

		#endregion

		#region Methods
		
		protected override double GetActualHeight()
		{
			// The branch order sets precedence: a non-null binaryData wins over Data, and the
			// UTF-8 check only applies to text.
			if (this.binaryData != null)
				this.qr = this.parser.Parse(this.binaryData, this.errorCorrectionLevel);
			else if (this.characterSet == PdfQrBarcodeCharacterSet.UTF8)
			{
				// The array holds the preamble followed by the encoded text. For "é", the three
				// preamble bytes plus two data bytes give a five-byte array.
				byte[] dataBytes = Encoding.UTF8.GetBytes(this.Data);
				byte[] preamble = Encoding.UTF8.GetPreamble();

				byte[] utf8Array = new byte[preamble.Length + dataBytes.Length];
				Array.Copy(preamble, utf8Array, preamble.Length);
				Array.Copy(dataBytes, 0, utf8Array, preamble.Length, dataBytes.Length);

				this.qr = this.parser.Parse(utf8Array, this.errorCorrectionLevel);
			}
			else
				this.qr = this.parser.Parse(this.Data, this.errorCorrectionLevel, this.characterSet);

			// Height is xDimension times GetSizeInModules, while the width method uses
			// GetModuleCount instead.
			return this.xDimension * this.qr.GetSizeInModules();
		}
		
		protected override double GetActualWidth()
		{
			if (this.binaryData != null)
				this.qr = this.parser.Parse(this.binaryData, this.errorCorrectionLevel);
			else if (this.characterSet == PdfQrBarcodeCharacterSet.UTF8)
			{
				byte[] dataBytes = Encoding.UTF8.GetBytes(this.Data);
				byte[] preamble = Encoding.UTF8.GetPreamble();

				byte[] utf8Array = new byte[preamble.Length + dataBytes.Length];
				Array.Copy(preamble, utf8Array, preamble.Length);
				Array.Copy(dataBytes, 0, utf8Array, preamble.Length, dataBytes.Length);

				this.qr = this.parser.Parse(utf8Array, this.errorCorrectionLevel);
			}
			else
				this.qr = this.parser.Parse(this.Data, this.errorCorrectionLevel, this.characterSet);

			return this.xDimension * this.qr.GetModuleCount();
		}

		protected internal override void Render()
		{
			if (this.binaryData != null)
				this.qr = this.parser.Parse(this.binaryData, this.errorCorrectionLevel);
			else if (this.characterSet == PdfQrBarcodeCharacterSet.UTF8)
			{
				byte[] dataBytes = Encoding.UTF8.GetBytes(this.Data);
				byte[] preamble = Encoding.UTF8.GetPreamble();

				byte[] utf8Array = new byte[preamble.Length + dataBytes.Length];
				Array.Copy(preamble, utf8Array, preamble.Length);
				Array.Copy(dataBytes, 0, utf8Array, preamble.Length, dataBytes.Length);

				this.qr = this.parser.Parse(utf8Array, this.errorCorrectionLevel);
			}
			else
				this.qr = this.parser.Parse(this.Data, this.errorCorrectionLevel, this.characterSet);

			sbyte[][] matrix = this.qr.GetMatrix();
			
			// The background is one rectangle covering the full width and height. It is drawn
			// before the modules so they paint over it.
			if (this.backgroundColor != null)
				this.renderer.DrawBar(this.left, this.outputLength, this.qr.GetModuleCount() * this.xDimension, this.qr.GetSizeInModules() * this.xDimension, this.backgroundColor);

			// Each matrix cell equal to 0 becomes a square in barColor with sides of xDimension,
			// and other values are not drawn. With xDimension 2, the cell at row 1, column 3 is
			// drawn at left + 6, outputLength + 2.
			for (int y = 0; y < matrix.Length; y++)
				for (int x = 0; x < matrix[y].Length; x++)
					if (matrix[y][x] == 0)
						this.renderer.DrawBar(this.left + x * this.xDimension, this.outputLength + y * this.xDimension, this.xDimension, this.xDimension, this.barColor);
		}

		#endregion

		#region Fields

		private PdfQrBarcodeErrorCorrectionLevel errorCorrectionLevel;
		private PdfQrBarcodeCharacterSet characterSet;
		private QrBarcode parser;
		private Qr qr;
		
		#endregion
	}
}
