using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Encapsulates Dictionary with Type entry /NumberFormat.
    /// </summary>
    public class PdfNumberFormat
    {
        private PdfCosDictionary cosNumberFormat = null;

        /// <summary>
        /// Creates a new instance of PdfNumberFormat.
        /// </summary>
        public PdfNumberFormat()
        {
            cosNumberFormat = new PdfCosDictionaryContainer();
            cosNumberFormat[PdfNames.Type] = PdfNames.NumberFormat;
        }

        internal PdfNumberFormat(PdfCosDictionary cosDictionary)
        {
            this.cosNumberFormat = cosDictionary;
        }

        internal PdfCosDictionary CosDictionary
        {
            get
            {
                return this.cosNumberFormat;
            }
        }

        /// <summary>
        /// Defines the units in which the scaled values shall be expressed.
        /// </summary>
        public string MeasureUnit
        {
            get
            {
                // Returns null when U is absent.
                return cosNumberFormat.GetString("/U", null);
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("MeasureUnit");
                }
                cosNumberFormat[PdfNames.U] = new PdfCosString(value);
            }
        }

        /// <summary>
        /// Specifies the quantity in the units of the next unit-subunit pair that is equivalent to one of the given units. 
        /// </summary>
        public double ConversionFactor
        {
            get
            {
                // Returns 0 when C is absent.
                return cosNumberFormat.GetNumber("/C", 0.0);
            }

            set
            {
                cosNumberFormat[PdfNames.C] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Specifies the format in which the fractional amount of the scaled floating point number shall be expressed.
        /// </summary>
        public PdfFractionDisplay FractionDisplay
        {
            get
            {
                // A missing F entry or an unknown name both give Decimal.
                PdfFractionDisplay fractionDisplay = PdfFractionDisplay.Decimal;
                string value = cosNumberFormat.GetString("/F", "/D");
                switch (value)
                {

                    case "/F":
                        fractionDisplay = PdfFractionDisplay.Fraction;
                        break;
                    case "/R":
                        fractionDisplay = PdfFractionDisplay.Round;
                        break;
                    case "/T":
                        fractionDisplay = PdfFractionDisplay.Truncate;
                        break;
                    default:
                        break;
                }

                return fractionDisplay;
            }

            set
            {
                switch (value)
                {
                    case PdfFractionDisplay.Decimal:
                        cosNumberFormat[PdfNames.F] = PdfNames.D;
                        break;
                    case PdfFractionDisplay.Fraction:
                        cosNumberFormat[PdfNames.F] = PdfNames.F;
                        break;
                    case PdfFractionDisplay.Round:
                        cosNumberFormat[PdfNames.F] = PdfNames.R;
                        break;
                    case PdfFractionDisplay.Truncate:
                        cosNumberFormat[PdfNames.F] = PdfNames.T;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Registers a value specifying the decimal precision used when the result is a decimal.
        /// </summary>
        public int Precision
        {
            get
            {
                // Precision and Denominator share the D entry, so setting one overwrites the
                // other. The getter returns -1 when D is absent.
                return cosNumberFormat.GetInt("/D", -1);
            }

            set
            {
                // Only multiples of 10 are accepted, so 100 is allowed and 5 throws.
                if (value % 10 != 0)
                {
                    throw new ArgumentOutOfRangeException("Precision");
                }
                cosNumberFormat[PdfNames.D] = new PdfCosNumber(((double)value));
            }
        }


        public int Denominator
        {
            get
            {
                return cosNumberFormat.GetInt("/D", -1);
            }

            set
            {
                // Zero is rejected because D is used as a divisor for fraction display.
                if (value == 0)
                {
                    throw new ArgumentOutOfRangeException("Denominator");
                }
                cosNumberFormat[PdfNames.D] = new PdfCosNumber((double)value);
            }
        }

        /// <summary>
        /// Registers a value specifying if factorization is to be applied to a fractional scaled result.
        /// </summary>
        public bool ReduceFraction
        {
            get
            {
                // Returns false when FD is absent.
                return cosNumberFormat.GetBool("/FD", false);
            }

            set
            {
                cosNumberFormat[PdfNames.FD] = value ? PdfCosBoolean.True : PdfCosBoolean.False;
            }
        }

        public string ThousandsSeparator
        {
            get
            {
                // Returns null when RT is absent; assigning null removes the entry.
                return cosNumberFormat.GetString("/RT", null);
            }

            set
            {
                if (value != null)
                {
                    cosNumberFormat[PdfNames.RT] = new PdfCosString(value);
                }
                else
                {
                    cosNumberFormat[PdfNames.RT] = null;
                }
            }
        }

        /// <summary>
        /// Registers a value specifying the static text string used to separate the integer part of a real scaled number from its decimal part.
        /// </summary>
        public string DecimalSeparator
        {
            get
            {
                return cosNumberFormat.GetString("/RD", null);
            }

            set
            {
                if (value != null)
                {
                    cosNumberFormat[PdfNames.RD] = new PdfCosString(value);
                }
                else
                {
                    cosNumberFormat[PdfNames.RD] = null;
                }
            }
        }

        /// <summary>
        /// Optional text placed before the number; assigning null removes the PS entry.
        /// </summary>
        public string Prefix
        {
            get
            {
                return cosNumberFormat.GetString("/PS", null);
            }

            set
            {
                if (value != null)
                {
                    cosNumberFormat[PdfNames.PS] = new PdfCosString(value);
                }
                else
                {
                    cosNumberFormat[PdfNames.PS] = null;
                }
            }
        }

        /// <summary>
        /// Optional text placed after the number; assigning null removes the SS entry.
        /// </summary>
        public string Suffix
        {
            get
            {
                return cosNumberFormat.GetString("/SS", null);
            }

            set
            {
                if (value != null)
                {
                    cosNumberFormat[PdfNames.SS] = new PdfCosString(value);
                }
                else
                {
                    cosNumberFormat[PdfNames.SS] = null;
                }
            }
        }

        /// <summary>
        /// Registers a value specifying the position of the measure unit within the formatted number. 
        /// If true, the measure-unit shall be displayed as a prefix; otherwise, it shall be displayed as a suffix.
        /// </summary>
        public bool DisplayMeasureUnitAsPrefix
        {
            get
            {
                return cosNumberFormat.GetString("/O", "/S") == "/P";
            }

            set
            {
                // O is written as the name P or S, not as a boolean.
                cosNumberFormat[PdfNames.O] = value ? PdfNames.P : PdfNames.S;
            }
        }
    }
}
