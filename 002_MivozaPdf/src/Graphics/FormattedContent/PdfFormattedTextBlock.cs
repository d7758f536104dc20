/*
 * Represents a run of text with one font, text and background brush, optional action, and lists of
 * superscript and subscript runs. Layout measures it through Width and the height properties, cuts
 * it into word-sized blocks with SplitWords, and later joins neighbouring blocks again through
 * CanMergeWith and Append. DrawWidth holds the width layout assigns, which may differ from the
 * measured Width.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public class PdfFormattedTextBlock : PdfFormattedBlock
    {
        #region Fields

        /// <summary>
        /// Never null: the constructors and the Text setter turn null into an empty string, so
        /// HasSpace and SplitWords can read it directly.
        /// </summary>
        protected string text;
        private double m_backgroundBaselineOffset;
        private PdfFont m_font;
        private PdfBrush m_textColor;
        private PdfBrush m_backgroundColor;
        private PdfAction m_action;
        private List<PdfFormattedTextBlock> m_superscripts;
        private List<PdfFormattedTextBlock> m_subscripts;
        /// <summary>
        /// Width assigned by wrapping; after justification it can be larger than the measured
        /// Width.
        /// </summary>
        private double m_width;

        #endregion

        #region Constructors

        public PdfFormattedTextBlock()
            : this("")
        {
        }

        public PdfFormattedTextBlock(string text)
        {
            this.text = text != null ? text : "";
            // Default style is 10-point Helvetica in black.
            m_font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
            m_textColor = new PdfBrush(PdfRgbColor.Black);
            m_superscripts = new List<PdfFormattedTextBlock>();
            m_subscripts = new List<PdfFormattedTextBlock>();
        }

        /// <summary>
        /// The font is not checked here; the measuring properties return 0 or skip the text width
        /// when it is null.
        /// </summary>
        public PdfFormattedTextBlock(string text, PdfFont font)
        {
            this.text = text != null ? text : "";
            m_font = font;
            m_textColor = new PdfBrush(PdfRgbColor.Black);
            m_superscripts = new List<PdfFormattedTextBlock>();
            m_subscripts = new List<PdfFormattedTextBlock>();
        }

        /// <summary>
        /// Shares the source's font, brushes and action objects; the script lists are new lists
        /// holding the same script blocks.
        /// </summary>
        internal PdfFormattedTextBlock(PdfFormattedTextBlock source)
        {
            text = source.Text;
            m_font = source.Font;
            m_textColor = source.TextColor;
            m_backgroundColor = source.BackgroundColor;
            m_backgroundBaselineOffset = source.m_backgroundBaselineOffset;
            m_action = source.Action;
            m_superscripts = new List<PdfFormattedTextBlock>();
            m_superscripts.AddRange(source.Superscript);
            m_subscripts = new List<PdfFormattedTextBlock>();
            m_subscripts.AddRange(source.Subscript);
        }

        #endregion

        #region Properties

        internal override double LineHeight
        {
            get
            {
                if (m_font == null) return 0;
                return m_font.LineHeight;
            }
        }

        internal override double CapHeight
        {
            get
            {
                if (m_font == null) return 0;
                return m_font.CapHeight;
            }
        }

        /// <summary>
        /// Text width plus the larger of the superscript and subscript totals, not their sum: text
        /// 40, superscripts 6, subscripts 9 gives 49.
        /// </summary>
        internal override double Width
        {
            get
            {
                double width = 0;
                if (m_font != null && text != null) width = m_font.GetTextWidth(text);
                width += Math.Max(SuperscriptWidth, SubscriptWidth);
                return width;
            }
        }

        internal double SuperscriptWidth
        {
            get
            {
                double width = 0;
                for (int i = 0; i < m_superscripts.Count; i++)
                {
                    width += m_superscripts[i].Width;
                }
                return width;
            }
        }

        /// <summary>
        /// This block's cap height minus 0.65 of the largest superscript cap height: cap heights 7
        /// and 5 give 3.75. With no superscripts, it is CapHeight.
        /// </summary>
        internal double SuperscriptOffset
        {
            get
            {
                double fontSize = 0;
                for (int i = 0; i < m_superscripts.Count; i++)
                {
                    fontSize = Math.Max(m_superscripts[i].CapHeight, fontSize);
                }
                return CapHeight - 0.65*fontSize;
            }
        }

        internal double SubscriptWidth
        {
            get
            {
                double width = 0;
                for (int i = 0; i < m_subscripts.Count; i++)
                {
                    width += m_subscripts[i].Width;
                }
                return width;
            }
        }

        /// <summary>
        /// Always zero or negative: -0.3 times the largest subscript cap height, so cap height 5
        /// gives -1.5.
        /// </summary>
        internal double SubscriptOffset
        {
            get
            {
                double fontSize = 0;
                for (int i = 0; i < m_subscripts.Count; i++)
                {
                    fontSize = Math.Max(m_subscripts[i].CapHeight, fontSize);
                }
                return -0.3*fontSize;
            }
        }

        internal override double DrawWidth
        {
            get { return m_width; }
            set { m_width = value; }
        }

        /// <summary>
        /// Wrapping uses this to pick which blocks on a line stretch to fill spare width.
        /// </summary>
        internal override bool HasSpace
        {
            get
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == ' ') return true;
                }
                return false;
            }
        }

        public string Text
        {
            get { return text; }
            set { text = value != null ? value : ""; }
        }

        public PdfFont Font
        {
            get { return m_font; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Font");
                }
                m_font = value;
            }
        }

        public PdfBrush TextColor
        {
            get { return m_textColor; }
            set { m_textColor = value; }
        }

        public PdfBrush BackgroundColor
        {
            get { return m_backgroundColor; }
            set { m_backgroundColor = value; }
        }

        public double BackgroundBaselineOffset
        {
            get { return m_backgroundBaselineOffset; }
            set { m_backgroundBaselineOffset = value; }
        }

        public PdfAction Action
        {
            get { return m_action; }
            set { m_action = value; }
        }

        public List<PdfFormattedTextBlock> Superscript
        {
            get { return m_superscripts; }
        }

        public List<PdfFormattedTextBlock> Subscript
        {
            get { return m_subscripts; }
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// Copies the style but not the scripts; Substring throws when the range falls outside the
        /// text.
        /// </summary>
        internal virtual PdfFormattedTextBlock CreateSubBlock(int startIndex, int length)
        {
            PdfFormattedTextBlock result = new PdfFormattedTextBlock(this);
            result.Text = Text.Substring(startIndex, length);
            result.Superscript.Clear();
            result.Subscript.Clear();
            return result;
        }

        /// <summary>
        /// Cuts the text into word blocks. Carriage returns are dropped and each tab becomes four
        /// spaces. Each word keeps its trailing spaces, and a newline stays with the word before
        /// it: "ab  cd\nef" yields "ab  ", "cd\n" and "ef". Text that is empty, or ends in a space
        /// or newline, also yields a final empty block.
        /// </summary>
        internal List<PdfFormattedTextBlock> SplitWords()
        {
            List<PdfFormattedTextBlock> textBlocks = new List<PdfFormattedTextBlock>();
            PdfFormattedTextBlock textBlock = null;
            int i = 0;
            int wordEnd = -1;
            string text = this.text.Replace("\r", "");
            text = text.Replace("\t", "    ");
            PdfFormattedTextBlock tb = CreateSubBlock(0, Text.Length);
            tb.Text = text;

            while (i != wordEnd)
            {
                wordEnd = text.IndexOfAny(new[] {' ', '\n'}, i);
                if (wordEnd == -1)
                {
                    textBlock = tb.CreateSubBlock(i, text.Length - i);
                    // Setting wordEnd to i ends the loop after this last piece.
                    wordEnd = i;
                }
                else
                {
                    while (wordEnd < text.Length && text[wordEnd] == ' ') wordEnd++;
                    // Steps back from the first non-space so the word ends on its last space; a
                    // newline right after the spaces is kept in the word instead.
                    if (wordEnd >= text.Length || text[wordEnd] != '\n') wordEnd--;
                    textBlock = tb.CreateSubBlock(i, wordEnd - i + 1);
                    i = wordEnd + 1;
                }
                textBlocks.Add(textBlock);
            }

            // All superscripts and subscripts go on the last word only, so they stay after the
            // complete text.
            if (textBlocks.Count > 0)
            {
                textBlocks[textBlocks.Count - 1].Superscript.AddRange(m_superscripts);
                textBlocks[textBlocks.Count - 1].Subscript.AddRange(m_subscripts);
            }

            return textBlocks;
        }

        /// <summary>
        /// Merging needs the same font, brushes and action by reference. Both blocks must have no
        /// superscripts and this block no subscripts, and a tab block never merges.
        /// </summary>
        internal override bool CanMergeWith(PdfFormattedBlock next)
        {
            bool equal = false;
            PdfFormattedTextBlock ftb = next as PdfFormattedTextBlock;
            if (ftb != null)
            {
                equal = m_font == ftb.Font && m_textColor == ftb.TextColor && m_backgroundColor == ftb.BackgroundColor &&
                        m_action == ftb.Action;

                equal = equal && m_superscripts.Count == 0 && m_subscripts.Count == 0 && ftb.m_superscripts.Count == 0 &&
                        ftb.m_superscripts.Count == 0;
            }
            if (next is PdfFormattedTabBlock) equal = false;
            return equal;
        }

        /// <summary>
        /// Adds the given block's text and scripts at the end of this one; MergeBlocks passes the
        /// block that follows, then removes it.
        /// </summary>
        internal override void Append(PdfFormattedBlock previous)
        {
            PdfFormattedTextBlock ftb = previous as PdfFormattedTextBlock;
            if (ftb != null)
            {
                text += ftb.Text;
                m_superscripts.AddRange(ftb.m_superscripts);
                m_subscripts.AddRange(ftb.m_subscripts);
            }
        }

        #endregion
    }
}
