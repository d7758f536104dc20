/*
 * Contract that resizes image bytes to a width and height, with a type string, in both async and
 * blocking forms.
 */
namespace BelsaBex.Controls
{
    public interface IMediaService
    {
        Task<byte[]> ResizeImageAsync(byte[] imageData, float width, float height, string type);

        byte[] ResizeImage(byte[] imageData, float width, float height, string type);
    }
}
