/*
 * Contract that asynchronously yields a taken picture as a Stream, the same shape as
 * IPicturePicker.
 */
namespace BelsaBex.Controls
{
    public interface IPictureTaker
    {
        Task<Stream> GetImageStreamAsync();
    }
}
