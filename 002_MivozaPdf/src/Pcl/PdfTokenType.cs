/*
 * Token kinds for PDF syntax, from numbers and references through keywords, delimiters and names
 * to strings; Integer is 0 and String is 23.
 */
namespace Mivoza.Pdf.Pcl
{
    internal enum PdfTokenType
    {
        Integer = 0, Real, Reference, True, False,
        Trailer, Obj, EndObj, Null, Stream, EndStream,
        StartXref, Xref, Keyword, EndOfFile, Error, DictionaryStart,
        DictionaryEnd, ArrayStart, ArrayEnd, ProcedureStart, ProcedureEnd, Name,
        String
    }
}
