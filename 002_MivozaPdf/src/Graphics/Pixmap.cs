/*
 * Models an image as a PDF image object. PdfImage keeps a COS stream, and its properties write
 * their values straight into it; Orientation is the exception and is used only to swap width and
 * height. PdfAlternateImage wraps an image in an alternate-image dictionary.
 * PdfAlternateImageCollection keeps a COS array in step with its items. Assigning the collection
 * to PdfImage.AlternateImages places that same array in the stream, so later inserts and removals
 * show up in /Alternates.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf.Graphics
{
    public class PdfAlternateImage
    {
        private PdfCosDictionary _dictionary;
        private PdfImage _image;

        /// <summary>
        /// Goes through the Image setter, so a null image throws here as well.
        /// </summary>
        public PdfAlternateImage(PdfImage image)
        {
            _dictionary = new PdfCosDictionary();
            Image = image;
        }

        internal PdfCosDictionary CosDictionary => _dictionary;

        #region Properties

        public PdfImage Image
        {
            get
            {
                return _image;
            }
            set
            {
                if (value == null)
                {
                    throw new System.ArgumentNullException(nameof(Image));
                }

                _image = value;
                _dictionary[PdfNames.Image] = _image.ImageStream;
            }
        }

        public bool DefaultForPrinting
        {
            get
            {
                // Reads false when the entry is absent.
                return _dictionary.GetBool(@"/DefaultForPrinting", false);
            }
            set
            {
                _dictionary[PdfNames.DefaultForPrinting] = new PdfCosBoolean(value);
            }
        }

        #endregion
    }

    public class PdfAlternateImageCollection : System.Collections.ObjectModel.Collection<PdfAlternateImage>
    {
        /// <summary>
        /// Parallel COS array: slot i holds the dictionary of item i, kept in step by the overrides
        /// below.
        /// </summary>
        private PdfCosArray _array;

        public PdfAlternateImageCollection()
        {
            _array = new PdfCosArray();
        }

        internal PdfCosArray CosArray => _array;

        #region Overrides

        /// <summary>
        /// An alternate whose dictionary is already in the array is ignored without an exception,
        /// so adding the same object twice leaves one entry in both lists.
        /// </summary>
        protected override void InsertItem(int index, PdfAlternateImage alternateImage)
        {
            if (_array.IndexOf(alternateImage.CosDictionary) == -1)
            {
                base.InsertItem(index, alternateImage);
                _array.Insert(index, alternateImage.CosDictionary);
            }
        }

        /// <summary>
        /// Replaces both the item and the array slot at the same index.
        /// </summary>
        protected override void SetItem(int index, PdfAlternateImage alternateImage)
        {
            base.SetItem(index, alternateImage);
            _array[index] = alternateImage.CosDictionary;
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before base.RemoveItem so that its dictionary can then be removed
            // from the array by value.
            var alternateImage = this[index];
            base.RemoveItem(index);
            _array.Remove(alternateImage.CosDictionary);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _array.Clear();
        }

        #endregion
    }

    public class PdfImage
    {
        /// <summary>
        /// Backing stream for the image entries; subclasses may replace it through ImageStream
        /// while loading.
        /// </summary>
        private PdfCosStream _stream;
        private Pcl.ImageOrientation _controlConverter;
        protected PdfColorSpace colorSpace;
        private PdfImageMask _mask;
        private PdfAlternateImageCollection _alternateImages;
        private PdfMeasure _measure;
        private PdfPointData _pointData;

        internal PdfImage()
        {
            _stream = new PdfCosStream();
            _stream[PdfNames.Subtype] = PdfNames.Image;
            // Orientation starts as syncObjectAvailable, one of the four values for which
            // OrientedWidth returns Width unchanged.
            _controlConverter = Pcl.ImageOrientation.syncObjectAvailable;
        }

        internal PdfCosStream ImageStream
        {
            get
            {
                return _stream;
            }
            set
            {
                _stream = value;
            }
        }

        internal Pcl.ImageOrientation Orientation
        {
            get
            {
                return _controlConverter;
            }
            set
            {
                _controlConverter = value;
            }
        }

        /// <summary>
        /// For the four listed orientation values this returns Width, otherwise Height;
        /// OrientedHeight below is its opposite, so the two swap width and height for the remaining
        /// orientations.
        /// </summary>
        internal int OrientedWidth
        {
            get
            {
                if (_controlConverter == Pcl.ImageOrientation.syncObjectAvailable ||
                    _controlConverter == Pcl.ImageOrientation.outputLength ||
                    _controlConverter == Pcl.ImageOrientation.namesEnabled ||
                    _controlConverter == Pcl.ImageOrientation.parentFilter)
                {
                    return Width;
                }

                return Height;
            }
        }

        internal int OrientedHeight
        {
            get
            {
                if (_controlConverter == Pcl.ImageOrientation.syncObjectAvailable ||
                    _controlConverter == Pcl.ImageOrientation.outputLength ||
                    _controlConverter == Pcl.ImageOrientation.namesEnabled ||
                    _controlConverter == Pcl.ImageOrientation.parentFilter)
                {
                    return Height;
                }

                return Width;
            }
        }

        public PdfCosDictionary CosDictionary => _stream;

        #region Properties

        /// <summary>
        /// The base getter reads /Width, giving 0 if it is absent, and the base setter discards the
        /// value; image types that support sizing override both.
        /// </summary>
        public virtual int Width
        {
            get
            {
                return _stream.GetInt(@"/Width", 0);
            }
            set
            {
            }
        }

        public virtual int Height
        {
            get
            {
                return _stream.GetInt(@"/Height", 0);
            }
            set
            {
            }
        }

        public bool Interpolate
        {
            get
            {
                return _stream.GetBool(@"/Interpolate", false);
            }
            set
            {
                _stream[PdfNames.Interpolate] = new PdfCosBoolean(value);
            }
        }

        public PdfColorSpace ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                // The getter returns the object kept in the field, while /ColorSpace holds its COS
                // form from CosColorSpace; a null value writes null under the key.
                colorSpace = value;
                if (colorSpace != null)
                {
                    ImageStream[PdfNames.ColorSpace] = colorSpace.CosColorSpace;
                }
                else
                {
                    ImageStream[PdfNames.ColorSpace] = null;
                }
            }
        }

        public int BitsPerComponent
        {
            get
            {
                return ImageStream.GetInt(@"/BitsPerComponent", 0);
            }
            set
            {
                // Only 1, 2, 4, 8 and 16 are accepted, so 12, for example, throws. The getter
                // returns 0 when the entry is absent.
                if (value != 1 && value != 2 && value != 4 && value != 8 && value != 16)
                {
                    throw new System.ArgumentOutOfRangeException("BitsPerComponent",
                                                                 "BitsPerComponent must be 1, 2, 4, 8 or 16.");
                }

                ImageStream[PdfNames.BitsPerComponent] = new PdfCosNumber(value);
            }
        }

        public PdfImageMask Mask
        {
            get
            {
                return _mask;
            }
            set
            {
                // Both keys are cleared first so that switching between a soft mask and any other
                // mask leaves no stale entry; assigning null just clears them.
                _stream[PdfNames.Mask] = null;
                _stream[PdfNames.SMask] = null;

                _mask = value;

                if (_mask != null)
                {
                    var maskObject = _mask.CreateMaskObject();
                    if (maskObject != null)
                    {
                        // PdfSoftMask derives from PdfStencilMask, so it must be tested first;
                        // soft masks are stored under /SMask unchanged.
                        var softMask = _mask as PdfSoftMask;
                        if (softMask != null)
                        {
                            _stream[PdfNames.SMask] = maskObject;
                        }
                        else
                        {
                            // A stencil mask stream gets /ImageMask set true and its /ColorSpace
                            // cleared before being stored as /Mask; a color-key array is stored as
                            // /Mask unchanged.
                            var streamObject = maskObject as PdfCosStream;
                            if (streamObject != null)
                            {
                                streamObject[PdfNames.ImageMask] = new PdfCosBoolean(true);
                                streamObject[PdfNames.ColorSpace] = null;
                            }
                            _stream[PdfNames.Mask] = maskObject;
                        }
                    }
                }
            }
        }

        public PdfAlternateImageCollection AlternateImages
        {
            get
            {
                return _alternateImages;
            }
            set
            {
                // The collection's own array object is stored, so items added to the collection
                // later also appear in /Alternates.
                _alternateImages = value;

                if (_alternateImages == null)
                {
                    _stream[PdfNames.Alternates] = null;
                }
                else
                {
                    _stream[PdfNames.Alternates] = _alternateImages.CosArray;
                }
            }
        }

        public PdfMeasure Measure
        {
            get
            {
                return _measure;
            }
            set
            {
                // Null clears /Measure; otherwise the measure's dictionary is stored under it.
                _measure = value;
                if (_measure != null)
                {
                    _stream[PdfNames.Measure] = _measure.CosDictionary;
                }
                else
                {
                    _stream[PdfNames.Measure] = null;
                }
            }
        }

        public PdfPointData PointData
        {
            get
            {
                return _pointData;
            }
            set
            {
                // Follows the same pattern as Measure, for the /PtData entry.
                _pointData = value;

                if (_pointData != null)
                {
                    _stream[PdfNames.PtData] = _pointData.CosDictionary;
                }
                else
                {
                    _stream[PdfNames.PtData] = null;
                }
            }
        }

        #endregion
    }
}
