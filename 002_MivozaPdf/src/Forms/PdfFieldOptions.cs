using System;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// The text field bits of a field's /Ff flags (PDF 32000-1, table 228).
    /// </summary>
    [Flags]
    internal enum PdfFieldOptions
    {
        Multiline = 1 << 12,
        Password = 1 << 13,
        FileSelect = 1 << 20,
        DoNotSpellCheck = 1 << 22,
        DoNotScroll = 1 << 23,
        Combine = 1 << 24,
        RichText = 1 << 25
    }

    /// <summary>
    /// The radio button bits of a button field's /Ff flags (PDF 32000-1, table 226).
    /// </summary>
    [Flags]
    internal enum PdfRadioButtonFlags
    {
        NoToggleToOff = 1 << 14,
        Radio = 1 << 15,
        RadiosInUnision = 1 << 25
    }
}
