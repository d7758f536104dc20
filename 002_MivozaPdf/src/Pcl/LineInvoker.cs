/*
 * Internal enum of six members, 0 to 5.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum LineInvoker
    {
        syncObjectAvailable, outputLength, namesEnabled, parentFilter, values,
        previousVariable
    }
}
