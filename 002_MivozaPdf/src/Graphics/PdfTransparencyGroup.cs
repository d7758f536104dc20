using System.Linq;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents a Transparency Group XObject.
    /// </summary>
    public class PdfTransparencyGroup : PdfGroupXObject
    {
        /// <summary>
        /// Cached colour space; it is kept in step with the /CS entry only when set through
        /// ColorSpace.
        /// </summary>
        private PdfColorSpace groupColorSpace;

        /// <summary>
        /// Initializes a new instance of the PdfTransparencyGroup class.
        /// </summary>
        public PdfTransparencyGroup()
        {
            // The base constructor has already set /Type /Group; this adds the transparency
            // subtype.
            this.cosGroup[PdfNames.S] = PdfNames.Transparency;
        }

        internal PdfTransparencyGroup(PdfCosDictionary cosDictionary)
            : base(cosDictionary)
        {
            PdfCosObject cosColorSpace = cosDictionary[PdfNames.CS];

            // Without a /CS entry the colour space stays null, which ColorSpace reports as not
            // isolated from the backdrop.
            if (cosColorSpace != null)
            {
                this.groupColorSpace = PdfColorSpace.CreateFromCosColorSpace(cosColorSpace);
            }
        }

        /// <summary>
        /// Gets or sets uses a color space against which to blend the transparency group.
        /// If the color space is null, the group's color is not isolated from its backdrop.
        /// </summary>
        public PdfColorSpace ColorSpace
        {
            get
            {
                return this.groupColorSpace;
            }
            set
            {
                this.groupColorSpace = value;

                if (this.groupColorSpace != null)
                {
                    // Writes the colour space's own object, so the dictionary and the cached value
                    // stay paired.
                    this.cosGroup[PdfNames.CS] = this.groupColorSpace.CosColorSpace;
                }
                else
                {
                    // A null colour space is also written as the /CS value instead of removing the
                    // key.
                    this.cosGroup[PdfNames.CS] = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the transparency group is isolated. 
        /// To get a meaningful affect from this property, it must be not null value.
        /// </summary>
        public bool Isolated
        {
            get
            {
                // Reads false when /I is absent; after any set the entry is always present.
                return this.cosGroup.GetKeyValueAsBool(PdfNames.I, false);
            }
            set
            {
                this.cosGroup[PdfNames.I] = new PdfCosBoolean(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a knockout group. 
        /// To get a meaningful affect from this property, it must be not null value.
        /// </summary>
        public bool Knockout
        {
            get
            {
                // Reads false when /K is absent; setting false still writes an explicit entry.
                return this.cosGroup.GetKeyValueAsBool(PdfNames.K, false);
            }
            set
            {
                this.cosGroup[PdfNames.K] = new PdfCosBoolean(value);
            }
        }
    }
}
