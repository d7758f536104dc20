/*
 * Contract that opens a file by URI, with a type string passed alongside.
 */
namespace BelsaBex.Controls
{
    public interface IOpenFile
    {
        void OpenFiles(string uri, string type);
    }
}
