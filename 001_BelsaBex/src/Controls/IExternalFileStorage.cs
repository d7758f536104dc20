/*
 * Contract that maps a path into external storage and asynchronously turns a named byte array into
 * a path.
 */
namespace BelsaBex.Controls
{
    public interface IExternalFileStorage
    {
        string GetExternalStoragePath(string path);

        Task<string> GetPath(string filename, byte[] bytes);
    }
}
