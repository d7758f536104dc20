/*
 * Color space families; Unknown is 0 and so the default value.
 */
namespace Mivoza.Pdf.Graphics
{
    public enum PdfColorSpaceType
    {
        Unknown, Rgb, Cmyk, Gray, CalGray, CalRgb, Lab, IccBased, Indexed, Separation, DeviceN, Pattern
    }
}
