/*
 * Named 32-bit tag values for font collection headers, font kinds and tables such as Head, Cmap
 * and Glyf; EditorBrowsable Never hides the enum from code completion, though it stays public.
 */
using System.ComponentModel;

namespace Mivoza.Pdf.Graphics.Fonts.TrueType
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum PdfTrueTypeTags
    {
        Ttcf = 0x74746366,
        Otto = 0x4F54544F,
        True = 0x74727565,
        Typ1 = 0x74797031,
        Head = 0x68656164,
        Maxp = 0x6D617870,
        Cmap = 0x636D6170,
        Name = 0x6E616D65,
        Post = 0x706F7374,
        Hhea = 0x68686561,
        Hmtx = 0x686D7478,
        Os2 = 0x4F532F32,
        Loca = 0x6C6F6361,
        Glyf = 0x676C7966,
        Cff = 0x43464620
    }
}
