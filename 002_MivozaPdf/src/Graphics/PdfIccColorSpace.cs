/*
 * Wraps an /ICCBased array whose second element is a stream holding the profile bytes and the /N,
 * /Alternate and /Range entries. Conversion to RGB and normalization are delegated to an alternate
 * colour space, and the profile bytes play no part in them. The alternate is taken from
 * /Alternate, or else chosen from /N: 1 gives gray, 3 gives RGB and 4 gives CMYK. The
 * component-count, range and profile properties read and write the stream dictionary directly. The
 * alternate is also cached in a field that its setter keeps in step with /Alternate.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Describes an ICC profile colorspace.
    /// </summary>
    public class PdfIccColorSpace : PdfColorSpace
    {
        internal PdfIccColorSpace(PdfCosArray instance) : base(instance)
        {
            // Index 1 is taken as the profile stream, and an explicit /Alternate entry is used
            // ahead of the /N fallback.
            var iccProfile = this.CosArray[1] as PdfCosStream;
            var alternate = iccProfile[PdfNames.Alternate];
            if (alternate != null)
            {
                this.alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(alternate);
            }
            // When no alternate was built, /N picks a device space. Any other count, including a
            // missing /N read as 0, leaves alternateColorSpace null.
            if (this.alternateColorSpace == null)
            {
                var N = iccProfile.GetInt("/N", 0);
                switch (N)
                {
                    case 1:
                        this.alternateColorSpace = new PdfGrayColorSpace();
                        break;
                    case 3:
                        this.alternateColorSpace = new PdfRgbColorSpace();
                        break;
                    case 4:
                        this.alternateColorSpace = new PdfCmykColorSpace();
                        break;
                }
            }

            this.type = PdfColorSpaceType.IccBased;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";
        }

        /// <summary>
        /// Creates new instance of PdfIccColorSpace
        /// </summary>
        public PdfIccColorSpace() : base(new PdfCosArray())
        {
            // The stream is added at index 1 before the setters run, because both setters read it
            // from there. A new space therefore starts with an RGB alternate and /N 3.
            this.CosArray.Add(new PdfCosName(@"/ICCBased"));

            var iccProfile = new PdfCosStream();
            this.CosArray.Add(iccProfile);
            this.AlternateColorSpace = new PdfRgbColorSpace();
            this.ColorComponents = 3;
            this.type = PdfColorSpaceType.IccBased;
            this.strokeOperator = "SCN";
            this.fillOperator = "scn";
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return this.CosColorSpace as PdfCosArray;
            }
        }

        /// <summary>
        /// ICC profile of the colorspace.
        /// </summary>
        public byte[] IccProfile
        {
            get
            {
                var icc = this.CosArray[1] as PdfCosStream;
                return icc.Stream;
            }
            set
            {
                var icc = this.CosArray[1] as PdfCosStream;
                icc.Stream = value;
            }
        }

        /// <summary>
        /// Alternative colorspace.
        /// </summary>
        public PdfColorSpace AlternateColorSpace
        {
            get
            {
                return this.alternateColorSpace;
            }
            set
            {
                // Passing null clears /Alternate by assigning null to the entry. Any other value
                // stores that space's Cos object under /Alternate.
                var icc = this.CosArray[1] as PdfCosStream;
                if (value == null)
                {
                    icc[Core.PdfNames.Alternate] = null;
                }
                this.alternateColorSpace = value;
                if (this.alternateColorSpace != null)
                {
                    icc[PdfNames.Alternate] = this.alternateColorSpace.CosColorSpace;
                }
            }
        }

        /// <summary>
        /// Gets or sets the colorspace color components number.
        /// </summary>
        public int ColorComponents
        {
            get
            {
                var icc = this.CosArray[1] as PdfCosStream;
                // A missing /N reads as 0.
                return icc.GetInt("/N", 0);
            }
            set
            {
                // Only 1, 3 and 4 are accepted. The alternate space is left as it is, so the
                // setter doesn't keep the two in step.
                switch (value)
                {
                    case 1:
                    case 3:
                    case 4:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("ColorComponents", "ColorComponents must be 1, 3 or 4.");
                }


                var icc = this.CosArray[1] as PdfCosStream;
                icc[PdfNames.N] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets the colorspace color components valid range of values. If null no valid range is specified.
        /// </summary>
        public double[] Range
        {
            get
            {
                double[] result = null;

                var icc = this.CosArray[1] as PdfCosStream;
                // Returns null when /Range is absent or is not an array.
                var range = icc[PdfNames.Range] as PdfCosArray;
                if (range != null)
                {
                    result = range.ToDoubleArray();
                }

                return result;
            }
            set
            {
                var icc = this.CosArray[1] as PdfCosStream;

                // Null clears the entry; otherwise a new Cos array is built from the given values.
                if (value != null)
                {
                    icc[PdfNames.Range] = new PdfCosArray(value);
                }
                else
                {
                    icc[PdfNames.Range] = null;
                }
            }
        }

        /// <summary>
        /// Gets the number of color components.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                // The count comes from /N, so it is 0 when /N is missing.
                return this.ColorComponents;
            }
        }

        internal override PdfColorSpaceType BaseType
        {
            get
            {
                return this.alternateColorSpace.BaseType;
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // The same components and offsets go straight to the alternate space, which therefore
            // must exist and accept this many components.
            this.alternateColorSpace.ConvertToRgb(color, colorOffset, rgb, rgbOffset);
        }

        internal override void NormalizeComponents(double[] input, int inputOffset, double[] output, int outputOffset)
        {
            this.alternateColorSpace.NormalizeComponents(input, inputOffset, output, outputOffset);
        }

        internal override PdfColor CreateColor(double[] components)
        {
            // The colour's length check reads /N. The components array must hold at least that
            // many values, or Array.Copy throws, and any extra entries are ignored.
            var color = new PdfIccColor(this);
            color.ColorComponents = new double[ColorComponents];
            Array.Copy(components, color.ColorComponents, color.ColorComponents.Length);

            return color;
        }

        private PdfColorSpace alternateColorSpace;
    }
}
