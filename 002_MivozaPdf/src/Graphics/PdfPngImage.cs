using System;
using System.Linq;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PNG raster image.
    /// </summary>
    public class PdfPngImage : PdfImage
    {
        /// <summary>
        /// Initializes a new instance of the PdfPngImage class using data from the specified stream.
        /// </summary>
        /// <param name="stream">Stream containing PNG image data.</param>
        public PdfPngImage(Stream stream)
        {
            Load(stream);
        }

        /// <summary>
        /// The decoder output replaces the whole image dictionary, so anything set on ImageStream
        /// before this call is lost.
        /// </summary>
        private void Load(Stream stream)
        {
            PngImageReader decoder = new PngImageReader();
            decoder.Read(stream);
            this.ImageStream = decoder.CreateImage();
            // "N" formatting gives 32 hex digits without dashes, upper-cased here, so each PNG
            // image gets a distinct name such as /Image_ followed by those digits.
            string imageId = Guid.NewGuid().ToString("N").ToUpper();
            this.ImageStream[PdfNames.Name] = new PdfCosName("/Image_" + imageId);
            // Must run after the dictionary is replaced, since it reads the colour space from the
            // decoded data.
            this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(this.ImageStream[PdfNames.ColorSpace]);
        }

        /// <summary>
        /// Gets or sets width of out dib in pixels.
        /// </summary>
        public override int Width
        {
            get
            {
                return this.ImageStream.GetIntOrZero("/Width");
            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
                }
                this.ImageStream[PdfNames.Width] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets height of out dib in pixels.
        /// </summary>
        public override int Height
        {
            get
            {
                return this.ImageStream.GetIntOrZero("/Height");

            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
                }
                this.ImageStream[PdfNames.Height] = new PdfCosNumber(value);
            }
        }
    }
}
