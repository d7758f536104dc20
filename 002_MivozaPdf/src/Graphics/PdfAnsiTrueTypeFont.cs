namespace Mivoza.Pdf.Graphics
{
    using Mivoza.Pdf.Core.Cos;
    using Mivoza.Pdf.Pcl;
    using System.IO;

    /// <summary>
    /// Represents Windows ANSI TrueType font that can be used to draw text.
    /// </summary>
    public class PdfAnsiTrueTypeFont : PdfTrueTypeFont
    {
        /// <summary>
        /// Wraps an existing font dictionary. The font program is loaded only when loadFontProgram
        /// is true and /FontFile2 exists.
        /// </summary>
        internal PdfAnsiTrueTypeFont(PdfCosDictionary fontDictionary, bool loadFontProgram)
            : base(fontDictionary, loadFontProgram)
        {
        }

        /// <summary>
        /// Initializes a new Windows ANSI TrueType font from stream with TrueType font data and character size that can be used to draw text.
        /// </summary>
        /// <param name="stream">A <see cref="System.IO.Stream"/> object that contains TrueType font data.</param>
        /// <param name="size">Font character size.</param>
        /// <param name="embed">true -- embed font to document; false -- don't embed font to document.</param>
        public PdfAnsiTrueTypeFont(Stream stream, double size, bool embed)
            : base(stream, size, embed, false)
        {
        }

        /// <summary>
        /// Initializes a new Windows ANSI TrueType font from .ttc stream with TrueType font data and character size that can be used to draw text.
        /// </summary>
        /// <param name="stream">A <see cref="System.IO.Stream"/> object that contains TrueType font collection (.ttc file) data.</param>
        /// <param name="index">zero based index position of serialized TrueType font in .ttc stream.</param>
        /// <param name="size">Font character size.</param>
        /// <param name="embed">true -- embed font to document; false -- don't embed font to document.</param>
        public PdfAnsiTrueTypeFont(System.IO.Stream stream, int index, double size, bool embed)
            : base(stream, index, size, embed, false)
        {
        }

        /// <summary>
        /// Initializes a new copy of Windows ANSI TrueType font.
        /// </summary>
        /// <param name="font">Source Windows ANSI TrueType font.</param>
        public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font)
            : base(font)
        {
        }

        /// <summary>
        /// Initializes a new copy of Windows ANSI TrueType font with size.
        /// </summary>
        /// <param name="font">Source Windows ANSI TrueType font.</param>
        /// <param name="size">Font character size.</param>
        public PdfAnsiTrueTypeFont(PdfAnsiTrueTypeFont font, double size)
            : this(font)
        {
            // Only the size differs from the source, and the metrics stay shared.
            this.Size = size;
        }
    }
}
