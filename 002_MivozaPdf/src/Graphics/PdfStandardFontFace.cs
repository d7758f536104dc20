/*
 * Built-in font faces. The fourteen standard faces take 0 to 13, and the CJK faces start at 100.
 * No member lies between 14 and 99, so value >= 100 holds only for the CJK faces.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfStandardFontFace
    {
        Helvetica,
        HelveticaBold,
        HelveticaItalic,
        HelveticaBoldItalic,
        TimesRoman,
        TimesRomanBold,
        TimesRomanItalic,
        TimesRomanBoldItalic,
        Courier,
        CourierBold,
        CourierItalic,
        CourierBoldItalic,
        Symbol,
        ZapfDingbats,

        /// <summary>
        /// Eight CJK families of four run from 100 to 131, each in the order regular, bold, italic
        /// and bold italic; for example, the second family spans 104 to 107 and has its italic at
        /// 106.
        /// </summary>
        HeiseiKakuGothicW5 = 100,
        HeiseiKakuGothicW5Bold,
        HeiseiKakuGothicW5Italic,
        HeiseiKakuGothicW5BoldItalic,
        HeiseiMinchoW3,
        HeiseiMinchoW3Bold,
        HeiseiMinchoW3Italic,
        HeiseiMinchoW3BoldItalic,
        KozMinProVIRegular,
        KozMinProVIRegularBold,
        KozMinProVIRegularItalic,
        KozMinProVIRegularBoldItalic,
        HanyangSystemsGothicMedium,
        HanyangSystemsGothicMediumBold,
        HanyangSystemsGothicMediumItalic,
        HanyangSystemsGothicMediumBoldItalic,
        HanyangSystemsShinMyeongJoMedium,
        HanyangSystemsShinMyeongJoMediumBold,
        HanyangSystemsShinMyeongJoMediumItalic,
        HanyangSystemsShinMyeongJoMediumBoldItalic,
        MonotypeHeiMedium,
        MonotypeHeiMediumBold,
        MonotypeHeiMediumItalic,
        MonotypeHeiMediumBoldItalic,
        MonotypeSungLight,
        MonotypeSungLightBold,
        MonotypeSungLightItalic,
        MonotypeSungLightBoldItalic,
        SinoTypeSongLight,
        SinoTypeSongLightBold,
        SinoTypeSongLightItalic,
        SinoTypeSongLightBoldItalic,
    }
}
