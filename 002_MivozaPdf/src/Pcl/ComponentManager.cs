/*
 * Internal enum marked Flags, with seven members numbered 0 to 6 in order.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    [Flags]
    internal enum ComponentManager
    {
        syncObjectAvailable, outputLength, namesEnabled, parentFilter,
        values, previousVariable, outputMap
    }
}
