/*
 * Flags enum with a single member, bit 0x01.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    [Flags]
    internal enum Editor
    {
        syncObjectAvailable = 0x01
    }
}
