/*
 * Models a PDF sampled function (FunctionType 0). Its properties read and write the Size, Encode,
 * Decode, BitsPerSample and Order entries of the underlying COS dictionary, while the sample bytes
 * live in its stream data. Calculate decodes the stream once through LoadSamples into
 * sampleValues, scaled by each width's maximum. It then maps each input through Domain and Encode
 * onto the sample grid, interpolates linearly between neighbouring samples, and maps the result
 * through Decode before clipping it to Range.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System.ComponentModel;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.PdfFunctions
{
    public class PdfSampleFunction : PdfFunction
    {
		/// <summary>
		/// Cache of decoded samples, filled on the first Calculate and reused afterwards; entries
		/// are ordered with outputs fastest, then the first input, then the next.
		/// </summary>
		private double [] sampleValues = null;
        internal PdfSampleFunction(PdfCosDictionary dictionary)
            : base(dictionary)
        {
        }

        public PdfSampleFunction()
            : base()
        {
			CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(0);
		}

        public PdfSampleFunction(int [] size, int bitsPerSample, PdfFunctionInterpolationMode interpolationMode, double [] encode, double [] decode, byte [] samples)
            : this()
        {
			Size = size;
			BitsPerSample = bitsPerSample;
			InterpolationMode = interpolationMode;
			Encode = encode;
			Decode = decode;
			Samples = samples;
        }

		public byte [] Samples
		{
			get
			{
				// Both accessors cast CosDictionary to PdfCosStream, so they throw
				// InvalidCastException when the function was built on a plain dictionary.
				return ((PdfCosStream)CosDictionary).Stream;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException("Samples");
				}

				((PdfCosStream)CosDictionary).Stream = value;
			}
		}

		public int [] Size
		{
			get
			{
				int [] result = null;
				PdfCosArray items = CosDictionary[PdfNames.Size] as PdfCosArray;
				if(items != null)
				{
					result = items.ToIntArray();
				}

				return result;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException("Size");
				}

				CosDictionary[PdfNames.Size] = new PdfCosArray(value);
			}
		}

		public double [] Encode
		{
			get
			{
				double [] result = null;
				PdfCosArray encodeArray = CosDictionary[PdfNames.Encode] as PdfCosArray;
				if(encodeArray != null)
				{
					result = encodeArray.ToDoubleArray();
				}

				return result;
			}
			set
			{
				if(value != null)
				{
					CosDictionary[PdfNames.Encode] = new PdfCosArray(value);
				}
				else
				{
					CosDictionary[PdfNames.Encode] = null;
				}
			}
		}

		public double [] Decode
		{
			get
			{
				double [] result = null;
				PdfCosArray decodeArray = CosDictionary[PdfNames.Decode] as PdfCosArray;
				if(decodeArray != null)
				{
					result = decodeArray.ToDoubleArray();
				}

				return result;
			}
			set
			{
				if(value != null)
				{
					CosDictionary[PdfNames.Decode] = new PdfCosArray(value);
				}
				else
				{
					CosDictionary[PdfNames.Decode] = null;
				}
			}
		}

		public int BitsPerSample
		{
			get
			{
				// A missing entry reads as 0, a width LoadSamples has no case for, which leaves
				// every sample 0.
				return CosDictionary.GetInt("/BitsPerSample", 0);
			}
			set
			{
				CosDictionary[PdfNames.BitsPerSample] = new PdfCosNumber(value);
			}
		}

		public PdfFunctionInterpolationMode InterpolationMode
		{
			get
			{
				return (PdfFunctionInterpolationMode)CosDictionary.GetInt("/Order", 1);
			}
			set
			{
				CosDictionary[PdfNames.Order] = new PdfCosNumber((int)value);
			}
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
			if(this.sampleValues == null)
			{
				this.LoadSamples();
			}

			// The fixed 32-slot scratch arrays match the 32-input ceiling that LoadSamples
			// enforces.
			int[] lowIndex = new int[32];
			int[] highIndex = new int[32];
			int[] strides = new int[32];
			double[] fractions = new double[32];

			double value;
			int i;

			int[] size = Size;
			int inputCount = DomainLength;
			int outputCount = RangeLength;
			double[] output = new double[outputCount];

			double[] domain = Domain;
			double[] range = Range;

			double[] encode = Encode;
			// Missing Encode defaults to [0, size - 1] per input, so the domain spans the whole
			// sample grid.
			if(encode == null)
			{
				encode = new double[2 * inputCount];
				i = 0;
				while(i < inputCount)
				{
					encode[2 * i] = 0;
					encode[2 * i + 1] = size[i] - 1;
					i++;
				}
			}

			double[] decode = Decode;
			// Missing Decode defaults to Range, so the scaled samples stretch over the output
			// range.
			if(decode == null)
			{
				decode = new double[2 * outputCount];
				i = 0;
				while(i < outputCount)
				{
					decode[2 * i] = range[2 * i];
					decode[2 * i + 1] = range[2 * i + 1];
					i++;
				}
			}

			i = 0;
			while(i < inputCount)
			{
				value = (input[i] > domain[2 * i + 1] ? domain[2 * i + 1] : (input[i] < domain[2 * i] ? domain[2 * i] : input[i]));
				value = PdfMathUtility.Interpolate(value, domain[2 * i], domain[2 * i + 1], encode[2 * i], encode[2 * i + 1]);

				// Clipped to the grid and split into neighbours: a mapped value of 1.2 gives low
				// index 1, high index 2 and fraction 0.2.
				value = (value > size[i] - 1 ? size[i] - 1 : (value < 0 ? 0 : value));

				lowIndex[i] = (int)Math.Floor(value);
				highIndex[i] = (int)Math.Ceiling(value);
				fractions[i] = value - lowIndex[i];

				i++;
			}

			// Strides give each input's step in sampleValues with outputs innermost: with 2
			// outputs and Size [3, 4] the strides are 2 and 6, so grid point (a, b), output k sits
			// at a * 2 + b * 6 + k.
			strides[0] = outputCount;
			i = 1;
			while(i < inputCount)
			{
				strides[i] = strides[i - 1] * size[i - 1];
				i++;
			}

			i = 0;
			while(i < outputCount)
			{
				// One and two inputs are interpolated inline; more inputs go through the recursive
				// Interpolate over all 2^n corner samples.
				if(inputCount == 1)
				{
					double sample0 = this.sampleValues[lowIndex[0] * outputCount + i];
					double sample1 = this.sampleValues[highIndex[0] * outputCount + i];

					double interpolated = sample0 + (sample1 - sample0) * fractions[0];

					output[i] = PdfMathUtility.Interpolate(interpolated, 0, 1, decode[2 * i], decode[2 * i + 1]);
					output[i] = (output[i] > range[2 * i + 1] ? range[2 * i + 1] : (output[i] < range[2 * i] ? range[2 * i] : output[i]));
				}
				else if(inputCount == 2)
				{
					int strideX = outputCount;
					int strideY = strideX * size[0];

					double sample00 = this.sampleValues[lowIndex[0] * strideX + lowIndex[1] * strideY + i];
					double sample10 = this.sampleValues[highIndex[0] * strideX + lowIndex[1] * strideY + i];
					double sample01 = this.sampleValues[lowIndex[0] * strideX + highIndex[1] * strideY + i];
					double sample11 = this.sampleValues[highIndex[0] * strideX + highIndex[1] * strideY + i];

					// Bilinear step: blend along the first input at the low and high second-input
					// rows, then blend those two results along the second input.
					double sampleY0 = sample00 + (sample10 - sample00) * fractions[0];
					double sampleY1 = sample01 + (sample11 - sample01) * fractions[0];

					double interpolated = sampleY0 + (sampleY1 - sampleY0) * fractions[1];

					output[i] = PdfMathUtility.Interpolate(interpolated, 0, 1, decode[2 * i], decode[2 * i + 1]);
					output[i] = (output[i] > range[2 * i + 1] ? range[2 * i + 1] : (output[i] < range[2 * i] ? range[2 * i] : output[i]));
				}
				else
				{
					value = this.Interpolate(this.sampleValues, strides, lowIndex, highIndex, fractions, inputCount - 1, i);
					output[i] = PdfMathUtility.Interpolate(value, 0, 1, decode[2 * i], decode[2 * i + 1]);
					output[i] = (output[i] > range[2 * i + 1] ? range[2 * i + 1] : (output[i] < range[2 * i] ? range[2 * i] : output[i]));
				}

				i++;
			}

			return output;
        }

		/// <summary>
		/// Removes one dimension per call, from the last input down to the first, carrying the
		/// accumulated index in offset; at dimension 0 it reads the two neighbouring samples and
		/// blends them by that dimension's fraction.
		/// </summary>
		private double Interpolate(double[] samples, int[] strides, int[] lowIndex, int[] highIndex, double[] fractions, int dimension, int offset)
		{			
			double value0;
			double value1;

			int index0 = lowIndex[dimension] * strides[dimension] + offset;
			int index1 = highIndex[dimension] * strides[dimension] + offset;

			if(dimension == 0)
			{
				value0 = samples[index0];
				value1 = samples[index1];
			}
			else
			{
				value0 = this.Interpolate(samples, strides, lowIndex, highIndex, fractions, dimension - 1, index0);
				value1 = this.Interpolate(samples, strides, lowIndex, highIndex, fractions, dimension - 1, index1);
			}

			return value0 + (value1 - value0) * fractions[dimension];
		}

		private void LoadSamples()
		{
			int i = 0;

			int totalCount = RangeLength;
			int inputCount = DomainLength;
			int[] size = Size;
			// Rejects layouts Calculate cannot index: no inputs, more than 32, or a Size that is
			// missing or shorter than the input count.
			if(inputCount < 1 || inputCount > 32 || totalCount < 0 || size == null || size.Length < inputCount)
			{
				throw new InvalidOperationException("Invalid sample function dimensions.");
			}

			i = 0;
			while(i < inputCount)
			{
				// totalCount starts as the output count and is multiplied by each Size entry; the
				// division check throws before the product passes int.MaxValue.
				if(size[i] < 1 || (totalCount > 0 && size[i] > int.MaxValue / totalCount))
				{
					throw new InvalidOperationException("Invalid sample function size.");
				}

				totalCount *= size[i];
				i++;
			}

			Stream stream = ((PdfCosStream)CosDictionary).DecodedStream;
			int bitsPerSample = BitsPerSample;

			// The length check runs only on seekable streams; for 2 outputs, Size [3, 4] and 8
			// bits, 24 samples need 24 bytes.
			if(stream.CanSeek && ((long)totalCount * Math.Max(bitsPerSample, 0) + 7) / 8 > stream.Length - stream.Position)
			{
				throw new InvalidOperationException("Sample function data is shorter than its size requires.");
			}

			this.sampleValues = new double[totalCount];

			BitStreamReader bitStream = new BitStreamReader(stream);

			double sample = 0;

			uint sample24 = 0;
			uint sample32 = 0;
			uint sample16 = 0;

			i = 0;
			while(i < totalCount)
			{
				int bits = bitsPerSample;
				switch(bits)
				{
				// One-bit samples are already 0 or 1; 2, 4 and 12 bits come through the bit
				// reader, and 8, 16, 24 and 32 bits are read as big-endian bytes from the stream.
				case 1:
					sample = bitStream.ReadBits(1);
					break;
				case 2:
					sample = bitStream.ReadBits(2) / (double)((1 << bits) - 1);
					break;
				case 4:
					sample = bitStream.ReadBits(4) / (double)((1 << bits) - 1);
					break;
				case 8:		
					sample = stream.ReadByte() / (double)((1 << bits) - 1);
					break;
				case 12:
					sample = bitStream.ReadBits(12) / (double)((1 << bits) - 1);
					break;
				case 16:
					{
						sample16 = (uint)(stream.ReadByte() << 8);
						sample16 = sample16 | (uint)stream.ReadByte();

						sample = sample16 / (double)((1 << bits) - 1);
					}
					break;
				case 24:
					{
						sample24 = (uint)(stream.ReadByte() << 16);
						sample24 = sample24 | (uint)(stream.ReadByte() << 8);
						sample24 = sample24 | (uint)stream.ReadByte();

						sample = sample24 / (double)((1 << bits) - 1);
					}
					break;
				case 32:
					{
						sample32 = (uint)(stream.ReadByte() << 24);
						sample32 = sample32 | (uint)(stream.ReadByte() << 16);
						sample32 = sample32 | (uint)(stream.ReadByte() << 8);
						sample32 = sample32 | (uint)stream.ReadByte();

						// In C#, 1 << 32 on an int shifts by 0, so this case divides by
						// uint.MaxValue instead.
						sample = sample32 / (double)uint.MaxValue;
					}
					break;
				}

				this.sampleValues[i] = sample;
				i++;
			}
		}
	}
}
