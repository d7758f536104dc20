/*
 * Line spacing rules for formatted paragraphs: single, exact or multiple.
 */
using System;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public enum PdfFormattedParagraphLineSpacing
    {
        Single,
        Exact,
        Multiple,
    }
}
