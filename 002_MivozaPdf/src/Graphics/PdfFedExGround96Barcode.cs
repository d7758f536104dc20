/*
 * Builds a 21-digit barcode on the Code 128 C base with a computed mod-10 check digit appended.
 * The digits are shown in three groups, and the symbol string carries an extra 0xf0 character
 * after the start symbol.
 */
using System.Text;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the FedEx Ground 96 barcode.
	/// </summary>
	public class PdfFedExGround96Barcode : PdfCode128CBarcode
	{
		/// <summary>
		/// Initializes a new instance of PdfFedExGround96Barcode class.
		/// </summary>
		public PdfFedExGround96Barcode()
		{
		}

		/// <summary>
		/// Initializes a new instance of PdfFedExGround96Barcode class with the specified data to represent in barcode
		/// </summary>
		public PdfFedExGround96Barcode(string data) :
			base(data)
		{
		}

		protected override void Initialize()
		{
			base.Initialize();
			this.allowedSymbols = "0123456789";
			this.requiredLength = new int[] { 21 };

            this.enableCheckSum = true;
			this.showCheckSum = true;
		}

		/// <summary>
		/// Shows the 22 digits as '(' + first 7 + ') ' + next 7 + ' ' + the remaining 8.
		/// </summary>
		protected override string GetBarcodeText()
		{ 
			var newData = GetDataForChecksum();

			StringBuilder builder = new StringBuilder();

			builder.Append('(');
			builder.Append(newData.Substring(0, 7));
			builder.Append(") ");
			builder.Append(newData.Substring(7, 7));
			builder.Append(" ");
			builder.Append(newData.Substring(14));

			return builder.ToString();

		}

		/// <summary>
		/// Check digit over the 14 characters from index 7, weighted 1 and 3 alternately from the
		/// first; fourteen 1s give 7 + 21 = 28, so (10 - 8) % 10 = 2, and the outer % 10 turns a
		/// result of 10 into 0. Returns the data followed by that digit.
		/// </summary>
		internal protected override string GetDataForChecksum()
		{
			var firstParty = this.data.Substring(7, 14);

			int oddSum = 0, evenSum = 0;

			for (int i = 0; i < firstParty.Length; i++)
			{
				if (i % 2 == 0)
				{
					evenSum += (firstParty[i] - '0');
				}
				else
				{
					oddSum += (3 * (firstParty[i] - '0'));
				}
			}

			var sum = (evenSum + oddSum ) %10;

			sum = (10 - sum) % 10;

			return this.data + (char)(sum + '0');
		}

		/// <summary>
		/// The symbol string is start, 0xf0, the encoded 22 digits, the first character from
		/// GetCheckSumSymbols, then stop.
		/// </summary>
		protected override string GetBarcodeSymbols()
		{
			string startSym = (this.startSymbol == '\0' || !this.showStartStopCharacters) ? "" : new string(this.startSymbol, 1);
			string stopSym = (this.stopSymbol == '\0' || !this.showStartStopCharacters) ? "" : new string(this.stopSymbol, 1);

			var fnc = new string((char)0xf0, 1);

			var checksum = this.GetCheckSumSymbols();

			var barcodeToEncode = GetDataForChecksum();
			
			barcodeToEncode = startSym + fnc + GetDataToEncode(barcodeToEncode) + checksum[0] + stopSym;

			return barcodeToEncode;
		}

	}
}
