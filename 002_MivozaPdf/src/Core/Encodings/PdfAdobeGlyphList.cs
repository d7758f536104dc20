/*
 * Partial class, hidden from editor completion, holding one static string-to-char lookup table.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivoza.Pdf.Core.Encodings
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class PdfAdobeGlyphList
    {
        /// <summary>
        /// Shared by all instances and null until something assigns it.
        /// </summary>
        static Dictionary<string, char> glyphs;
    }
}
