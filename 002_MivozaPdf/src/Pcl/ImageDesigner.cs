/*
 * Internal enum of five members, explicitly starting at 0 and ending at 4.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Content;

namespace Mivoza.Pdf.Pcl
{
    internal enum ImageDesigner
    {
        syncObjectAvailable = 0, outputLength,
        namesEnabled, parentFilter, values
    }
}
