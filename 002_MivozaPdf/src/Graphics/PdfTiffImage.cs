using System;
using System.Linq;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Imaging.Tiff;
using System.IO;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents an PCL5 TIFF raster image.
    /// </summary>
    public class PdfTiffImage : PdfImage
    {
        private ConditionType decoder;
        private int frameCount;
        private int activeFrame;

        /// <summary>
        /// Initializes a new instance of the PdfTiffImage class using data from the specified stream.
        /// </summary>
        /// <param name="stream">Stream containing TIFF image data.</param>
        public PdfTiffImage(Stream stream)
            : this(stream, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfTiffImage class using data from the specified stream
        /// and specified TIFF frame index.
        /// </summary>
        /// <param name="stream">Stream containing TIFF image data.</param>
        /// <param name="frameIndex">Zero-base index of TIFF frame in the input stream.</param>

        public PdfTiffImage(Stream stream, int frameIndex)
        {
            Load(stream, frameIndex);
        }



        /// <summary>
        /// Gets the number of frames in the TIFF image.
        /// </summary>
        public int FrameCount
        {
            get
            {
                return this.frameCount;
            }
        }

        /// <summary>
        /// Gets or sets the active image frame.
        /// </summary>
        public int ActiveFrame
        {
            get
            {
                return this.activeFrame;
            }
            set
            {
                // Setting the current frame again does nothing, so the dictionary is rebuilt only
                // when the frame really changes.
                if (value != this.activeFrame)
                {
                    this.activeFrame = value;
                    // Out-of-range values are clamped rather than refused, so the value read back
                    // may differ from the one set; -3 reads back as 0.
                    if (this.activeFrame > this.decoder.DisconnectWindow.Count - 1)
                    {
                        this.activeFrame = this.decoder.DisconnectWindow.Count - 1;
                    }

                    // Runs after the upper clamp so an empty frame list, which first gives -1,
                    // also ends at 0.
                    if (this.activeFrame < 0)
                    {
                        this.activeFrame = 0;
                    }

                    GroupHelper frame = this.decoder.DisconnectWindow[this.activeFrame];

                    if (frame.ClearVector.ContainsKey(WindowManager.previousVariable))
                    {
                        AssistantDesigner attribute = frame.ClearVector[WindowManager.previousVariable];

                        // An unsupported mode throws after activeFrame has already changed, so the
                        // property may name a frame whose data was never loaded.
                        if ((int)attribute.ProcessAspect == (int)ComponentOptions.previousVariable || (int)attribute.ProcessAspect == (int)ComponentOptions.outputMap || (int)attribute.ProcessAspect == (int)ComponentOptions.colorSet)
                        {
                            throw new TiffDecodeException("Unsupported compression mode in TIFF image.");
                        }
                    }


                    int width = frame.ConnectResource;

                    int height = frame.LoadDrive;

                    // One zero dimension is enough to make the product zero and reject the frame.
                    if (width * height == 0)
                    {
                        throw new TiffDecodeException("Invalid TIFF image, width or height is zero.");
                    }




                    // Passing false keeps the stream open, so other frames can still be read from
                    // it later.
                    this.ShowFunction = frame.UncheckConfig(false);
                    this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(this.ShowFunction[PdfNames.ColorSpace]);
                }
            }

        }

        /// <summary>
        /// Gets or sets width of out dib in pixels.
        /// </summary>
        public override int Width
        {
            get
            {
                return this.ShowFunction.JoinAddin("/Width");
            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
                }
                this.ShowFunction[PdfNames.Width] = new PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets or sets height of out dib in pixels.
        /// </summary>
        public override int Height
        {
            get
            {
                return this.ShowFunction.JoinAddin("/Height");

            }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
                }
                this.ShowFunction[PdfNames.Height] = new PdfCosNumber(value);
            }
        }



        private void Load(Stream stream, int frameIndex)
        {
            this.decoder = new ConditionType();
            this.decoder.RebuildBookmark(stream);
            this.frameCount = this.decoder.DisconnectWindow.Count;
            // -1 never equals a clamped index, so the setter below always loads a frame, including
            // frame 0.
            this.activeFrame = -1;
            this.ActiveFrame = frameIndex;
        }
    }
}
