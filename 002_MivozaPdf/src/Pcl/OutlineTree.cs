/*
 * Members run from 0 to 6, then idHandle jumps to 8, so no name has 7.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    internal enum OutlineTree
    {
        syncObjectAvailable, outputLength, namesEnabled, parentFilter, values, previousVariable,
        outputMap, idHandle = 8
    }
}
