namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Values are PDF annotation flag bits: 4 is Print, 2 is Hidden and 0x20 is NoView. Hidden is 6
    /// (Hidden + Print). HiddenPrintable is 0x24 (NoView + Print). VisibleNonPrintable is 0, no
    /// flags. Default (-1) is no flag value; the Visibility getter never gives it.
    /// </summary>
    public enum PdfFieldWidgetVisibility
    {
        Visible = 4,
        Hidden = 6,
        VisibleNonPrintable = 0,
        HiddenPrintable = 0x24,
        Default = -1
    }
}
