/*
 * Implements a type 2 exponential interpolation function whose parameters live in the underlying
 * Cos dictionary, so each property reads or writes its entry directly and getters rebuild arrays
 * from the dictionary. Calculate clamps the first input to Domain and raises it to the exponent N.
 * It then interpolates each output between C0 and C1 and clamps the result to Range. RangeLength
 * sets the output count, taking it from Range, else C0, else C1, else 1.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents an exponential interpolation function. A Type 2 function supplies a simple formula to calculate its result values from the input value.
    /// </summary>
    public class PdfExponentialFunction : PdfFunction
    {
        internal PdfExponentialFunction(PdfCosDictionary cosDictionary) :
            base(cosDictionary)
        {
        }

        /// <summary>
        /// Only FunctionType is set; Domain must be assigned before Calculate, which reads its
        /// first two entries.
        /// </summary>
        public PdfExponentialFunction()
            : base()
        {
            this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        internal PdfExponentialFunction(bool none)
            : this()
        {
            // Defaults are Domain [0, 1], four outputs each limited to [0, 1], N = 1 and C0 of
            // four zeros; with C1 unset it counts as zeros, so every output is 0 until C1 is set.
            double[] d = new double[2];
            d[1] = 1.0;
            this.Domain = d;

            this.Range = new double[8] { 0, 1, 0, 1, 0, 1, 0, 1 };

            this.Exponent = 1;

            double[] c0 = new double[4];

            this.C0 = c0;

            this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
        }

        /// <summary>
        /// Initializes new instance of PdfExponentialFunction.
        /// </summary>
        public PdfExponentialFunction(double[] c0, double[] c1, int exponent)
        {
            // Domain is required; one input over [0,1], as the shadings set it.
            this.Domain = new double[] { 0, 1 };
            this.C0 = c0;
            this.C1 = c1;
            this.Exponent = exponent;

            this.CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(2);
        }

        /// <summary>
        /// Array C0
        /// </summary>
        public double[] C0
        {
            get
            {
                double[] output = null;
                PdfCosArray array = this.CosDictionary[PdfNames.C0] as PdfCosArray;

                if (array != null)
                {
                    output = array.ToDoubleArray();
                }

                return output;
            }
            set
            {
                // A null value is written to the entry as null rather than as an array; C1 follows
                // the same rule.
                if (value != null)
                {
                    this.CosDictionary[PdfNames.C0] = new PdfCosArray(value);
                }
                else
                {
                    this.CosDictionary[PdfNames.C0] = null;
                }
            }
        }

        /// <summary>
        /// Array C1
        /// </summary>
        public double[] C1
        {
            get
            {
                double[] output = null;
                PdfCosArray array = this.CosDictionary[PdfNames.C1] as PdfCosArray;

                if (array != null)
                {
                    output = array.ToDoubleArray();
                }

                return output;
            }
            set
            {
                if (value != null)
                {
                    this.CosDictionary[PdfNames.C1] = new PdfCosArray(value);
                }
                else
                {
                    this.CosDictionary[PdfNames.C1] = null;
                }
            }
        }

        ///<summary>
        /// Exponent
        ///</summary>
        public double Exponent
        {
            get
            {
                // A missing N reads as 0, and Math.Pow(x, 0) is 1 for every x, so the result then
                // equals C1 clamped to Range.
                return this.CosDictionary.GetNumber("/N", 0);
            }
            set
            {
                this.CosDictionary[PdfNames.N] = new PdfCosNumber(value);
            }
        }

        internal override int RangeLength
        {
            get
            {
                int length = base.RangeLength;

                // For example, with no Range and C0 = [0, 0, 0] the output count is 3.
                if (length == 0)
                {
                    double[] c0 = this.C0;

                    if (c0 != null)
                    {
                        length = c0.Length;
                    }
                    else
                    {
                        double[] c1 = this.C1;

                        if (c1 != null)
                        {
                            length = c1.Length;
                        }
                        else
                        {
                            length = 1;
                        }
                    }
                }

                return length;
            }
        }

        /// <summary>
        /// Generates function output values calculated with specified input values.
        /// </summary>
        /// <param name="input">The function input values.</param>
        /// <returns>The calculated function output.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
            int count = this.RangeLength;

            double[] c0 = this.C0;

            // Missing C0 or C1 become zero arrays of the output count; when present they need at
            // least that many entries.
            if (c0 == null)
            {
                c0 = new double[count];
            }

            double[] c1 = this.C1;

            if (c1 == null)
            {
                c1 = new double[count];
            }

            double[] range = this.Range;

            if (range == null)
            {
                // A missing Range leaves every output unbounded.
                range = new double[2 * count];

                // Each output gets the pair -infinity and +infinity, so the clamp below leaves it
                // unchanged.
                for (int i = 0; i < range.Length; i += 2)
                {
                    range[i] = double.NegativeInfinity;
                    range[i + 1] = double.PositiveInfinity;
                }
            }

            double[] domain = this.Domain;

            double n = this.Exponent;

            //Y0 + x^n * (Y1 - Y0)
            double x = input[0] > domain[1] ? domain[1] : input[0] < domain[0] ? domain[0] : input[0];
            // A negative x with a non-integer N gives NaN from Math.Pow, and NaN passes both range
            // comparisons unchanged.
            double xn = Math.Pow(x, n);

            double[] result = new double[count];

            for (int i = 0; i < count; i++)
            {
                // For example C0 [0, 0], C1 [1, 0.5], N = 2 and x = 0.5 give xn = 0.25 and outputs
                // [0.25, 0.125].
                result[i] = c0[i] + xn * (c1[i] - c0[i]);
                // Each output is clamped to its pair in Range, e.g. 1.2 with [0, 1] becomes 1.
                result[i] = result[i] > range[(2 * i) + 1] ? range[(2 * i) + 1] : result[i] < range[2 * i] ? range[2 * i] : result[i];
            }

            return result;
        }
    }
}
