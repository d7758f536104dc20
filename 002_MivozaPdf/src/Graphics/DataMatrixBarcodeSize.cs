/*
 * Data Matrix symbol sizes given as rows by columns. Auto is -1, so Rows10Columns10 is 0 and is
 * the default value, not Auto. Square sizes run from 0 to 23, ending with Rows144Columns144, and
 * the rectangular sizes follow from 24 to 29.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum DataMatrixBarcodeSize
    {
        Auto = -1,
        Rows10Columns10,
        Rows12Columns12,
        Rows14Columns14,
        Rows16Columns16,
        Rows18Columns18,
        Rows20Columns20,
        Rows22Columns22,
        Rows24Columns24,
        Rows26Columns26,
        Rows32Columns32,
        Rows36Columns36,
        Rows40Columns40,
        Rows44Columns44,
        Rows48Columns48,
        Rows52Columns52,
        Rows64Columns64,
        Rows72Columns72,
        Rows80Columns80,
        Rows88Columns88,
        Rows96Columns96,
        Rows104Columns104,
        Rows120Columns120,
        Rows132Columns132,
        Rows144Columns144,
        Rows8Columns18,
        Rows8Columns32,
        Rows12Columns26,
        Rows12Columns36,
        Rows16Columns36,
        Rows16Columns48
    }
}
