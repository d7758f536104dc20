/*
 * Contract that asynchronously yields a picked image as a Stream.
 */
namespace BelsaBex.Controls
{
    public interface IPicturePicker
    {
        Task<Stream> GetImageStreamAsync();
    }
}
