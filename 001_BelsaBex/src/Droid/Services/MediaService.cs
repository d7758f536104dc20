namespace BelsaBex.Droid.Services;

using Android.Graphics;
using BelsaBex.Controls;

public partial class MediaService : IMediaService
{
    /// <summary>
    /// ResizeImage off the calling thread, for callers that await it; the result is the same.
    /// </summary>
    public Task<byte[]> ResizeImageAsync(byte[] imageData, float width, float height, string type)
    {
        return Task.Run(() => ResizeImage(imageData, width, height, type));
    }

    /// <summary>
    /// Returns null when the input is null or cannot be decoded. A type other than "png" or "jpg"
    /// gives an empty array.
    /// </summary>
    public byte[] ResizeImage(byte[] imageData, float width, float height, string type)
    {
        if (imageData == null)
        {
            return null;
        }

        // The target box is doubled before scaling, so 300x200 becomes 600x400.
        width *= 2.0f;
        height *= 2.0f;

        var options = new BitmapFactory.Options();
        var originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length, options);
        if (originalImage == null)
        {
            return null;
        }

        var originalHeight = originalImage.Height;
        var originalWidth = originalImage.Width;

        float newHeight, newWidth;

        // The longer side is fitted to the doubled target and the other side keeps the aspect
        // ratio. For example, 4000x3000 into a width of 600 gives 600x450.
        if (originalHeight > originalWidth)
        {
            newHeight = height;
            var ratio = originalHeight / height;
            newWidth = originalWidth / ratio;
        }
        else
        {
            newWidth = width;
            var ratio = originalWidth / width;
            newHeight = originalHeight / ratio;
        }
        var resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int)newWidth, (int)newHeight, true);
        // The source bitmap is recycled once the scaled copy exists, to free native memory early;
        // when scaling hands back the source itself (same size), it is kept for Compress below.
        if (!resizedImage.Equals(originalImage))
        {
            originalImage.Recycle();
        }

        using var ms = new System.IO.MemoryStream();
        if (type == "png")
        {
            if (Bitmap.CompressFormat.Png != null)
            {
                resizedImage.Compress(Bitmap.CompressFormat.Png, (int)50, ms);
            }
        }
        else if (type == "jpg")
        {
            if (Bitmap.CompressFormat.Jpeg != null)
            {
                resizedImage.Compress(Bitmap.CompressFormat.Jpeg, (int)50, ms);
            }
        }

        resizedImage.Recycle();

        return ms.ToArray();
    }
}
