using System;
using System.Linq;
using System.Text;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the EAN-8 barcode.
	/// </summary>
	public class PdfEan8Barcode : PdfEanBarcode
	{
		/// <summary>
		/// Initializes a new instance of PdfEan8Barcode class.
		/// </summary>
		public PdfEan8Barcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of PdfEan8Barcode class with the specified data to represent in barcode
		/// </summary>
		public PdfEan8Barcode(string data) :
			base(data)
		{
		}

		/// <summary>
		/// EAN-8 has 7 data digits plus a check digit, shown as 4 and 4 with no separate first
		/// digit.
		/// </summary>
		protected override void Initialize()
		{
            base.Initialize();

			this.separateCheckDigit = false;
			this.splitData = true;
			this.requiredLength = new int[] { 7 };

			this.groupEncodeCount = 4;
			this.groupDisplayCount = 4;
		}

		protected override String GetFirstDigit()
		{
			return "";
		}

		/// <summary>
		/// There is no parity digit, so the first four digits use the plain 0-9 codes and the last
		/// four use the '0'-'9' codes.
		/// </summary>
		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder builder = new StringBuilder();

			for (int j = 0; j < 4; j++)
			{
				int current = (originalData[j] - '0');
				builder.Append((char)current);
			}

			builder.Append(this.middleSymbol);

			builder.Append(originalData.Substring(4));

			return builder.ToString();
		}
	}
}
