/*
 * Fixed header of a PFM file, filled in file order by PfmParser.ReadHeader, with each 32-bit value
 * widened into a UInt64 field. Parse uses extMetricsOffset, extentTable and driverInfo as absolute
 * offsets to seek to. It uses firstChar and lastChar to bound the width table, and ascent,
 * pitchAndFamily, avgWidth and maxWidth for derived metrics.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    class PfmHeader
    {
        internal UInt16 version;
        internal UInt64 size;
        internal byte[] copyright;
        internal UInt16 type;
        internal UInt16 points;
        internal UInt16 vertRes;
        internal UInt16 horizRes;
        internal UInt16 ascent;
        internal UInt16 internalLeading;
        internal UInt16 externalLeading;
        internal byte italic;
        internal byte underline;
        internal byte strikeOut;
        internal UInt16 weight;
        internal byte charSet;
        internal UInt16 pixWidth;
        internal UInt16 pixHeight;
        internal byte pitchAndFamily;
        internal UInt16 avgWidth;
        internal UInt16 maxWidth;
        internal byte firstChar;
        internal byte lastChar;
        internal byte defaultChar;
        internal byte breakChar;
        internal UInt16 widthBytes;
        internal UInt64 device;
        internal UInt64 face;
        internal UInt64 bitsPointer;
        internal UInt64 bitsOffset;
        internal UInt16 sizeFields;
        internal UInt64 extMetricsOffset;
        internal UInt64 extentTable;
        internal UInt64 originTable;
        internal UInt64 pairKernTable;
        internal UInt64 trackKernTable;
        internal UInt64 driverInfo;
    }
}
