using System;
using System.Linq;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a PCL raw raster data image.
    /// </summary>
    public class PdfRawImage : PdfImage
    {
        /// <summary>
        /// Initializes a new instance of the PdfRawImage class using data from the specified stream, 
        /// where stream has content of /FlateDecoded stream. 
        /// </summary>
        /// <param name="stream">Stream containing the raster data.</param>
        public PdfRawImage(Stream stream)
        {
            Load(stream);
        }

        /// <summary>
        /// Only the data and its filter are set; Width, Height and the rest of the image dictionary
        /// are left for the caller to supply.
        /// </summary>
        private void Load(Stream stream)
        {
            this.ImageStream.InternalStream = StreamFilters.FlateEncode(stream);
            // The data is tagged as Flate-compressed as it stands, so the stream given must
            // already hold Flate-encoded bytes.
            this.ImageStream[PdfNames.Filter] = PdfNames.FlateDecode;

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
            // Setting a size writes straight into the image dictionary; values of zero or less
            // throw before anything is written.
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
