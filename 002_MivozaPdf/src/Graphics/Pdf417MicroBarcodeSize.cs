/*
 * MicroPDF417 sizes, grouped by column count with rows ascending inside each group. Auto is -1, so
 * Rows11Columns1 is 0 and is the default value. One-column sizes take 0 to 5, two-column sizes 6
 * to 12, three-column sizes 13 to 22 and four-column sizes 23 to 33.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum Pdf417MicroBarcodeSize
    {
        Auto = -1,
        Rows11Columns1,
        Rows14Columns1,
        Rows17Columns1,
        Rows20Columns1,
        Rows24Columns1,
        Rows28Columns1,
        Rows8Columns2,
        Rows11Columns2,
        Rows14Columns2,
        Rows17Columns2,
        Rows20Columns2,
        Rows23Columns2,
        Rows26Columns2,
        Rows6Columns3,
        Rows8Columns3,
        Rows10Columns3,
        Rows12Columns3,
        Rows15Columns3,
        Rows20Columns3,
        Rows26Columns3,
        Rows32Columns3,
        Rows38Columns3,
        Rows44Columns3,
        Rows4Columns4,
        Rows6Columns4,
        Rows8Columns4,
        Rows10Columns4,
        Rows12Columns4,
        Rows15Columns4,
        Rows20Columns4,
        Rows26Columns4,
        Rows32Columns4,
        Rows38Columns4,
        Rows44Columns4
    }
}
