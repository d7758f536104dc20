using System.IO;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Gets the source stream, a PdfWriteContext context and a long object number.
    /// </summary>
    internal delegate void StreamDataWriter(Stream sourceStream, PdfWriteContext saveContext, long objectNumber);

    /// <summary>
    /// Number is read-write. AssignObjectNumber returns a long.
    /// </summary>
    internal interface IPdfNumberedObject
    {
        long Number { get; set; }

        long AssignObjectNumber(object saveContext, long objectNumber);

        void Write(object saveContext, long objectNumber);
    }
}
