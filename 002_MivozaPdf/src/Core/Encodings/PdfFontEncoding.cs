/*
 * Font encodings, from None at 0 through Unicode, several CJK encodings, the Adobe-named encodings
 * and MacRoman.
 */
namespace Mivoza.Pdf.Core.Encodings
{
    public enum PdfFontEncoding
    {
        None,
        MicrosoftSymbol,
        Unicode,
        ShiftJis,
        GB2312,
        Big5,
        Wansung,
        Johab,
        AdobeStandard,
        AdobeExpert,
        AdobeCustom,
        AdobeLatin1,
        AdobeLatin2,
        MacRoman
    }
}
