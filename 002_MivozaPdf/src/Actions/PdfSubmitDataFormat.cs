/*
 * Names four submit data formats: HTML, FDF, XFDF and Pdf.
 */
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Actions
{
    public enum PdfSubmitDataFormat
    {
        HTML,
        FDF,
        XFDF,
        Pdf
    }
    
}
