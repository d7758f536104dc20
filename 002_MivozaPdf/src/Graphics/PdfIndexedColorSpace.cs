/*
 * Models an indexed colour space: an /Indexed array holding a base colour space, the highest valid
 * index and a byte lookup table stored as a stream or a string. Colours in this space are single
 * indices. Init must run first to build two tables from the byte table: RGB triples for
 * ConvertToRgb, and normalized base-space components for NormalizeComponents. ColorCount is the
 * stored highest index plus one. GetDefinedColorCount limits how many entries are decoded to what
 * the byte table actually holds. An ICC base is replaced at load time by a device space of its
 * alternate's type.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using System;
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Describes an indexed colorspace.
    /// </summary>
    public class PdfIndexedColorSpace : PdfColorSpace
    {
        internal PdfIndexedColorSpace(PdfCosArray instance) : base(instance)
        {
            // Index 1 is the base colour space, built through the shared factory from its Cos
            // form.
            var cosBaseColorSpace = this.CosArray.GetElement(1);
            this.baseColorSpace = PdfColorSpace.CreateFromCosColorSpace(cosBaseColorSpace);

            // An ICC base is swapped for a new gray, RGB or CMYK space matching its alternate's
            // type, so Init uses the device conversions. Other alternate types keep the ICC space.
            // Only the field changes; the Cos array still holds the ICC entry.
            var icc = this.baseColorSpace as PdfIccColorSpace;
            if (icc != null)
            {
                switch (icc.AlternateColorSpace.Type)
                {
                    case PdfColorSpaceType.Gray:
                        this.baseColorSpace = new PdfGrayColorSpace();
                        break;
                    case PdfColorSpaceType.Rgb:
                        this.baseColorSpace = new PdfRgbColorSpace();
                        break;
                    case PdfColorSpaceType.Cmyk:
                        this.baseColorSpace = new PdfCmykColorSpace();
                        break;
                }
            }

            this.type = PdfColorSpaceType.Indexed;
        }

        /// <summary>
        /// Creates new instance of PdfIndexedColorSpace
        /// </summary>
        public PdfIndexedColorSpace() : base(new PdfCosArray())
        {
            // A new space has an RGB base, a highest index of 0 (one colour) and a three-byte
            // zeroed table, which is one RGB entry of 0, 0, 0.
            this.CosArray.Add(PdfNames.Indexed);
            this.baseColorSpace = new PdfRgbColorSpace();
            this.CosArray.Add(this.baseColorSpace.CosColorSpace);
            this.CosArray.Add(new PdfCosNumber(0));
            var colorTable = new PdfCosStream();
            colorTable.Stream = new byte[3];
            this.CosArray.Add(colorTable);

            this.type = PdfColorSpaceType.Indexed;
        }

        internal PdfCosArray CosArray
        {
            get
            {
                return this.CosColorSpace as PdfCosArray;
            }
        }

        /// <summary>
        /// Base colorspace.
        /// </summary>
        public PdfColorSpace BaseColorSpace
        {
            get
            {
                return this.baseColorSpace;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("BaseColorSpace", "BaseColorSpace cannot be null");
                }

                this.baseColorSpace = value;
                // Init fills its tables only while they are null, so tables built before this
                // change are not rebuilt for the new base.
                this.CosArray[1] = this.baseColorSpace.CosColorSpace;
            }
        }

        /// <summary>
        /// Gets or sets the number of colors defined in the colorspace.
        /// </summary>
        public int ColorCount
        {
            get
            {
                // The array stores the highest index, so a stored 255 reads as 256 colours, and
                // the setter writes value - 1.
                return this.CosArray.GetElementAsInt(2) + 1;
            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("ColorCount", "ColorCount cannot be less than or equal to zero.");
                }
                this.CosArray[2] = new PdfCosNumber(value - 1);
            }
        }

        /// <summary>
        /// Gets or sets the color table.
        /// </summary>
        public byte[] ColorTable
        {
            get
            {
                byte[] result = null;

                // A stream table is read from its decoded data, so a filtered table comes back as
                // raw bytes. Otherwise, a string at index 3 gives its binary value, and any other
                // entry yields null.
                var colorTableStream = this.CosArray[3] as PdfCosStream;
                if (colorTableStream != null)
                {
                    result = ((colorTableStream.DecodedStream as PdfBlockStream).ToArray());
                }
                else
                {
                    var colorTableString = this.CosArray.GetElement(3) as PdfCosString;
                    if (colorTableString != null)
                    {
                        result = colorTableString.BinaryValue;
                    }
                }

                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("ColorTable", "ColorTable cannot be null");
                }

                // /Filter is removed before the bytes are stored, because the new bytes are stored
                // unencoded. A string entry takes the bytes directly, and any other entry type
                // leaves the array unchanged.
                var colorTableStream = this.CosArray[3] as PdfCosStream;
                if (colorTableStream != null)
                {
                    colorTableStream[PdfNames.Filter] = null;
                    colorTableStream.Stream = value;
                }
                else
                {
                    var colorTableString = this.CosArray[3] as PdfCosString;
                    if (colorTableString != null)
                    {
                        colorTableString.BinaryValue = value;
                    }
                }
            }
        }

        /// <summary>
        /// Null until Init runs; after that it holds three bytes per colour index.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public byte[] RgbColorTable
        {
            get
            {
                return this.rgbColorTable;
            }
        }

        /// <summary>
        /// Returns the normalized base-component table that Init builds, or null before Init has
        /// run.
        /// </summary>
        internal double[] EnableClient
        {
            get
            {
                return baseColorTable;
            }
        }

        /// <summary>
        /// Gets the number of color components.
        /// </summary>
        public override int ColorComponentCount
        {
            get
            {
                // An indexed colour is one component: its index.
                return 1;
            }
        }

        internal override PdfColorSpaceType BaseType
        {
            get
            {
                // Reports the base space's base type rather than Indexed.
                return this.baseColorSpace.BaseType;
            }
        }

        /// <summary>
        /// This must run before ConvertToRgb or NormalizeComponents, which read the tables it builds.
        /// Each table is built only once, while it is null.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override void Init()
        {
            // For an RGB base the byte table is used as stored, without limiting it to ColorCount.
            if (this.rgbColorTable == null)
            {
                var type = this.baseColorSpace.Type;
                switch (type)
                {
                    case PdfColorSpaceType.Rgb:
                    case PdfColorSpaceType.CalRgb:
                        {
                            this.rgbColorTable = this.ColorTable;
                        }
                        break;
                    case PdfColorSpaceType.Gray:
                    case PdfColorSpaceType.CalGray:
                        {
                            var color = this.ColorTable;
                            // Each gray byte becomes an equal R, G, B triple, so gray bytes 0 and
                            // 128 give 0,0,0,128,128,128.
                            this.rgbColorTable = new byte[3 * color.Length];

                            for (int i = 0; i < color.Length; i++)
                            {
                                this.rgbColorTable[3 * i] = color[i];
                                this.rgbColorTable[3 * i + 1] = color[i];
                                this.rgbColorTable[3 * i + 2] = color[i];
                            }
                        }
                        break;
                    default:
                        {
                            var colorTable = this.ColorTable;
                            var colorComponentCount = this.baseColorSpace.ColorComponentCount;
                            // Other bases decode only the entries the table holds in full. Entry i
                            // starts at byte i × component count.
                            var colorCount = this.GetDefinedColorCount(colorTable, colorComponentCount);
                            this.rgbColorTable = new byte[3 * colorCount];

                            var colors = new double[colorComponentCount];

                            for (int i = 0; i < colorCount; i++)
                            {
                                for (int j = 0; j < colorComponentCount; j++)
                                {
                                    // Bytes are scaled to 0..1 before conversion, so a CMYK entry
                                    // of 0, 0, 0, 255 is passed as 0, 0, 0, 1.
                                    colors[j] = colorTable[i * colorComponentCount + j] / 255.0;
                                }

                                // Each converted colour lands as three bytes at offset 3i of the
                                // RGB table.
                                this.baseColorSpace.ConvertToRgb(colors, 0, this.rgbColorTable, i * 3);
                            }
                        }
                        break;
                }
            }

            if (this.baseColorTable == null)
            {
                switch (this.baseColorSpace.Type)
                {
                    case PdfColorSpaceType.Rgb:
                    case PdfColorSpaceType.CalRgb:
                        {
                            // For an RGB base this reassigns the RGB table to the same raw table
                            // bytes as the first branch; the base table is then each byte divided
                            // by 255.
                            this.rgbColorTable = this.ColorTable;
                            this.baseColorTable = new double[this.rgbColorTable.Length];

                            for (int i = 0; i < this.rgbColorTable.Length; i++)
                            {
                                this.baseColorTable[i] = this.rgbColorTable[i] / 255.0;
                            }
                        }
                        break;
                    case PdfColorSpaceType.Gray:
                    case PdfColorSpaceType.CalGray:
                        {
                            var color = this.ColorTable;
                            this.baseColorTable = new double[color.Length];

                            for (int i = 0; i < color.Length; i++)
                            {
                                this.baseColorTable[i] = color[i] / 255.0;
                            }
                        }
                        break;
                    case PdfColorSpaceType.DeviceN:
                        {
                            var colorTable = this.ColorTable;
                            var deviceN = this.baseColorSpace as PdfDeviceNColorSpace;
                            // The base table holds alternate-space values because DeviceN
                            // NormalizeComponents outputs in that space.
                            int numberOfBaseColorComponents = deviceN.AlternateColorSpace.ColorComponentCount;
                            int numberOfColorComponents = this.baseColorSpace.ColorComponentCount;
                            // The entry count uses the DeviceN's own component count, because the
                            // byte table holds its tints. For example, two colorants and a 10-byte
                            // table give 5 entries.
                            int count = this.GetDefinedColorCount(colorTable, numberOfColorComponents);
                            var colors = new double[numberOfColorComponents];

                            this.baseColorTable = new double[numberOfBaseColorComponents * count];

                            for (int i = 0; i < count; i++)
                            {
                                for (int j = 0; j < numberOfColorComponents; j++)
                                {
                                    colors[j] = colorTable[i * numberOfColorComponents + j] / 255.0;
                                }

                                this.baseColorSpace.NormalizeComponents(colors, 0, this.baseColorTable, i * numberOfBaseColorComponents);
                            }
                        }
                        break;
                    case PdfColorSpaceType.Cmyk:
                    default:
                        {
                            var colorTable = this.ColorTable;
                            int numberOfColorComponents = this.baseColorSpace.ColorComponentCount;
                            int count = this.GetDefinedColorCount(colorTable, numberOfColorComponents);
                            var colors = new double[numberOfColorComponents];

                            var numberOfBaseColorComponents = numberOfColorComponents;

                            // A Separation base sizes each entry by its alternate's component
                            // count. A CMYK alternate with 10 colours gives a 40-value table.
                            var separation = this.baseColorSpace as PdfSeparationColorSpace;
                            if (separation != null)
                            {
                                numberOfBaseColorComponents = separation.AlternateColorSpace.ColorComponentCount;
                            }

                            this.baseColorTable = new double[numberOfBaseColorComponents * count];

                            for (int i = 0; i < count; i++)
                            {
                                for (int j = 0; j < numberOfColorComponents; j++)
                                {
                                    colors[j] = colorTable[i * numberOfColorComponents + j] / 255.0;
                                }

                                // The stride here is the base component count, matching the table
                                // size.
                                this.baseColorSpace.NormalizeComponents(colors, 0, this.baseColorTable, i * numberOfBaseColorComponents);
                            }
                        }
                        break;
                }
            }
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public override void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
            // The index is truncated to int and then multiplied as a long, so a large index cannot
            // overflow. Index 2 reads bytes 6, 7 and 8.
            long offset = (long)(int)color[colorOffset];
            offset *= 3;

            // The test needs offset + 2 to be inside the table. An index outside it leaves rgb
            // unchanged instead of throwing.
            if (offset >= 0 && offset < this.rgbColorTable.Length - 2)
            {
                rgb[rgbOffset] = this.rgbColorTable[offset];
                rgb[rgbOffset + 1] = this.rgbColorTable[offset + 1];
                rgb[rgbOffset + 2] = this.rgbColorTable[offset + 2];
            }
        }

        internal override void NormalizeComponents(double[] input, int inputOffset, double[] output, int outputOffset)
        {
            int offset = (int)input[inputOffset];
            // The stride is the one Init used: the alternate count for DeviceN and Separation.
            var deviceN = this.baseColorSpace as PdfDeviceNColorSpace;
            var separation = this.baseColorSpace as PdfSeparationColorSpace;
            int length = deviceN != null ? deviceN.AlternateColorSpace.ColorComponentCount : separation != null ? separation.AlternateColorSpace.ColorComponentCount : this.baseColorSpace.ColorComponentCount;
            // The start is computed as a long to avoid overflow. A negative or too-large index
            // leaves output unchanged. For example, a CMYK base with index 3 copies values 12 to
            // 15.
            long start = (long)length * offset;
            if (offset < 0 || start + length > this.baseColorTable.Length)
            {
                return;
            }
            for (int i = 0; i < length; i++)
            {
                output[outputOffset + i] = this.baseColorTable[start + i];
            }
        }

        private int GetDefinedColorCount(byte[] colorTable, int componentCount)
        {
            // The declared count is limited to whole entries in the table. ColorCount 256 with a
            // 600-byte table and 3 components gives min(256, 200) = 200. A component count of 0 or
            // less returns 0 before any division.
            int count = Math.Max(this.ColorCount, 0);
            if (componentCount <= 0)
            {
                return 0;
            }
            return Math.Min(count, colorTable.Length / componentCount);
        }

        internal override PdfColor CreateColor(double[] components)
        {
            var color = new PdfIndexedColor(this);
            // The first component is truncated to an int index, and the ColorIndex setter throws
            // if it falls outside 0..ColorCount-1.
            color.ColorIndex = (int)components[0];
            return color;
        }

        private PdfColorSpace baseColorSpace;
        /// <summary>
        /// Holds three bytes per index, built by Init.
        /// </summary>
        private byte[] rgbColorTable;
        /// <summary>
        /// Holds normalized base components per index, built by Init, using the stride that
        /// NormalizeComponents reads.
        /// </summary>
        private double[] baseColorTable;
    }
}
