/*
 * A paragraph holds an ordered list of formatted blocks plus layout settings: alignment, line
 * spacing, spacing before and after, indents, bullet and background. The settings are plain stored
 * values with no checks. The internal Words property regroups the blocks into words. Each text
 * block is split into pieces, and a piece that continues a word across a block boundary is joined
 * to that word, so one word may span several blocks with different formatting.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public class PdfFormattedParagraph
    {

        private PdfFormattedBlockCollection _blocks;
        private PdfStringHorizontalAlign _horizontalAlign;
        private PdfFormattedParagraphLineSpacing _lineSpacingMode;
        private double _lineSpacing;
        private double _spacingBefore;
        private double _spacingAfter;
        private double _firstLineIndent;
        private double _leftIndentation;
        private double _rightIndentation;
        private PdfFormattedBlock _bullet;
        private PdfBrush _backgroundColor;
        private double _backgroundBaselineOffset;

        /// <summary>
        /// Alignment starts as Left and spacing mode as Single; every numeric setting starts at 0,
        /// and bullet and background start as null.
        /// </summary>
        public PdfFormattedParagraph()
        {
            _blocks = new PdfFormattedBlockCollection();
            _horizontalAlign = PdfStringHorizontalAlign.Left;
            _lineSpacingMode = PdfFormattedParagraphLineSpacing.Single;
        }

        public PdfFormattedParagraph(string text)
            : this()
        {
            var textBlock = new PdfFormattedTextBlock(text);

            _blocks.Add(textBlock);
        }

        /// <summary>
        /// Null entries in the array are skipped rather than stored, so Blocks may hold fewer items
        /// than were passed.
        /// </summary>
        public PdfFormattedParagraph(params PdfFormattedBlock[] blocks)
            : this()
        {
            if (blocks == null)
            {
                throw new ArgumentNullException(nameof(blocks));
            }

            for (var i = 0; i < blocks.Length; ++i)
            {
                if (blocks[i] != null)
                {
                    _blocks.Add(blocks[i]);
                }
            }
        }

        /// <summary>
        /// Copies alignment, spacing, indents and bullet, and adds the same block instances, not
        /// clones, so changing a block affects both paragraphs; the bullet object is shared the
        /// same way.
        /// </summary>
        public PdfFormattedParagraph(PdfFormattedParagraph source)
            : this()
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            _horizontalAlign = source._horizontalAlign;
            _lineSpacingMode = source._lineSpacingMode;
            _lineSpacing = source._lineSpacing;
            _spacingBefore = source._spacingBefore;
            _spacingAfter = source._spacingAfter;
            _firstLineIndent = source._firstLineIndent;
            _leftIndentation = source._leftIndentation;
            _rightIndentation = source._rightIndentation;
            _bullet = source._bullet;
            for (var i = 0; i < source.Blocks.Count; ++i)
            {
                if (source.Blocks[i] != null)
                {
                    _blocks.Add(source.Blocks[i]);
                }
            }
        }

        #region Properties

        /// <summary>
        /// The collection itself is returned, so callers add and remove blocks on it directly.
        /// </summary>
        public PdfFormattedBlockCollection Blocks => _blocks;

        public PdfStringHorizontalAlign HorizontalAlign
        {
            get
            {
                return _horizontalAlign;
            }
            set
            {
                _horizontalAlign = value;
            }
        }

        public PdfFormattedParagraphLineSpacing LineSpacingMode
        {
            get
            {
                return _lineSpacingMode;
            }
            set
            {
                _lineSpacingMode = value;
            }
        }

        public double LineSpacing
        {
            get
            {
                return _lineSpacing;
            }
            set
            {
                _lineSpacing = value;
            }
        }

        public double SpacingBefore
        {
            get
            {
                return _spacingBefore;
            }
            set
            {
                _spacingBefore = value;
            }
        }

        public double SpacingAfter
        {
            get
            {
                return _spacingAfter;
            }
            set
            {
                _spacingAfter = value;
            }
        }

        public double FirstLineIndent
        {
            get
            {
                return _firstLineIndent;
            }
            set
            {
                _firstLineIndent = value;
            }
        }

        public double LeftIndentation
        {
            get
            {
                return _leftIndentation;
            }
            set
            {
                _leftIndentation = value;
            }
        }

        public double RightIndentation
        {
            get
            {
                return _rightIndentation;
            }
            set
            {
                _rightIndentation = value;
            }
        }

        public PdfFormattedBlock Bullet
        {
            get
            {
                return _bullet;
            }
            set
            {
                _bullet = value;
            }
        }

        public PdfBrush BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
            }
        }

        public double BackgroundBaselineOffset
        {
            get
            {
                return _backgroundBaselineOffset;
            }
            set
            {
                _backgroundBaselineOffset = value;
            }
        }

        #endregion

        /// <summary>
        /// Joins each block's ToString with no separator between blocks.
        /// </summary>
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            for (var i = 0; i < _blocks.Count; ++i)
            {
                builder.Append(_blocks[i].ToString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Builds a new list on every read.
        /// </summary>
        internal List<PdfFormattedWord> Words
        {
            get
            {
                PdfFormattedTextBlock textBlock = null;
                var list = new List<PdfFormattedWord>();
                if (_blocks.Count > 0)
                {
                    for (int i = 0; i < _blocks.Count; i++)
                    {
                        textBlock = _blocks[i] as PdfFormattedTextBlock;
                        // A block whose split yields no pieces is passed over and does not break
                        // the word in progress.
                        var list1 = textBlock.SplitWords();
                        if (list1.Count > 0)
                        {
                            var num = 0;
                            // For the first block with pieces there is no earlier word to
                            // continue, so every piece starts its own word.
                            if (list.Count <= 0)
                            {
                                for (; num < list1.Count;)
                                {
                                    var diskCollection = new PdfFormattedWord();
                                    list.Add(diskCollection);
                                    diskCollection.TextBlocks.Add(list1[num]);
                                    num++;
                                }
                            }
                            else
                            {
                                // This is the text of the last piece of the last word; the join
                                // test looks only at the boundary between it and this block's
                                // first piece.
                                string text =
                                    list[list.Count - 1].TextBlocks[list[list.Count - 1].TextBlocks.Count - 1].Text;
                                // The boundary counts as a break if the earlier text ends with a
                                // space or newline, or the next text starts with a space, newline
                                // or carriage return. Example: "wor" followed by "ld" has no
                                // break, so "ld" joins the word holding "wor", while "wor "
                                // followed by "ld" gives two words.
                                var flag1 = text.EndsWith(" ") || text.EndsWith("\n");
                                string text2 = list1[0].Text;
                                var flag2 = text2.StartsWith(" ") || text2.StartsWith("\n") || text2.StartsWith("\r");
                                if (flag1 || flag2)
                                {
                                    for (; num < list1.Count;)
                                    {
                                        var diskCollection = new PdfFormattedWord();
                                        list.Add(diskCollection);
                                        diskCollection.TextBlocks.Add(list1[num]);
                                        num++;
                                    }
                                }
                                else
                                {
                                    // Only the first piece joins the previous word; each remaining
                                    // piece of this block starts a new word.
                                    list[list.Count - 1].TextBlocks.Add(list1[0]);
                                    num++;
                                    for (; num < list1.Count;)
                                    {
                                        var diskCollection = new PdfFormattedWord();
                                        list.Add(diskCollection);
                                        diskCollection.TextBlocks.Add(list1[num]);
                                        num++;
                                    }
                                }
                            }
                        }
                    }
                }

                return list;
            }
        }
    }
}
