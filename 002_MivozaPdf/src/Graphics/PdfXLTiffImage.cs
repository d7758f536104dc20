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
    /// Represents an PCL XL TIFF raster image.
    /// </summary>
    public class PdfXLTiffImage : PdfImage
    {
        private ConditionType decoder;
        private int frameCount;

        /// <summary>
        /// Initializes a new instance of the PdfXLTiffImage class using data from the specified stream.
        /// </summary>
        /// <param name="stream">Stream containing TIFF image data.</param>
        public PdfXLTiffImage(Stream stream)
            : this(stream, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfXLTiffImage class using data from the specified stream.
        /// </summary>
        /// <param name="stream">Stream containing TIFF image data.</param>
        /// <param name="disposeStream">Indicates whether the stream is to be disposed after the TIFF decoding.</param>
        public PdfXLTiffImage(Stream stream, bool disposeStream)
            : this(stream, 0, disposeStream)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfXLTiffImage class using data from the specified stream.
        /// </summary>
        /// <param name="stream">Stream containing TIFF image data.</param>
        /// <param name="frameIndex">Zero-base index of TIFF frame in the input stream.</param>

        public PdfXLTiffImage(Stream stream, int frameIndex)
            : this(stream, frameIndex, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfXLTiffImage class using data from the specified stream.
        /// </summary>
        /// <param name="stream">Stream containing TIFF image data.</param>
        /// <param name="frameIndex">Zero-base index of TIFF frame in the input stream.</param>
        /// <param name="disposeStream">Indicates whether the stream is to be disposed after the TIFF decoding.</param>
        public PdfXLTiffImage(Stream stream, int frameIndex, bool disposeStream)
        {
            Load(stream, frameIndex, disposeStream);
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
        /// Reads the whole stream once to build the frame list, so FrameCount reflects every frame
        /// even though only one is turned into the image.
        /// </summary>
        private void Load(Stream stream, int frameIndex, bool disposeStream)
        {
            this.decoder = new ConditionType();
            this.decoder.RebuildBookmark(stream, 0, false, true);
            this.frameCount = this.decoder.DisconnectWindow.Count;
            

            // Runs after frameCount is set; LoadFrame clamps the index against the same frame list
            // read here.
            LoadFrame(frameIndex, disposeStream);
        }

        /// <summary>
        /// Gets or sets width of out dib in pixels.
        /// </summary>
        public override int Width
        {
            get
            {
                // Width and height are read back from the image dictionary, so they reflect
                // whatever the loaded frame or a later setter put there.
                return this.ShowFunction.JoinAddin("/Width");
            }
            set
            {
                // Zero and negative sizes are rejected here, matching the zero-size check applied
                // when a frame is loaded.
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




        private void LoadFrame(int frameIndex, bool disposeStream)
        {
            // An index past the end falls back to the last frame instead of throwing; with frames
            // 0..4, index 9 loads frame 4.
            if (frameIndex > this.decoder.DisconnectWindow.Count - 1)
            {
                frameIndex = this.decoder.DisconnectWindow.Count - 1;
            }

            // Checked after the upper clamp so that a negative index, or an empty frame list where
            // the upper clamp yields -1, ends at 0.
            if (frameIndex < 0)
            {
                frameIndex = 0;
            }

            GroupHelper frame = this.decoder.DisconnectWindow[frameIndex];

            // Frames without this entry skip the check and are loaded as they are; only the three
            // listed modes are refused.
            if (frame.ClearVector.ContainsKey(WindowManager.previousVariable))
            {
                AssistantDesigner attribute = frame.ClearVector[WindowManager.previousVariable];

                if ((int)attribute.ProcessAspect == (int)ComponentOptions.previousVariable || (int)attribute.ProcessAspect == (int)ComponentOptions.outputMap || (int)attribute.ProcessAspect == (int)ComponentOptions.colorSet)
                {
                    throw new TiffDecodeException("Unsupported compression mode in TIFF image.");
                }
            }


            int width = frame.ConnectResource;

            int height = frame.LoadDrive;

            // A zero in either dimension makes the product zero, so one test covers both; 0 x 600
            // fails, 1 x 1 passes.
            if (width * height == 0)
            {
                throw new TiffDecodeException("Invalid TIFF image, width or height is zero.");
            }




            // disposeStream is passed on here, so the input stream may be released by this call
            // and must not be read afterwards.
            this.ShowFunction = frame.UncheckConfig(disposeStream);
            // The colour space is built from the new dictionary, so it must follow the assignment
            // of ShowFunction.
            this.colorSpace = PdfColorSpace.CreateFromCosColorSpace(this.ShowFunction[PdfNames.ColorSpace]);
        }

    }
}
