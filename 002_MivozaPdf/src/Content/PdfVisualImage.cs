/*
 * Holds one image taken from a PDF page: its image XObject, an extracted pixel stream, its size
 * and placement, its color data and an optional soft mask or chroma key. Save writes the pixel
 * stream unchanged, or re-encodes it as TIFF or PNG, turning color spaces that the encoders cannot
 * take directly into RGB one pixel at a time. The PNG path merges a matching soft mask or a chroma
 * key into an alpha channel. MaskArea and MaskLine zero pixel bytes directly in the in-memory
 * buffer, picking a routine by bits per pixel. After a save, the stream positions are put back to
 * zero so the same image can be read again.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Imaging.Png;
using Mivoza.Pdf.Imaging.Tiff;

namespace Mivoza.Pdf.Content
{
    /// <summary>
    /// Class PdfVisualImage.
    /// </summary>
    public class PdfVisualImage
    {
        /// <summary>
        /// The _xi
        /// </summary>
        private PdfCosStream _xi;
        /// <summary>
        /// The _is mask
        /// </summary>
        private Boolean _isMask;
        /// <summary>
        /// The _format
        /// </summary>
        private PdfVisualImageFormat _format;
        /// <summary>
        /// The _width
        /// </summary>
        private Int32 _width;
        /// <summary>
        /// The _height
        /// </summary>
        private Int32 _height;
        /// <summary>
        /// The _display width
        /// </summary>
        private Double _displayWidth;
        /// <summary>
        /// The _display height
        /// </summary>
        private Double _displayHeight;
        /// <summary>
        /// The _dpi x
        /// </summary>
        private Double _dpiX;
        /// <summary>
        /// The _dpi y
        /// </summary>
        private Double _dpiY;
        /// <summary>
        /// The _sz image identifier
        /// </summary>
        private String _szImageID;
        /// <summary>
        /// The _image corners
        /// </summary>
        private PdfPoint[] _imageCorners;
        /// <summary>
        /// The _image stream
        /// </summary>
        private PdfStream _imageStream;
        /// <summary>
        /// The _mask
        /// </summary>
        private PdfVisualImage _mask;
        /// <summary>
        /// The _dw do chromakey mask.
        /// </summary>
        private Int32[] _dwDoChromakeyMask;
        /// <summary>
        /// The _bits per component
        /// </summary>
        private Int32 _bitsPerComponent;
        /// <summary>
        /// The _color space
        /// </summary>
        private PdfColorSpace _colorSpace;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfVisualImage"/> class.
        /// </summary>
        internal PdfVisualImage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfVisualImage" /> class.
        /// </summary>
        /// <param name="source">The source.</param>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfVisualImage(PdfVisualImage source)
        {
            // The copy shares the XObject, the corner array, the color space and the chroma key
            // array with the source, since these are assigned by reference; only the pixel stream
            // goes through Clone.
            _xi = source._xi;
            _isMask = source._isMask;
            _format = source._format;
            _width = source._width;
            _height = source._height;
            _displayWidth = source._displayWidth;
            _displayHeight = source._displayHeight;
            _dpiX = source._dpiX;
            _dpiY = source._dpiY;
            _szImageID = source._szImageID;
            _imageCorners = source._imageCorners;
            _imageStream = source._imageStream != null ? source._imageStream.Clone() : null;
            _bitsPerComponent = source._bitsPerComponent;
            _colorSpace = source._colorSpace;
            _dwDoChromakeyMask = source._dwDoChromakeyMask;

            if (source._mask != null)
            {
                // The mask is copied through this same constructor, so its pixel stream is passed
                // through Clone as well and is not the source mask's instance.
                _mask = new PdfVisualImage(source._mask);
            }
        }

        /// <summary>
        /// Gets or sets the xobject.
        /// </summary>
        /// <value>The xobject.</value>
        internal PdfCosStream ImageXObject
        {
            get
            {
                return _xi;
            }
            set
            {
                _xi = value;
            }
        }

        /// <summary>
        /// Gets or sets a boolean value specifying whether the image is an image mask.
        /// </summary>
        /// <value><c>true</c> if this instance is image mask; otherwise, <c>false</c>.</value>
        public Boolean IsImageMask
        {
            get
            {
                return _isMask;
            }
            internal set
            {
                _isMask = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [interpolate].
        /// </summary>
        /// <value><c>true</c> if [interpolate]; otherwise, <c>false</c>.</value>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public Boolean Interpolate
        {
            get
            {
                var interpolate = false;

                // The /Interpolate entry is read from the XObject on each call; if it is missing
                // or not a boolean, the result is false. _xi must be set, or the indexer call
                // throws.
                var interpolateValue = _xi[PdfNames.Interpolate] as PdfCosBoolean;
                if (interpolateValue != null)
                {
                    interpolate = interpolateValue.Value;
                }

                return interpolate;
            }
        }

        /// <summary>
        /// Gets the type of the image.
        /// </summary>
        /// <value>The type of the image.</value>
        public PdfVisualImageFormat ImageFormat
        {
            get
            {
                return _format;
            }
            internal set
            {
                _format = value;
            }
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        public Int32 Width
        {
            get
            {
                return _width;
            }
            internal set
            {
                _width = value;
            }
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        public Int32 Height
        {
            get
            {
                return _height;
            }
            internal set
            {
                _height = value;
            }
        }

        /// <summary>
        /// Gets the display width.
        /// </summary>
        /// <value>The display width.</value>
        public Double DisplayWidth
        {
            get
            {
                return _displayWidth;
            }
            internal set
            {
                _displayWidth = value;
            }
        }

        /// <summary>
        /// Gets the display height.
        /// </summary>
        /// <value>The display height.</value>
        public Double DisplayHeight
        {
            get
            {
                return _displayHeight;
            }
            internal set
            {
                _displayHeight = value;
            }
        }

        /// <summary>
        /// Gets the DPI x.
        /// </summary>
        /// <value>The DPI x.</value>
        public Double DpiX
        {
            get
            {
                return _dpiX;
            }
            internal set
            {
                _dpiX = value;
            }
        }

        /// <summary>
        /// Gets the DPI y.
        /// </summary>
        /// <value>The DPI y.</value>
        public Double DpiY
        {
            get
            {
                return _dpiY;
            }
            internal set
            {
                _dpiY = value;
            }
        }

        /// <summary>
        /// Gets the image ID.
        /// </summary>
        /// <value>The image ID.</value>
        public String ImageID
        {
            get
            {
                return _szImageID;
            }
            internal set
            {
                _szImageID = value;
            }
        }

        /// <summary>
        /// Gets the image corners.
        /// </summary>
        /// <value>The image corners.</value>
        public PdfPoint[] ImageCorners
        {
            get
            {
                return _imageCorners;
            }
            internal set
            {
                // Display size is derived from the corners: width is the distance from corner 0 to
                // corner 1, and height is the distance from corner 0 to corner 3. Corner 2 is not
                // used. For example, corners (0,0), (200,0), (200,100), (0,100) give a width of
                // 200 and a height of 100. The array needs at least four points.
                _imageCorners = value;
                _displayWidth = Math.Sqrt((_imageCorners[0].X - _imageCorners[1].X) * (_imageCorners[0].X - _imageCorners[1].X) +
                                          (_imageCorners[0].Y - _imageCorners[1].Y) * (_imageCorners[0].Y - _imageCorners[1].Y));
                _displayHeight = Math.Sqrt((_imageCorners[0].X - _imageCorners[3].X) * (_imageCorners[0].X - _imageCorners[3].X) +
                                           (_imageCorners[0].Y - _imageCorners[3].Y) * (_imageCorners[0].Y - _imageCorners[3].Y));
            }
        }

        /// <summary>
        /// Gets or sets the image stream.
        /// </summary>
        /// <value>The image stream.</value>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public PdfStream ImageStream
        {
            get
            {
                return _imageStream;
            }
            set
            {
                _imageStream = value;
            }
        }

        /// <summary>
        /// Gets the mask.
        /// </summary>
        /// <value>The mask.</value>
        public PdfVisualImage Mask
        {
            get
            {
                return _mask;
            }
            internal set
            {
                _mask = value;
            }
        }

        /// <summary>
        /// Gets the chromakey mask.
        /// </summary>
        /// <value>The chromakey mask.</value>
        public Int32[] ChromaKeyMask
        {
            get
            {
                return _dwDoChromakeyMask;
            }
            internal set
            {
                _dwDoChromakeyMask = value;
            }
        }

        /// <summary>
        /// Gets the bits per component.
        /// </summary>
        /// <value>The bits per component.</value>
        public Int32 BitsPerComponent
        {
            get
            {
                return _bitsPerComponent;
            }
            internal set
            {
                _bitsPerComponent = value;
            }
        }

        /// <summary>
        /// Gets the color space.
        /// </summary>
        /// <value>The color space.</value>
        public PdfColorSpace ColorSpace
        {
            get
            {
                return _colorSpace;
            }
            internal set
            {
                _colorSpace = value;
            }
        }

        /// <summary>
        /// Saves the image in the specified format.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="imageSaveFormat">The image save format.</param>
        /// <exception cref="System.InvalidOperationException">
        /// Image data has not been extracted for this image.
        /// or
        /// JPEG2000 images can be saved only in JPEG2000 format (PdfEmbeddedImageSaveFormat.Native).
        /// </exception>
        public void Save(Stream stream, PdfVisualImageSaveFormat imageSaveFormat)
        {
            // Both checks run before any bytes are written, so a rejected call leaves the output
            // stream untouched.
            if (_imageStream == null)
            {
                throw new InvalidOperationException("Image data has not been extracted for this image.");
            }

            // A JPEG2000 image can only go out as Raw; TIFF and PNG are refused for it.
            if (_format == PdfVisualImageFormat.Jpeg2000 && imageSaveFormat != PdfVisualImageSaveFormat.Raw)
            {
                throw new InvalidOperationException("JPEG2000 images can be saved only in JPEG2000 format (PdfEmbeddedImageSaveFormat.Native).");
            }

            // Raw copies _imageStream exactly as it is stored, without passing it through any
            // encoder.
            if (imageSaveFormat == PdfVisualImageSaveFormat.Raw)
            {
                _imageStream.WriteTo(stream);
            }
            else
            {
                PdfStream imageStream = _imageStream;

                // For JPEG, the pixels for TIFF/PNG come from decoding the XObject again with
                // PdfImageDecoder.DecodeImage. _imageStream itself is left unchanged.
                if (_format == PdfVisualImageFormat.Jpeg)
                {
                    // The temporary image is used only for its pixel stream and is dropped after
                    // this call.
                    var tempImage = PdfImageDecoder.DecodeImage(_xi, true);
                    imageStream = tempImage._imageStream;
                }

                switch (imageSaveFormat)
                {
                    case PdfVisualImageSaveFormat.Raw:
                        imageStream.WriteTo(stream);
                        break;
                    case PdfVisualImageSaveFormat.Tiff:
                        SaveAsTiff(imageStream, stream);
                        break;
                    case PdfVisualImageSaveFormat.Png:
                        SaveAsPng(imageStream, stream);
                        break;
                }
            }

            // Putting the position back to zero lets a later Save read _imageStream from its first
            // byte again.
            _imageStream.Position = 0;
        }

        /// <summary>
        /// Saves the image in TIFF format.
        /// </summary>
        /// <param name="imageStream">The image stream.</param>
        /// <param name="outputStream">The output stream.</param>
        private void SaveAsTiff(PdfStream imageStream, Stream outputStream)
        {
            // A 1-bit image with no color space, or with a gray one, takes the CCITT path. Its
            // pixels are first compressed by CcittEncoder, and that output is then wrapped in a
            // TIFF.
            if (_bitsPerComponent == 1 && (_colorSpace == null || (_colorSpace != null && _colorSpace.Type == PdfColorSpaceType.Gray)))
            {
                var tiffCcittEncoder = new CcittEncoder(_width, _height, imageStream);
                var outputCcittStream = tiffCcittEncoder.Encode();

                tiffCcittEncoder = null;

                // These are TIFF photometric values: 1 means black is zero and 0 means white is
                // zero. The default is 1.
                short photometricInterpretation = 1;
                // When /ImageMask is present it decides alone: true gives 0. /DecodeParms is
                // looked at only when /ImageMask is missing.
                if (_xi[PdfNames.ImageMask] != null)
                {
                    var isMask = _xi.GetBool("/ImageMask", false);
                    photometricInterpretation = (short)(isMask ? 0 : 1);
                }
                else
                {
                    // Only a direct dictionary is read here. Any other value for /DecodeParms
                    // makes the cast give null, so the value stays at 1.
                    var decodeParmsDict = _xi[PdfNames.DecodeParms] as PdfCosDictionary;
                    if (decodeParmsDict != null)
                    {
                        var blackIs1 = decodeParmsDict.GetBool("/BlackIs1", false);
                        // If /BlackIs1 is true, a set bit means black, so TIFF value 0 (white is
                        // zero) is written.
                        photometricInterpretation = (short)(blackIs1 ? 0 : 1);
                    }
                }

                var tiffEncoder = new TiffEncoder(_width, _height, outputCcittStream);

                tiffEncoder.BitsPerComponent = _bitsPerComponent;
                tiffEncoder.PhotometricInterpretation = photometricInterpretation;
                tiffEncoder.Encode(outputStream);
            }
            else
            {
                // For the other cases the pixel stream goes to TiffEncoder unchanged, and the TIFF
                // photometric value is picked from the color space type.
                var tiffEncoder = new TiffEncoder(_width, _height, imageStream);
                tiffEncoder.BitsPerComponent = _bitsPerComponent;

                switch (_colorSpace.Type)
                {
                    case PdfColorSpaceType.Rgb:
                    case PdfColorSpaceType.CalRgb:
                        // TIFF photometric values used here: 2 is RGB, 1 is black-is-zero gray, 3
                        // is palette and 5 is separated (CMYK).
                        tiffEncoder.PhotometricInterpretation = 2;
                        break;
                    case PdfColorSpaceType.Gray:
                    case PdfColorSpaceType.CalGray:
                        tiffEncoder.PhotometricInterpretation = 1;
                        break;
                    case PdfColorSpaceType.Indexed:
                        tiffEncoder.PhotometricInterpretation = 3;
                        ((PdfIndexedColorSpace)_colorSpace).Init();
                        tiffEncoder.Palette = ((PdfIndexedColorSpace)_colorSpace).RgbColorTable;
                        break;
                    case PdfColorSpaceType.Cmyk:
                        tiffEncoder.PhotometricInterpretation = 5;
                        break;
                    // Any other color space is turned into RGB one pixel at a time. Each pixel is
                    // read as ColorComponentCount bytes, each byte is scaled to 0..1 by dividing
                    // by 255, and ConvertToRgb writes 3 bytes. For example, a 3-component pixel
                    // with bytes 255, 51, 0 is passed as 1.0, 0.2, 0.0.
                    default:
                        var rgbBlockStream = new PdfBlockStream();

                        var rgbOutputArray = new Byte[3];
                        var dataArray = new Byte[_colorSpace.ColorComponentCount];
                        var doubleDataArray = new Double[_colorSpace.ColorComponentCount];

                        for (Int32 j = 0; j < _height; j++)
                        {
                            for (Int32 i = 0; i < _width; i++)
                            {
                                imageStream.Read(dataArray, 0, dataArray.Length);

                                for (Int32 comp = 0; comp < doubleDataArray.Length; comp++)
                                {
                                    doubleDataArray[comp] = dataArray[comp] / 255.0;
                                }

                                _colorSpace.ConvertToRgb(doubleDataArray, 0, rgbOutputArray, 0);
                                rgbBlockStream.Write(rgbOutputArray, 0, 3);
                            }
                        }

                        // The RGB stream is rewound so the encoder reads it from its first pixel.
                        rgbBlockStream.Position = 0;

                        tiffEncoder.Input = rgbBlockStream;
                        // The new input is 3-byte RGB, so the photometric value is set to 2 to
                        // match it.
                        tiffEncoder.PhotometricInterpretation = 2;

                        break;
                }

                tiffEncoder.Encode(outputStream);
            }
        }

        /// <summary>
        /// Saves image in PNG.
        /// </summary>
        /// <param name="imageStream">The image stream.</param>
        /// <param name="outputStream">The output stream.</param>
        private void SaveAsPng(PdfStream imageStream, Stream outputStream)
        {
            // indexedColorOutput is set whenever per-pixel transparency is available, either from
            // a soft mask or from a chroma key.
            Boolean indexedColorOutput = false;
            PdfStream maskStream = null;

            // A soft mask is used only when it has the same width and height and 8 bits per
            // component, so there is exactly one alpha byte per pixel. It is rewound first,
            // because an earlier save may have moved its position.
            if (_mask != null && _mask.Width == Width && _mask.Height == Height && _mask.BitsPerComponent == 8)
            {
                maskStream = _mask._imageStream;
                maskStream.Position = 0;
                indexedColorOutput = true;
            }

            // The chroma key needs at least six entries: a min and max for each of the three
            // components.
            if (_dwDoChromakeyMask != null && _dwDoChromakeyMask.Length >= 6)
            {
                indexedColorOutput = true;
            }

            // Null, RGB, gray and indexed color spaces go to PngEncoder directly. Every other
            // color space is converted to RGB in the else branch.
            if (_colorSpace == null || _colorSpace.Type == PdfColorSpaceType.Rgb || _colorSpace.Type == PdfColorSpaceType.CalRgb || _colorSpace.Type == PdfColorSpaceType.Gray || _colorSpace.Type == PdfColorSpaceType.CalGray || _colorSpace.Type == PdfColorSpaceType.Indexed)
            {
                if (_colorSpace != null)
                {
                    if (indexedColorOutput)
                    {
                        // Alpha is merged only for RGB and CalRGB here. Gray and indexed images
                        // that have a mask or chroma key are encoded without alpha.
                        if (_colorSpace.Type == PdfColorSpaceType.Rgb || _colorSpace.Type == PdfColorSpaceType.CalRgb)
                        {
                            var rgbaDataArray = new Byte[4];
                            imageStream.Position = 0;

                            var rgbaBlockStream = new PdfBlockStream();

                            // There is one iteration per pixel, and each reads 3 bytes, so one
                            // byte per component is assumed. For example, a 2x2 image reads 12
                            // bytes and writes 16 RGBA bytes.
                            Int32 len = _width * _height;

                            for (Int32 i = 0; i < len; i++)
                            {
                                imageStream.Read(rgbaDataArray, 0, 3);

                                if (maskStream != null)
                                {
                                    // With a soft mask, the next mask byte becomes the alpha value
                                    // of this pixel.
                                    rgbaDataArray[3] = (Byte)maskStream.ReadByte();
                                }
                                else
                                {
                                    Byte alpha = 255;

                                    // A pixel becomes fully transparent only when each of R, G and
                                    // B lies inside its inclusive range: [0]..[1], [2]..[3] and
                                    // [4]..[5]. For example, the key {250,255,0,5,250,255} makes
                                    // (255,0,255) transparent but leaves (255,10,255) opaque.
                                    if (rgbaDataArray[0] >= _dwDoChromakeyMask[0] && rgbaDataArray[0] <= _dwDoChromakeyMask[1] && rgbaDataArray[1] >= _dwDoChromakeyMask[2] && rgbaDataArray[1] <= _dwDoChromakeyMask[3] && rgbaDataArray[2] >= _dwDoChromakeyMask[4] && rgbaDataArray[2] <= _dwDoChromakeyMask[5])
                                    {
                                        alpha = 0;
                                    }

                                    rgbaDataArray[3] = alpha;
                                }

                                rgbaBlockStream.Write(rgbaDataArray, 0, rgbaDataArray.Length);
                            }

                            rgbaBlockStream.Position = 0;
                            // From here on, the encoder reads the RGBA stream instead of the
                            // original pixels.
                            imageStream = rgbaBlockStream;
                        }
                    }
                }

                var pngEncoder = new PngEncoder(_width, _height, imageStream);
                pngEncoder.BitsPerComponent = _bitsPerComponent;

                if (_colorSpace == null)
                {
                    // An image without a color space is encoded as gray.
                    pngEncoder.ColorSpaceType = PdfColorSpaceType.Gray;
                }
                else
                {
                    pngEncoder.ColorSpaceType = _colorSpace.Type;
                    if (_colorSpace.Type == PdfColorSpaceType.Indexed)
                    {
                        ((PdfIndexedColorSpace)_colorSpace).Init();
                        pngEncoder.Palette = ((PdfIndexedColorSpace)_colorSpace).RgbColorTable;
                    }
                }

                pngEncoder.Encode(outputStream);
            }
            else
            {
                // Other color spaces are converted to RGB, 3 bytes per pixel, plus a 4th byte when
                // a soft mask matched. A chroma key is not used on this path.
                var rgbBlockStream = new PdfBlockStream();

                Int32 rgbLen = 3;
                if (maskStream != null)
                {
                    rgbLen = rgbLen + 1;
                }

                // ConvertToRgb fills bytes 0 to 2, which leaves index 3 free for the alpha byte
                // from the mask.
                var rgbDataArray = new Byte[rgbLen];
                var dataArray = new Byte[_colorSpace.ColorComponentCount];
                var doubleDataArray = new Double[_colorSpace.ColorComponentCount];

                for (Int32 j = 0; j < _height; j++)
                {
                    for (Int32 i = 0; i < _width; i++)
                    {
                        imageStream.Read(dataArray, 0, dataArray.Length);

                        for (Int32 comp = 0; comp < doubleDataArray.Length; comp++)
                        {
                            // Each input byte is scaled to 0..1 before conversion; for example,
                            // 128 becomes about 0.502.
                            doubleDataArray[comp] = dataArray[comp] / 255.0;
                        }

                        _colorSpace.ConvertToRgb(doubleDataArray, 0, rgbDataArray, 0);
                        if (maskStream != null)
                        {
                            rgbDataArray[3] = (Byte)maskStream.ReadByte();
                        }

                        rgbBlockStream.Write(rgbDataArray, 0, rgbDataArray.Length);
                    }
                }

                rgbBlockStream.Position = 0;

                var pngEncoder = new PngEncoder(_width, _height, rgbBlockStream);
                pngEncoder.BitsPerComponent = _bitsPerComponent;
                pngEncoder.Encode(outputStream);
            }

            if (maskStream != null)
            {
                // The mask stream is rewound so the mask can be read again by a later save,
                // including one of the mask itself.
                maskStream.Position = 0;
            }
        }

        /// <summary>
        /// Clears the image.
        /// </summary>
        internal void Clear()
        {
            // Every byte of the backing buffer is zeroed. _imageStream must be a PdfMemoryStream,
            // or the cast gives null and the next line throws.
            PdfMemoryStream imageStream = _imageStream as PdfMemoryStream;
            Array.Clear(imageStream.Buffer, 0, imageStream.Buffer.Length);
        }

        /// <summary>
        /// Masks the image area.
        /// </summary>
        /// <param name="x1">The x1.</param>
        /// <param name="y1">The y1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y2">The y2.</param>
        internal void MaskArea(Int32 x1, Int32 y1, Int32 x2, Int32 y2)
        {
            // Both ranges are inclusive. For example, x from 2 to 5 and y from 10 to 11 mask 8
            // pixels. If y1 is greater than y2, nothing is masked, because only x is swapped
            // later.
            for (int j = y1; j <= y2; j++)
            {
                MaskLine(x1, x2, j);
            }
        }

        /// <summary>
        /// Masks a horizontal line.
        /// </summary>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y">The y.</param>
        internal void MaskLine(Int32 x1, Int32 x2, Int32 y)
        {
            // An x2 of -1 means there is nothing to mask on this line; the method returns before
            // any swap or index math.
            if (x2 == -1)
            {
                return;
            }

            // After the swap x1 <= x2, so (5,2) masks the same pixels as (2,5).
            if (x2 < x1)
            {
                // swap
                Int32 temp = x2;
                x2 = x1;
                x1 = temp;
            }

            // Bits per pixel is bits per component times the number of components. For example,
            // 1-bit gray gives 1, 8-bit gray gives 8, 8-bit RGB gives 24 and 8-bit CMYK gives 32.
            // Other results, such as 4-bit gray (4) or 16-bit RGB (48), throw.
            Int32 bits = _bitsPerComponent * _colorSpace.ColorComponentCount;
            switch (bits)
            {
                case 1:
                    MaskLine1Bit(x1, x2, y);
                    break;
                case 8:
                    MaskLine8Bit(x1, x2, y);
                    break;
                case 24:
                    MaskLine24Bit(x1, x2, y);
                    break;
                case 32:
                    MaskLine32Bit(x1, x2, y);
                    break;
                default:
                    throw new PdfUnsupportedDataException("Image format not supported for redaction.");
            }
        }

        /// <summary>
        /// Hides vector on a 1-bit image.
        /// </summary>
        /// <param name="xa">The xa.</param>
        /// <param name="xb">The xb.</param>
        /// <param name="y">The y.</param>
        private void MaskLine1Bit(Int32 xa, Int32 xb, Int32 y)
        {
            // Each row is padded to a whole byte, and the leftmost pixel sits in the high bit. For
            // example, a width of 20 gives a row stride of 3 bytes.
            PdfMemoryStream imageStream = _imageStream as PdfMemoryStream;

            Int32 len = xb - xa + 1;
            Int32 rowStride = (_width + 7) / 8;

            // a is the byte that holds pixel xa, and b is its bit offset from the high end.
            // Example: width 20, xa 3, xb 12, y 2 gives len 10, a = 6 and b = 3.
            Int32 a = rowStride * y + xa / 8;
            Int32 b = xa % 8;

            Int32 o = imageStream.Buffer[a];
            // The first byte covers at most the 8 - b pixels left in it. In the example, n = 5 and
            // the mask is 0x1F, inverted, so pixels 3 to 7 are cleared and len drops to 5.
            Int32 n = Math.Min(len, 8 - b);

            Int32 mask = 0xFF >> b;
            mask <<= 8 - (b + n);
            mask = ~mask;

            imageStream.Buffer[a] = (Byte)(o & mask);
            a++;
            len -= n;

            // Whole bytes in the middle of the span are set to zero at once, eight pixels at a
            // time.
            while (len >= 8)
            {
                imageStream.Buffer[a] = 0;
                a++;
                len -= 8;
            }

            if (len > 0)
            {
                o = imageStream.Buffer[a];
                // The leftover pixels are the high bits of the last byte. In the example, len 5
                // keeps the low 3 bits and clears pixels 8 to 12.
                mask = ~(0xFF << 8 - len);
                o &= mask;
                imageStream.Buffer[a] = (Byte)o;
            }
        }

        /// <summary>
        /// Hides vector on an 8-bit gray image.
        /// </summary>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y1">The y1.</param>
        private void MaskLine8Bit(Int32 x1, Int32 x2, Int32 y1)
        {
            PdfMemoryStream imageStream = _imageStream as PdfMemoryStream;

            // Each pixel is one byte and rows are not padded, so the index is width * y + x. For
            // example, width 100, y 2 and x1 5 give offset 205.
            Int32 stride = _width * y1 + x1;
            for (int x = x1; x <= x2; ++x)
            {
                imageStream.Buffer[stride++] = 0;
            }
        }

        /// <summary>
        /// Hides vector on an 24-bit color image.
        /// </summary>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y1">The y1.</param>
        private void MaskLine24Bit(Int32 x1, Int32 x2, Int32 y1)
        {
            PdfMemoryStream imageStream = _imageStream as PdfMemoryStream;

            // Each pixel is 3 bytes and every component is set to zero. For example, width 100, y
            // 2 and x1 5 give a starting offset of 600 + 15 = 615.
            Int32 rowsize = _width * 3;
            Int32 stride = rowsize * y1 + 3 * x1;
            for (int x = x1; x <= x2; ++x)
            {
                imageStream.Buffer[stride++] = 0;
                imageStream.Buffer[stride++] = 0;
                imageStream.Buffer[stride++] = 0;
            }
        }

        /// <summary>
        /// Hides vector on an 32-bit color-plus-alpha image.
        /// </summary>
        /// <param name="x1">The x1.</param>
        /// <param name="x2">The x2.</param>
        /// <param name="y1">The y1.</param>
        private void MaskLine32Bit(Int32 x1, Int32 x2, Int32 y1)
        {
            PdfMemoryStream imageStream = _imageStream as PdfMemoryStream;

            // Each pixel is 4 bytes and all four are zeroed. For example, width 100, y 2 and x1 5
            // give a starting offset of 800 + 20 = 820.
            Int32 rowsize = _width * 4;
            Int32 stride = rowsize * y1 + 4 * x1;
            for (int x = x1; x <= x2; ++x)
            {
                imageStream.Buffer[stride++] = 0;
                imageStream.Buffer[stride++] = 0;
                imageStream.Buffer[stride++] = 0;
                imageStream.Buffer[stride++] = 0;
            }
        }
    }
}
