/*
 * A text block that carries a leader character, which it keeps when copied or split into
 * sub-blocks.
 */
namespace Mivoza.Pdf.Pcl
{
    using Graphics;
    using Graphics.FormattedContent;

    internal class PdfFormattedTabBlock : PdfFormattedTextBlock
    {
        private char _leaderCharacter;

        internal PdfFormattedTabBlock()
            : base("")
        {
        }

        internal PdfFormattedTabBlock(string text)
            : base(text)
        {
        }

        internal PdfFormattedTabBlock(string text, PdfFont font)
            : base(text, font)
        {
        }

        /// <summary>
        /// The base constructor copies the inherited state, and the leader character is copied
        /// here.
        /// </summary>
        internal PdfFormattedTabBlock(PdfFormattedTabBlock block) : base(block)
        {
            _leaderCharacter = block._leaderCharacter;
        }

        internal char LeaderCharacter
        {
            get { return _leaderCharacter; }
            set { _leaderCharacter = value; }
        }

        /// <summary>
        /// Copies this block so the leader character carries over, then replaces only the text with
        /// the slice; Substring throws ArgumentOutOfRangeException if the start and length reach
        /// past Text.
        /// </summary>
        internal override PdfFormattedTextBlock CreateSubBlock(int textStartIndex, int textLength)
        {
            PdfFormattedTabBlock newBlock = new PdfFormattedTabBlock(this);
            newBlock.Text = this.Text.Substring(textStartIndex, textLength);
            return newBlock;
        }
    }
}
