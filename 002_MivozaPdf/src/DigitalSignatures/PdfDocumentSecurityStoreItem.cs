using System;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.DigitalSignatures
{
    /// <summary>
    /// Represents PDF Document Security Store item.
    /// </summary>
    /// <remarks>
    /// Document Security Store item can be: Certificate, OCSP response or certificate revocation list.
    /// </remarks>
    public class PdfDocumentSecurityStoreItem
    {
        PdfCosStream cosStreamItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfDocumentSecurityStoreItem"/> class.
        /// </summary>
        /// <param name="data">Item data.</param>
        public PdfDocumentSecurityStoreItem(byte[] data)
        {
            // The bytes are copied into a new block stream and then compressed by the stream
            // helper, which is why Filter is set to FlateDecode.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            this.cosStreamItem = new PdfCosStream();
            this.cosStreamItem.InternalStream = new PdfBlockStream();
            this.cosStreamItem.InternalStream.Write(data, 0, data.Length);
            this.cosStreamItem.InternalStream = StreamFilters.FlateEncode(this.cosStreamItem.InternalStream);
            this.cosStreamItem[PdfNames.Filter] = PdfNames.FlateDecode;
        }

        internal PdfDocumentSecurityStoreItem(PdfCosStream cosStreamItem)
        {
            this.cosStreamItem = cosStreamItem;
        }

        internal PdfCosStream CosStreamItem
        {
            get
            {
                return this.cosStreamItem;
            }
        }

        /// <summary>
        /// Gets item data.
        /// </summary>
        public Stream Data
        {
            get
            {
                // Readers get the decoded bytes rather than the compressed form.
                return this.cosStreamItem.DecodedStream;
            }
        }
    }
}
