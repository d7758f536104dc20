/*
 * Extended-metrics block of a PFM file, filled in file order by PfmParser.ReadExtendedMetrics;
 * Parse uses capHeight, xHeight, lowerCaseDescent and slant.
 */
using System;

namespace Mivoza.Pdf.Pcl
{
    class PfmExtendedMetrics
    {
        internal UInt16 size;
        internal byte[] scaling;
        internal UInt16 capHeight;
        internal UInt16 xHeight;
        internal UInt16 lowerCaseAscent;
        internal UInt16 lowerCaseDescent;
        internal Int16 slant;
        internal Int16 superScript;
        internal Int16 subScript;
        internal Int16 superScriptSize;
        internal Int16 subScriptSize;
        internal Int16 underlineOffset;
        internal Int16 underlineWidth;
    }
}
