/*
 * Internal five-member enum numbered 0 to 4, with syncObjectAvailable as the zero default.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Graphics.Fonts;
using Mivoza.Pdf.Graphics.Fonts.TrueType;

namespace Mivoza.Pdf.Pcl
{
    internal enum NodeTable
    {
        syncObjectAvailable = 0, outputLength, namesEnabled, parentFilter, values
    }
}
