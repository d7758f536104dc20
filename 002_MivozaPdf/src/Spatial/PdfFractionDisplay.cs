namespace Mivoza.Pdf.Spatial
{
    /// <summary>
    /// Represents PDF fraction display mode.
    /// </summary>
    public enum PdfFractionDisplay
    {
        ///<summary>
        ///Decimal.
        ///</summary>
        Decimal = 0,
        ///<summary>
        ///Fraction.
        ///</summary>
        Fraction = 1,
        ///<summary>
        ///Round.
        ///</summary>
        Round = 2,
        ///<summary>
        ///Truncate.
        ///</summary>
        Truncate = 3,
    }
}
