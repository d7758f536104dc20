/*
 * Paragraph list whose Add overloads build a PdfFormattedParagraph from text or blocks, append it
 * and return it so the caller can go on setting its layout properties; the base Collection
 * supplies the other list operations.
 */
using System;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public class PdfFormattedParagraphCollection : System.Collections.ObjectModel.Collection<PdfFormattedParagraph>
    {
        /// <summary>
        /// Internal, so only library code creates these collections.
        /// </summary>
        internal PdfFormattedParagraphCollection()
        {
        }

        public PdfFormattedParagraph Add(string content)
        {
            if (content == null)
            {
                throw new System.ArgumentNullException(nameof(content));
            }

            var paragraph = new PdfFormattedParagraph(content);
            base.Add(paragraph);
            return paragraph;
        }

        public PdfFormattedParagraph Add(params PdfFormattedBlock[] blocks)
        {
            if (blocks == null)
            {
                throw new ArgumentNullException(nameof(blocks));
            }

            var paragraph = new PdfFormattedParagraph(blocks);
            base.Add(paragraph);

            return paragraph;
        }
    }
}
