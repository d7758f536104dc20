using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Single bits from 1 to 32. loadedNumber is 63, the union of all of them (1+2+4+8+16+32).
    /// syncObjectAvailable is 0, meaning no bits set.
    /// </summary>
    [Flags]
    internal enum BookmarkFactory
    {
        syncObjectAvailable = 0, outputLength = 1,
        namesEnabled = 2, parentFilter = 4, values = 8, previousVariable = 16, outputMap = 32, idHandle = 63,
    }
}
