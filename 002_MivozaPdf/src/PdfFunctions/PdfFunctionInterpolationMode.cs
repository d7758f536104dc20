namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents PDF function interpolation mode.
    /// </summary>
    public enum PdfFunctionInterpolationMode
    {
        /// <summary>
        /// Represents Linear interpolation mode
        /// </summary>
        Linear = 1,

        /// <summary>
        /// Represents Cubic Spline interpolation mode
        /// </summary>
        CubicSpline = 3,
    }
}
