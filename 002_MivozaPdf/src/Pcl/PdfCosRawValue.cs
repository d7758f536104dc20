using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// A value that is already in its PDF form, such as "[0 0 100 100]" or a hexadecimal string, and is written
    /// to the file exactly as it stands.
    /// </summary>
    internal class PdfCosRawValue : PdfCosObject
    {
        private string text;

        internal PdfCosRawValue()
            : this(string.Empty)
        {
        }

        internal PdfCosRawValue(string text)
        {
            this.text = text;
            objectType = PdfCosObjectType.String;
        }

        /// <summary>
        /// The value as it is written.
        /// </summary>
        internal string Text
        {
            get { return text; }
            set { text = value; }
        }

        public override string ToString()
        {
            return text;
        }

        internal override void WriteTo(PdfWriteContext writer, long objectNumber)
        {
            PdfTokenWriter.WriteText(writer.OutputStream, text);
        }

        internal override PdfCosObject Clone()
        {
            return new PdfCosRawValue(text);
        }

        protected internal override bool IsLogicalMatch(PdfCosObject objectToMatch)
        {
            PdfCosRawValue other = objectToMatch as PdfCosRawValue;
            return other != null && other.text == text;
        }
    }
}
