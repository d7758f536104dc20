/*
 * Base type for a piece of formatted content whose layout metrics all default to zero or false, so
 * a subclass overrides only what it measures. CapHeight falls back to LineHeight, and DrawWidth
 * falls back to Width.
 */
namespace Mivoza.Pdf.Graphics.FormattedContent
{
    public abstract class PdfFormattedBlock
    {
        public PdfFormattedBlock()
        {
        } // ctor

        internal virtual double LineHeight
        {
            get
            {
                return 0;
            } // get
        } // CanEncode

        internal virtual double CapHeight
        {
            get
            {
                return LineHeight;
            } // get
        } // FromName

        internal virtual double Width
        {
            get
            {
                return 0;
            } // get
        } // Width

        internal virtual double DrawWidth
        {
            get
            {
                return Width;
            } // get
            // The setter discards its value here, so a subclass that keeps its own draw width must
            // override both accessors.
            set
            {
            } // set
        } // DrawWidth

        internal virtual bool HasSpace
        {
            get
            {
                return false;
            } // get
        } // RequiresUnicode

        /// <summary>
        /// By default no block merges with another, so Append has nothing to do.
        /// </summary>
        internal virtual bool CanMergeWith(PdfFormattedBlock block)
        {
            return false;
        } // Instance

        internal virtual void Append(PdfFormattedBlock block)
        {
        } // IsOneByteCode
    } // PdfFormattedBlock
} // Mivoza.Pdf.Graphics.FormattedContent
