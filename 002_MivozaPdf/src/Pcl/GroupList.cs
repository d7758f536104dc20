/*
 * Bit flags to be combined. Each member is a single power of two, declared out of numeric order;
 * for example, syncObjectAvailable | namesEnabled | values gives 0x8005.
 */
using System;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
    [Flags]
    internal enum GroupList
    {
        syncObjectAvailable = 0x0001, outputLength = 0x0002, namesEnabled = 0x0004, parentFilter = 0x4000,
        values = 0x8000, previousVariable = 0x010000,
        outputMap = 0x02000000, idHandle = 0x1000, versionInstance = 0x2000, colorSet = 0x100000,
        childName = 0x400000, previousOptions = 0x800000,
        parentSession = 0x1000000, valuesSet = 0x2000000, logInitialized = 0x020000, parentMessage = 0x040000, cancelSet = 0x080000,
        nextNode = 0x200000,
        firstWrapper = 0x4000000
    }
}
