/*
 * A word made of consecutive text pieces, possibly with different formatting, as grouped by
 * PdfFormattedParagraph.Words; its text joins the pieces' text and its width sums their widths.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    internal class PdfFormattedWord : PdfFormattedBlock
    {
        private List<PdfFormattedTextBlock> _textBlocks;

        internal PdfFormattedWord()
        {
            _textBlocks = new List<PdfFormattedTextBlock>();
        }

        internal List<PdfFormattedTextBlock> TextBlocks => _textBlocks;

        internal string Text
        {
            get
            {
                string text = "";
                // A single piece returns its text directly; a word with no pieces returns an empty
                // string.
                if (_textBlocks.Count == 1)
                {
                    text = _textBlocks[0].Text;
                }
                else
                {
                    for (var i = 0; i < _textBlocks.Count; i++)
                    {
                        text += _textBlocks[i].Text;
                    }
                }

                return text;
            }
        }

        internal override double Width
        {
            get
            {
                double num = 0;
                // A word with no pieces has width 0.
                for (var i = 0; i < _textBlocks.Count; i++)
                {
                    num += _textBlocks[i].Width;
                }

                return num;
            }
        }

        public virtual string GetText() => Text;
    }
}
