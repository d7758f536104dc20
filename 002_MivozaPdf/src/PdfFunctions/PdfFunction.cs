using System;
using System.ComponentModel;

using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
	/// <summary>
	/// Provides functions that map from m-value input to n-value output.
	/// </summary>
	/// <remarks>
	/// Represents an abstraction, which all non-abstract function classes implement.
	/// <para />
	/// PDF defines four types of functions: sampled functions (type 0), interpolation functions (type 2),
	/// functions stitched from other functions (type 3), and PostScript calculator functions (type 4).
	/// <para />
	/// Some PDF constructs allow just specific function types to be used. Refer to the PDF Reference manual for more
	/// detailed information.
	/// <para />
	/// [PDF 3.9.3  Functions, PDF 1.7 reference]
	/// </remarks>
	public abstract class PdfFunction
	{
		private PdfCosDictionary cosDictionary;

		/// <summary>
		/// Initializes an instance of <see cref="PdfFunction"/> class.
		/// </summary>
		internal PdfFunction(PdfCosDictionary cosFunction)
		{
            this.cosDictionary = cosFunction;
		}

        /// <summary>
        /// Initializes an instance of <see cref="PdfFunction"/> class
        /// </summary>
		public PdfFunction()
		{
			cosDictionary = new PdfCosDictionaryContainer();
		}

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return this.cosDictionary;
			}
			set
			{
				this.cosDictionary = value;
			}
		}

		/// <summary>
		/// Number of inputs m: half the Domain entry count, 0 when Domain is missing.
		/// </summary>
		internal int DomainLength
		{
			get
			{
				if (this.Domain == null)
				{
					return 0;
				}

				return this.Domain.Length / 2;
			}
		}

		/// <summary>
		/// Number of outputs n: half the Range entry count, 0 when Range is missing; subclasses may
		/// derive it some other way.
		/// </summary>
		internal virtual int RangeLength
		{
			get
			{
				if (this.Range == null)
				{
					return 0;
				}

				return this.Range.Length / 2;
			}
		}

        /// <summary>
        /// Gets or sets the object that specifies the legal domain for this function as in PDF specification.
        /// </summary>
        /// <remarks>
        /// An array of m pairs of numbers, where m is the number of input values.
        /// <para/>
        /// Input values, x<SUB>i</SUB>, must lie with the range d<SUB>2i</SUB> to d<SUB>2i+1</SUB>.
        /// </remarks>
        public double[] Domain
        {
            get
            {
                double[] domain = null;

                PdfCosArray array = this.CosDictionary[PdfNames.Domain] as PdfCosArray;

                if (array != null)
                {
                    domain = array.ToDoubleArray();
                }

                return domain;
            }
            set
            {
                if (value == null)
                {
                    // Domain cannot be removed, unlike Range, which accepts null and clears the
                    // entry.
                    throw new ArgumentNullException("Domain");
                }

                this.CosDictionary[PdfNames.Domain] = new PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets or sets the object that specifies the legal range for this function as in PDF specification.
        /// </summary>
        /// <remarks>
        /// An array of 2n numbers, where n is the number of output values, that specifies the
        /// legal range of the function's output values.
        /// </remarks>
        public double[] Range
        {
            get
            {
                double[] range = null;

                PdfCosArray array = this.CosDictionary[PdfNames.Range] as PdfCosArray;

                if (array != null)
                {
                    range = array.ToDoubleArray();
                }

                return range;
            }
            set
            {
                if (value != null)
                {
                    this.CosDictionary[PdfNames.Range] = new PdfCosArray(value);
                }
                else
                {
                    this.CosDictionary[PdfNames.Range] = null;
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
		public static PdfFunction CreateFromCosFunction(PdfCosDictionary cosFunction)
		{
			PdfFunction abstractFunction = null;

			// Unknown or missing function types give null, so callers must check the result.
			int functionType = cosFunction.GetInt("/FunctionType", -1);

			switch (functionType)
			{
				case 0:
					abstractFunction = new PdfSampleFunction(cosFunction);
					break;
				case 2:
					abstractFunction = new PdfExponentialFunction(cosFunction);
					break;
				case 3:
					abstractFunction = new PdfStitchingFunction(cosFunction);
					break;
				case 4:
					abstractFunction = new PdfPostScriptFunction(cosFunction);
					break;
				default:
					break;
			}

			return abstractFunction;
		}

        /// <summary>
        /// Generates function output values calculated with specified input values.
        /// </summary>
        /// <param name="input">The function input values.</param>
        /// <returns>The calculated function output.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual double[] Calculate(double[] input)
        {
            // Types that do not override this throw instead of returning values.
            throw new NotSupportedException();
        }
	}
}
