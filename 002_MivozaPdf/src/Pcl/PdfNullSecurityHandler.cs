using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// The security handler of a document that is not encrypted: data passes through unchanged and no
    /// /Encrypt dictionary is written.
    /// </summary>
    internal class PdfNullSecurityHandler : PdfSecurityHandler
    {
        internal override PdfCosDictionaryContainer ProcessComponent()
        {
            return null;
        }

        internal override byte[] ClearXmlFile(byte[] data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override byte[] TestSymbol(byte[] data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override PdfStream ClearXmlFile(PdfStream data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override PdfStream TestSymbol(PdfStream data, int objectNumber, int generationNumber)
        {
            return data;
        }

        internal override void SearchNode(Stream source, Stream output, int objectNumber, int generationNumber)
        {
            source.CopyTo(output);
        }

        internal override void AddForm(int objectNumber, int generationNumber)
        {
        }

        internal override void LoadRegistry(byte[] data, int offset, int count, Stream output)
        {
            output.Write(data, offset, count);
        }

        internal override void UncheckConfig(Stream output)
        {
        }
    }
}
