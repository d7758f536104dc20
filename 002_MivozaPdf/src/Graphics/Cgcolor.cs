/*
 * Image masks become the PDF objects that PdfImage.Mask stores. A color-key mask becomes an array
 * of number ranges, while stencil and soft masks reuse the image stream of a source PdfImage. Each
 * subclass overrides CreateMaskObject, which the Mask setter in PdfImage calls on assignment
 * before picking the /Mask or /SMask key by the mask's type. The stencil and soft mask
 * constructors change the source image itself (its color space and stream entries), so the mask
 * and that image share one stream.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Base of all image masks. A null mask object from CreateMaskObject means the image gets no
    /// mask entry.
    /// </summary>
    public abstract class PdfImageMask
    {
        public PdfImageMask()
        {
        }

        internal virtual PdfCosObject CreateMaskObject()
        {
            return null;
        }
    }

    public class PdfColorMask : PdfImageMask
    {
        private PdfColor _startColor;
        private PdfColor _endColor;

        /// <summary>
        /// Both ends start as the same white color, so until changed the key range covers only that
        /// one color.
        /// </summary>
        public PdfColorMask()
        {
            _startColor = new PdfRgbColor(255, 255, 255);
            _endColor = new PdfRgbColor(255, 255, 255);
        }

        public PdfColorMask(PdfColor startColor, PdfColor endColor)
        {
            _startColor = startColor;
            _endColor = endColor;
        }

        #region Properties

        public PdfColor StartColor
        {
            get
            {
                return _startColor;
            }
            set
            {
                _startColor = value;
            }
        }

        public PdfColor EndColor
        {
            get
            {
                return _endColor;
            }
            set
            {
                _endColor = value;
            }
        }

        #endregion

        /// <summary>
        /// Builds the color-key array by interleaving the two colors component by component:
        /// [start0 end0 start1 end1 ...]. If either color is null, no array is built and null is
        /// returned. If the colors have different component counts, only as many pairs as the
        /// shorter color has are written.
        /// </summary>
        internal override PdfCosObject CreateMaskObject()
        {
            var maskArray = (PdfCosArray)null;

            if (_startColor != null && _endColor != null)
            {
                var startComponents = _startColor.Components; //start color
                // For RGB colors each component is scaled by 255 and rounded half up, e.g. a
                // component of 0.5 gives (int)(127.5 + 0.5) = 128. Colors in other color spaces
                // are written with their raw component values.
                if (_startColor.ColorSpace.Type == PdfColorSpaceType.Rgb)
                {
                    startComponents = new double[]
                                   {
                                       (int) (startComponents[0]*255 + 0.5),
                                       (int) (startComponents[1]*255 + 0.5),
                                       (int) (startComponents[2]*255 + 0.5)
                                   };
                }

                var endComponents = _endColor.Components; //end color
                if (_endColor.ColorSpace.Type == PdfColorSpaceType.Rgb)
                {
                    endComponents = new double[]
                                     {
                                         (int) (endComponents[0]*255 + 0.5),
                                         (int) (endComponents[1]*255 + 0.5),
                                         (int) (endComponents[2]*255 + 0.5)
                                     };
                }

                maskArray = new PdfCosArray();
                for (int count = Math.Min(startComponents.Length, endComponents.Length), j = 0; j < count; j++)
                {
                    maskArray.Add(new PdfCosNumber(startComponents[j]));
                    maskArray.Add(new PdfCosNumber(endComponents[j]));
                }
            }

            return maskArray;
        }
    }

    /// <summary>
    /// Holds the mask stream taken from a source image; PdfSoftMask reuses both the field and the
    /// CreateMaskObject override.
    /// </summary>
    public class PdfStencilMask : PdfImageMask
    {
        protected PdfCosStream maskObject;

        /// <summary>
        /// Lets PdfSoftMask run its own checks instead of the 1-bit checks in the public
        /// constructor.
        /// </summary>
        protected PdfStencilMask()
        {
        }

        public PdfStencilMask(PdfImage sourceImage)
        {
            if (sourceImage == null)
            {
                throw new ArgumentNullException("Source image cannot be null.");
            }

            if (sourceImage.ColorSpace == null)
            {
                throw new ArgumentNullException("Source image colorspace cannot be null.");
            }

            // The product of bits and components must be exactly 1, so only 1-bit single-component
            // images pass; a 1-bit RGB image gives 1 × 3 = 3 and throws.
            if (sourceImage.BitsPerComponent*sourceImage.ColorSpace.ColorComponentCount != 1)
            {
                throw new ArgumentOutOfRangeException("image", "Stencil masks can be created only from 1bpp images.");
            }

            // The source image is changed in place: its color space becomes gray, /ImageMask is
            // set true, and the mask object is that image's own stream rather than a copy.
            sourceImage.ColorSpace = new PdfGrayColorSpace();
            sourceImage.ImageStream[PdfNames.ImageMask] = new PdfCosBoolean(true);
            maskObject = sourceImage.ImageStream;
        }

        internal override PdfCosObject CreateMaskObject()
        {
            return maskObject;
        }
    }

    public class PdfSoftMask : PdfStencilMask
    {
        public PdfSoftMask(PdfImage sourceImage)
        {
            if (sourceImage == null)
            {
                throw new ArgumentNullException("Source image cannot be null.");
            }

            if (sourceImage.ColorSpace == null)
            {
                throw new ArgumentNullException("Source image colorspace cannot be null.");
            }

            // Requires exactly 8 bits and one component; an 8-bit RGB image passes the bit check
            // but fails the component check.
            if (sourceImage.BitsPerComponent != 8 || sourceImage.ColorSpace.ColorComponentCount != 1)
            {
                throw new ArgumentOutOfRangeException("sourceImage", "Soft masks can be created only from 8bpp images.");
            }

            sourceImage.ColorSpace = new PdfGrayColorSpace();
            // No /ImageMask flag is set here; the Mask setter in PdfImage stores soft masks under
            // /SMask and adds /ImageMask only for non-soft stream masks.
            maskObject = sourceImage.ImageStream;
        }
    }
}
