/*
 * Read-only to public callers, while the internal Insert and RemoveAt edit the wrapped list in
 * place through Items, so changes reach the list given to the constructor.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Content
{
    public sealed class PdfTextGlyphCollection : System.Collections.ObjectModel.ReadOnlyCollection<PdfTextGlyph>
    {

        internal PdfTextGlyphCollection(IList<PdfTextGlyph> glyphs)
            : base(glyphs)
        {
        }

        internal void Insert(int index, PdfTextGlyph glyph)
        {
            Items.Insert(index, glyph);
        }

        internal void RemoveAt(int index)
        {
            Items.RemoveAt(index);
        }

    }
}
