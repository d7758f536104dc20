/*
 * Holds a list of formatted paragraphs and wraps them into lines for a given width. Wrapping
 * builds a cached list of wrapped lines, keyed only by the width, and marks each line with its
 * paragraph and whether it starts or ends it. The measuring members (Height, ParagraphHeights,
 * GetMaxLines) walk those cached lines with the same spacing rules. SplitByBox moves the lines
 * that fit a box into a new content object and leaves the rest here. Wrap or SplitByBox must run
 * before the heights are read.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public class PdfFormattedContent
    {
        #region Fields

        /// <summary>
        /// Lines from the last wrap; SplitByBox removes the lines it hands out, so this then holds
        /// only the lines that did not fit.
        /// </summary>
        private WrappedLineCollection m_wrapped;
        /// <summary>
        /// Width the cached lines were built for; -1 means not wrapped, and the height properties
        /// refuse to run in that state.
        /// </summary>
        private double m_wrapWidth;
        private PdfFormattedParagraphCollection m_paragraphs;
        /// <summary>
        /// Set on content made by SplitByBox, whose paragraph list stays empty while its lines
        /// point at this object's paragraphs.
        /// </summary>
        private bool m_parentsContent;

        #endregion

        #region Constructors

        public PdfFormattedContent()
        {
            m_paragraphs = new PdfFormattedParagraphCollection();
            m_wrapWidth = -1;
        }

        public PdfFormattedContent(string text)
            : this()
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            m_paragraphs.Add(new PdfFormattedParagraph(text));
        }

        /// <summary>
        /// Builds each paragraph anew from the source's paragraphs but copies no wrap state, so the
        /// copy must be wrapped before its heights are read.
        /// </summary>
        public PdfFormattedContent(PdfFormattedContent source)
        {
            m_paragraphs = new PdfFormattedParagraphCollection();
            for (int i = 0; i < source.m_paragraphs.Count; i++)
            {
                m_paragraphs.Add(new PdfFormattedParagraph(source.m_paragraphs[i]));
            }

            m_wrapWidth = -1;
        }

        #endregion

        #region Properties

        public PdfFormattedParagraphCollection Paragraphs
        {
            get { return m_paragraphs; }
        }

        /// <summary>
        /// Sums the heights of all cached lines, adding each paragraph's spacing before its first
        /// line and after its last line.
        /// </summary>
        public double Height
        {
            get
            {
                if (m_wrapWidth < 0)
                {
                    throw new InvalidOperationException(
                        "The Height property can be read after the Wrap method has been called with a specific width.");
                }

                double height = 0;
                for (int i = 0; i < m_wrapped.Count; i++)
                {
                    if (m_wrapped[i].IsFirstLine) height += m_wrapped[i].Paragraph.SpacingBefore;
                    // The first line of a paragraph, and the first cached line even when it
                    // continues a split paragraph, uses its natural height; line spacing applies
                    // only between lines.
                    if (i == 0 || m_wrapped[i].IsFirstLine) height += m_wrapped[i].Height;
                    else
                        switch (m_wrapped[i].Paragraph.LineSpacingMode)
                        {
                            case PdfFormattedParagraphLineSpacing.Single:
                                height += m_wrapped[i].Height;
                                break;
                            // Exact treats LineSpacing as an absolute line advance, so a 12-high
                            // line with LineSpacing 14 adds 14.
                            case PdfFormattedParagraphLineSpacing.Exact:
                                height += m_wrapped[i].Paragraph.LineSpacing;
                                break;
                            // Multiple treats LineSpacing as a factor: a 12-high line with
                            // LineSpacing 1.5 adds 18.
                            case PdfFormattedParagraphLineSpacing.Multiple:
                                height += m_wrapped[i].Height*m_wrapped[i].Paragraph.LineSpacing;
                                break;
                        }
                    if (m_wrapped[i].IsLastLine) height += m_wrapped[i].Paragraph.SpacingAfter;
                }

                return height;
            }
        }

        /// <summary>
        /// Same walk as Height, but sums into one slot per paragraph, so the slots add up to the
        /// same total.
        /// </summary>
        public double[] ParagraphHeights
        {
            get
            {
                if (m_wrapWidth < 0)
                {
                    throw new InvalidOperationException(
                        "The ParagraphHeights property can be read after the Wrap method has been called with a specific width.");
                }

                double[] heights = new double[m_paragraphs.Count];
                int paragraph = -1;
                for (int i = 0; i < m_wrapped.Count; i++)
                {
                    // The first cached line opens slot 0 even when it continues a paragraph, so
                    // content that starts mid-paragraph still fills from index 0.
                    if (m_wrapped[i].IsFirstLine || i == 0)
                    {
                        paragraph++;
                        heights[paragraph] += m_wrapped[i].Paragraph.SpacingBefore;
                    }
                    if (m_wrapped[i].IsFirstLine || i == 0) heights[paragraph] += m_wrapped[i].Height;
                    else
                        switch (m_wrapped[i].Paragraph.LineSpacingMode)
                        {
                            case PdfFormattedParagraphLineSpacing.Single:
                                heights[paragraph] += m_wrapped[i].Height;
                                break;
                            case PdfFormattedParagraphLineSpacing.Exact:
                                heights[paragraph] += m_wrapped[i].Paragraph.LineSpacing;
                                break;
                            case PdfFormattedParagraphLineSpacing.Multiple:
                                heights[paragraph] += m_wrapped[i].Height*m_wrapped[i].Paragraph.LineSpacing;
                                break;
                        }
                    if (m_wrapped[i].IsLastLine) heights[paragraph] += m_wrapped[i].Paragraph.SpacingAfter;
                }

                return heights;
            }
        }

        /// <summary>
        /// Used by code that draws or inspects the wrapped result directly.
        /// </summary>
        internal WrappedLineCollection WrapLines
        {
            get { return m_wrapped; }
        }

        internal double WrapWidth
        {
            get { return m_wrapWidth; }
        }

        internal bool ParentsContent
        {
            get { return m_parentsContent; }
        }

        #endregion

        #region Methods

        public PdfFormattedContent SplitByBox(double width, double height)
        {
            return SplitByBox(width, height, false);
        }

        /// <summary>
        /// Returns the lines that fit the width-by-height box as a new content object and keeps the
        /// lines that don't fit. Returns null when nothing is wrapped. Because the cache is keyed
        /// on width, a second call with the same width continues from the lines left by the first.
        /// </summary>
        public PdfFormattedContent SplitByBox(double width, double height, bool updateParagraphs)
        {
            m_wrapped = BuildWrappedLines(width);
            if (m_wrapped.Count == 0) return null;

            WrappedLineCollection remainder = new WrappedLineCollection();
            // Lines are taken from the front only; the count stops at the first line that
            // overflows.
            int maxLines = GetMaxLines(height);
            for (int i = 0; i < maxLines; i++)
            {
                // The local list collects the lines that fit; each is removed from this object so
                // only the overflow remains here.
                remainder.Add(m_wrapped[0]);
                m_wrapped.RemoveAt(0);
            }

            // Optional so callers can keep the paragraph list untouched; when set, the paragraphs
            // are trimmed to match the lines left here.
            if (updateParagraphs) UpdateParagraphs();

            // The new object gets no paragraphs of its own, only the lines and their wrap width,
            // which makes its height properties readable at once.
            PdfFormattedContent ret = new PdfFormattedContent();
            ret.SetWrappedLines(remainder, width);
            ret.m_parentsContent = true;

            return ret;
        }

        /// <summary>
        /// Skips the rebuild when the width is unchanged; BuildWrappedLines also maps width 0 to
        /// the previous width or a very large one.
        /// </summary>
        public void Wrap(double width)
        {
            if (m_wrapWidth == width) return;
            m_wrapped = BuildWrappedLines(width);
        }

        /// <summary>
        /// Resets the cache so the next Wrap or SplitByBox rebuilds lines; needed after editing
        /// paragraphs, because the cache only checks the width.
        /// </summary>
        public void ClearWordWrapState()
        {
            m_wrapWidth = -1;
            if (m_wrapped != null) m_wrapped.Clear();
        }

        internal void SetWrappedLines(WrappedLineCollection lines, double wrapWidth)
        {
            m_wrapped = lines;
            m_wrapWidth = wrapWidth;
        }

        /// <summary>
        /// Brings the paragraph list in line with the lines left after a split. Paragraphs wholly
        /// used up are dropped. If the first remaining line starts mid-paragraph, that paragraph is
        /// replaced by a new one built from the remaining lines.
        /// </summary>
        private void UpdateParagraphs()
        {
            if (m_wrapped.Count == 0)
            {
                m_paragraphs.Clear();
                return;
            }
            // Removes paragraphs before the first remaining line's paragraph; those were fully
            // moved into the split-off content.
            while (m_paragraphs.Count > 0 && m_paragraphs[0] != m_wrapped[0].Paragraph)
            {
                m_paragraphs.RemoveAt(0);
            }
            // The split fell on a paragraph boundary, so the remaining paragraphs can stay as they
            // are.
            if (m_wrapped[0].IsFirstLine) return;

            PdfFormattedParagraph paragraph = new PdfFormattedParagraph();
            PdfFormattedParagraph para0 = m_wrapped[0].Paragraph;
            for (int i = 0; i < m_wrapped.Count; i++)
            {
                // Only the lines of the split paragraph are rebuilt; the first line from another
                // paragraph ends the loop.
                if (m_wrapped[i].Paragraph != para0) break;
                m_wrapped[i].Paragraph = paragraph;
                for (int j = 0; j < m_wrapped[i].Blocks.Count; j++)
                {
                    paragraph.Blocks.Add(m_wrapped[i].Blocks[j]);
                    PdfFormattedTextBlock textBlock = m_wrapped[i].Blocks[j] as PdfFormattedTextBlock;
                    // Wrapped lines lose the space between them, so a trailing space is added to
                    // keep words apart when the blocks are wrapped again.
                    if (textBlock != null && !textBlock.Text.EndsWith(" ")) textBlock.Text += " ";
                }
            }

            // The rest reads as a continuation: no first-line indent, no bullet and no space
            // before, while the other formatting is kept.
            paragraph.FirstLineIndent = 0;
            paragraph.Bullet = null;
            paragraph.SpacingBefore = 0;
            paragraph.LineSpacing = para0.LineSpacing;
            paragraph.LineSpacingMode = para0.LineSpacingMode;
            paragraph.SpacingAfter = para0.SpacingAfter;
            paragraph.LeftIndentation = para0.LeftIndentation;
            paragraph.RightIndentation = para0.RightIndentation;
            paragraph.HorizontalAlign = para0.HorizontalAlign;
            // Widening the left indent by the bullet's drawn width keeps the continued text where
            // it stood beside the bullet.
            if (para0.Bullet != null) paragraph.LeftIndentation += para0.Bullet.DrawWidth;

            m_paragraphs.RemoveAt(0);
            m_paragraphs.Insert(0, paragraph);
        }

        /// <summary>
        /// Wraps every paragraph into lines in two passes. First, words go onto lines as widths
        /// allow. Second, each line's blocks are merged, its x offset is set and the spare width is
        /// shared out.
        /// </summary>
        internal WrappedLineCollection BuildWrappedLines(double width)
        {
            // Width 0 reuses the last wrap width when there is one, else acts as unlimited.
            if (width == 0)
            {
                if (m_wrapWidth > 0)
                {
                    width = m_wrapWidth;
                }
                else
                {
                    // unlimited width
                    width = 999999;
                }
            }
            // An unchanged width returns the cached lines, which after SplitByBox are only the
            // lines not yet taken.
            if (m_wrapWidth == width) return m_wrapped;

            m_wrapWidth = width;

            int i = 0;
            double maxW = width;
            double remW = maxW;
            m_wrapped = new WrappedLineCollection();
            bool firstBlock = true;
            PdfStringLayoutOptions slo = new PdfStringLayoutOptions();
            for (int p = 0; p < m_paragraphs.Count; p++)
            {
                m_wrapped.Add(new WrappedLine());
                m_wrapped[m_wrapped.Count - 1].Paragraph = m_paragraphs[p];
                m_wrapped[m_wrapped.Count - 1].IsFirstLine = true;

                // Example: width 200, indents 10 and 10, bullet width 12 gives 168 for each line's
                // text.
                maxW = width - m_paragraphs[p].LeftIndentation - m_paragraphs[p].RightIndentation;
                if (m_paragraphs[p].Bullet != null)
                {
                    maxW -= m_paragraphs[p].Bullet.Width;
                    m_wrapped[m_wrapped.Count - 1].Blocks.Add(m_paragraphs[p].Bullet);
                }
                remW = maxW;
                // A positive first-line indent narrows only the first line: indent 15 leaves 153
                // of 168.
                if (m_paragraphs[p].FirstLineIndent >= 0) remW -= m_paragraphs[p].FirstLineIndent;

                m_wrapped[m_wrapped.Count - 1].AvailableWidth = remW;
                firstBlock = true;
                slo.HorizontalAlign = m_paragraphs[p].HorizontalAlign;
                List<PdfFormattedWord> lines = m_paragraphs[p].Words;

                // An empty paragraph still gets a one-space text block, so the line takes a height
                // from its font and the second pass finds a text block at the end.
                if (lines.Count == 0)
                {
                    m_wrapped[m_wrapped.Count - 1].Blocks.Add(new PdfFormattedTextBlock(" "));
                    continue;
                }

                bool newLine = false;
                for (i = 0; i < lines.Count; i++)
                {
                    PdfFormattedWord line = lines[i];
                    // A word that doesn't fit opens a new line, unless it is the paragraph's first
                    // word. A word after one ending in a newline always opens a new line. An
                    // overlong word is still placed, on a line of its own.
                    if ((line.Width > remW && i > 0) || newLine)
                    {
                        m_wrapped.Add(new WrappedLine());
                        m_wrapped[m_wrapped.Count - 1].Paragraph = m_paragraphs[p];
                        remW = maxW;
                        // A negative (hanging) first-line indent narrows the later lines instead:
                        // -15 leaves 153 of 168.
                        if (m_paragraphs[p].FirstLineIndent < 0) remW += m_paragraphs[p].FirstLineIndent;
                        m_wrapped[m_wrapped.Count - 1].AvailableWidth = remW;
                    }

                    PdfFormattedTextBlock firstTextBlock = line.TextBlocks[0];
                    PdfFormattedTextBlock lastTextBlock = line.TextBlocks[line.TextBlocks.Count - 1];
                    // Read before trimming, because the trim below can remove the newline.
                    newLine = lastTextBlock.Text.EndsWith("\n");
                    // Trailing whitespace of the paragraph's last word and leading whitespace of
                    // its first word take no width on the line.
                    if (i == lines.Count - 1) lastTextBlock.Text = lastTextBlock.Text.TrimEnd('\r', '\n', ' ', '\t');
                    if (firstBlock) firstTextBlock.Text = firstTextBlock.Text.TrimStart('\r', '\n', ' ', '\t');
                    remW -= line.Width;
                    firstBlock = false;

                    WrappedLine wp = m_wrapped[m_wrapped.Count - 1];
                    wp.Paragraph = m_paragraphs[p];
                    for (int j = 0; j < line.TextBlocks.Count; j++)
                    {
                        wp.Blocks.Add(line.TextBlocks[j]);
                    }
                    wp.EndsWithLineBreak = newLine;
                }

                m_wrapped[m_wrapped.Count - 1].IsLastLine = true;
            }

            PdfFormattedBlockCollection drawQueue = null;
            for (i = 0; i < m_wrapped.Count; i++)
            {
                m_wrapped[i].MergeBlocks();
                // The offset is computed from the full width; GetOffsetX itself subtracts the
                // indents and bullet.
                m_wrapped[i].OffsetX = WrappedLine.GetOffsetX(m_wrapped[i], width);
                remW = m_wrapped[i].AvailableWidth;
                drawQueue = m_wrapped[i].Blocks;
                ((PdfFormattedTextBlock) drawQueue[drawQueue.Count - 1]).Text =
                    ((PdfFormattedTextBlock) drawQueue[drawQueue.Count - 1]).Text.TrimEnd(null);

                bool[] justify = new bool[drawQueue.Count];
                double totalW = 0;
                int idx = 0;
                // A bullet on a first line is left out of the sharing below and keeps its own
                // width.
                if (m_wrapped[i].IsFirstLine && m_wrapped[i].Paragraph.Bullet != null)
                {
                    idx = 1;
                    m_wrapped[i].Blocks[0].DrawWidth = m_wrapped[i].Blocks[0].Width;
                }
                for (int j = idx; j < drawQueue.Count; j++)
                {
                    // Blocks that contain a space stretch; the rest keep their natural width, and
                    // that width is taken from what is left.
                    justify[j] = drawQueue[j].HasSpace;
                    if (!justify[j])
                    {
                        remW -= drawQueue[j].Width;
                    }
                    else
                    {
                        totalW += drawQueue[j].Width;
                    }
                }
                for (int j = idx; j < drawQueue.Count; j++)
                {
                    if (justify[j])
                    {
                        // Spare width is shared in proportion to natural width: with 100
                        // available, a fixed block of 20 and spaced blocks of 30 and 10, remW is
                        // 80 and they get 60 and 20. With no spaced block, nothing is divided.
                        drawQueue[j].DrawWidth = remW*(drawQueue[j].Width/totalW);
                    }
                    else
                    {
                        drawQueue[j].DrawWidth = drawQueue[j].Width;
                    }
                }
            }

            return m_wrapped;
        }

        internal int GetMaxLines(double height)
        {
            double outLinesHeight;
            return GetMaxLines(height, out outLinesHeight);
        }

        /// <summary>
        /// Counts how many lines from the start fit in height, stopping at the first that doesn't.
        /// outLinesHeight receives the height of those lines without the last one's spacing after.
        /// Example: height 30 and three 12-high lines give 2 and 24.
        /// </summary>
        internal int GetMaxLines(double height, out double outLinesHeight)
        {
            int maxLines = 0;
            outLinesHeight = 0;

            double lineHeight = 0;
            double heightSoFar = 0;
            for (int i = 0; i < m_wrapped.Count; i++)
            {
                lineHeight = 0;
                // Spacing before must fit together with the line it precedes.
                if (m_wrapped[i].IsFirstLine) lineHeight += m_wrapped[i].Paragraph.SpacingBefore;
                if (i == 0 || m_wrapped[i].IsFirstLine) lineHeight += m_wrapped[i].Height;
                else
                    switch (m_wrapped[i].Paragraph.LineSpacingMode)
                    {
                        case PdfFormattedParagraphLineSpacing.Single:
                            lineHeight += m_wrapped[i].Height;
                            break;
                        case PdfFormattedParagraphLineSpacing.Exact:
                            lineHeight += m_wrapped[i].Paragraph.LineSpacing;
                            break;
                        case PdfFormattedParagraphLineSpacing.Multiple:
                            lineHeight += m_wrapped[i].Height*m_wrapped[i].Paragraph.LineSpacing;
                            break;
                    }
                // Written as a negated test so a NaN sum also stops the count.
                if (!(heightSoFar + lineHeight <= height)) break;
                outLinesHeight = heightSoFar + lineHeight;
                maxLines++;

                // Spacing after is added only once the line is counted, so it need not fit after
                // the last counted line.
                if (m_wrapped[i].IsLastLine) lineHeight += m_wrapped[i].Paragraph.SpacingAfter;
                heightSoFar += lineHeight;
            }

            return maxLines;
        }

        /// <summary>
        /// Joins the paragraphs' text with CRLF between them.
        /// </summary>
        public override string ToString()
        {
            string s = "";
            for (int i = 0; i < m_paragraphs.Count; i++)
            {
                if (i > 0) s += "\r\n";
                s += m_paragraphs[i].ToString();
            }
            return s;
        }

        #endregion
    }
}
