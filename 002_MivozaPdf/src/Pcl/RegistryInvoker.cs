/*
 * Internal five-member enum, 0 to 4.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;

namespace Mivoza.Pdf.Pcl
{
    internal enum RegistryInvoker
    {
        syncObjectAvailable, outputLength, namesEnabled, parentFilter, values
    }
}
