using System;
using System.ComponentModel;

using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a base class for all color spaces that PDF supports.
    /// </summary>
    public class PdfColorSpace
    {
        /// <summary>
        /// Creates a new instance of color space based on cos color space object.
        /// </summary>
        /// <param name="cosColorSpace">Cos color space object, can be cos name or cos array.</param>
        /// <returns></returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static PdfColorSpace CreateFromCosColorSpace(PdfCosObject cosColorSpace)
        {
            PdfColorSpace colorSpace = null;

            var colorSpaceName = cosColorSpace as PdfCosName;

            if (colorSpaceName != null)
            {
                // The abbreviated names are accepted only in the name form; in the array form only
                // the full names map to device spaces.
                if (colorSpaceName.Value == "/DeviceRGB" ||
                    colorSpaceName.Value == "/RGB")
                {
                    colorSpace = new PdfRgbColorSpace();
                }
                else if (colorSpaceName.Value == "/DeviceCMYK"
                         || colorSpaceName.Value == "/CMYK")
                {
                    colorSpace = new PdfCmykColorSpace();
                }
                else if (colorSpaceName.Value == "/DeviceGray"
                         || colorSpaceName.Value == "/G")
                {
                    colorSpace = new PdfGrayColorSpace();
                }
            }
            else
            {
                var colorSpaceArray = cosColorSpace as PdfCosArray;

                if (colorSpaceArray != null && colorSpaceArray.Length > 0)
                {
                    string family = colorSpaceArray.GetElementAsString(0);

                    if (family == "/DeviceRGB")
                    {
                        colorSpace = new PdfRgbColorSpace();
                    }
                    else if (family == "/DeviceCMYK")
                    {
                        colorSpace = new PdfCmykColorSpace();
                    }
                    else if (family == "/DeviceGray")
                    {
                        colorSpace = new PdfGrayColorSpace();
                    }
                    else if (family == "/ICCBased")
                    {
                        colorSpace = new PdfIccColorSpace(colorSpaceArray);
                    }
                    else if (family == "/Indexed" || family == "/I")
                    {
                        colorSpace = new PdfIndexedColorSpace(colorSpaceArray);
                    }
                    else if (family == "/Separation")
                    {
                        colorSpace = new PdfSeparationColorSpace(colorSpaceArray);
                    }
                    else if (family == "/Lab")
                    {
                        colorSpace = new PdfLabColorSpace(colorSpaceArray);
                    }
                    else if (family == "/CalGray")
                    {
                        colorSpace = new PdfCalGrayColorSpace(colorSpaceArray);
                    }
                    else if (family == "/CalRGB")
                    {
                        colorSpace = new PdfCalRgbColorSpace(colorSpaceArray);
                    }
                    else if (family == "/DeviceN")
                    {
                        colorSpace = new PdfDeviceNColorSpace(colorSpaceArray);
                    }
                    else if (family == "/Pattern")
                    {
                        // The array's operands are not passed on, so any underlying colour space
                        // listed in it is not used.
                        colorSpace = new PdfPatternColorSpace(null);
                    }
                    else
                    {
                        // An unrecognised family still yields a generic space that keeps the
                        // array, with type Unknown and one component.
                        colorSpace = new PdfColorSpace(colorSpaceArray);
                    }
                }
            }

            return colorSpace;
        }

        /// <summary>
        /// Represents byte array to use with color conversion functions.
        /// </summary>
        protected byte[] workBuffer;

        /// <summary>
        /// Represents a standard color setting PDF operator for stroking operations.
        /// </summary>
        protected string strokeOperator;

        /// <summary>
        /// Represents a standard color setting PDF operator for non-stroking (fill) operations.
        /// </summary>
        protected string fillOperator;

        private PdfCosObject _cosObject;
        protected string name;
        protected PdfColorSpaceType type;

        internal PdfColorSpace(PdfCosObject cosObject)
        {
            _cosObject = cosObject;
            type = PdfColorSpaceType.Unknown;
            // A GUID gives each instance a unique resource name, so separate colour spaces never
            // clash in a page's resources.
            name = "/CS_" + Guid.NewGuid().ToString("N").ToUpper();
            strokeOperator = "SC";
            fillOperator = "sc";
            // This buffer is reused on every conversion; it must hold at least 3 bytes for red,
            // green and blue. Sharing one instance across threads would mix results.
            workBuffer = new byte[8];
        }

        internal string StrokeOperator
        {
            get { return strokeOperator; }
        }

        internal string FillOperator
        {
            get { return fillOperator; }
        }

        internal PdfCosObject CosColorSpace
        {
            get { return _cosObject; }
            set { _cosObject = value; }
        }

        public PdfCosObject CosObject
        {
            get { return _cosObject; }
        }

        /// <summary>
        /// Color space name as located in page resources.
        /// </summary>
        internal virtual string ResourceName
        {
            get { return name; }
            set { name = value; }
        }

        public PdfColorSpaceType Type
        {
            get { return type; }
        }

        public virtual int ColorComponentCount
        {
            // The base class reports one component; subclasses with more components must override
            // this.
            get { return 1; }
        }

        internal virtual PdfColorSpaceType BaseType
        {
            get { return PdfColorSpaceType.Gray; }
        }

        internal virtual PdfRgbColor GetColorAsRgb(double[] components)
        {
            // The bytes are copied into the new colour at once, so reusing workBuffer afterwards
            // does not change the returned colour.
            ConvertToRgb(components, 0, workBuffer, 0);

            var convertedColor = new PdfRgbColor(workBuffer[0], workBuffer[1], workBuffer[2]);

            return convertedColor;
        }

        /// <summary>
        /// Converts color in this color space to rgb color space.
        /// </summary>
        /// <param name="color">Array containing color components values. [color - based on size of color space]</param>
        /// <param name="colorOffset">Offset to position in array of color samples.</param>
        /// <param name="rgb">Byte array to store converted to rgb values where first position is red [0-255] value then green [0-255] and blue [0-255].</param>
        /// <param name="rgbOffset">Offset in byte array to store converted to rgb values.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void ConvertToRgb(double[] color, int colorOffset, byte[] rgb, int rgbOffset)
        {
        }

        /// <summary>
        /// Initialize this color space.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void Init()
        {
        }

        internal virtual PdfColor CreateColor(double[] components)
        {
            return null;
        }

        /// <summary>
        /// Copies one colour's components from input to output, turning them into this space's
        /// normalised form where the space needs it.
        /// </summary>
        internal virtual void NormalizeComponents(double[] input, int inputOffset, double[] output, int outputOffset)
        {
            for (int i = 0; i < ColorComponentCount; i++)
            {
                output[outputOffset + i] = input[inputOffset + i];
            }
        }
    }
}
