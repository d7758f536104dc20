/*
 * Image types that build a PDF image stream from encoded image data. JPEG 2000 data is copied into
 * a block stream under /JPXDecode. JPEG data is copied, or adopted, under /DCTDecode, with width,
 * height, color space, decode ranges and orientation read from its header. The XL JPEG type reads
 * the same header but leaves the bytes in the source stream, handing them to a write callback when
 * the document is written. Each constructor runs LoadImage, and the Width and Height overrides
 * check values before storing them in the stream dictionary.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics
{
    public class PdfJpeg2000Image : PdfImage
    {
        public PdfJpeg2000Image(System.IO.Stream stream)
        {
            LoadImage(stream);
        }

        /// <summary>
        /// Copies from the input's current position to its end in 65536-byte chunks, stopping when
        /// Read returns 0. Only /Filter and /Name are set here; width, height and color space are
        /// not read from the data.
        /// </summary>
        private void LoadImage(System.IO.Stream stream)
        {
            var buffer = new byte[65536];

            ImageStream.InternalStream = new PdfBlockStream();

            var count = stream.Read(buffer, 0, buffer.Length);
            while (count > 0)
            {
                ImageStream.InternalStream.Write(buffer, 0, count);
                count = stream.Read(buffer, 0, buffer.Length);
            }

            ImageStream[PdfNames.Filter] = PdfNames.JPXDecode;

            // A new GUID in "N" format (32 hex digits, no hyphens), upper-cased, gives each image
            // its own /Name.
            var imageName = System.Guid.NewGuid().ToString("N").ToUpper();
            ImageStream[PdfNames.Name] = new PdfCosName("/Image_" + imageName);
        }

        #region Properties

        public override int Width
        {
            get
            {
                // Returns 0 when the entry is absent.
                return ImageStream.GetInt(@"/Width", 0);
            }
            set
            {
                // Zero or negative values throw. The JPEG types call these setters with header
                // values, so a zero size in a header makes the load fail.
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
                }

                ImageStream[PdfNames.Width] = new PdfCosNumber(value);
            }
        }

        public override int Height
        {
            get
            {
                return ImageStream.GetInt(@"/Height", 0);
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
                }

                ImageStream[PdfNames.Height] = new PdfCosNumber(value);
            }
        }

        #endregion
    }

    public class PdfJpegImage : PdfImage
    {
        public PdfJpegImage(System.IO.Stream stream)
        {
            LoadImage(stream);
        }

        private void LoadImage(System.IO.Stream stream)
        {
            // Replaces the stream made by the base constructor, which is why /Subtype is written
            // again on the new one.
            ImageStream = new PdfCosStream();

            ImageStream[PdfNames.Subtype] = PdfNames.Image;

            // A PdfBlockStream input is adopted as it is, with no copy and no rewind, so the
            // caller's stream becomes the image data.
            var readStream = stream as PdfBlockStream;
            if (readStream != null)
            {
                ImageStream.InternalStream = readStream;
            }
            else
            {
                var buffer = new byte[65536];

                ImageStream.InternalStream = new PdfBlockStream();

                var count = stream.Read(buffer, 0, buffer.Length);
                while (count > 0)
                {
                    ImageStream.InternalStream.Write(buffer, 0, count);
                    count = stream.Read(buffer, 0, buffer.Length);
                }

                // Rewinds the copy so the header reader below sees the data from its first byte.
                ImageStream.InternalStream.Position = 0;
            }

            ImageStream[PdfNames.Filter] = PdfNames.DCTDecode;

            var jpegImage = new JpegDecoder(ImageStream.InternalStream);
            jpegImage.ReadHeader();

            // The default decode range is [0 1] per component. JPEGs with an Adobe marker and four
            // components get [1 0] instead, which inverts each CMYK channel; such an image gets [1
            // 0 1 0 1 0 1 0].
            var decodeValue1 = 0;
            var decodeValue2 = 1;

            if (jpegImage.HasAdobeMarker && jpegImage.ComponentCount == 4)
            {
                decodeValue1 = 1;
                decodeValue2 = 0;
            }

            var decodeArray = new PdfCosArray();
            for (var i = 0; i < jpegImage.ComponentCount; ++i)
            {
                decodeArray.Add(new PdfCosNumber(decodeValue1));
                decodeArray.Add(new PdfCosNumber(decodeValue2));
            }

            ImageStream[PdfNames.Decode] = decodeArray;

            // The header's orientation value is cast straight to ImageOrientation, so the numbers
            // must line up between the two. OrientedWidth and OrientedHeight in PdfImage read the
            // result.
            Orientation = (ImageOrientation)jpegImage.Orientation;

            Width = jpegImage.Width;
            Height = jpegImage.Height;

            ImageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            // Component counts other than 1, 3 and 4 leave ColorSpace unset.
            switch (jpegImage.ComponentCount)
            {
                case 1:
                    ColorSpace = new PdfGrayColorSpace();
                    break;
                case 4:
                    ColorSpace = new PdfCmykColorSpace();
                    break;
                case 3:
                    ColorSpace = new PdfRgbColorSpace();
                    break;
            }
        }

        #region Properties

        public override int Width
        {
            get
            {
                return ImageStream.GetInt(@"/Width", 0);
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
                }

                ImageStream[PdfNames.Width] = new PdfCosNumber(value);
            }
        }

        public override int Height
        {
            get
            {
                return ImageStream.GetInt(@"/Height", 0);
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
                }

                ImageStream[PdfNames.Height] = new PdfCosNumber(value);
            }
        }

        #endregion
    }

    public class PdfXLJpegImage : PdfImage
    {
        /// <summary>
        /// Creates PdfImage object from XL JPEG image source stream.
        /// </summary>
        /// <param name="stream">XL JPEG image source stream.</param>
        public PdfXLJpegImage(Stream stream)
            : this(stream, false)
        {
        }

        /// <summary>
        /// Creates PdfImage object from XL JPEG image source stream.
        /// </summary>
        /// <param name="stream">XL JPEG image source stream.</param>
        /// <param name="disposeStream">Determines whether source image stream should be disposed.</param>
        public PdfXLJpegImage(Stream stream, bool disposeStream)
        {
            if (stream == null)
            {
                throw new System.ArgumentNullException("stream");
            }
            LoadImage(stream, disposeStream);
        }

        private void LoadImage(Stream stream, bool disposeStream)
        {
            // The header is read from the same stream that later supplies the image bytes, so its
            // position is saved here and restored after ReadHeader. The stream must therefore
            // support getting and setting Position.
            var streamPosition = stream.Position;

            var nativeStream = new PdfCallbackStream(stream, disposeStream);
            // WriteImageData is the only route by which the image bytes reach the output; nothing
            // is copied at construction.
            nativeStream.dataWriter += WriteImageData;

            ImageStream = nativeStream;

            ImageStream[PdfNames.Subtype] = PdfNames.Image;
            ImageStream[PdfNames.Filter] = PdfNames.DCTDecode;

            var jpegImage = new JpegDecoder(stream);
            jpegImage.ReadHeader();

            stream.Position = streamPosition;

            var decodeValue1 = 0;
            var decodeValue2 = 1;

            if (jpegImage.HasAdobeMarker && jpegImage.ComponentCount == 4)
            {
                decodeValue1 = 1;
                decodeValue2 = 0;
            }

            var decodeArray = new PdfCosArray();
            for (var counter = 0; counter < jpegImage.ComponentCount; ++counter)
            {
                decodeArray.Add(new PdfCosNumber(decodeValue1));
                decodeArray.Add(new PdfCosNumber(decodeValue2));
            }

            ImageStream[PdfNames.Decode] = decodeArray;
            Orientation = (ImageOrientation)jpegImage.Orientation;


            Width = jpegImage.Width;
            Height = jpegImage.Height;

            ImageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(8);

            switch (jpegImage.ComponentCount)
            {
                case 1:
                    ColorSpace = new PdfGrayColorSpace();
                    break;
                case 4:
                    ColorSpace = new PdfCmykColorSpace();
                    break;
                case 3:
                    ColorSpace = new PdfRgbColorSpace();
                    break;
            }
        }

        #region Properties

        public override int Width
        {
            get
            {
                return ImageStream.GetInt(@"/Width", 0);
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("Width", "Width cannot be less than or equal to zero.");
                }

                ImageStream[PdfNames.Width] = new PdfCosNumber(value);
            }
        }

        public override int Height
        {
            get
            {
                return ImageStream.GetInt(@"/Height", 0);
            }
            set
            {
                if (value <= 0)
                {
                    throw new System.ArgumentOutOfRangeException("Height", "Height cannot be less than or equal to zero.");
                }

                ImageStream[PdfNames.Height] = new PdfCosNumber(value);
            }
        }

        #endregion

        /// <summary>
        /// Copies size bytes from the given stream to the context's output through its security
        /// handler, so any encryption happens while copying; size is narrowed to int for the call.
        /// </summary>
        private void WriteImageData(Stream stream, PdfWriteContext functionStream, long size)
        {
            functionStream.SecurityHandler.EncryptTo(stream, functionStream.OutputStream, (int) size, 0);
        }
    }
}
