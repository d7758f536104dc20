/*
 * Turns an EAN digit string, with its computed check digit and an optional 2- or 5-digit
 * supplement, into bar symbols and draws them with their human-readable text. Initialize fills the
 * symbol table and the parity tables that GetDataToEncode and GenerateAddinString use to map each
 * digit to a symbol character. GetBarcodeText appends the check digit from GetCheckSumSymbols, and
 * GetBarcodeSymbols wraps the encoded text in start and stop symbols. The shown subclasses call
 * this Initialize first and then set requiredLength, the group counts, splitData and
 * separateCheckDigit. Render either hands off to the base renderer or, for embedded text, draws
 * the bars and text itself, and in both cases finishes with RenderSupplement.
 */
using System;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the EAN barcode base.
	/// </summary>
	public abstract class PdfEanBarcode: Pdf1DBarcode
	{
		/// <summary>
		/// Ten rows indexed by the first digit; each entry is 0 or 0x10 and is added to one of the
		/// next six digits, so a digit with 0x10 uses the symbol entries 0x10-0x19 instead of
		/// 0x00-0x09.
		/// </summary>
		private byte[][] m_FirstDigitParities;

		/// <summary>
		/// Four rows indexed by the 2-digit supplement value modulo 4 (see GetAddin), using the
		/// same 0 or 0x10 offset for each supplement digit.
		/// </summary>
		private byte[][] m_Supplement2Parities;

		/// <summary>
		/// Ten rows indexed by the weighted sum of a 5-digit supplement modulo 10, one offset per
		/// supplement digit.
		/// </summary>
		private byte[][] m_Supplement5Parities;

		/// <summary>
		/// Gap in X dimensions between the main bars and the supplement; GenerateAddin counts it
		/// and RenderSupplement subtracts it again to place the supplement.
		/// </summary>
		private double m_ADD_BEFORE;

		/// <summary>
		/// Per-module adjustment that DrawSymbol applies to certain symbols; both constructors set
		/// it to 0.
		/// </summary>
		private double m_BAR_OFFSET;

		private bool m_FIRST_DIGIT_ON_SAME_BASELINE;

		/// <summary>
		/// Modules per encoded digit, used to size the text boxes under the digit groups in Render.
		/// </summary>
		private int m_LINE_LENGTH;

		protected string supplement;

		protected PdfBarcodeTextPosition supplementTextPosition;

		protected double supplementYDimension;

		/// <summary>
		/// Digits per bar half, used with m_LINE_LENGTH for the width of each group's text box.
		/// </summary>
		protected int groupEncodeCount;

		/// <summary>
		/// Number of barcode-text characters shown under the left half when splitData is set.
		/// </summary>
		protected int groupDisplayCount;

		/// <summary>
		/// Symbol character that GetDataToEncode places between the two digit groups.
		/// </summary>
		protected char middleSymbol;

		/// <summary>
		/// When set, the check digit is drawn on its own right of the bars and removed from the
		/// group text.
		/// </summary>
		protected bool separateCheckDigit;

		/// <summary>
		/// When set, the text is shown as two groups and the middle symbol keeps full bar height in
		/// embedded rendering.
		/// </summary>
		protected bool splitData;

		/// <summary>
		/// Initializes a new instance of PdfEanBarcode class.
		/// </summary>
		public PdfEanBarcode() :
			base()
		{
			this.m_BAR_OFFSET = 0;
			this.m_FIRST_DIGIT_ON_SAME_BASELINE = false;
		}

		/// <summary>
		/// Initializes a new instance of PdfEanBarcode class with the specified data to represent in barcode
		/// </summary>
		public PdfEanBarcode(string data) :
			base(data)
		{
			this.m_BAR_OFFSET = 0;
			this.m_FIRST_DIGIT_ON_SAME_BASELINE = false;
		}

		/// <summary>
		/// Gets or sets whether the first digit is drawn on the same baseline as the rest of the text.
		/// </summary>
		public bool FirstDigitOnSameBaseline
		{
			get
			{
				return this.m_FIRST_DIGIT_ON_SAME_BASELINE;
			}
			set
			{
				this.m_FIRST_DIGIT_ON_SAME_BASELINE = value;
			}
		}

		/// <summary>
		/// Gets or sets supplement related to the barcode
		/// </summary>
		public string Supplement
		{
			get
			{
				return this.supplement;
			}
			set
			{
				// Null or empty clears the supplement without checks; otherwise each character is
				// checked against allowedSymbols (digits after Initialize) before the length test.
				if (value != null && value.Length > 0)
				{
					for (int i = 0; i < value.Length; i++)
					{
						if (this.allowedSymbols.IndexOf(value[i]) == -1)
						{
							throw new ArgumentOutOfRangeException("Supplement", "Invalid characters in data supplement");
						}
					}
					if (value.Length != 2 && value.Length != 5)
					{
						throw new ArgumentOutOfRangeException("Supplement", "Supplement allows only 2 or 5 digits.");
					}
				}
				this.supplement = value;
			}
		}

		/// <summary>
		/// Gets or sets the position of the supplement text.
		/// </summary>
		public PdfBarcodeTextPosition SupplementTextPosition
		{
			get
			{
				return this.supplementTextPosition;
			}
			set
			{		
				this.supplementTextPosition = value;			
			}
		}

		/// <summary>
		/// Gets or sets the height of the supplement bars.
		/// </summary>
		public double SupplementYDimension
		{
			get
			{
				return this.supplementYDimension;
			}
			set
			{
				// Zero or negative values are rejected; the value becomes the supplement bar
				// height in RenderSupplement.
				if (value <= 0)
				{
					throw new ArgumentOutOfRangeException("SupplementYDimension", "SupplementYDimension can not be less than or equal to zero.");
				}

				this.supplementYDimension = value;
			}
		}

		/// <summary>
		/// Initializes barcode members.
		/// </summary>
		protected override void Initialize()
		{
			// Sets EAN defaults and the symbol table: 0x00-0x09 and 0x10-0x19 are the two
			// left-half sets chosen by parity, '0'-'9' are used unchanged after the middle symbol,
			// 0xf0 and 0xf1 open and separate supplement digits, and 0xfd, 0xfe, 0xff are the
			// start, middle and stop symbols.
			this.m_LINE_LENGTH = 7;
			this.m_ADD_BEFORE = 10;
			this.font.Size = 8;
			this.startSymbol = (char)253;
			this.middleSymbol = (char)254;
			this.stopSymbol = (char)255;
			this.allowedSymbols = "0123456789";
			this.intercharacterGapSize = 0;
			this.enableCheckSum = true;
			this.showCheckSum = true;
			this.barcodeTextPosition = PdfBarcodeTextPosition.BottomEmbedded;
			this.supplementTextPosition = PdfBarcodeTextPosition.Top;
			this.m_FirstDigitParities = new byte[10][];
			this.m_FirstDigitParities[0] = new byte[] { 0, 0, 0, 0, 0, 0 };
			this.m_FirstDigitParities[1] = new byte[] { 0, 0, 0x10, 0, 0x10, 0x10 };
			this.m_FirstDigitParities[2] = new byte[] { 0, 0, 0x10, 0x10, 0, 0x10 };
			this.m_FirstDigitParities[3] = new byte[] { 0, 0, 0x10, 0x10, 0x10, 0 };
			this.m_FirstDigitParities[4] = new byte[] { 0, 0x10, 0, 0, 0x10, 0x10 };
			this.m_FirstDigitParities[5] = new byte[] { 0, 0x10, 0x10, 0, 0, 0x10 };
			this.m_FirstDigitParities[6] = new byte[] { 0, 0x10, 0x10, 0x10, 0, 0 };
			this.m_FirstDigitParities[7] = new byte[] { 0, 0x10, 0, 0x10, 0, 0x10 };
			this.m_FirstDigitParities[8] = new byte[] { 0, 0x10, 0, 0x10, 0x10, 0 };
			this.m_FirstDigitParities[9] = new byte[] { 0, 0x10, 0x10, 0, 0x10, 0 };
			this.m_Supplement2Parities = new byte[4][];
			this.m_Supplement2Parities[0] = new byte[] { 0, 0 };
			this.m_Supplement2Parities[1] = new byte[] { 0, 0x10 };
			this.m_Supplement2Parities[2] = new byte[] { 0x10, 0 };
			this.m_Supplement2Parities[3] = new byte[] { 0x10, 0x10 };
			this.m_Supplement5Parities = new byte[10][];
			this.m_Supplement5Parities[0] = new byte[] { 0x10, 0x10, 0, 0, 0 };
			this.m_Supplement5Parities[1] = new byte[] { 0x10, 0, 0x10, 0, 0 };
			this.m_Supplement5Parities[2] = new byte[] { 0x10, 0, 0, 0x10, 0 };
			this.m_Supplement5Parities[3] = new byte[] { 0x10, 0, 0, 0, 0x10 };
			this.m_Supplement5Parities[4] = new byte[] { 0, 0x10, 0x10, 0, 0 };
			this.m_Supplement5Parities[5] = new byte[] { 0, 0, 0x10, 0x10, 0 };
			this.m_Supplement5Parities[6] = new byte[] { 0, 0, 0, 0x10, 0x10 };
			this.m_Supplement5Parities[7] = new byte[] { 0, 0x10, 0, 0x10, 0 };
			this.m_Supplement5Parities[8] = new byte[] { 0, 0x10, 0, 0, 0x10 };
			this.m_Supplement5Parities[9] = new byte[] { 0, 0, 0x10, 0, 0x10 };
			// Width lists alternate bar and space starting with a bar; a leading 0 draws nothing
			// in DrawSymbol, so such a pattern begins with a space.
			this.symbols['\x0000'] = new BarcodeSymbol('\x0000', 0, new byte[] { 0, 3, 2, 1, 1 });
			this.symbols['\x0001'] = new BarcodeSymbol('\x0001', 1, new byte[] { 0, 2, 2, 2, 1 });
			this.symbols['\x0002'] = new BarcodeSymbol('\x0002', 2, new byte[] { 0, 2, 1, 2, 2 });
			this.symbols['\x0003'] = new BarcodeSymbol('\x0003', 3, new byte[] { 0, 1, 4, 1, 1 });
			this.symbols['\x0004'] = new BarcodeSymbol('\x0004', 4, new byte[] { 0, 1, 1, 3, 2 });
			this.symbols['\x0005'] = new BarcodeSymbol('\x0005', 5, new byte[] { 0, 1, 2, 3, 1 });
			this.symbols['\x0006'] = new BarcodeSymbol('\x0006', 6, new byte[] { 0, 1, 1, 1, 4 });
			this.symbols['\a'] = new BarcodeSymbol('\a', 7, new byte[] { 0, 1, 3, 1, 2 });
			this.symbols['\b'] = new BarcodeSymbol('\b', 8, new byte[] { 0, 1, 2, 1, 3 });
			this.symbols['\t'] = new BarcodeSymbol('\t', 9, new byte[] { 0, 3, 1, 1, 2 });
			this.symbols['\x0010'] = new BarcodeSymbol('\x0010', 0, new byte[] { 0, 1, 1, 2, 3 });
			this.symbols['\x0011'] = new BarcodeSymbol('\x0011', 1, new byte[] { 0, 1, 2, 2, 2 });
			this.symbols['\x0012'] = new BarcodeSymbol('\x0012', 2, new byte[] { 0, 2, 2, 1, 2 });
			this.symbols['\x0013'] = new BarcodeSymbol('\x0013', 3, new byte[] { 0, 1, 1, 4, 1 });
			this.symbols['\x0014'] = new BarcodeSymbol('\x0014', 4, new byte[] { 0, 2, 3, 1, 1 });
			this.symbols['\x0015'] = new BarcodeSymbol('\x0015', 5, new byte[] { 0, 1, 3, 2, 1 });
			this.symbols['\x0016'] = new BarcodeSymbol('\x0016', 6, new byte[] { 0, 4, 1, 1, 1 });
			this.symbols['\x0017'] = new BarcodeSymbol('\x0017', 7, new byte[] { 0, 2, 1, 3, 1 });
			this.symbols['\x0018'] = new BarcodeSymbol('\x0018', 8, new byte[] { 0, 3, 1, 2, 1 });
			this.symbols['\x0019'] = new BarcodeSymbol('\x0019', 9, new byte[] { 0, 2, 1, 1, 3 });
			this.symbols['\x0030'] = new BarcodeSymbol('\x0030', 0, new byte[] { 3, 2, 1, 1 });
			this.symbols['1'] = new BarcodeSymbol('1', 1, new byte[] { 2, 2, 2, 1 });
			this.symbols['2'] = new BarcodeSymbol('2', 2, new byte[] { 2, 1, 2, 2 });
			this.symbols['3'] = new BarcodeSymbol('3', 3, new byte[] { 1, 4, 1, 1 });
			this.symbols['4'] = new BarcodeSymbol('4', 4, new byte[] { 1, 1, 3, 2 });
			this.symbols['5'] = new BarcodeSymbol('5', 5, new byte[] { 1, 2, 3, 1 });
			this.symbols['6'] = new BarcodeSymbol('6', 6, new byte[] { 1, 1, 1, 4 });
			this.symbols['7'] = new BarcodeSymbol('7', 7, new byte[] { 1, 3, 1, 2 });
			this.symbols['8'] = new BarcodeSymbol('8', 8, new byte[] { 1, 2, 1, 3 });
			this.symbols['9'] = new BarcodeSymbol('9', 9, new byte[] { 3, 1, 1, 2 });
			this.symbols['\x00f0'] = new BarcodeSymbol('\x00f0', 0, new byte[] { 1, 1, 2 });
			this.symbols['\x00f1'] = new BarcodeSymbol('\x00f1', 1, new byte[] { 0, 1, 1 });
			this.symbols['\x00fe'] = new BarcodeSymbol('\x00fe', 0, new byte[] { 0, 1, 1, 1, 1, 1 });
			this.symbols['\x00fd'] = new BarcodeSymbol('\x00fd', 0, new byte[] { 1, 1, 1 });
			this.symbols['\x00ff'] = new BarcodeSymbol('\x00ff', 0, new byte[] { 1, 1, 1 });
		}

		/// <summary>
		/// Text shown left of the bars: the first character of the barcode text, which
		/// GetDataToEncode does not draw as bars but uses to pick the parity row.
		/// </summary>
		protected virtual String GetFirstDigit()
		{
			string barcodeText = this.GetBarcodeText();

			return barcodeText.Substring(0, 1);
		}

		/// <summary>
		/// Gets the actual width of barcode in pixels.
		/// </summary>
		/// <returns>The actual width of barcode in pixels.</returns>
		protected override double GetActualWidth()
		{
			// With embedded text, room is added for the first digit on the left and, on the right,
			// for either the separate check digit or a second first-digit width; the supplement
			// width from GenerateAddin is added in every case and is 0 without a supplement.
			double actualWidth = base.GetActualWidth();

			if ((BarcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded) ||
				 (BarcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded))
			{
				string firstDigit = GetFirstDigit();
				if (firstDigit.Length > 0)
				{
					actualWidth += this.font.GetTextWidth(firstDigit);
				}

				if (this.separateCheckDigit)
				{
					char[] checkSumChars = GetCheckSumSymbols();
					actualWidth += this.font.GetTextWidth(new String(checkSumChars));
				}
				else
				{
					if (firstDigit.Length > 0)
					{
						actualWidth += this.font.GetTextWidth(firstDigit);
					}
				}
			}

			actualWidth += this.GenerateAddin();

			return actualWidth;
		}

		/// <summary>
		/// Gets the actual height of barcode in pixels.
		/// </summary>
		/// <returns>The actual height of barcode in pixels.</returns>
		protected override double GetActualHeight()
		{
			// Bar height plus top and bottom quiet zones given in X dimensions; text above or
			// below adds the full font size, while embedded text adds half, because Render shifts
			// the bars down by that half.
			double actualHeight = this.yDimension + (QuietZoneTop + QuietZoneBottom) * this.xDimension;

			if (this.BarcodeTextPosition != PdfBarcodeTextPosition.None)
			{
				double fontHeight = this.font.Size;

				if (this.BarcodeTextPosition == PdfBarcodeTextPosition.Top || this.BarcodeTextPosition == PdfBarcodeTextPosition.Bottom)
				{					
					actualHeight += fontHeight;
				}

				if (this.BarcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded || this.BarcodeTextPosition == PdfBarcodeTextPosition.BottomEmbedded)
				{
					actualHeight += fontHeight / 2;
				}
			}
			return actualHeight;
		}

		internal protected override char[] GetCheckSumSymbols()
		{
			return GetCheckSumSymbols(this.data);
		}

		/// <summary>
		/// Weights digits from the right as 3, 1, 3, ... including any GetDataPrefix prefix, and
		/// returns the digit that brings the sum to a multiple of 10; for EAN-8 data 9638507 the
		/// sum is 21+0+15+8+9+6+27 = 86, 86 % 10 = 6, so the check digit is '4'.
		/// </summary>
		protected char[] GetCheckSumSymbols(string data)
		{
			char[] result = new char[1];
			int sum = 0;
			bool oddPosition = true;

			string dataToSum = GetDataPrefix() + data;

			// The rightmost data digit always gets weight 3, whatever the data length.
			for (int i = dataToSum.Length - 1; i >= 0; i--)
			{
				int koeff = oddPosition ? 3 : 1;
                int currentPositionValue = dataToSum[i] - '0';
                sum += currentPositionValue * koeff;
				oddPosition = !oddPosition;
			}

			// A sum already divisible by 10 needs '0'; 10 - 0 would otherwise give the character
			// after '9'.
			if (sum % 10 == 0)
			{
				result[0] = '0';
			}
			else
			{
				result[0] = (char)('0' + (10 - (sum % 10)));
			}

			return result;
		}

		/// <summary>
		/// Full barcode text is prefix + data + check digit; with enableCheckSum off nothing is
		/// appended, and this text is what GetDataToEncode receives.
		/// </summary>
		protected override string GetBarcodeText()
		{
			char[] checkSumChars = null;
			string encodedCheckSum = "";

			if (this.enableCheckSum)
			{
				checkSumChars = this.GetCheckSumSymbols();

				for (int i = 0; i < checkSumChars.Length; i++)
				{
					encodedCheckSum += checkSumChars[i];
				}
			}

			return GetDataPrefix() + this.data + encodedCheckSum;
		}

		protected virtual string GetDataPrefix()
		{
			return "";
		}

		protected override string GetBarcodeSymbols()
		{
			// Start and stop symbols are left out when unset ('\0') or when
			// showStartStopCharacters is false.
			string startSym = (this.startSymbol == '\0' || !this.showStartStopCharacters) ? "" : new string(this.startSymbol, 1);
			string stopSym = (this.stopSymbol == '\0' || !this.showStartStopCharacters) ? "" : new string(this.stopSymbol, 1);
			string barcodeText = GetBarcodeText();
			string result = startSym + GetDataToEncode(barcodeText) + stopSym;

			return result;
		}

		/// <summary>
		/// Expects the full text with its check digit, e.g. 13 characters for EAN-13:
		/// groupEncodeLength = (13 - 1) / 2 = 6, so characters 1-6 become their digit value plus
		/// the offset from the row chosen by character 0, then the middle symbol follows, then
		/// characters 7-12 are copied unchanged; with first digit 5 the row is
		/// {0,0x10,0x10,0,0,0x10}, so a '3' at position 2 becomes symbol 0x13.
		/// </summary>
		protected override string GetDataToEncode(string originalData)
		{
			StringBuilder builder = new StringBuilder();
			// Character 0 only selects the row of ten; it adds no symbol of its own.
			int firstDigit = (originalData[0] - '0');
			byte[] addin = this.m_FirstDigitParities[firstDigit];
			int groupEncodeLength = (originalData.Length - 1) / 2;

			for (int j = 1; j <= groupEncodeLength; j++)
			{
				int current = (originalData[j] - '0');
				current += addin[j - 1];
				builder.Append((char)current);
			}

			builder.Append(this.middleSymbol);

            builder.Append(originalData.Substring(groupEncodeLength + 1));

			return builder.ToString();
		}

		/// <summary>
		/// Chooses the parity row for the supplement: two digits give the value modulo 4 (34 gives
		/// 2), and five digits give 3 × (d1+d3+d5) + 9 × (d2+d4) modulo 10 (52495 gives 3×14 + 9×11
		/// = 141, so 1). Callers reach it only with a non-empty supplement.
		/// </summary>
		private int GetAddin()
		{
			int result = 0;

            if (this.supplement.Length == 2)
			{
				int supp = int.Parse(this.supplement);
				result = supp % 4;
			}

			if (this.supplement.Length == 5)
			{
				int d1 = (this.supplement[0] - '0');
				int d2 = (this.supplement[1] - '0');
				int d3 = (this.supplement[2] - '0');
				int d4 = (this.supplement[3] - '0');
				int d5 = (this.supplement[4] - '0');

				int p1 = (d1 + d3 + d5) * 3;
				int p2 = (d2 + d4) * 9;

				result = (p1 + p2) % 10;
			}

			return result;
		}

		/// <summary>
		/// Builds the supplement symbol string: 0xf0 first, then each digit plus its parity offset,
		/// with 0xf1 between digits but not after the last, so five digits give 10 characters and
		/// two give 4.
		/// </summary>
		private string GenerateAddinString()
		{
			StringBuilder builder = new StringBuilder();

			builder.Append((char)0xf0);

			int sum = GetAddin();

			// The row count matches GetAddin's range: 0-3 for two digits and 0-9 for five.
			byte[] addinSetKeyStep = this.supplement.Length == 2 ? this.m_Supplement2Parities[sum] : this.m_Supplement5Parities[sum];

			for (int i = 0; i < this.supplement.Length; i++)
			{
				int tempValue = (this.supplement[i] - '0');
				tempValue += addinSetKeyStep[i];
				builder.Append((char)tempValue);

				if (i != this.supplement.Length - 1)
				{
					builder.Append((char)0xf1);
				}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Horizontal room for the supplement: each supplement symbol's GetWidth(1) times
		/// xDimension, plus the m_ADD_BEFORE gap and the right quiet zone; 0 when there is no
		/// supplement.
		/// </summary>
		private double GenerateAddin()
		{
			double addinWidth = 0;

			if (this.supplement != null && this.supplement.Length > 0)
			{
				string addinString = GenerateAddinString();

				for (int i = 0; i < addinString.Length; i++)
				{
					BarcodeSymbol ce = (BarcodeSymbol)this.symbols[addinString[i]];
					addinWidth += ce.GetWidth(1) * this.xDimension;
				}

				addinWidth += this.m_ADD_BEFORE * this.xDimension + this.QuietZoneRight * this.xDimension;
			}

			return addinWidth;
		}

		/// <summary>
		/// Non-embedded text positions go to the base renderer; for embedded text the bars are
		/// drawn one by one with most of them shortened so the digits fit in the freed space, then
		/// the first digit, the one or two digit groups and an optional separate check digit are
		/// placed at offsets computed from m_LINE_LENGTH and the group counts. The supplement is
		/// drawn last on both paths.
		/// </summary>
		internal protected override void Render()
		{
			double xDim = this.xDimension;
			double yDim = this.yDimension;
			double height = this.GetActualHeight();
			double width = this.Width;

			double textHeight = 0;
			double fonHeight = 0;

			string fullText = this.GetBarcodeText();
			textHeight = this.font.GetTextWidth(fullText);
			fonHeight = this.font.Size;

			if (this.BarcodeTextPosition != PdfBarcodeTextPosition.TopEmbedded &&
				this.BarcodeTextPosition != PdfBarcodeTextPosition.BottomEmbedded)
			{
				base.Render();

				// The supplement is centered against the bar area, so the quiet zones are taken
				// off the full height before the call.
				this.RenderSupplement(height - (this.QuietZoneTop + this.QuietZoneBottom) * xDim, fonHeight);

				return;
			}

			string symbols = this.GetBarcodeSymbols();

			double barcodeWidth = this.GetBarcodeWidth();

			// Nothing is drawn when GetBarcodeWidth reports zero width, not even the background or
			// the supplement.
			if (barcodeWidth == 0)
			{
				return;
			}

			double barTop = this.outputLength + this.QuietZoneTop * xDim;

			//background
			if (this.backgroundColor != null)
			{
				this.renderer.DrawBar(this.left, this.outputLength, width, (height), this.backgroundColor);
			}

			// From here on, height is the bar area without quiet zones, used for the text boxes
			// and the supplement.
			height = height - (this.QuietZoneTop + this.QuietZoneBottom) * xDim;

			double firstDigitWidth = this.font.GetTextWidth(GetFirstDigit());
			double syndromeWidth = 0;
			if (this.separateCheckDigit)
			{
				char[] syndromeSymbols = GetCheckSumSymbols();
				syndromeWidth = this.font.GetTextWidth(new String(syndromeSymbols));
			}

			// Bars start after the left quiet zone and the first digit's width; textshift is
			// relative to this.left, which DrawSymbol adds itself.
			double textshift = firstDigitWidth + this.QuietZoneLeft * xDim;

			double codeoffset = 0;
			double heightoffset = 0;
			double addBarReduce = 0;
			
			int i;
			for (i = 0; i < symbols.Length; i++)
			{
				// The first, last and middle symbols keep the full height yDim, and the others are
				// shortened by half the font size; with start and stop present, EAN-13 has 15
				// symbols and 15 / 2 = 7 is the middle symbol, and EAN-8 has 11 with the middle at
				// index 5.
				if (i == 0 || i == symbols.Length - 1 || (this.splitData && i == symbols.Length / 2))
				{
					addBarReduce = 0;	
				}
				else
				{
					addBarReduce = fonHeight / 2;

				}
				// With text on top, every bar moves down by half the font size and shortened bars
				// by a further half, so all bar bottoms stay level at barTop + fonHeight / 2 +
				// yDim.
				if (this.BarcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded)
				{
					heightoffset = addBarReduce + fonHeight / 2;
				}						

				codeoffset = DrawSymbol(symbols[i], textshift, barTop + heightoffset, yDim - addBarReduce, xDim);
				textshift += codeoffset;
			}

			PdfStringVerticalAlign textAlign = this.BarcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

			if (firstDigitWidth > 0)
			{
				double top;
				double paintHeight;

				// With FirstDigitOnSameBaseline, the first digit uses the full bar area; otherwise
				// its box starts half a font size lower and is a full font size shorter, so a
				// bottom-aligned digit sits half a font size higher.
				if (this.m_FIRST_DIGIT_ON_SAME_BASELINE)
				{
					top = barTop;
					paintHeight = height;
				}
				else
				{
					top = barTop + fonHeight / 2;
					paintHeight = height - fonHeight;
				}

				this.renderer.DrawText(this.GetFirstDigit(), this.font, this.left + this.QuietZoneLeft * xDim, top, firstDigitWidth, paintHeight, firstDigitWidth, PdfStringHorizontalAlign.Left, textAlign, this.textColor, null);
			}

			// Space before the first digit group taken by the start symbol: three X dimensions,
			// the sum of its widths.
			double symbolswidth = 3 * xDim;

			if (this.splitData)
			{
				// Index 1 skips the first digit drawn on the left; 0 applies when firstDigitWidth
				// is 0.
				int hiddenfirstDigit = (firstDigitWidth > 0) ? 1 : 0;

				// Width of one group's text box: 7 modules per digit times groupEncodeCount, e.g.
				// 42 X dimensions for EAN-13.
				double halfoflength = this.m_LINE_LENGTH * xDim * this.groupEncodeCount;

				// The left group is groupDisplayCount characters after the skipped first digit,
				// e.g. characters 1-6 of a 13-character EAN-13 text.
				string diffit = fullText.Substring(hiddenfirstDigit, this.groupDisplayCount );

				textHeight = this.font.GetTextWidth(diffit);
				this.renderer.DrawCenteredText(diffit, this.font, this.left + this.QuietZoneLeft * xDim + firstDigitWidth + symbolswidth, barTop, halfoflength, height, textHeight,
												textAlign, this.textColor, null);

				//draw the other half
				string sydigit = fullText.Substring(this.groupDisplayCount + hiddenfirstDigit);

				// The right group is everything after the left group, e.g. characters 7-12; with
				// separateCheckDigit its last character is dropped here because it is drawn
				// separately below.
				if (this.separateCheckDigit)
				{
					sydigit = sydigit.Substring(0, sydigit.Length - 1);
				}

				textHeight = this.font.GetTextWidth(sydigit);
				this.renderer.DrawCenteredText(sydigit, this.font, this.left + this.QuietZoneLeft * xDim + firstDigitWidth + symbolswidth + halfoflength + symbolswidth + xDim, barTop, halfoflength, height, textHeight,
												textAlign, this.textColor, null);
			}
			else
			{
				// Without splitting, one box spans 7 modules per required digit plus three X
				// dimensions, and the text without the first digit (and without a separate check
				// digit) is centered in it.
				textHeight = this.m_LINE_LENGTH * xDim * this.requiredLength[0] + symbolswidth;

				string sydigit = fullText;

				if (firstDigitWidth > 0)
				{
					sydigit = sydigit.Substring(1);
				}

				if (this.separateCheckDigit)
				{
					sydigit = sydigit.Substring(0, sydigit.Length - 1);
				}

				this.renderer.DrawCenteredText(sydigit, this.font, this.left + this.QuietZoneLeft * xDim + firstDigitWidth + 1 + symbolswidth, barTop, textHeight, height, textHeight,
												textAlign, this.textColor, null);
			}

			// The separate check digit is right-aligned in a box that starts where the bars end,
			// found from the base width without its quiet zones, and is inset by half a font size
			// like the first digit.
			if (this.separateCheckDigit)
			{
				PdfStringVerticalAlign textSYAlign = this.BarcodeTextPosition == PdfBarcodeTextPosition.TopEmbedded ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;

                double baseWidth = base.GetActualWidth() - (this.QuietZoneLeft + this.QuietZoneRight) * xDim;

				string textSynd = fullText.Substring(fullText.Length - 1);
                this.renderer.DrawText(textSynd, this.font, this.left + this.QuietZoneLeft * xDim + firstDigitWidth + baseWidth, barTop + fonHeight / 2, syndromeWidth, height - fonHeight, syndromeWidth, PdfStringHorizontalAlign.Right, textSYAlign, this.textColor, null);
			}

			// Height already excludes the quiet zones here, as the value passed on the
			// non-embedded path does.
			this.RenderSupplement(height, fonHeight);
		}

		/// <summary>
		/// Renders a barcode symbol in pixels
		/// </summary>
		/// <param name="symbol">Barcode symbol to display in pixels</param>
		/// <param name="left">Barcode left start in pixels</param>
		/// <param name="top">Barcode top start in pixels</param>
		/// <param name="height">Barcode height in pixels</param>
		/// <param name="xdim">X dimension in pixels</param>
		/// <returns>The width of the symbol in pixels </returns>
		internal override double DrawSymbol(char symbol, double left, double top, double height, double xdim)
		{
			// Draws one symbol from its width list: even indices are bars and odd indices are
			// spaces, each width times xdim. For the listed symbols a nonzero m_BAR_OFFSET narrows
			// each bar by xdim × offset and shifts the following positions by that amount with
			// alternating sign; at 0 it has no effect. Returns the advance relative to the passed
			// left, which itself is relative to this.left.
			var sign = 1; //for afterpaint sign of offset;
			double codeoffset = 0;
			switch (symbol)
			{
				case (char)0x01:
				case (char)0x02:
				case (char)0x17:
				case (char)0x18:
				case '7':
				case '8':
					codeoffset = m_BAR_OFFSET;
					sign = -1;
					break;

				case (char)0x07:
				case (char)0x08:
				case (char)0x11:
				case (char)0x12:
				case '1':
				case '2':
					codeoffset = -m_BAR_OFFSET;
					sign = 1;
					break;
				default:
					break;
			}

			BarcodeSymbol se = this.symbols[symbol];
			double x = left;
			left += this.left;

			// When the lookup gives null, nothing is drawn and the returned width is 0.
			if (se != null)
			{
				double obvoffset = xdim * codeoffset;
				for (int i = 0; i < se.Widths.Length; i++)
				{
					// Bars are trimmed by barWidthReduction, half on each side, and bars whose
					// trimmed width is not positive, such as a leading 0, are skipped.
					if (i % 2 == 0 && se.Widths[i] * xdim - this.barWidthReduction > 0)
						this.renderer.DrawBar(left + this.barWidthReduction / 2, top, se.Widths[i] * xdim - this.barWidthReduction - obvoffset, height, this.barColor);

					// Zero-width entries neither advance nor flip the sign, so the offset keeps
					// alternating with the bars and spaces that are drawn.
					if (se.Widths[i] > 0)
					{
						left = left + se.Widths[i] * xdim + sign * obvoffset;

						sign = -sign;
					}
				}
			}

			return left - this.left - x;
		}

		/// <summary>
		/// Draws the supplement at the right of the barcode area, after the gap counted in
		/// GenerateAddin, centered vertically on the passed bar-area height together with its text
		/// line when one is shown.
		/// </summary>
		private void RenderSupplement(double height, double fonHeight)
		{
			if (this.supplement != null && this.supplement.Length > 0)
			{
				double xDim = this.xDimension;

				//some preparation in advance
				double barTop = this.outputLength + this.QuietZoneTop * xDim;
				double suppBarHeight = this.supplementYDimension;

				double addheight = suppBarHeight;
				if (this.supplementTextPosition != PdfBarcodeTextPosition.None)
				{
					addheight += fonHeight;
				}

				// Supplement width without the leading gap, so startingX = Width - addnWidth ends
				// the supplement and its right quiet zone at Width.
				double addnWidth = this.GenerateAddin() - this.m_ADD_BEFORE * xDim;
				double startingX = this.Width - addnWidth;

				//center the addin bar, according to main bar height
				double addedOffset = (height - addheight) / 2;

				// Centering offset is (height - addheight) / 2, e.g. a bar area of 50 with
				// supplement bars of 30 and font size 8 gives 6; text on top then pushes the bars
				// down by the font size so it fits above them.
				double rind_height = barTop + addedOffset;
				if (this.supplementTextPosition == PdfBarcodeTextPosition.Top || this.supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded)
				{
					rind_height += fonHeight;
				}

				double codeoffset = 0;
				string addString = GenerateAddinString();
				for (int i = 0; i < addString.Length; i++)
				{
					codeoffset = this.DrawSymbol(addString[i], startingX, rind_height, suppBarHeight, xDim);
					startingX += codeoffset;
				}

				//draw the text of the addin bar
				if (this.supplementTextPosition != PdfBarcodeTextPosition.None)
				{
					PdfStringVerticalAlign strHeight = this.supplementTextPosition == PdfBarcodeTextPosition.TopEmbedded || this.supplementTextPosition == PdfBarcodeTextPosition.Top ? PdfStringVerticalAlign.Top : PdfStringVerticalAlign.Bottom;
					double suppTextWidth = this.font.GetTextWidth(this.supplement);
					this.renderer.DrawCenteredText(this.supplement, this.font, this.left + this.Width - addnWidth, barTop + addedOffset,
											addnWidth, addheight, suppTextWidth,
											strHeight, this.textColor, null);
				}
			}
		}
	}
}
