/*
 * Represents one wrapped line: its blocks in order, its paragraph, whether it opens or closes that
 * paragraph, whether it ends with a line break, its x offset and the width it had for text.
 * Height, font size and width are computed from the blocks on every read. GetOffsetX places a line
 * inside the wrap width from its paragraph's indents, bullet and alignment. MergeBlocks joins
 * neighbouring blocks of the same style.
 */
using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.FormattedContent;

namespace Mivoza.Pdf.Pcl
{
    internal class WrappedLine
    {
        #region Fields

        private PdfFormattedBlockCollection blocks;
        private bool endsWithLineBreak;
        private bool isFirstLine;
        private bool isLastLine;
        private PdfFormattedParagraph paragraph;
        private double offsetX;
        private double availableWidth;

        #endregion

        #region Constructors

        internal WrappedLine()
        {
            blocks = new PdfFormattedBlockCollection();
        }

        #endregion

        #region Properties

        internal PdfFormattedBlockCollection Blocks
        {
            get { return blocks; }
        }

        /// <summary>
        /// The tallest block's line height; 0 for a line with no blocks.
        /// </summary>
        internal double Height
        {
            get
            {
                double height = 0;
                for (int i = 0; i < blocks.Count; i++)
                {
                    height = Math.Max(height, blocks[i].LineHeight);
                }
                return height;
            }
        }

        internal double FontSize
        {
            get
            {
                double fontSize = 0;
                for (int i = 0; i < blocks.Count; i++)
                {
                    fontSize = Math.Max(fontSize, blocks[i].CapHeight);
                }
                return fontSize;
            }
        }

        internal double Width
        {
            get
            {
                double length = 0;
                for (int i = 0; i < blocks.Count; i++)
                {
                    length += blocks[i].Width;
                }
                return length;
            }
        }

        internal bool EndsWithLineBreak
        {
            get { return endsWithLineBreak; }
            set { endsWithLineBreak = value; }
        }

        internal bool IsFirstLine
        {
            get { return isFirstLine; }
            set { isFirstLine = value; }
        }

        internal bool IsLastLine
        {
            get { return isLastLine; }
            set { isLastLine = value; }
        }

        internal PdfFormattedParagraph Paragraph
        {
            get { return paragraph; }
            set { paragraph = value; }
        }

        internal double OffsetX
        {
            get { return offsetX; }
            set { offsetX = value; }
        }

        internal double AvailableWidth
        {
            get { return availableWidth; }
            set { availableWidth = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the x where the line starts. Example: width 200, indents 10 and 10, no bullet,
        /// first line, FirstLineIndent 15, centred, line width 100: remW is 180, x starts at 25 and
        /// gains (180-100)/2, giving 65.
        /// </summary>
        internal static double GetOffsetX(WrappedLine ln, double remWidth)
        {
            // On later lines of a bulleted paragraph, text moves right by the bullet's width so it
            // lines up with the first line's text after the bullet.
            double firstBlockBulletWidthA = ln.Paragraph.Bullet != null && !ln.IsFirstLine ? ln.Paragraph.Bullet.Width : 0;
            double remW = remWidth - ln.Paragraph.LeftIndentation - ln.Paragraph.RightIndentation - firstBlockBulletWidthA;
            double firstX = ln.Paragraph.LeftIndentation + firstBlockBulletWidthA;
            if (ln.IsFirstLine && ln.Paragraph.FirstLineIndent >= 0)
            {
                firstX += ln.Paragraph.FirstLineIndent;
            }
            // A negative first-line indent pushes later lines right by its size, which forms a
            // hanging indent.
            if (!ln.IsFirstLine && ln.Paragraph.FirstLineIndent < 0)
            {
                firstX -= ln.Paragraph.FirstLineIndent;
            }
            if (ln.Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Center)
            {
                firstX += (remW - ln.Width)/2;
            }
            else if (ln.Paragraph.HorizontalAlign == PdfStringHorizontalAlign.Right)
            {
                firstX += remW - ln.Width;
            }
            return firstX;
        }

        /// <summary>
        /// Scans adjacent pairs; after a merge, i stays put, so a whole run of mergeable blocks
        /// folds into its first block.
        /// </summary>
        internal void MergeBlocks()
        {
            int i = 0;
            int j = 1;
            while (true)
            {
                if (j >= blocks.Count) break;

                if (blocks[i].CanMergeWith(blocks[j]))
                {
                    blocks[i].Append(blocks[j]);
                    blocks.RemoveAt(j);
                }
                else
                {
                    i++;
                    j = i + 1;
                }
            }
        }

        #endregion
    }
}
