/*
 * Contract with one call that prints the document at a given URL.
 */
namespace BelsaBex.Controls
{
    public interface IPrintDocument
    {
        void PrintDocuments(string url);
    }
}
