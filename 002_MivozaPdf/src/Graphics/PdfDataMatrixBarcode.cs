/*
 * Draws a Data Matrix barcode. GetData bytes go through an encoder picked by GetEncodingScheme.
 * FindSymbolSize then takes the fixed or first fitting entry of symbolSizes, and
 * AddErrorCorrection pads the codewords and appends Reed-Solomon check codewords. Render draws
 * each region's border pattern and then the modules whose positions come from DataMatrixPlacement.
 * GetActualWidth, GetActualHeight and Render each encode the data again and look up the size
 * again, so all three depend on the same data and settings.
 */
using System;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a class that renders a Data Matrix barcode.
	/// </summary>
	public class PdfDataMatrixBarcode : Pdf2DBarcode
	{
		private const int primitivePolynomial = 301;
		private DataMatrixBarcodeSize barcodeSize;
		private DataMatrixEncoding dataEncoding;

		/// <summary>
		/// Initializes a new instance of the PdfDataMatrixBarcode class.
		/// </summary>
		public PdfDataMatrixBarcode()
		{
			this.barcodeSize = DataMatrixBarcodeSize.Auto;
			this.dataEncoding = DataMatrixEncoding.ASCII;
			// Every quiet zone defaults to one module, counted in xDimension units by the size and
			// drawing code.
			this.QuietZones.Left = this.QuietZones.Right = this.QuietZones.Top = this.QuietZones.Bottom = 1;
		}

		/// <summary>
		/// FindSymbolSize uses the integer value of a fixed DataMatrixBarcodeSize as an index into
		/// this table, so entries must stay in the enum's order. In Auto mode the table is scanned
		/// from the top, so entry order also decides which fitting size wins.
		/// </summary>
		private static DataMatrixSymbolSize[] symbolSizes =
		{
			new DataMatrixSymbolSize(10, 10, 1, 1, 3, 5, 1, 3),
			new DataMatrixSymbolSize(12, 12, 1, 1, 5, 7, 1, 5),
			new DataMatrixSymbolSize(14, 14, 1, 1, 8, 10, 1, 8),
			new DataMatrixSymbolSize(16, 16, 1, 1, 12, 12, 1, 12),
			new DataMatrixSymbolSize(18, 18, 1, 1, 18, 14, 1, 18),
			new DataMatrixSymbolSize(20, 20, 1, 1, 22, 18, 1, 22),
			new DataMatrixSymbolSize(22, 22, 1, 1, 30, 20, 1, 30),
			new DataMatrixSymbolSize(24, 24, 1, 1, 36, 24, 1, 32),
			new DataMatrixSymbolSize(26, 26, 1, 1, 44, 28, 1, 44),

			new DataMatrixSymbolSize(32, 32, 2, 2, 62, 36, 1, 62),
			new DataMatrixSymbolSize(36, 36, 2, 2, 86, 42, 1, 86),
			new DataMatrixSymbolSize(40, 40, 2, 2, 114, 48, 1, 114),
			new DataMatrixSymbolSize(44, 44, 2, 2, 144, 56, 1, 144),
			new DataMatrixSymbolSize(48, 48, 2, 2, 174, 68, 1, 174),
			new DataMatrixSymbolSize(52, 52, 2, 2, 204, 84, 2, 102),
			new DataMatrixSymbolSize(64, 64, 4, 4, 280, 112, 2, 140),
			new DataMatrixSymbolSize(72, 72, 4, 4, 368, 144, 4, 92),	
			new DataMatrixSymbolSize(80, 80, 4, 4, 456, 192, 4, 114),
			new DataMatrixSymbolSize(88, 88, 4, 4, 576, 224, 4, 144),
			new DataMatrixSymbolSize(96, 96, 4, 4, 696, 272, 4, 174),

			new DataMatrixSymbolSize(104, 104, 4, 4, 816, 336, 6, 136),
			new DataMatrixSymbolSize(120, 120, 6, 6, 1050, 408, 6, 175),
			new DataMatrixSymbolSize(132, 132, 6, 6, 1304, 496, 8, 163),
			new DataMatrixSymbolSize(144, 144, 6, 6, 1558, 620, 10, 156),

			new DataMatrixSymbolSize(8, 18, 1, 1, 5, 7, 1, 5),
			new DataMatrixSymbolSize(8, 32, 2, 1, 10, 11, 1, 10),
			new DataMatrixSymbolSize(12, 26, 1, 1, 16, 14, 1, 16),
			new DataMatrixSymbolSize(12, 36, 2, 1, 22, 18, 1, 22),
			new DataMatrixSymbolSize(16, 36, 2, 1, 32, 24, 1, 32),
			new DataMatrixSymbolSize(16, 48, 2, 1, 49, 28, 1, 49)
		};

		/// <summary>
		/// Gets or sets the Data Matrix barcode size.
		/// </summary>
		/// <value>Barcode size.</value>
		/// <remarks>
		/// For more details about Data Matrix barcode size, see <see cref="DataMatrixBarcodeSize"/>.
		/// </remarks>
		public DataMatrixBarcodeSize BarcodeSize
		{
			get { return barcodeSize; }
			set { barcodeSize = value; }
		}

		/// <summary>
		/// Gets or sets the data compaction.
		/// </summary>
		public DataMatrixEncoding DataEncoding
		{
			get { return dataEncoding; }
			set { dataEncoding = value; }
		}

		/// <summary>
		/// Gets the width of the barcode.
		/// </summary>
		/// <returns>The width of the barcode.</returns>
		protected override double GetActualWidth()
		{
			double width = 0;

			byte[] data = this.EncodeData();
			DataMatrixSymbolSize options = this.FindSymbolSize(data);
			if (options != null)
			{
				// Quiet zones are added to the symbol's module columns. For example, 12 columns,
				// default zones of 1 and xDimension 2 give (12 + 2) * 2 = 28. When no size fits,
				// the width stays 0 instead of throwing.
				width = (options.SymbolColumns * this.xDimension) + ((this.QuietZoneLeft + this.QuietZoneRight) * this.xDimension);
			}

			return width;
		}

		/// <summary>
		/// Gets the height of the barcode.
		/// </summary>
		/// <returns>The height of the barcode.</returns>
		protected override double GetActualHeight()
		{
			double height = 0;

			byte[] data = this.EncodeData();
			DataMatrixSymbolSize options = this.FindSymbolSize(data);

			if (options != null)
			{
				// Modules are square because the vertical size also uses xDimension. When no size
				// fits, the height stays 0.
				height = (options.SymbolRows * this.xDimension) + ((this.QuietZoneTop + this.QuietZoneBottom) * this.xDimension);
			}

			return height;
		}

		/// <summary>
		/// 253 state randomization for codewords.
		/// See Annex B.1 of ISO/IEC 16022:2000(E).
		/// </summary>
		public byte Randomize253State(int padCodeword, int position)
		{
			// position is a 0-based index, hence position + 1. For pad 129 at position 1: 298 %
			// 253 + 1 = 46, and 129 + 46 = 175 is kept. At position 2: 447 % 253 + 1 = 195, and
			// 129 + 195 = 324 wraps to 70.
			int pseudoRandom = ((149 * (position + 1)) % 253) + 1;
			int tempVar = padCodeword + pseudoRandom;
			if (tempVar <= 254)
			{
				return (byte)tempVar;
			}
			else
			{
				return (byte)(tempVar - 254);
			}
		}

		private DataMatrixEncoding GetEncodingScheme()
		{
			DataMatrixEncoding compaction = DataMatrixEncoding.ASCII;

			// A fixed encoding is returned unchanged, so the Auto analysis below runs only for
			// Auto.
			if (this.dataEncoding != DataMatrixEncoding.Auto)
			{
				compaction = this.dataEncoding;
			}
			else
			{
				bool isNumericOnlyData = true;
				bool highIdxPresent = false;
				int highIdx = 0;
				byte[] data = GetData();

				for (int i = 0; i < data.Length; i++) 
				{
					// Bytes 48..57 are the ASCII digits. Any other byte rules out Numeric, and a
					// byte above 127 counts toward Base256.
					if (data [i] < 48 || data [i] > 57) 
					{
						isNumericOnlyData = false;
						if (data [i] > 127)
						{
							highIdx++;
							// The loop stops at the fourth byte above 127. Up to three such bytes
							// still give ASCII. Empty data leaves isNumericOnlyData true and
							// selects Numeric.
							if (highIdx > 3) 
							{
								highIdxPresent = true;
								break;
							}
						}
					}
				}

				if (isNumericOnlyData) 
				{
					compaction = DataMatrixEncoding.Numeric;
				} 
				else if (highIdxPresent) 
				{
					compaction = DataMatrixEncoding.Base256;
				} 
				else 
				{
					compaction = DataMatrixEncoding.ASCII;
				}
			}

			return compaction;
		}

		private DataMatrixEncoder CreateEncoder(DataMatrixEncoding encoding)
		{
			DataMatrixEncoder encoder = null;

			switch (encoding)
			{
			case DataMatrixEncoding.Numeric:
				encoder = new DataMatrixNumericEncoder();
				break;
			case DataMatrixEncoding.Base256:
				encoder = new DataMatrixBase256Encoder();
				break;
			// ASCII and any other value not listed fall back to the ASCII encoder.
			default:
				encoder = new DataMatrixAsciiEncoder();
				break;
			}

			return encoder;
		}

		private byte[] EncodeData()
		{
			DataMatrixEncoding encodingScheme = GetEncodingScheme();
			DataMatrixEncoder encoder = this.CreateEncoder(encodingScheme);
			byte[] data = encoder.Encode(GetData());
			return data;
		}

		private DataMatrixSymbolSize FindSymbolSize(byte[] codewords)
		{
			DataMatrixSymbolSize options = null;

			if (this.barcodeSize != DataMatrixBarcodeSize.Auto)
			{
				// A fixed size too small for the codewords gives null rather than a larger size.
				// Callers read null as "cannot encode": the size getters return 0 and Render
				// throws.
				options = PdfDataMatrixBarcode.symbolSizes[(int)this.barcodeSize];
				if (codewords.Length > options.DataCodewords)
				{
					options = null; // the user specified size is too small
				}
			}
			else
			{
				// The first entry whose DataCodewords is at least the codeword count is used. If
				// none fits, options stays null.
				for (int i = 0; i < PdfDataMatrixBarcode.symbolSizes.Length; i++)
				{
					if (codewords.Length <= PdfDataMatrixBarcode.symbolSizes[i].DataCodewords)
					{
						options = PdfDataMatrixBarcode.symbolSizes[i];
						break;
					}
				}
			}

			return options;
		}

		private byte[] PadCodewords(byte[] codewords, DataMatrixSymbolSize symbol)
		{
			byte[] ncw = codewords;

			// Data that already fills the capacity is returned as the same array, without copying.
			if (codewords.Length < symbol.DataCodewords)
			{
				ncw = new byte[symbol.DataCodewords];
				Array.Copy(codewords, 0, ncw, 0, codewords.Length);

				for (int i = codewords.Length; i < ncw.Length; i++)
				{
					// The first pad codeword is 129 unchanged. Each later one is randomized by its
					// array index, so pads depend on where the data ends.
					if (i == codewords.Length)
					{
						ncw[i] = 0x81;
					}
					else
					{
						ncw[i] = this.Randomize253State(0x81, i);
					}
				}
			}

			return ncw;
		}

		private byte[] AddErrorCorrection(byte[] codewords, DataMatrixSymbolSize symbol)
		{
			byte[] result = null;
			byte[] ncw = this.PadCodewords(codewords, symbol);

			// With one block, the padded data and check codewords are simply concatenated. The
			// last element of the array that GetCheckCodewords returns is not copied.
			if (symbol.DataBlockSize == 1)
			{
				byte[] ecw = ReedSolomonEncoder.GetCheckCodewords(ncw, symbol.ErrorCodewords, 256, PdfDataMatrixBarcode.primitivePolynomial);

				result = new byte[ncw.Length + ecw.Length - 1];

				Array.Copy(ncw, 0, result, 0, ncw.Length);
				Array.Copy(ecw, 0, result, ncw.Length, ecw.Length - 1);
			}
			else
			{
				// In a 144x144 symbol, the last two blocks compute check codewords over one fewer
				// data codeword than the other blocks.
				bool specialError = symbol.SymbolRows == 144 && symbol.SymbolColumns == 144;
				byte[][] ncws = new byte[symbol.DataBlockSize][];
				byte[][] ecws = new byte[symbol.DataBlockSize][];
				int blockLength = symbol.ErrorBlockSize;
				int errorsCount = symbol.ErrorCodewords / symbol.DataBlockSize;

				for (int i = 0; i < symbol.DataBlockSize; i++)
				{
					ncws[i] = new byte[blockLength];
				}

				// Codewords are dealt round-robin: codeword k goes to block k % DataBlockSize at
				// position k / DataBlockSize. With two blocks, codewords 0, 2, 4 form block 0 and
				// codewords 1, 3, 5 form block 1. Block slots past the end of ncw stay 0.
				for (int i = 0; i < blockLength; i++)
				{
					for (int j = 0; j < symbol.DataBlockSize; j++)
					{
						int index = i * symbol.DataBlockSize + j;
						if (index < ncw.Length)
						{
							ncws[j][i] = ncw[index];
						}
					}
				}

				for (int i = 0; i < symbol.DataBlockSize; i++)
				{
					int dataLength = ncws[i].Length;
					if (specialError && i >= symbol.DataBlockSize - 2)
					{
						dataLength--;
					}
					ecws[i] = ReedSolomonEncoder.ComputeCheckCodewords(ncws[i], dataLength, errorsCount, 256, PdfDataMatrixBarcode.primitivePolynomial);
				}

				byte[] ecAll = new byte[symbol.ErrorCodewords];

				// Check codewords are interleaved the same way, so the i-th check codeword of
				// block j lands at i * DataBlockSize + j.
				for (int i = 0; i < errorsCount; i++)
				{
					for (int j = 0; j < symbol.DataBlockSize; j++)
					{
						ecAll[i * symbol.DataBlockSize + j] = ecws[j][i];
					}
				}

				result = new byte[ncw.Length + ecAll.Length];
				Array.Copy(ncw, 0, result, 0, ncw.Length);
				Array.Copy(ecAll, 0, result, ncw.Length, ecAll.Length);
			}
			return result;
		}

		/// <summary>
		/// Renders the barcode.
		/// </summary>
		protected internal override void Render()
		{
			byte[] data = this.EncodeData();
			DataMatrixSymbolSize options = this.FindSymbolSize(data);
			if (options == null)
			{
				throw new PdfBarcodeException("The data can not be encoded as a DataMatrix barcode.");
			}

			byte[] dataWithWreed = this.AddErrorCorrection(data, options);
			DataMatrixPlacement objPageSettings = new DataMatrixPlacement();

			// Row-major, MappingColumns cells per row. 0 means light, 1 means always dark, and any
			// other value names a codeword and bit (see below).
			int[] pixels = objPageSettings.Place(options.MappingRows, options.MappingColumns);
			objPageSettings = null;

			double _xDimension = this.xDimension;
			double _yDimension = this.xDimension;

			double _left = this.left;
			double _top = this.outputLength;

			if (backgroundColor != null)
			{
				this.renderer.DrawBar(_left, _top, this.Width, this.Height, this.backgroundColor);
			}

			_left += this.QuietZoneLeft * this.xDimension;
			_top += this.QuietZoneTop * this.xDimension;

			// paddingY is the horizontal step between regions and paddingX the vertical step. Each
			// step is a region's data modules plus two modules for its border.
			double paddingY = (options.RegionColumns + 2) * _xDimension;
			double paddingX = (options.RegionRows + 2) * _yDimension;

			for (int yCounter = 0; yCounter < options.VerticalRegions; yCounter++)
			{
				for (int xCounter = 0; xCounter < options.HorizontalRegions; xCounter++)
				{
					// Each region gets a solid left column and a solid bottom row, spanning its
					// full height and width.
					this.renderer.DrawBar(_left + (xCounter * paddingY), _top + (yCounter * paddingX), _xDimension, paddingX, this.barColor);
					this.renderer.DrawBar(_left + (xCounter * paddingY), _top + (yCounter * paddingX) + paddingX - _yDimension, paddingY, _yDimension, this.barColor);
					for (int secColCount = 0; secColCount < options.RegionColumns; secColCount++)
					{
						// Along the top, only odd positions are drawn, shifted one module right of
						// the solid left column. This gives alternating dark and light modules.
						// The right column below uses the same pattern.
						if (secColCount % 2 == 1)
						{
							this.renderer.DrawBar(_left + (xCounter * paddingY) + _xDimension + (secColCount * _xDimension), _top + (yCounter * paddingX), _xDimension, _yDimension, this.barColor);
						}
					}

					for (int secRowCount = 0; secRowCount < options.RegionRows; secRowCount++)
					{
						if (secRowCount % 2 == 1)
						{
							this.renderer.DrawBar(_left + (xCounter * paddingY) + paddingY - _xDimension, _top + yCounter * paddingX + (secRowCount * _yDimension), _xDimension, _yDimension, this.barColor);
						}
					}
				}
			}

			// Data placement starts one module inside the quiet zone, past the first region's left
			// column and top row.
			_left = left + (this.QuietZoneLeft * this.xDimension) + _xDimension;
			_top = this.outputLength + (this.QuietZoneTop * this.xDimension) + _yDimension;

			for (int yCounter = 0; yCounter < options.MappingRows; yCounter++)
			{
				for (int xCounter = 0; xCounter < options.MappingColumns; xCounter++)
				{
					int putPixel = pixels[(yCounter * options.MappingColumns) + xCounter];
					if (putPixel != 0)
					{
						double yLeft = _left + (xCounter * _xDimension);
						double yTop = _top + (yCounter * _yDimension);
						// Each region boundary crossed adds the two border modules. For example,
						// with RegionColumns = 14, mapping column 15 lies in the second region and
						// moves 2 modules right.
						yLeft += ((xCounter / options.RegionColumns) * 2) * _xDimension;
						yTop += ((yCounter / options.RegionRows) * 2) * _yDimension;
						if (putPixel == 1)
						{
							this.renderer.DrawBar(yLeft, yTop, _xDimension, _yDimension, this.barColor);
						}
						else
						{
							// A value v names codeword v / 10 - 1 and bit v % 10. Shifting right
							// by 8 - bit makes bit 1 the most significant bit. For example, 253
							// reads codeword index 24, bit 3, shifts right by 5 and tests the bit
							// worth 32.
							int cwNdx = (putPixel / 10) - 1;
							int bitNdx = putPixel % 10;
							byte tempByte = dataWithWreed[cwNdx];
							tempByte = (byte)(tempByte >> (8 - bitNdx));
							if ((tempByte & 1) == 1)
							{
								this.renderer.DrawBar(yLeft, yTop, _xDimension, _yDimension, this.barColor);
							}
						}
					}
				}
			}
		}
	}
}
