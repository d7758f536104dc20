/*
 * Internal two-member enum, 0 and 1.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum DatabaseLayout
    {
        syncObjectAvailable = 0,
        outputLength
    }
}
