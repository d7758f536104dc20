/*
 * Several members share values: 0, 1, 6 and 9 each have two names, and the values top out at 9.
 * For example, namesEnabled follows outputLength's 0 and so becomes 1, the same as parentFilter.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum ZlibCompressionLevel
    {
        syncObjectAvailable = 0, outputLength = 0, namesEnabled, parentFilter = 1, values, previousVariable,
        outputMap = 4, idHandle, versionInstance = 6, colorSet = 6, childName, previousOptions, parentSession = 9,
        valuesSet = 9
    }
}
