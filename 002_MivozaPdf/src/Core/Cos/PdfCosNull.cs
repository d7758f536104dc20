/*
 * Models the PDF null keyword, which it both prints and writes as "null".
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Cos
{
    /// <summary>
    /// Represents null  object.
    /// </summary>
    public class PdfCosNull : PdfCosObject
    {
        private static PdfCosNull instance;

        public PdfCosNull()
        {
            objectType = PdfCosObjectType.Null;
        }

        /// <summary>
        /// Created lazily on first read and then reused; the public constructor can still make
        /// separate instances.
        /// </summary>
        internal static PdfCosNull Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PdfCosNull();
                }

                return instance;
            }
        }

        public override string ToString()
        {
            return "null";
        }

        internal override void WriteTo(PdfWriteContext writer, long objectNumber)
        {
            PdfTokenWriter.WriteText(writer.OutputStream, "null");
        }

        /// <summary>
        /// Any PdfCosNull matches any other, so a separately constructed instance still matches
        /// Instance.
        /// </summary>
        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosNull other = objectToMatch as PdfCosNull;
            return (other != null);
        }
    }
}
