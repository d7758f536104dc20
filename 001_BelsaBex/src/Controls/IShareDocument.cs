/*
 * Contract that shares several documents at once, passed as an array of strings.
 */
namespace BelsaBex.Controls
{
    public interface IShareDocument
    {
        void ShareDocuments(string[] documents);
    }
}
