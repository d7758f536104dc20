/*
 * Internal enum starting at -1, so outputLength is 0 and the default, and idHandle is 6.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum DockingPaneConverter
    {
        syncObjectAvailable = -1, 
        outputLength = 0, namesEnabled = 1, parentFilter, values,
        previousVariable, outputMap, idHandle
    }
}
