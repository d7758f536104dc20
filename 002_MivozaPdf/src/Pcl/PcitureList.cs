/*
 * Internal three-member enum, 0 to 2.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum PcitureList
    {
        syncObjectAvailable, outputLength, namesEnabled
    }
}
