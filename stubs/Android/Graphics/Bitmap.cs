// Stand-in for android.graphics.Bitmap and BitmapFactory of Mono.Android: decoding, scaling and compressing images,
// handed on to SkiaSharp (Skia is Android's own graphics library).
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        SKBitmap pixels;

        internal Bitmap(SKBitmap pixels)
        {
            this.pixels = pixels;
        }

        public int Width => Pixels.Width;

        public int Height => Pixels.Height;

        public bool IsRecycled => pixels == null;

        SKBitmap Pixels => pixels ?? throw new InvalidOperationException("Can't use a recycled bitmap");

        /// <summary>A new bitmap scaled from <paramref name="src"/>; <paramref name="filter"/> smooths it (bilinear).</summary>
        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            if (dstWidth <= 0 || dstHeight <= 0)
                throw new ArgumentException("width and height must be > 0");
            var sampling = filter ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.None) : new SKSamplingOptions(SKFilterMode.Nearest);
            var scaled = src.Pixels.Resize(new SKImageInfo(dstWidth, dstHeight, src.Pixels.ColorType, src.Pixels.AlphaType), sampling);
            return new Bitmap(scaled);
        }

        /// <summary>Frees the pixels; the bitmap can't be used after.</summary>
        public void Recycle()
        {
            pixels?.Dispose();
            pixels = null;
        }

        /// <summary>Writes the bitmap to <paramref name="stream"/> in <paramref name="format"/> (quality 0-100 for lossy formats).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            if (format == null)
                throw new ArgumentNullException(nameof(format));
            if (quality < 0 || quality > 100)
                throw new ArgumentException("quality must be 0..100");
            using var image = SKImage.FromBitmap(Pixels);
            using var data = image.Encode(format.Format, quality);
            if (data == null)
                return false;
            data.SaveTo(stream);
            return true;
        }

        /// <summary>Stands in for android.graphics.Bitmap.CompressFormat (a Java enum, so a class here too).</summary>
        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }

            internal SKEncodedImageFormat Format { get; }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);

            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);

            public static CompressFormat Webp { get; } = new CompressFormat(SKEncodedImageFormat.Webp);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>Decodes an image (PNG, JPEG, WebP, GIF, BMP…); null when the bytes are not one.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            using var codec = SKCodec.Create(new MemoryStream(data, offset, length));
            if (codec == null)
            {
                if (opts != null)
                {
                    opts.OutWidth = -1;
                    opts.OutHeight = -1;
                }
                return null;
            }
            if (opts != null)
            {
                opts.OutWidth = codec.Info.Width;
                opts.OutHeight = codec.Info.Height;
                opts.OutMimeType = "image/" + codec.EncodedFormat.ToString().ToLowerInvariant();
                if (opts.InJustDecodeBounds)
                    return null;
            }
            var bitmap = SKBitmap.Decode(codec);
            return bitmap == null ? null : new Bitmap(bitmap);
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds;
            public int OutWidth;
            public int OutHeight;
            public string OutMimeType;
        }
    }
}
