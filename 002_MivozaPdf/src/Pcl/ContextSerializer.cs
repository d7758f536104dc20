/*
 * Internal enum of five members, 0 to 4.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum ContextSerializer
    {
        syncObjectAvailable, outputLength, namesEnabled, parentFilter, values
    }
}
