/*
 * Names five actions: next, previous, first and last page, and print.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
namespace Mivoza.Pdf.Actions
{
    public enum PdfActionName
    {
        NextPage,
        PrevPage,
        FirstPage,
        LastPage,
        Print
    }
}
