using System;

namespace Mivoza.Pdf.Redaction
{
    /// <summary>
    /// Represents PDF redact content types.
    /// </summary>
    [Flags]
    public enum PdfContentRedactType
    {
        /// <summary>
        /// Redact Text.
        /// </summary>
        Text = 0x001,
        /// <summary>
        /// Redact Image.
        /// </summary>
        Image = 0x002,
    }
}
