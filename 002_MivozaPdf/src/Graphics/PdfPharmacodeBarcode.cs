using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Describes pharmacode barcode type.
	/// </summary>
	public class PdfPharmacodeBarcode : Pdf1DBarcode
	{
		/// <summary>
		/// Ratio between narrow and wide bar sizes.
		/// </summary>
		protected double wideToNarrowRatio;

		/// <summary>
		/// Initializes a new instance of the PdfPharmacodeBarcode class.
		/// </summary>
		public PdfPharmacodeBarcode()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the PdfPharmacodeBarcode class.
		/// </summary>
		/// <param name="data">The data.</param>
		public PdfPharmacodeBarcode(string data)
			: base(data)
		{
		}

		/// <summary>
		/// Ratio between narrow and wide bar sizes.
		/// </summary>
		public double WideToNarrowRatio
		{
			get { return wideToNarrowRatio; }
			set { wideToNarrowRatio = value; }
		}

		/// <summary>
		/// Size of the space between individual narrow bars composing wide bar.
		/// </summary>
		public double IntercharacterSpaceSize
		{
			get { return intercharacterGapSize; }
			set { intercharacterGapSize = value; }
		}

		/// <summary>
		/// Initializes barcode type.
		/// </summary>
		protected override void Initialize()
		{
			// No start or stop symbols are used; the bars come from the number alone.
			startSymbol = '\0';
			stopSymbol = '\0';

			xDimension = 1.44f;
			wideToNarrowRatio = 3.0;
			intercharacterGapSize = 2.8f;
			allowedSymbols = "0123456789";

			// Only '0' and '1' have patterns because GetDataToEncode emits just those two
			// characters.
			symbols['0'] = new BarcodeSymbol('0', 0, new byte[] { 3 });
			symbols['1'] = new BarcodeSymbol('1', 1, new byte[] { 1 });
		}

		/// <summary>
		/// Adds individual bar rectangle to the barcode.
		/// </summary>
		/// <param name="symbol">Current data symbol.</param>
		/// <param name="currentPosition">Current bar position.</param>
		/// <param name="top">Top coordinate of the bar.</param>
		/// <param name="height">Height of the bar.</param>
		/// <param name="barWidth">Width of a narrow bar.</param>
		/// <returns>Width by which the bar position advanced.</returns>
		internal override double DrawSymbol(char symbol, double currentPosition, double top, double height, double barWidth)
		{
			BarcodeSymbol symbolPattern = symbols[symbol];

			double previousPosition = currentPosition;

			currentPosition = left + currentPosition;

			// A first width above 1 marks the wide bar, drawn at wideToNarrowRatio times the
			// narrow width.
			if (symbolPattern.Widths[0] > 1)
			{
				// Half the width reduction shifts the start so the bar stays centred on its slot.
				this.renderer.DrawBar(currentPosition + barWidthReduction / 2, top, barWidth * wideToNarrowRatio - barWidthReduction, height, barColor);
				currentPosition = currentPosition + barWidth * wideToNarrowRatio;
			}
			else
			{
				this.renderer.DrawBar(currentPosition + barWidthReduction / 2, top, barWidth - barWidthReduction, height, barColor);
				currentPosition = currentPosition + barWidth;
			}

			// Returns only the advance, with left and the start position removed, so the caller
			// can keep accumulating.
			return currentPosition - left - previousPosition;
		}

		/// <summary>
		/// Converts barcode's raw validated data to encoded data.
		/// </summary>
		/// <param name="originalData">Input data.</param>
		/// <returns>Returns encoded barcode data.</returns>
		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder encodedData = new StringBuilder();

			// int.Parse throws on non-numeric text, so this relies on ValidateData having run
			// first.
			int encode = int.Parse(originalData);

			// Bijective base-2 encoding: even values give a wide bar '0' and odd give a narrow
			// '1'; 3 gives "11", 4 gives "01" read left to right.
			while (encode != 0)
			{
				if (encode % 2 == 0)
				{
					// Inserting at index 0 builds the string from the rightmost bar to the
					// leftmost.
					encodedData.Insert(0, "0");
					encode = (encode - 2) / 2;
				}
				else
				{
					encodedData.Insert(0, "1");
					encode = (encode - 1) / 2;
				}
			}

			return encodedData.ToString();
		}

		/// <summary>
		/// Determines whether barcode's raw data is valid.
		/// </summary>
		/// <param name="rawData">raw data.</param>
		/// <returns>true if raw data is valid; otherwise, false.</returns>
		protected internal override bool ValidateData(string rawData)
		{
			bool result = base.ValidateData(rawData);

			if (result == true)
			{
				// Runs only after the base check passed, so int.TryParse sees digits only; a string
				// too long for int fails the parse and is rejected.
				int rawDataAsInt;
				bool parsed = int.TryParse(rawData, out rawDataAsInt);

				// 3 is the smallest value producing two bars, and 131070 gives sixteen wide bars,
				// the upper bound.
				result = parsed && rawDataAsInt >= 3 && rawDataAsInt <= 131070;
			}

			return result;
		}
	}
}
