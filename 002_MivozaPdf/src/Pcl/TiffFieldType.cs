/*
 * Internal enum starting at 2, so parentFilter is 5 and the zero default has no name.
 */
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    internal enum TiffFieldType 
    {
        syncObjectAvailable = 2,
        outputLength,
        namesEnabled,
        parentFilter
    }
}
