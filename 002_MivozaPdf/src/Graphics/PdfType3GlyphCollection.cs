/*
 * Keeps a font's CharProcs dictionary in step with a list of glyphs: each insert, replacement,
 * removal or clear goes to the list first and is then mirrored in CharProcs. Keys are a slash plus
 * the glyph code as two lowercase hex digits, so code 65 is /41, matching the font's encoding
 * names. A glyph whose code already has an entry overwrites that entry.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Graphics
{
    public class PdfType3GlyphCollection : System.Collections.ObjectModel.Collection<PdfType3Glyph>
    {
        private PdfType3Font _f;
        private PdfCosDictionary _charProcs;

        internal PdfType3GlyphCollection(PdfType3Font font)
        {
            _f = font;
            _charProcs = font.FontDictionary[PdfNames.CharProcs] as PdfCosDictionary;
        } // ctor

        protected override void InsertItem(int index, PdfType3Glyph newItem)
        {
            base.InsertItem(index, newItem);
            string cn = String.Format("/{0:x02}", newItem.Code);
            _charProcs[cn] = newItem.ContentStreamContainer;
        } // InsertItem

        protected override void SetItem(int index, PdfType3Glyph newItem)
        {
            base.SetItem(index, newItem);
            string cn = String.Format("/{0:x02}", newItem.Code);
            _charProcs[cn] = newItem.ContentStreamContainer;
        } // SetItem

        protected override void RemoveItem(int index)
        {
            // Taken before removal, since the index no longer points at this item afterwards.
            PdfType3Glyph item = this[index];
            base.RemoveItem(index);
            string cn = String.Format("/{0:x02}", item.Code);
            _charProcs.RemoveKey(cn);
        } // RemoveItem

        protected override void ClearItems()
        {
            base.ClearItems();
            // Empties the whole CharProcs dictionary, including entries not added through this
            // collection.
            _charProcs.Items.Clear();
        } // ClearItems
    } // PdfType3GlyphCollection
} // Mivoza.Pdf.Graphics
