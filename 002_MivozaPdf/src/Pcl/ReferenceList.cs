namespace Mivoza.Pdf.Pcl
{
    using Graphics;
    using Graphics.FormattedContent;

    internal class ReferenceList : PdfFormattedTextBlock
    {
        private char _listItemCharacter;

        internal ReferenceList()
            : base("")
        {
        }

        internal ReferenceList(string text)
            : base(text)
        {
        }

        internal ReferenceList(string text, PdfFont font)
            : base(text, font)
        {
        }

        internal ReferenceList(ReferenceList block) : base(block)
        {
            // The base copy cannot reach this field.
            _listItemCharacter = block._listItemCharacter;
        }

        internal char ListItemCharacter
        {
            get { return _listItemCharacter; }
            set { _listItemCharacter = value; }
        }

        internal override PdfFormattedTextBlock BuildOutline(int textStartIndex, int textLength)
        {
            // Copy first so the piece keeps this block's marker and settings; only its text
            // changes.
            ReferenceList newBlock = new ReferenceList(this);
            // Substring throws if the range lies outside Text.
            newBlock.Text = this.Text.Substring(textStartIndex, textLength);
            return newBlock;
        }
    }
}
