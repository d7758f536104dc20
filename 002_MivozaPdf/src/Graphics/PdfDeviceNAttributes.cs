using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represent attributes of PdfDeviceN color space
    /// </summary>
    public class PdfDeviceNAttributes
    {
        private PdfCosDictionary dictionary;

        /// <summary>
        /// The wrapper holds the given dictionary by reference, so changes show up in the document.
        /// </summary>
        internal PdfDeviceNAttributes(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDeviceNAttributes"/> class
        /// </summary>
        public PdfDeviceNAttributes()
            : this(new PdfCosDictionaryContainer())
        {
        }

        internal PdfCosDictionary Dictionary
        {
            get { return this.dictionary; }
            set { this.dictionary = value; }
        }
    }
}
